using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace CaltaNia.Converters
{
    /// <summary>
    /// Turns a value into visibility: false for null or an empty collection, true otherwise.
    /// </summary>
    public class ObjectBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ICollection collection)
                return collection.Count > 0;
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
