// Stand-in for Xamarin.Forms.GoogleMaps.Bindings' PinClickedToCommandBehavior: runs Command with the PinClickedEventArgs of the map it is attached to.
namespace Xamarin.Forms.GoogleMaps.Bindings
{
    public sealed class PinClickedToCommandBehavior : MapEventToCommandBehavior
    {
        protected override void OnAttachedTo(Map bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.PinClicked += OnPinClicked;
        }

        protected override void OnDetachingFrom(Map bindable)
        {
            bindable.PinClicked -= OnPinClicked;
            base.OnDetachingFrom(bindable);
        }

        private void OnPinClicked(object sender, PinClickedEventArgs e) => Run(e);
    }
}
