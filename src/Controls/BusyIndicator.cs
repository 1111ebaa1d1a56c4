using System;
using System.ComponentModel;
using CaltaNia.Enum;
using CaltaNia.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Internals;


namespace CaltaNia.Controls
{
    /// <summary>
    /// Declares the bindable properties for a themed busy indicator; it renders nothing itself, so
    /// how these values are drawn is left to whatever presents this view.
    /// </summary>
    [DesignTimeVisible(true)]
    [Preserve(AllMembers = true)]
    public class BusyIndicator: View, IParentThemeElement, IThemeElement
    {

        /// <summary>
        /// Identifies the <see cref="AnimationType"/> dependency property.
        /// </summary>
        public static readonly BindableProperty AnimationTypeProperty =
            BindableProperty.Create(
                nameof(AnimationType),
                typeof(AnimationTypes),
                typeof(BusyIndicator),
                AnimationTypes.Ball);

        /// <summary>
        /// Identifies the <see cref="TextColor"/> dependency property.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(
                nameof(TextColor),
                typeof(Color),
                typeof(BusyIndicator),
                Color.FromRgb(62, 101, 254),
                BindingMode.Default);

        /// <summary>
        /// Identifies the <see cref="TextSize"/> dependency property.
        /// </summary>
        public static readonly BindableProperty TextSizeProperty =
            BindableProperty.Create(
                nameof(TextSize),
                typeof(float),
                typeof(BusyIndicator),
                14f,
                BindingMode.Default);

        /// <summary>
        /// Identifies the <see cref="ViewBoxWidth"/> dependency property
        /// </summary>
        public static readonly BindableProperty ViewBoxWidthProperty =
            BindableProperty.Create(
                nameof(ViewBoxWidth),
                typeof(int),
                typeof(BusyIndicator),
                50);

        /// <summary>
        /// Identifies the <see cref="ViewBoxHeight"/> dependency property.
        /// </summary>
        public static readonly BindableProperty ViewBoxHeightProperty =
            BindableProperty.Create(
                nameof(ViewBoxHeight),
                typeof(int),
                typeof(BusyIndicator),
                50);

        /// <summary>
        /// Identifies the <see cref="Duration"/> dependency property.
        /// </summary>
        public static readonly BindableProperty DurationProperty =
            BindableProperty.Create(
                nameof(Duration),
                typeof(float),
                typeof(BusyIndicator),
                1f);

        /// <summary>
        /// Identifies the <see cref="Title"/> dependency property.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(
                nameof(Title),
                typeof(string),
                typeof(BusyIndicator),
                string.Empty);

        /// <summary>
        /// Identifies the <see cref="IsBusy"/> dependency property.
        /// </summary>
        public static readonly BindableProperty IsBusyProperty =
            BindableProperty.Create(
                nameof(IsBusy),
                typeof(bool),
                typeof(BusyIndicator),
                true);

        /// <summary>
        /// Identifies the <see cref="EnableAnimation"/> dependency property.
        /// </summary>
        public static readonly BindableProperty EnableAnimationProperty =
            BindableProperty.Create(
                nameof(EnableAnimation),
                typeof(bool),
                typeof(BusyIndicator),
                true);

        /// <summary>
        /// Identifies the <see cref="TitlePlacement"/> dependency property.
        /// </summary>
        public static readonly BindableProperty TitlePlacementProperty =
            BindableProperty.Create(
                nameof(TitlePlacement),
                typeof(TitlePlacement),
                typeof(BusyIndicator),
                TitlePlacement.Bottom);

        /// <summary>
        /// Identifies the <see cref="FontAttributes"/> dependency property.
        /// </summary>
        public static readonly BindableProperty FontAttributesProperty =
            BindableProperty.Create(
                nameof(FontAttributes),
                typeof(FontAttributes),
                typeof(BusyIndicator),
                FontAttributes.None);

        /// <summary>
        /// Identifies the <see cref="FontFamily"/> dependency property.
        /// </summary>
        public static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create(
                nameof(FontFamily),
                typeof(string),
                typeof(BusyIndicator),
                string.Empty);


        /// <summary>
        /// Initializes an instance of the <see cref="BusyIndicator"/> class.
        /// </summary>
        public BusyIndicator()
        {
            // Registers this control with the theme system under the "BusyIndicatorTheme" key
            // before any local values are set, so values assigned afterwards take precedence over
            // theme styles.
            ThemeElement.InitializeThemeResources(this, "BusyIndicatorTheme");

            // Set default height and width request
            HeightRequest = 150;
            // A default 150 by 150 request gives the indicator a usable size when no layout
            // constraint is supplied; callers can still override either value.
            WidthRequest = 150;
        }

        /// <summary>
        /// Sets of gets <see cref="AnimationType"/> property.
        /// </summary>
        /// <value>
        /// A <see cref="AnimationTypes"/> value. It represents animation type
        /// </value>
        /// <remarks>
        /// The <see cref="AnimationTypes"/> property determines type of animation.
        /// The default value is <see cref="AnimationTypes.Ball"/>.
        /// </remarks>
        public AnimationTypes AnimationType
        {
            // Bindable-property accessor; the unchecked cast holds because the property was
            // created with typeof(AnimationTypes).
            get => (AnimationTypes)GetValue(AnimationTypeProperty);
            set => SetValue(AnimationTypeProperty, value);
        }

        /// <summary>
        /// Sets of gets <see cref="TextColor"/> property.
        /// </summary>
        /// <value>
        /// A <see cref="Color"/> value. It represents the color of the text.
        /// </value>
        /// <remarks>
        /// The <see cref="TextColor"/> property determines the color to apply for the text.
        /// The default value is <see cref="Color.FromHex"/>("#3E65FE").
        /// </remarks>
        public Color TextColor
        {
            // The default colour is RGB 62, 101, 254, which is the same value as hex "#3E65FE" in
            // the remarks above.
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        /// <summary>
        /// Sets of gets <see cref="TextSize"/> property.
        /// </summary>
        /// <value>
        /// A float value. It represents the font size to apply for the text.
        /// </value>
        /// <remarks>
        /// The <see cref="TextSize"/> property determines the font size to apply for the text.
        /// The default value is 14.
        /// </remarks>
        public float TextSize
        {
            // Stored as float, so a binding must supply a float; a double such as 14.0 would not
            // pass the property's type check.
            get => (float)GetValue(TextSizeProperty);
            set => SetValue(TextSizeProperty, value);
        }

        /// <summary>
        /// Sets of gets <see cref="ViewBoxWidth"/> property.
        /// </summary>
        /// <value>
        /// An integer value. It represents the view box width of the control.
        /// </value>
        /// <remarks>
        /// The <see cref="ViewBoxWidth"/> property determines the view box width of the control.
        /// The default value is 50.
        /// </remarks>
        public int ViewBoxWidth
        {
            // Width of the drawing area the animation is laid out in, separate from WidthRequest;
            // it defaults to 50 against a 150 request.
            get => (int)GetValue(ViewBoxWidthProperty);
            set => SetValue(ViewBoxWidthProperty, value);
        }

        /// <summary>
        /// Sets of gets <see cref="ViewBoxHeight"/> property.
        /// </summary>
        /// <value>
        /// An integer value. It represents the view box height of the control.
        /// </value>
        /// <remarks>
        /// The <see cref="ViewBoxHeight"/> property determines the view box height of the control.
        /// The default value is 50.
        /// </remarks>
        public int ViewBoxHeight
        {
            // Height of the drawing area, separate from HeightRequest; it defaults to 50.
            get => (int)GetValue(ViewBoxHeightProperty);
            set => SetValue(ViewBoxHeightProperty, value);
        }

        /// <summary>
        /// Sets of gets <see cref="Duration"/> property.
        /// </summary>
        /// <value>
        /// A float value. It represents duration (in seconds) of the control animation.
        /// </value>
        /// <remarks>
        /// The <see cref="Duration"/> property determines duration (in seconds) of the control animation.
        /// The default value is 1.
        /// </remarks>
        public float Duration
        {
            // Given in seconds, so the default of 1 means one second per animation cycle.
            get => (float)GetValue(DurationProperty);
            set => SetValue(DurationProperty, value);
        }

        /// <summary>
        /// Sets of gets <see cref="Title"/> property.
        /// </summary>
        /// <value>
        /// A string value. It represents the text of the control.
        /// </value>
        /// <remarks>
        /// The <see cref="Title"/> property determines the text of the control.
        /// The default value is an empty string.
        /// </remarks>
        public string Title
        {
            // Empty by default, so no caption text is shown unless one is set.
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>
        /// Sets of gets <see cref="IsBusy"/> property.
        /// </summary>
        /// <value>
        /// A boolean value. It represents whether the control's animation is enabled.
        /// </value>
        /// <remarks>
        /// The <see cref="IsBusy"/> property determines whether the control's animation is enabled.
        /// The default value is True.
        /// </remarks>
        public bool IsBusy
        {
            // Defaults to true, so a newly created indicator reports busy until it is set to
            // false.
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        /// <summary>
        /// Sets of gets <see cref="EnableAnimation"/> property.
        /// </summary>
        /// <value>
        /// An boolean value. It represents the state to indicate whether to enable animation or not.
        /// </value>
        /// <remarks>
        /// The <see cref="EnableAnimation"/> property determines the state whether to enable animation or not.
        /// The default value is true.
        /// </remarks>
        public bool EnableAnimation
        {
            // Independent of IsBusy; both default to true.
            get => (bool)GetValue(EnableAnimationProperty);
            set => SetValue(EnableAnimationProperty, value);
        }

        /// <summary>
        /// Sets of gets <see cref="TitlePlacement"/> property.
        /// </summary>
        /// <value>
        /// A <see cref="TitlePlacement"/> value. It represents the placement of the title of the control.
        /// </value>
        /// <remarks>
        /// The <see cref="TitlePlacement"/> property determines the placement of the title of the control.
        /// The default value is <see cref="TitlePlacement.Bottom"/>.
        /// </remarks>
        public TitlePlacement TitlePlacement
        {
            // Controls where the Title sits relative to the animation; it defaults to Bottom.
            get => (TitlePlacement)GetValue(TitlePlacementProperty);
            set => SetValue(TitlePlacementProperty, value);
        }

        /// <summary>
        /// Sets of gets <see cref="FontAttributes"/> property.
        /// </summary>
        /// <value>
        /// A <see cref="FontAttributes"/> value. It represents the font attribute to apply for the text.
        /// </value>
        /// <remarks>
        /// The <see cref="FontAttributes"/> property determines the font attribute to apply for the text.
        /// The default value is <see cref="Xamarin.Forms.FontAttributes.None"/>.
        /// </remarks>
        public FontAttributes FontAttributes
        {
            // Applied to the Title text; None gives regular weight.
            get => (FontAttributes)GetValue(FontAttributesProperty);
            set => SetValue(FontAttributesProperty, value);
        }

        /// <summary>
        /// Sets of gets <see cref="FontFamily"/> property.
        /// </summary>
        /// <value>
        /// A string value. It represents the font family to apply for the text.
        /// </value>
        /// <remarks>
        /// The <see cref="FontFamily"/> property determines the font family to apply for the text.
        /// The default value is an empty string.
        /// </remarks>
        public string FontFamily
        {
            // An empty string leaves the text in the platform's default font.
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        /// <inheritdoc/>
        ResourceDictionary IParentThemeElement.GetThemeDictionary() => new BusyIndicatorStyles();

        /// <inheritdoc/>
        void IThemeElement.OnControlThemeChanged(string oldTheme, string newTheme)
        {
        }

        /// <inheritdoc/>
        void IThemeElement.OnCommonThemeChanged(string oldTheme, string newTheme)
        {
        }

        /// <inheritdoc/>
        [Obsolete("OnSizeRequest is marked as obsolete")]
        protected override SizeRequest OnSizeRequest(double widthConstraint, double heightConstraint)
        {
            // An unbounded or undefined constraint, such as inside a StackLayout or ScrollView,
            // cannot be returned as a size, so the base request (driven by the 150 defaults) is
            // used instead.
            if (double.IsNaN(widthConstraint) ||
                double.IsNaN(heightConstraint) ||
                double.IsInfinity(widthConstraint) ||
                double.IsInfinity(heightConstraint))
            {
                // Only the request part of the base result is kept; its minimum is dropped.
                var baseRequest = base.OnSizeRequest(widthConstraint, heightConstraint);

                widthConstraint = baseRequest.Request.Width;
                heightConstraint = baseRequest.Request.Height;
            }

            // A finite constraint is taken in full, so the indicator fills all the space it is
            // offered, for example 320 by 480, instead of its 150 by 150 request.
            return new SizeRequest(new Size(widthConstraint, heightConstraint));
        }
    }
}
