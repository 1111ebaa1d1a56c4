// Stand-in for Xamarin.Forms.GoogleMaps.Bindings' MoveCameraRequest: lets a view model move the camera of the map a MoveCameraBehavior binds it to.
using System.Threading.Tasks;

namespace Xamarin.Forms.GoogleMaps.Bindings
{
    public sealed class MoveCameraRequest
    {
        private Map map;
        private CameraUpdate pending;

        /// <summary>
        /// Moves the bound map's camera; the task is complete once it has moved. Before a map is
        /// bound the update is kept and the map moves there when it is bound.
        /// </summary>
        public Task MoveCamera(CameraUpdate cameraUpdate)
        {
            if (map == null)
            {
                pending = cameraUpdate;
            }
            else
            {
                map.MoveCamera(cameraUpdate);
            }

            return Task.CompletedTask;
        }

        internal void Bind(Map map)
        {
            this.map = map;
            if (pending != null)
            {
                map.MoveCamera(pending);
                pending = null;
            }
        }

        internal void Unbind(Map map)
        {
            if (this.map == map)
            {
                this.map = null;
            }
        }
    }
}
