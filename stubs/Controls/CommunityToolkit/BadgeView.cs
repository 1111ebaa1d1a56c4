// Stand-in for Xamarin.CommunityToolkit's BadgeView: holds the badge text over its content.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class BadgeView : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(BadgeView), null);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}
