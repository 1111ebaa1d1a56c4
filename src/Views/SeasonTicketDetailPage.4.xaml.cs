using CaltaNia.Controls;
using Xamarin.Forms;

namespace CaltaNia.Views
{
    public partial class SeasonTicketDetailPage : ContentPage
    {
        private View CreateSubscriptionQuantityView()
        {
            var card = new SfBorder
            {
                BackgroundColor = Color.White,
                BorderWidth = 0d,
                CornerRadius = new Thickness(12d),
                HasShadow = true,
                Padding = new Thickness(15d, 10d),
                ShadowColor = (Color)FindResource("Gray-400")
            };

            var cardLayout = new StackLayout();

            // The 10 height matches the HeightRequest of both parts.
            var quantityBar = new Grid
            {
                HeightRequest = 10d,
                Margin = new Thickness(50d, 10d, 50d, 0d)
            };

            // Column 0 holds the green part and column 1 the grey part, so the children must use
            // these indices. Both widths come from the same converter, so the two parts keep a
            // consistent scale.
            var availableColumn = new ColumnDefinition();
            // String paths resolve against the BindingContext the page passes down, so these
            // property names must match that object.
            availableColumn.SetBinding(
                ColumnDefinition.WidthProperty,
                "AvailableQuantity",
                converter: (IValueConverter)FindResource("ColumnHeightConverter"));
            quantityBar.ColumnDefinitions.Add(availableColumn);

            var usedColumn = new ColumnDefinition();
            usedColumn.SetBinding(
                ColumnDefinition.WidthProperty,
                "AvailableQuantityWithoutProductAmount",
                converter: (IValueConverter)FindResource("ColumnHeightConverter"));
            quantityBar.ColumnDefinitions.Add(usedColumn);

            // Only the left corners are rounded here and only the right corners on the grey part,
            // so together they draw one rounded bar.
            var availablePart = new SfBorder
            {
                BackgroundColor = (Color)FindResource("Green"),
                BorderWidth = 0d,
                CornerRadius = new Thickness(12d, 0d, 0d, 12d),
                HeightRequest = 10d
            };
            Grid.SetColumn(availablePart, 0);
            quantityBar.Children.Add(availablePart);

            var usedPart = new SfBorder
            {
                BackgroundColor = (Color)FindResource("Gray-700"),
                BorderWidth = 0d,
                CornerRadius = new Thickness(0d, 12d, 12d, 0d),
                HeightRequest = 10d
            };
            Grid.SetColumn(usedPart, 1);
            quantityBar.Children.Add(usedPart);

            cardLayout.Children.Add(quantityBar);

            var captionLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0d, 10d),
                Orientation = StackOrientation.Horizontal
            };

            var availableLabel = new Label
            {
                FontSize = 18d
            };
            availableLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Medium");
            // The caption is split across two labels: this format ends at "из" and the total label
            // adds the leading space before its number.
            availableLabel.SetBinding(Label.TextProperty, "AvailableQuantity", stringFormat: "Осталось: {0} из");
            availableLabel.TextColor = (Color)FindResource("Gray-700");
            captionLayout.Children.Add(availableLabel);

            var totalLabel = new Label
            {
                FontSize = 18d
            };
            totalLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Medium");
            totalLabel.SetBinding(Label.TextProperty, "ProductAmount", stringFormat: " {0}");
            totalLabel.TextColor = (Color)FindResource("Gray-700");
            captionLayout.Children.Add(totalLabel);

            cardLayout.Children.Add(captionLayout);

            card.Content = cardLayout;
            return card;
        }

        /// <summary>
        /// Looks up the page's own resources first, then the application's, so a page-level key
        /// overrides an app-wide one. A key missing from both throws KeyNotFoundException from the
        /// application dictionary indexer.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }
    }
}
