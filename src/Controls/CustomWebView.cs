/*
 * Subclasses the Xamarin.Forms WebView and adds no behavior of its own.
 */
namespace CaltaNia.Controls
{
    public class CustomWebView : Xamarin.Forms.WebView
    {
        public CustomWebView() { }
    }
}
