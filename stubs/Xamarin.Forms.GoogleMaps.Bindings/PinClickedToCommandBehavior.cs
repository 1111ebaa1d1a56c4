// Stand-in for Xamarin.Forms.GoogleMaps.Bindings' PinClickedToCommandBehavior: runs Command with the PinClickedEventArgs of the map it is attached to.
using System.Windows.Input;

namespace Xamarin.Forms.GoogleMaps.Bindings
{
    public sealed class PinClickedToCommandBehavior : Behavior<Map>
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(PinClickedToCommandBehavior), null);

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
            map.PinClicked += OnPinClicked;
            BindingContext = map.BindingContext;
        }

        protected override void OnDetachingFrom(Map bindable)
        {
            map.PinClicked -= OnPinClicked;
            map.BindingContextChanged -= OnMapBindingContextChanged;
            map = null;
            BindingContext = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnMapBindingContextChanged(object sender, System.EventArgs e)
        {
            BindingContext = map.BindingContext;
        }

        private void OnPinClicked(object sender, PinClickedEventArgs e)
        {
            if (Command != null && Command.CanExecute(e))
            {
                Command.Execute(e);
            }
        }
    }
}
