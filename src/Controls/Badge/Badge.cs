/*
 * A content view whose Text bindable property is copied into its BadgeView child, so setting Text
 * in code or through a one-way binding changes the badge shown.
 */
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace CaltaNia.Controls.Badge
{
    public partial class Badge : ContentView
    {
        public Badge()
        {
            // The Text change handler writes to BadgeView, so the child has to exist before any
            // value reaches Text.
            InitializeComponent();
        }

        #region Text

        public static BindableProperty TextProperty = BindableProperty.Create(
            propertyName: nameof(Text),
            returnType: typeof(string),
            declaringType: typeof(Badge),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: HandleTextPropertyChanged);

        /// <summary>
        /// Called only when Text actually changes, so the default null is never written to
        /// BadgeView on its own.
        /// </summary>
        private static void HandleTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var self = (Badge)bindable;

            // A null value clears the badge text as well.
            self.BadgeView.Text = newValue as string;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        #endregion
    }
}
