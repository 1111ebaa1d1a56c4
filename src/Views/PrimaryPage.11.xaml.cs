using System.Timers;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Svg;
using Device = Xamarin.Forms.Device;
using SvgCachedImage = FFImageLoading.Svg.Forms.SvgCachedImage;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.Effects;

namespace CaltaNia.Views
{
    public partial class PrimaryPage : ContentView
    {
        private static object LoadCheckedElementTemplate()
        {
            var grid = CreateElementGrid();

            // The value "True" is compared against the bound IsMore6 value; when the binding no
            // longer matches, the setters revert, restoring the five-unit right margin.
            var moreThanSixTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("IsMore6"),
                Value = "True"
            };
            // Drops the right margin so the percentage bases of all items can fill the row without
            // the per-item gaps pushing the total past its width.
            moreThanSixTrigger.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0) });
            // Only takes effect when this grid sits directly in a FlexLayout; the bound value must
            // be a FlexBasis, e.g. a relative share of the row width.
            moreThanSixTrigger.Setters.Add(new Setter { Property = FlexLayout.BasisProperty, Value = new Binding("Persent") });
            grid.Triggers.Add(moreThanSixTrigger);

            var icon = CreateElementIcon();
            Grid.SetColumn(icon, 0);
            grid.Children.Add(icon);

            var checkedSource = new SvgImageSource();
            checkedSource.SetValue(SvgImageSource.SourceProperty, "Resources.Image.CheckedElement.svg");

            var checkMark = new Image
            {
                HeightRequest = 14,
                WidthRequest = 14
            };
            Grid.SetRow(checkMark, 1);
            checkMark.SetValue(Image.SourceProperty, checkedSource);
            grid.Children.Add(checkMark);

            return grid;
        }

        private static object LoadElementTemplate()
        {
            var grid = CreateElementGrid();

            var moreThanSixTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("IsMore6"),
                Value = "True"
            };
            // Unlike the checked template, the margin is kept here, so each item keeps its
            // five-unit gap alongside the bound basis.
            moreThanSixTrigger.Setters.Add(new Setter { Property = FlexLayout.BasisProperty, Value = new Binding("Persent") });
            grid.Triggers.Add(moreThanSixTrigger);

            var icon = CreateElementIcon();
            Grid.SetRow(icon, 0);
            grid.Children.Add(icon);

            var checkMark = new Image
            {
                HeightRequest = 14,
                WidthRequest = 14
            };
            Grid.SetRow(checkMark, 1);
            // Has no source, so it stays empty while still reserving the 14-unit row, keeping the
            // icon at the same height as in checked items.
            grid.Children.Add(checkMark);

            return grid;
        }

        private static Grid CreateElementGrid()
        {
            var grid = new Grid
            {
                Margin = new Thickness(0, 0, 5, 0),
                HeightRequest = 70,
                RowSpacing = 5
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            // Fixed at 14 to match the check mark size; the star row takes the rest: 70 minus 14
            // minus 5 spacing leaves 51 for the icon.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(14) });
            return grid;
        }

        private static SvgCachedImage CreateElementIcon()
        {
            var icon = new SvgCachedImage
            {
                HeightRequest = 35
            };
            // Each template calls this for a new icon, so no icon instance is shared between
            // items.
            icon.SetBinding(VisualElement.OpacityProperty, new Binding("Opacity"));
            icon.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding("ImgSource"));
            return icon;
        }
    }
}
