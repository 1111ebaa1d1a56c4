using System;
using System.Globalization;
using Xamarin.Forms;

namespace CaltaNia.Converters
{
    /// <summary>
    /// The profile's "Y"/"N" flags as a switch's on and off.
    /// </summary>
    public class FlagToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value as string == "Y";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool on && on ? "Y" : "N";
        }
    }
}
