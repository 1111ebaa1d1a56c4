// Stand-in for Xamarin.Forms.GoogleMaps' MapSpan: a region given by its centre and its size in degrees.
namespace Xamarin.Forms.GoogleMaps
{
    public sealed class MapSpan
    {
        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }

        public double LatitudeDegrees { get; }

        public double LongitudeDegrees { get; }
    }
}
