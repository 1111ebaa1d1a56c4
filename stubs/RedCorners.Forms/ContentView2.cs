// Stand-in for RedCorners.Forms' ContentView2: a ContentView with the title and icons a tab bar shows for it.
using Xamarin.Forms;

namespace RedCorners.Forms
{
    public class ContentView2 : ContentView
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(ContentView2), null);

        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(ContentView2), null);

        public static readonly BindableProperty SelectedIconProperty =
            BindableProperty.Create(nameof(SelectedIcon), typeof(ImageSource), typeof(ContentView2), null);

        public static readonly BindableProperty IsVisibleAsTabProperty =
            BindableProperty.Create(nameof(IsVisibleAsTab), typeof(bool), typeof(ContentView2), true);

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public ImageSource SelectedIcon
        {
            get { return (ImageSource)GetValue(SelectedIconProperty); }
            set { SetValue(SelectedIconProperty, value); }
        }

        public bool IsVisibleAsTab
        {
            get { return (bool)GetValue(IsVisibleAsTabProperty); }
            set { SetValue(IsVisibleAsTabProperty, value); }
        }
    }
}
