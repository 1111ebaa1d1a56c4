// Stand-in for Xamarin.Forms.GoogleMaps' camera types: CameraPosition, CameraUpdate (with its XAML string converter) and CameraUpdateFactory.
using System;
using System.Globalization;

namespace Xamarin.Forms.GoogleMaps
{
    public sealed class CameraPosition
    {
        public CameraPosition(Position target, double zoom, double bearing, double tilt)
        {
            Target = target;
            Zoom = zoom;
            Bearing = bearing;
            Tilt = tilt;
        }

        public Position Target { get; }

        public double Zoom { get; }

        public double Bearing { get; }

        public double Tilt { get; }
    }

    /// <summary>
    /// A move of the camera; the map applies it by taking its camera position.
    /// </summary>
    [TypeConverter(typeof(CameraUpdateConverter))]
    public sealed class CameraUpdate
    {
        internal CameraUpdate(CameraPosition cameraPosition)
        {
            CameraPosition = cameraPosition;
        }

        internal CameraPosition CameraPosition { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition)
        {
            return new CameraUpdate(cameraPosition);
        }
    }

    /// <summary>
    /// Reads XAML's "latitude, longitude, zoom, bearing, tilt" (invariant numbers) into a camera update.
    /// </summary>
    public sealed class CameraUpdateConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var parts = value?.Split(',');
            if (parts == null || parts.Length != 5)
            {
                throw new InvalidOperationException($"Cannot convert \"{value}\" into {typeof(CameraUpdate)}: expected \"latitude, longitude, zoom, bearing, tilt\"");
            }

            var numbers = new double[5];
            for (var i = 0; i < 5; i++)
            {
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i]))
                {
                    throw new InvalidOperationException($"Cannot convert \"{value}\" into {typeof(CameraUpdate)}: \"{parts[i].Trim()}\" is not a number");
                }
            }

            return CameraUpdateFactory.NewCameraPosition(
                new CameraPosition(new Position(numbers[0], numbers[1]), numbers[2], numbers[3], numbers[4]));
        }
    }
}
