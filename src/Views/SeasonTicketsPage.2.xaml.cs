using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeasonTicketsPage : ContentView
    {
        public SeasonTicketsPage()
        {
            InitializeComponent();
        }

        private View CreateSubscriptionView()
        {
            var container = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 20, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var helpers = new FlexLayout
            {
                AlignContent = FlexAlignContent.Start,
                Direction = FlexDirection.Row,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                JustifyContent = FlexJustify.SpaceBetween,
                VerticalOptions = LayoutOptions.Start,
                Wrap = FlexWrap.NoWrap
            };
            // HelperList is resolved against the inherited BindingContext and is only read, never
            // written back.
            helpers.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("HelperList", BindingMode.OneWay));
            BindableLayout.SetItemTemplate(helpers, new DataTemplate(CreateHelperSubscriptionView));
            container.Children.Add(helpers);

            var quantity = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 10),
                Orientation = StackOrientation.Horizontal
            };

            var available = new Label { FontSize = 18 };
            available.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Medium");
            // Remaining and total are two labels read as one line: AvailableQuantity 3 and
            // ProductAmount 10 show "Осталось: 3 из" beside " 10".
            available.SetBinding(Label.TextProperty, new Binding("AvailableQuantity", BindingMode.OneWay, stringFormat: "Осталось: {0} из"));
            available.TextColor = GetResourceColor("Gray-700");
            quantity.Children.Add(available);

            var amount = new Label { FontSize = 18 };
            amount.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Medium");
            // The leading space in the format keeps the total apart from "из", because the
            // horizontal stack adds only its own spacing.
            amount.SetBinding(Label.TextProperty, new Binding("ProductAmount", BindingMode.OneWay, stringFormat: " {0}"));
            amount.TextColor = GetResourceColor("Gray-700");
            quantity.Children.Add(amount);

            container.Children.Add(quantity);
            return container;
        }

        /// <summary>
        /// The view's own resources win over the application's. A key absent from both makes the
        /// application indexer throw, and a non-Color value fails the cast.
        /// </summary>
        private Color GetResourceColor(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Color)value;
            return (Color)Application.Current.Resources[key];
        }
    }
}
