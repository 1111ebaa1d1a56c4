using System.Threading.Tasks;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using CaltaNia.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Svg;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrimaryPage : ContentView, IPagePrimary
    {
        public PrimaryPage()
        {
            InitializeComponent();
        }

        public async Task FadeTOPage()
        {
            
        }

        private DataTemplate CreateUsedItemTemplate()
        {
            // The factory runs once for each list item, so every item gets its own grid, icon,
            // trigger and mark.
            return new DataTemplate(() =>
            {
                var grid = new Grid();

                var icon = new SvgCachedImage
                {
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 23d
                };
                Grid.SetRow(icon, 0);
                icon.SetBinding(CachedImage.SourceProperty, new Binding("ImgBase64"));

                // While IsUsed matches, the icon fades to 0.1 opacity. When it stops matching, the
                // trigger restores the icon's previous opacity.
                var usedTrigger = new DataTrigger(typeof(SvgCachedImage))
                {
                    Binding = new Binding("IsUsed"),
                    Value = "True"
                };
                usedTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.OpacityProperty,
                    Value = 0.1
                });
                icon.Triggers.Add(usedTrigger);
                grid.Children.Add(icon);

                var usedSource = new SvgImageSource();
                usedSource.SetValue(SvgImageSource.SourceProperty, "Resources.Image.UsedItem.svg");

                // This mark shares row 0 with the icon and is added after it, so it is drawn
                // centred on top of the icon.
                var usedMark = new Image
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Source = usedSource
                };
                Grid.SetRow(usedMark, 0);
                // Visibility follows the same IsUsed property as the fade, so the mark appears
                // exactly when the icon dims.
                usedMark.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUsed"));
                grid.Children.Add(usedMark);

                return grid;
            });
        }
    }
}
