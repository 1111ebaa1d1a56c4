// Stand-in for RedCorners.Forms' SideBar: a panel showing its Body; the side and swipe settings are only kept.
using Xamarin.Forms;

namespace RedCorners.Forms
{
    public class SideBar : ContentView
    {
        public static readonly BindableProperty BodyProperty =
            BindableProperty.Create("Body", typeof(View), typeof(SideBar), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SideBar)bindable).Content = (View)newValue);

        public static readonly BindableProperty SideProperty =
            BindableProperty.Create("Side", typeof(SideBarSides), typeof(SideBar), SideBarSides.Bottom);

        public static readonly BindableProperty IsFullSizeProperty =
            BindableProperty.Create("IsFullSize", typeof(bool), typeof(SideBar), false);

        public static readonly BindableProperty IsSwipeEnabledProperty =
            BindableProperty.Create("IsSwipeEnabled", typeof(bool), typeof(SideBar), true);
    }
}
