/*
 * Toggle switch made of a grey rounded track that holds a white circular knob. A tap on either
 * view flips IsToggled. The property-changed callback then tweens the track color and slides the
 * knob right for on, or back left for off. The callback finds the knob through the view tree that
 * the constructor sets up.
 */
using System.Threading.Tasks;
using Xamanimation;
using Xamarin.Forms;

namespace CaltaNia.Controls
{
    public class CustomSwitch : ContentView
    {
        /// <summary>Identifies the <see cref="P:CaltaNia.Controls.CustomSwitch.IsToggled" /> bindable property.</summary>
        public static readonly BindableProperty IsToggledProperty =
            BindableProperty.Create(
                propertyName: nameof(IsToggled),
                returnType: typeof(bool),
                declaringType: typeof(CustomSwitch),
                defaultValue: false,
                defaultBindingMode: BindingMode.TwoWay, propertyChanged: ToggledChanged);

        /// <summary>
        /// Binds two-way by default, so a bound source follows taps. Every change, whether from a
        /// tap or a binding, runs ToggledChanged.
        /// </summary>
        public bool IsToggled
        {
            get => (bool)this.GetValue(CustomSwitch.IsToggledProperty);
            set => this.SetValue(CustomSwitch.IsToggledProperty, value);
        }

        /// <summary>
        /// Track is 40 by 24 and grey while off. Its CornerRadius of 22 is set again after each
        /// animation.
        /// </summary>
        public SfBorder Container = new SfBorder()
        {
            BackgroundColor = Color.FromHex("#C4C4C4"),
            WidthRequest = 40,
            VerticalOptions = LayoutOptions.Center,
            HeightRequest = 24,
            CornerRadius = 22,
            BorderWidth = 0,
        };
        public SfBorder Circle = new SfBorder()
        {
            WidthRequest = 20,
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center,
            HeightRequest = 20,
            Margin = new Thickness(0.5),
            CornerRadius = new Thickness(10),
            BackgroundColor = Color.White,
            BorderWidth = 0,
        };

        private static async void ToggledChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // Reaches the knob as the first child of the switch's first child, which is Circle
            // inside Container given the constructor's setup.
            SfBorder circle = ((bindable as CustomSwitch)?.Children[0] as SfBorder)?.Children[0] as SfBorder;

            if ((bindable as CustomSwitch).IsToggled)
            {
                // Runs the green color change and the 18-unit slide together. WhenAny resumes when
                // the first of the two tasks completes, not when both animations end.
                await Task.WhenAny<bool>((circle.Parent as SfBorder).Animate(new ColorAnimation
                {
                    ToColor = Color.FromHex("#91D204"),
                    Duration = "750",
                }), circle.Animate(new TranslateToAnimation()
                {
                    Duration = "750",
                    Easing = EasingType.CubicInOut,
                    Target = circle,
                    TranslateX = 18,
                }));
                (circle.Parent as SfBorder).CornerRadius = 22;
            }
            else
            {
                // Reverse case: tweens back to the off grey and slides the knob to an offset of 1,
                // near its start.
                await Task.WhenAny<bool>((circle.Parent as SfBorder).Animate(new ColorAnimation
                {
                    ToColor = Color.FromHex("#C4C4C4"),
                    Duration = "750",
                }), circle.Animate(new TranslateToAnimation()
                {
                    Duration = "750",
                    Easing = EasingType.CubicInOut,
                    Target = circle,
                    TranslateX = 1,
                }));
                (circle.Parent as SfBorder).CornerRadius = 22;
            }
        }

        public CustomSwitch()
        {
            Container.Content = Circle;
            Circle.GestureRecognizers.Add(new TapGestureRecognizer(TappedCallback));
            Container.GestureRecognizers.Add(new TapGestureRecognizer(TappedCallback));
            Content = Container;
        }
        private async void TappedCallback(Xamarin.Forms.View arg1, object arg2)
        {
            // Flips the value; the setter raises ToggledChanged, which plays the matching
            // animation.
            this.IsToggled = IsToggled ? false : true;
        }
    }
}
