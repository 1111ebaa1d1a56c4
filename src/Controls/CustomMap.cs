/*
 * Adds nothing to the Google Maps Map and gives a distinct map type.
 */
using Xamarin.Forms.GoogleMaps;

namespace CaltaNia.Controls
{
    public class CustomMap : Map
    {
        public CustomMap()
        {
        }
    }
}
