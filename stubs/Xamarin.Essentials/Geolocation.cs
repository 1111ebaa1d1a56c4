// Stand-in for Xamarin.Essentials.Location and Geolocation: the phone stands at a fixed place in St Petersburg.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync()
        {
            return Task.FromResult(new Location(59.93702, 30.31788));
        }
    }
}
