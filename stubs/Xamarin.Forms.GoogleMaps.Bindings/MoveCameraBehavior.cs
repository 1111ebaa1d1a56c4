// Stand-in for Xamarin.Forms.GoogleMaps.Bindings' MoveCameraBehavior: binds a MoveCameraRequest to the map it is attached to.
namespace Xamarin.Forms.GoogleMaps.Bindings
{
    public sealed class MoveCameraBehavior : Behavior<Map>
    {
        public static readonly BindableProperty RequestProperty =
            BindableProperty.Create(nameof(Request), typeof(MoveCameraRequest), typeof(MoveCameraBehavior), null,
                propertyChanged: OnRequestChanged);

        private Map map;

        public MoveCameraRequest Request
        {
            get { return (MoveCameraRequest)GetValue(RequestProperty); }
            set { SetValue(RequestProperty, value); }
        }

        protected override void OnAttachedTo(Map bindable)
        {
            base.OnAttachedTo(bindable);
            map = bindable;
            map.BindingContextChanged += OnMapBindingContextChanged;
            BindingContext = map.BindingContext;
            Request?.Bind(map);
        }

        protected override void OnDetachingFrom(Map bindable)
        {
            Request?.Unbind(map);
            map.BindingContextChanged -= OnMapBindingContextChanged;
            map = null;
            BindingContext = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnMapBindingContextChanged(object sender, System.EventArgs e)
        {
            BindingContext = map.BindingContext;
        }

        private static void OnRequestChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (MoveCameraBehavior)bindable;
            if (behavior.map == null)
            {
                return;
            }

            ((MoveCameraRequest)oldValue)?.Unbind(behavior.map);
            ((MoveCameraRequest)newValue)?.Bind(behavior.map);
        }
    }
}
