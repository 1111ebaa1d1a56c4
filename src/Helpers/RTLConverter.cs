/*
 * Converts a FlowDirection value into a bool that is true for right-to-left. For MatchParent, it
 * walks up the parent chain of the element passed as the converter parameter. It reads each
 * ancestor's FlowDirection by reflection and answers from the first ancestor whose direction is
 * explicit.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CaltaNia.Helpers
{
    class RTLConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string fd = value?.ToString();

            if (fd == "MatchParent")
            {
                // With no parameter, or a parameter that is not an Element, parent is null and the
                // loop is skipped.
                Element parent = (parameter as Element)?.Parent;
                while (parent != null)
                {
                    string prevFd = parent.GetType()?.GetProperty("FlowDirection")?.GetValue(parent, null)?.ToString();
                    if (prevFd == null)
                    {
                        // An ancestor without a readable FlowDirection stops the walk, and the
                        // final comparison then gives false because fd is still MatchParent.
                        break;
                    }

                    if (prevFd == "MatchParent")
                    {
                        parent = parent.Parent;
                    }
                    else
                    {
                        return prevFd == "RightToLeft";
                    }
                }
            }

            return fd == "RightToLeft";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return false;
        }
    }
}
