// Stand-in for Xamarin.Forms.GoogleMaps.Bindings' MoveCameraBehavior: binds a MoveCameraRequest to the map it is attached to.
namespace Xamarin.Forms.GoogleMaps.Bindings
{
    public sealed class MoveCameraBehavior : MapBehavior
    {
        public static readonly BindableProperty RequestProperty =
            BindableProperty.Create(nameof(Request), typeof(MoveCameraRequest), typeof(MoveCameraBehavior), null,
                propertyChanged: OnRequestChanged);

        public MoveCameraRequest Request
        {
            get { return (MoveCameraRequest)GetValue(RequestProperty); }
            set { SetValue(RequestProperty, value); }
        }

        protected override void OnAttachedTo(Map bindable)
        {
            base.OnAttachedTo(bindable);
            Request?.Bind(bindable);
        }

        protected override void OnDetachingFrom(Map bindable)
        {
            Request?.Unbind(bindable);
            base.OnDetachingFrom(bindable);
        }

        private static void OnRequestChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (MoveCameraBehavior)bindable;
            if (behavior.AttachedMap == null)
            {
                return;
            }

            ((MoveCameraRequest)oldValue)?.Unbind(behavior.AttachedMap);
            ((MoveCameraRequest)newValue)?.Bind(behavior.AttachedMap);
        }
    }
}
