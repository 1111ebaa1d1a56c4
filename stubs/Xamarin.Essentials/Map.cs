// Stand-in for Xamarin.Essentials.Map, MapLaunchOptions and NavigationMode: prints the place the phone's map app would open.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Map
    {
        public static Task OpenAsync(Location location)
        {
            return OpenAsync(location, new MapLaunchOptions());
        }

        /// <summary>
        /// Only prints the coordinates and ignores the navigation mode; Xamarin.Essentials opens
        /// the map app.
        /// </summary>
        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            var place = location.Latitude.ToString(CultureInfo.InvariantCulture) + "," + location.Longitude.ToString(CultureInfo.InvariantCulture);
            if (!string.IsNullOrEmpty(options.Name))
                place += $" ({options.Name})";
            Console.WriteLine($"[device] map: {place}");
            return Task.CompletedTask;
        }
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }

        public NavigationMode NavigationMode { get; set; }
    }

    public enum NavigationMode
    {
        Driving
    }
}
