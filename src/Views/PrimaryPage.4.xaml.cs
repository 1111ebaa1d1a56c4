using CaltaNia.Controls;
using Xamarin.Forms;

namespace CaltaNia.Views
{
	public partial class PrimaryPage : ContentView
	{
		private DataTemplate CreateQuantityTemplate()
		{
			// Each item gets a freshly built view tree from the factory, so no controls are shared
			// between items.
			return new DataTemplate(CreateQuantityTemplateView);
		}

		private object CreateQuantityTemplateView()
		{
			var columnHeightConverter = (IValueConverter)FindTemplateResource("ColumnHeightConverter");

			// Both column widths pass through the same converter, so the green and gray parts
			// split the bar in proportion to AvailableQuantity and
			// AvailableQuantityWithoutProductAmount.
			var availableColumn = new ColumnDefinition();
			availableColumn.SetBinding(ColumnDefinition.WidthProperty, new Binding("AvailableQuantity", converter: columnHeightConverter));

			var remainingColumn = new ColumnDefinition();
			remainingColumn.SetBinding(ColumnDefinition.WidthProperty, new Binding("AvailableQuantityWithoutProductAmount", converter: columnHeightConverter));

			var availableBorder = new SfBorder
			{
				BackgroundColor = (Color)FindTemplateResource("Green"),
				HeightRequest = 10
			};
			availableBorder.SetValue(SfBorder.BorderWidthProperty, 0d);
			// Only the outer corners are rounded (left here, right on the gray part), so the two
			// borders join into one pill-shaped bar.
			availableBorder.SetValue(SfBorder.CornerRadiusProperty, new Thickness(12, 0, 0, 12));
			Grid.SetColumn(availableBorder, 0);

			var remainingBorder = new SfBorder
			{
				BackgroundColor = (Color)FindTemplateResource("Gray-700"),
				HeightRequest = 10
			};
			remainingBorder.SetValue(SfBorder.BorderWidthProperty, 0d);
			remainingBorder.SetValue(SfBorder.CornerRadiusProperty, new Thickness(0, 12, 12, 0));
			Grid.SetColumn(remainingBorder, 1);

			var progressGrid = new Grid
			{
				Margin = new Thickness(50, 30, 50, 10),
				HeightRequest = 10
			};
			// Column order sets which color sits left: index 0 is the green part, index 1 the gray
			// part.
			progressGrid.ColumnDefinitions.Add(availableColumn);
			progressGrid.ColumnDefinitions.Add(remainingColumn);
			progressGrid.Children.Add(availableBorder);
			progressGrid.Children.Add(remainingBorder);

			var textColor = (Color)FindTemplateResource("Gray-700");

			// The three labels sit side by side and read as "title, AvailableQuantity, из,
			// ProductAmount"; the leading spaces in the formats separate them.
			var quantityTitleLabel = new Label
			{
				FontSize = 14,
				Text = "Осталось: ",
				TextColor = textColor
			};
			quantityTitleLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Medium");

			var quantityLabel = new Label
			{
				FontSize = 14,
				TextColor = textColor
			};
			quantityLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Regular");
			quantityLabel.SetBinding(Label.TextProperty, new Binding("AvailableQuantity", stringFormat: " {0} из"));

			var productAmountLabel = new Label
			{
				FontSize = 14,
				TextColor = textColor
			};
			productAmountLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Regular");
			productAmountLabel.SetBinding(Label.TextProperty, new Binding("ProductAmount", stringFormat: " {0}"));

			var quantityTextLayout = new StackLayout
			{
				Margin = new Thickness(0, 10),
				HorizontalOptions = LayoutOptions.Center,
				Orientation = StackOrientation.Horizontal
			};
			quantityTextLayout.Children.Add(quantityTitleLabel);
			quantityTextLayout.Children.Add(quantityLabel);
			quantityTextLayout.Children.Add(productAmountLabel);

			var rootLayout = new StackLayout();
			rootLayout.Children.Add(progressGrid);
			rootLayout.Children.Add(quantityTextLayout);

			return rootLayout;
		}

		private object FindTemplateResource(string key)
		{
			// Resources on this view take precedence; otherwise the key is read from the
			// application dictionary, which throws KeyNotFoundException when the key is absent
			// there too.
			if(Resources != null && Resources.TryGetValue(key, out var value))
			{
				return value;
			}

			return Application.Current.Resources[key];
		}
	}
}
