// Stand-in for RedCorners.Forms' TitledGroup: the attached properties a TitledContentView reads (its body and its title bar's look).
using Xamarin.Forms;

namespace RedCorners.Forms
{
    public static class TitledGroup
    {
        public static readonly BindableProperty BodyProperty =
            BindableProperty.CreateAttached("Body", typeof(View), typeof(TitledGroup), null);

        public static readonly BindableProperty HasShadowProperty =
            BindableProperty.CreateAttached("HasShadow", typeof(bool), typeof(TitledGroup), false);

        public static readonly BindableProperty IsBackButtonVisibleProperty =
            BindableProperty.CreateAttached("IsBackButtonVisible", typeof(bool?), typeof(TitledGroup), null);

        public static readonly BindableProperty TitleAlignmentProperty =
            BindableProperty.CreateAttached("TitleAlignment", typeof(TitleAlignments), typeof(TitledGroup), TitleAlignments.Center);

        public static readonly BindableProperty TitleColorProperty =
            BindableProperty.CreateAttached("TitleColor", typeof(Color), typeof(TitledGroup), Color.Default);

        public static readonly BindableProperty TitleTextColorProperty =
            BindableProperty.CreateAttached("TitleTextColor", typeof(Color), typeof(TitledGroup), Color.Default);

        public static readonly BindableProperty TitleFontAttributesProperty =
            BindableProperty.CreateAttached("TitleFontAttributes", typeof(FontAttributes), typeof(TitledGroup), FontAttributes.None);

        public static readonly BindableProperty TitleFontFamilyProperty =
            BindableProperty.CreateAttached("TitleFontFamily", typeof(string), typeof(TitledGroup), null);

        public static readonly BindableProperty TitleFontSizeProperty =
            BindableProperty.CreateAttached("TitleFontSize", typeof(double), typeof(TitledGroup), -1d);

        /// <summary>
        /// -1 leaves the title bar its natural height; 0 leaves no title bar.
        /// </summary>
        public static readonly BindableProperty TitleHeightRequestProperty =
            BindableProperty.CreateAttached("TitleHeightRequest", typeof(double), typeof(TitledGroup), -1d);

        public static readonly BindableProperty TitlePaddingProperty =
            BindableProperty.CreateAttached("TitlePadding", typeof(Thickness), typeof(TitledGroup), default(Thickness));

        public static readonly BindableProperty TitlePositionProperty =
            BindableProperty.CreateAttached("TitlePosition", typeof(TitleBarPositions), typeof(TitledGroup), TitleBarPositions.Top);
    }
}
