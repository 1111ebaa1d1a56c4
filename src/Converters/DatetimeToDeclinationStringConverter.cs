using System;
using System.Globalization;
using Xamarin.Forms;

namespace CaltaNia.Converters
{
    /// <summary>
    /// Writes a date with the month in the genitive, as in "5 марта 2024"; no date gives no text.
    /// </summary>
    public class DatetimeToDeclinationStringConverter : IValueConverter
    {
        static readonly string[] Months =
        {
            "января", "февраля", "марта", "апреля", "мая", "июня",
            "июля", "августа", "сентября", "октября", "ноября", "декабря"
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime date))
                return null;
            return $"{date.Day} {Months[date.Month - 1]} {date.Year}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
