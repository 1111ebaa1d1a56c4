using System;
using System.Globalization;
using Xamarin.Forms;

namespace CaltaNia.Converters
{
    /// <summary>
    /// Hands the event args of EventToCommandBehavior to the command as they are.
    /// </summary>
    public class EventArgsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
