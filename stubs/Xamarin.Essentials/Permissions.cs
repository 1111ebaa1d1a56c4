// Stand-in for Xamarin.Essentials.Permissions and PermissionStatus: every permission asked for is granted.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Always Granted here; Xamarin.Essentials checks or asks the device.
    /// </summary>
    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>()
        {
            return Task.FromResult(PermissionStatus.Granted);
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>()
        {
            return Task.FromResult(PermissionStatus.Granted);
        }

        public class LocationWhenInUse
        {
        }
    }

    public enum PermissionStatus
    {
        Unknown,
        Granted
    }
}
