using CaltaNia.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeasonTicketDetailPage : ContentPage
    {
        public SeasonTicketDetailPage()
        {
            InitializeComponent();
        }

        private DataTemplate CreateSubscriptionTemplate()
        {
            // The factory runs once per item, so each ticket card gets its own controls; the
            // bindings resolve against that item's BindingContext.
            return new DataTemplate(() =>
            {
                // NoWrap keeps all items on one row, so many items get squeezed rather than moved
                // to a second line.
                var helperList = new FlexLayout
                {
                    AlignContent = FlexAlignContent.Start,
                    Direction = FlexDirection.Row,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    JustifyContent = FlexJustify.SpaceBetween,
                    VerticalOptions = LayoutOptions.Start,
                    Wrap = FlexWrap.NoWrap
                };
                helperList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("HelperList"));
                // Each item in HelperList is drawn with the helper template.
                BindableLayout.SetItemTemplate(helperList, CreateHelperSubscriptionTemplate());

                var availableLabel = new Label
                {
                    FontSize = 18,
                    TextColor = (Color)Application.Current.Resources["Gray-700"]
                };
                // A dynamic resource lets the font follow later changes to "Roboto-Medium" in the
                // resources, unlike the colors, which are read once with a cast that throws if the
                // key is missing or not a Color.
                availableLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Medium");
                // The two labels read as one sentence, "Осталось: 5 из 10": this format ends in
                // "из" and the amount label supplies " {0}", so editing either string means
                // checking the other.
                availableLabel.SetBinding(Label.TextProperty, new Binding("AvailableQuantity", stringFormat: "Осталось: {0} из"));

                var amountLabel = new Label
                {
                    FontSize = 18,
                    TextColor = (Color)Application.Current.Resources["Gray-700"]
                };
                amountLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Medium");
                amountLabel.SetBinding(Label.TextProperty, new Binding("ProductAmount", stringFormat: " {0}"));

                var quantityStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 10),
                    Orientation = StackOrientation.Horizontal
                };
                quantityStack.Children.Add(availableLabel);
                quantityStack.Children.Add(amountLabel);

                var contentStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 20, 0, 0),
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                contentStack.Children.Add(helperList);
                contentStack.Children.Add(quantityStack);

                return new SfBorder
                {
                    BackgroundColor = Color.White,
                    BorderWidth = 0,
                    CornerRadius = new Thickness(12),
                    HasShadow = true,
                    Padding = new Thickness(15, 10),
                    ShadowColor = (Color)Application.Current.Resources["Gray-400"],
                    Content = contentStack
                };
            });
        }
    }
}
