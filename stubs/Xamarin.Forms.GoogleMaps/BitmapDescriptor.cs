// Stand-in for Xamarin.Forms.GoogleMaps' BitmapDescriptor and BitmapDescriptorFactory: a pin icon, which only the renderer draws.
using System.IO;

namespace Xamarin.Forms.GoogleMaps
{
    public sealed class BitmapDescriptor
    {
        internal BitmapDescriptor()
        {
        }
    }

    public static class BitmapDescriptorFactory
    {
        /// <summary>
        /// The image is never drawn here, so the stream is not read (a null stream is fine too).
        /// </summary>
        public static BitmapDescriptor FromStream(Stream stream)
        {
            return new BitmapDescriptor();
        }
    }
}
