/*
 * Declares the values a platform renderer reads to draw a bordered, rounded panel with an optional
 * shadow around its content; this class draws nothing itself. Border colour, width, corner radius,
 * shadow switch and shadow colour are bindable, while the shadow sizes and offsets are plain
 * properties.
 */
using Xamarin.Forms;

namespace CaltaNia.Controls
{
    /// <summary>
    /// Panel with a border, rounded corners and a shadow; the platform draws them from these values.
    /// </summary>
    public class SfBorder : ContentView
    {
        /// <summary>
        /// Defaults give a black border one unit wide, square corners, no shadow and a gray shadow
        /// colour.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(SfBorder), Color.Black);

        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(SfBorder), 1d);

        /// <summary>
        /// A Thickness rather than a single number, so the four corners can each take their own
        /// radius; the default is zero for all of them.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(Thickness), typeof(SfBorder), default(Thickness));

        public static readonly BindableProperty HasShadowProperty =
            BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(SfBorder), false);

        public static readonly BindableProperty ShadowColorProperty =
            BindableProperty.Create(nameof(ShadowColor), typeof(Color), typeof(SfBorder), Color.Gray);

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public double BorderWidth
        {
            get => (double)GetValue(BorderWidthProperty);
            set => SetValue(BorderWidthProperty, value);
        }

        public Thickness CornerRadius
        {
            get => (Thickness)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public bool HasShadow
        {
            get => (bool)GetValue(HasShadowProperty);
            set => SetValue(HasShadowProperty, value);
        }

        public Color ShadowColor
        {
            get => (Color)GetValue(ShadowColorProperty);
            set => SetValue(ShadowColorProperty, value);
        }

        /// <summary>
        /// These are not bindable, so they raise no change notification and cannot be bound; each
        /// defaults to 0 until set in code or XAML.
        /// </summary>
        public float LeftShadowWidth { get; set; }
        public float RightShadowWidth { get; set; }
        public float TopShadowHeight { get; set; }
        public float ShadowOffset { get; set; }
        public float ShadowX { get; set; }
        public float ShadowY { get; set; }
    }
}
