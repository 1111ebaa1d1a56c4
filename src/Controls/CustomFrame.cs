/*
 * Adds nothing to PancakeView and gives the app a distinct frame type.
 */
using Xamarin.Forms;

namespace CaltaNia.Controls
{
    public class CustomFrame : Xamarin.Forms.PancakeView.PancakeView
    {
        public CustomFrame()
        {
        }
    }
}
