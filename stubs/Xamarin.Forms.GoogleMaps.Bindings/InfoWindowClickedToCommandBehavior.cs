// Stand-in for Xamarin.Forms.GoogleMaps.Bindings' InfoWindowClickedToCommandBehavior: runs Command with the InfoWindowClickedEventArgs of the map it is attached to.
using System.Windows.Input;

namespace Xamarin.Forms.GoogleMaps.Bindings
{
    public sealed class InfoWindowClickedToCommandBehavior : Behavior<Map>
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(InfoWindowClickedToCommandBehavior), null);

        private Map map;

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        protected override void OnAttachedTo(Map bindable)
        {
            base.OnAttachedTo(bindable);
            map = bindable;
            map.BindingContextChanged += OnMapBindingContextChanged;
            map.InfoWindowClicked += OnInfoWindowClicked;
            BindingContext = map.BindingContext;
        }

        protected override void OnDetachingFrom(Map bindable)
        {
            map.InfoWindowClicked -= OnInfoWindowClicked;
            map.BindingContextChanged -= OnMapBindingContextChanged;
            map = null;
            BindingContext = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnMapBindingContextChanged(object sender, System.EventArgs e)
        {
            BindingContext = map.BindingContext;
        }

        private void OnInfoWindowClicked(object sender, InfoWindowClickedEventArgs e)
        {
            if (Command != null && Command.CanExecute(e))
            {
                Command.Execute(e);
            }
        }
    }
}
