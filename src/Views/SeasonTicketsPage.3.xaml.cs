using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using CaltaNia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Svg;

#pragma warning disable 1591

namespace CaltaNia.Views
{
    public partial class SeasonTicketsPage : ContentView
    {
        private DataTemplate CreateHelperSubscriptionTemplate()
        {
            // Each ticket item gets its own Grid holding the item picture and, above it, the
            // "used" mark.
            return new DataTemplate(() =>
            {
                var grid = new Grid();

                var itemImage = new SvgCachedImage
                {
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 23d
                };
                Grid.SetRow(itemImage, 0);
                itemImage.SetBinding(CachedImage.SourceProperty,
                    new Binding(nameof(HelperSubscription.ImgBase64), BindingMode.OneWay));

                // The trigger compares against the string "True" rather than a bool. When IsUsed
                // is true, the picture fades to opacity 0.1; when it turns false, the trigger
                // restores the opacity.
                var usedTrigger = new DataTrigger(typeof(SvgCachedImage))
                {
                    Binding = new Binding(nameof(HelperSubscription.IsUsed), BindingMode.OneWay),
                    Value = "True"
                };
                usedTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.OpacityProperty,
                    Value = 0.1
                });
                itemImage.Triggers.Add(usedTrigger);
                // The mark is added after the picture, so it is drawn on top of it in the same
                // row.
                grid.Children.Add(itemImage);

                var usedMarkSource = new SvgImageSource();
                usedMarkSource.SetValue(SvgImageSource.SourceProperty, "Resources.Image.UsedItem.svg");

                var usedMark = new Image
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Source = usedMarkSource
                };
                Grid.SetRow(usedMark, 0);
                // The mark is shown only while IsUsed is true, so unused items show just the
                // picture.
                usedMark.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding(nameof(HelperSubscription.IsUsed), BindingMode.OneWay));
                grid.Children.Add(usedMark);

                return grid;
            });
        }
    }
}
