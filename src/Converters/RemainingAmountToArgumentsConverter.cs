/*
 * Turns a decimal amount into a two-element array holding a bold 16-point Roboto-Medium font and a
 * colour, green when the amount is above zero and red otherwise. Any other value passes through
 * unchanged, and converting back is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CaltaNia.Converters
{
    public class RemainingAmountToArgumentsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is decimal amount)
            {
                // Zero is not above zero, so an amount of 0 gives red.
                var color = amount > 0 ? Color.Green : Color.Red;

                return new object[]
                {
                    Font.OfSize("Roboto-Medium", 16).WithAttributes(FontAttributes.Bold),
                    color
                };
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
