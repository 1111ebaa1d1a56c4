using Xamarin.Forms;

namespace CaltaNia.Views
{
	public partial class SeasonTicketsPage : ContentView
	{
		public SeasonTicketsPage ()
		{
			InitializeComponent ();
		}

		/// <summary>
		/// Price on the left at its natural width, and a pay button pushed to the right in the star
		/// column.
		/// </summary>
		private View CreateNotPurchasedContent ()
		{
			var notPurchasedContext = new StackLayout ();

			var grid = new Grid
			{
				ColumnDefinitions = new ColumnDefinitionCollection
				{
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Star }
				},
				Margin = new Thickness (0, 15, 0, 0)
			};

			var priceContainer = new StackLayout ();
			Grid.SetColumn (priceContainer, 0);

			var priceCaption = new Label
			{
				FontSize = 12,
				HorizontalTextAlignment = TextAlignment.Start,
				Text = "Стоимость",
				TextColor = (Color)FindResource ("Gray-700")
			};
			priceCaption.SetDynamicResource (Label.FontFamilyProperty, "Roboto-Regular");
			priceContainer.Children.Add (priceCaption);

			var priceLabel = new Label
			{
				FontSize = 22,
				HorizontalTextAlignment = TextAlignment.Start,
				TextColor = (Color)FindResource ("Gray-700")
			};
			priceLabel.SetDynamicResource (Label.FontFamilyProperty, "Roboto-Bold");
			// G0 prints the full value with no fixed decimal places, followed by the rouble sign.
			priceLabel.SetBinding (Label.TextProperty, new Binding ("Price", BindingMode.TwoWay, stringFormat: "{0:G0} ₽"));
			priceContainer.Children.Add (priceLabel);

			grid.Children.Add (priceContainer);

			var buyButton = new Frame
			{
				BackgroundColor = (Color)FindResource ("Green"),
				CornerRadius = 12,
				HasShadow = false,
				HeightRequest = 46,
				HorizontalOptions = LayoutOptions.End,
				WidthRequest = 130
			};
			Grid.SetColumn (buyButton, 1);

			var buyTap = new TapGestureRecognizer ();
			// The command comes from View2's context, while the parameter is the ticket context
			// this content inherits, so both need binding.
			buyTap.SetBinding (BindableObject.BindingContextProperty, new Binding ("BindingContext", BindingMode.TwoWay, source: View2));
			buyTap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("OpenBuyTicketPageCommand", BindingMode.TwoWay));
			buyTap.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("BindingContext", BindingMode.TwoWay, source: notPurchasedContext));
			buyButton.GestureRecognizers.Add (buyTap);

			buyButton.Content = new Label
			{
				FontFamily = (string)FindResource ("Roboto-Medium"),
				FontSize = 16,
				HorizontalTextAlignment = TextAlignment.Center,
				Text = "Оплатить",
				TextColor = Color.White,
				VerticalTextAlignment = TextAlignment.Center
			};

			grid.Children.Add (buyButton);

			notPurchasedContext.Children.Add (grid);

			return notPurchasedContext;
		}

		/// <summary>
		/// Looks in this view's resources first, then in the application resources; a key found in
		/// neither throws.
		/// </summary>
		private object FindResource (string key)
		{
			if (Resources != null && Resources.TryGetValue (key, out var value))
				return value;

			return Application.Current.Resources[key];
		}
	}
}
