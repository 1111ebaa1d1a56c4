// Stand-in for Xamarin.Forms.GoogleMaps.Bindings' InfoWindowClickedToCommandBehavior: runs Command with the InfoWindowClickedEventArgs of the map it is attached to.
namespace Xamarin.Forms.GoogleMaps.Bindings
{
    public sealed class InfoWindowClickedToCommandBehavior : MapEventToCommandBehavior
    {
        protected override void OnAttachedTo(Map bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.InfoWindowClicked += OnInfoWindowClicked;
        }

        protected override void OnDetachingFrom(Map bindable)
        {
            bindable.InfoWindowClicked -= OnInfoWindowClicked;
            base.OnDetachingFrom(bindable);
        }

        private void OnInfoWindowClicked(object sender, InfoWindowClickedEventArgs e) => Run(e);
    }
}
