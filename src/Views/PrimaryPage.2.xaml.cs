using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PrimaryPage : ContentView
	{
		public PrimaryPage()
		{
			InitializeComponent();
		}

		private object LoadHelperListTemplate()
		{
			var rootLayout = new StackLayout
			{
				Margin = new Thickness(0, 20, 0, 0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			// NoWrap keeps every helper item on a single row, so a long list overflows instead of
			// moving to a new line.
			var helperLayout = new FlexLayout
			{
				AlignContent = FlexAlignContent.Start,
				Direction = FlexDirection.Row,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				JustifyContent = FlexJustify.SpaceBetween,
				VerticalOptions = LayoutOptions.Start,
				Wrap = FlexWrap.NoWrap
			};
			helperLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("HelperList"));
			// Each item in HelperList gets its own view built by LoadHelperItemTemplate.
			BindableLayout.SetItemTemplate(helperLayout, new DataTemplate(LoadHelperItemTemplate));
			rootLayout.Children.Add(helperLayout);

			var counterLayout = new StackLayout
			{
				Margin = new Thickness(0, 10),
				HorizontalOptions = LayoutOptions.Center,
				Orientation = StackOrientation.Horizontal
			};

			var remainingLabel = new Label
			{
				FontSize = 14,
				Text = "Осталось: ",
				TextColor = GetColorResource("Gray-700")
			};
			// Dynamic resource, so the font follows later changes to the shared style.
			remainingLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Medium");
			counterLayout.Children.Add(remainingLabel);

			var availableLabel = new Label
			{
				FontSize = 14,
				TextColor = GetColorResource("Gray-700")
			};
			availableLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Regular");
			// The leading space in each format separates it from the previous label, since the
			// labels sit side by side without spacing; with AvailableQuantity 3 and ProductAmount
			// 10 the line reads "Осталось:  3 из 10".
			availableLabel.SetBinding(Label.TextProperty, new Binding("AvailableQuantity", stringFormat: " {0} из"));
			counterLayout.Children.Add(availableLabel);

			var amountLabel = new Label
			{
				FontSize = 14,
				TextColor = GetColorResource("Gray-700")
			};
			amountLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Regular");
			amountLabel.SetBinding(Label.TextProperty, new Binding("ProductAmount", stringFormat: " {0}"));
			counterLayout.Children.Add(amountLabel);

			rootLayout.Children.Add(counterLayout);
			return rootLayout;
		}

		private Color GetColorResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return (Color)value;
			// Throws KeyNotFoundException when neither this view's resources nor the application's
			// resources define the key; a non-Color value fails the cast.
			return (Color)Application.Current.Resources[key];
		}
	}
}
