using System;
using System.Globalization;
using Xamarin.Forms;

namespace CaltaNia.Converters
{
    /// <summary>
    /// Turns a count into a star width, so two columns share a bar in proportion to their counts.
    /// </summary>
    public class ColumnHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new GridLength(System.Convert.ToDouble(value ?? 0), GridUnitType.Star);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
