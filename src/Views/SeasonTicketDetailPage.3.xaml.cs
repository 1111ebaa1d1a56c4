using CaltaNia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Svg;
using CachedImage = FFImageLoading.Forms.CachedImage;
using SvgCachedImage = FFImageLoading.Svg.Forms.SvgCachedImage;

namespace CaltaNia.Views
{
    public partial class SeasonTicketDetailPage : ContentPage
    {
        public SeasonTicketDetailPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the cell for one HelperSubscription: its icon, dimmed once used, with a "used"
        /// mark laid over it in the same grid cell.
        /// </summary>
        private static DataTemplate CreateHelperSubscriptionTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();

                var icon = new SvgCachedImage
                {
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 23d
                };
                Grid.SetRow(icon, 0);
                icon.SetBinding(CachedImage.SourceProperty, nameof(HelperSubscription.ImgBase64));

                // Value is the string "True"; when the trigger compares it with the bound bool,
                // the string is converted, so it matches only when IsUsed is true.
                var usedTrigger = new DataTrigger(typeof(SvgCachedImage))
                {
                    Binding = new Binding(nameof(HelperSubscription.IsUsed)),
                    Value = "True"
                };
                usedTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.1 });
                icon.Triggers.Add(usedTrigger);
                grid.Children.Add(icon);

                var usedMark = new Image
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                // Same row as the icon, so the mark is drawn on top of it; being added after the
                // icon keeps it in front.
                Grid.SetRow(usedMark, 0);
                usedMark.SetBinding(VisualElement.IsVisibleProperty, nameof(HelperSubscription.IsUsed));

                var usedSource = new SvgImageSource();
                // Source is set through the bindable property, so the mark loads this embedded SVG
                // resource.
                usedSource.SetValue(SvgImageSource.SourceProperty, "Resources.Image.UsedItem.svg");
                usedMark.Source = usedSource;
                grid.Children.Add(usedMark);

                return grid;
            });
        }
    }
}
