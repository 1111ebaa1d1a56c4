using CaltaNia.Controls;
using CaltaNia.Models;
using Xamarin.Forms;

namespace CaltaNia.Views
{
    public partial class SeasonTicketsPage : ContentView
    {
        /// <summary>
        /// Builds the per-pass template: a two-column progress bar whose column widths come from
        /// bound quantities, then a centred "remaining of total" caption. Each element binds
        /// against the pass in its BindingContext.
        /// </summary>
        private object LoadSubscriptionTemplate()
        {
            StackLayout root = new StackLayout();

            Grid progressGrid = new Grid
            {
                HeightRequest = 10d,
                Margin = new Thickness(50d, 30d, 50d, 0d)
            };

            ColumnDefinition availableColumn = new ColumnDefinition();
            availableColumn.SetBinding(ColumnDefinition.WidthProperty, new Binding(nameof(Subscription.AvailableQuantity), BindingMode.OneWay, (IValueConverter)FindStaticResource("ColumnHeightConverter")));
            progressGrid.ColumnDefinitions.Add(availableColumn);

            ColumnDefinition usedColumn = new ColumnDefinition();
            // The second column is bound by string rather than nameof, so a rename of that
            // property leaves the column silently unbound.
            usedColumn.SetBinding(ColumnDefinition.WidthProperty, new Binding("AvailableQuantityWithoutProductAmount", BindingMode.OneWay, (IValueConverter)FindStaticResource("ColumnHeightConverter")));
            progressGrid.ColumnDefinitions.Add(usedColumn);

            SfBorder availableBorder = new SfBorder();
            availableBorder.BackgroundColor = (Color)FindStaticResource("Green");
            availableBorder.SetValue(SfBorder.BorderWidthProperty, 0d);
            // Only the outer corners are rounded (left here, right on the used segment), so the
            // two segments read as one continuous bar.
            availableBorder.SetValue(SfBorder.CornerRadiusProperty, new Thickness(12d, 0d, 0d, 12d));
            availableBorder.SetValue(Grid.ColumnProperty, 0);
            // The height is repeated on each border so the coloured segments fill the 10-unit row
            // of the grid.
            availableBorder.SetValue(VisualElement.HeightRequestProperty, 10d);
            progressGrid.Children.Add(availableBorder);

            SfBorder usedBorder = new SfBorder();
            usedBorder.BackgroundColor = (Color)FindStaticResource("Gray-700");
            usedBorder.SetValue(SfBorder.BorderWidthProperty, 0d);
            usedBorder.SetValue(SfBorder.CornerRadiusProperty, new Thickness(0d, 12d, 12d, 0d));
            usedBorder.SetValue(Grid.ColumnProperty, 1);
            usedBorder.SetValue(VisualElement.HeightRequestProperty, 10d);
            progressGrid.Children.Add(usedBorder);

            root.Children.Add(progressGrid);

            StackLayout captionLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0d, 10d),
                Orientation = StackOrientation.Horizontal
            };

            Label remainingLabel = new Label();
            remainingLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Medium");
            remainingLabel.FontSize = 18d;
            // The caption is split over two labels, each with its own StringFormat, because one
            // binding can format only one value.
            remainingLabel.SetBinding(Label.TextProperty, new Binding(nameof(Subscription.AvailableQuantity), BindingMode.OneWay, null, null, "Осталось: {0} из"));
            remainingLabel.TextColor = (Color)FindStaticResource("Gray-700");
            captionLayout.Children.Add(remainingLabel);

            Label totalLabel = new Label();
            totalLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Medium");
            totalLabel.FontSize = 18d;
            totalLabel.SetBinding(Label.TextProperty, new Binding(nameof(Subscription.ProductAmount), BindingMode.OneWay, null, null, " {0}"));
            totalLabel.TextColor = (Color)FindStaticResource("Gray-700");
            captionLayout.Children.Add(totalLabel);

            root.Children.Add(captionLayout);
            return root;
        }

        /// <summary>
        /// The view's own resources are checked first; otherwise the key must exist in the
        /// application resources, or the indexer throws.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
