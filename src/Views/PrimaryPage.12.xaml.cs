namespace CaltaNia.Views
{
	using FFImageLoading.Forms;
	using FFImageLoading.Svg.Forms;
	using Xamarin.Forms;


	public partial class PrimaryPage : ContentView
	{
		/// <summary>
		/// Loads the data template.
		/// </summary>
		private sealed partial class al
		{
			internal object LoadDataTemplate()
			{
				var grid = new Grid
				{
					ColumnDefinitions = new ColumnDefinitionCollection
					{
						new ColumnDefinition { Width = GridLength.Auto },
					},
					HeightRequest = 70,
					HorizontalOptions = LayoutOptions.Center,
					RowDefinitions = new RowDefinitionCollection
					{
						new RowDefinition { Height = GridLength.Star },
						new RowDefinition { Height = new GridLength(14) },
					},
					RowSpacing = 5,
				};

				// Value is the string "True"; the trigger compares it with the bound value after
				// conversion, so a bool IsMore6 matches.
				var moreTrigger = new DataTrigger(typeof(Grid))
				{
					Binding = new Binding("IsMore6"),
					Value = "True",
				};
				// Basis and Grow only take effect when the grid is a child of a FlexLayout;
				// elsewhere these attached properties are ignored.
				moreTrigger.Setters.Add(new Setter { Property = FlexLayout.BasisProperty, Value = new Binding("Persent") });
				moreTrigger.Setters.Add(new Setter { Property = FlexLayout.GrowProperty, Value = 2f });
				grid.Triggers.Add(moreTrigger);

				var lessTrigger = new DataTrigger(typeof(Grid))
				{
					Binding = new Binding("IsLessOrMath3"),
					Value = "True",
				};
				// The grid moves down 5 while the icon and badge move up 5, so together they
				// cancel to zero and only the caption row shifts down.
				lessTrigger.Setters.Add(new Setter { Property = VisualElement.TranslationYProperty, Value = 5d });
				grid.Triggers.Add(lessTrigger);

				var icon = new SvgCachedImage
				{
					HeightRequest = 35,
					VerticalOptions = LayoutOptions.Center,
				};
				Grid.SetRow(icon, 0);
				icon.SetBinding(VisualElement.OpacityProperty, new Binding("Opacity"));
				icon.SetBinding(CachedImage.SourceProperty, new Binding("ImgSource"));
				var iconTrigger = new DataTrigger(typeof(SvgCachedImage))
				{
					Binding = new Binding("IsLessOrMath3"),
					Value = "True",
				};
				iconTrigger.Setters.Add(new Setter { Property = VisualElement.TranslationYProperty, Value = -5d });
				icon.Triggers.Add(iconTrigger);
				grid.Children.Add(icon);

				var badgeSource = new global::Xamarin.Forms.Svg.SvgImageSource();
				badgeSource.SetValue(global::Xamarin.Forms.Svg.SvgImageSource.SourceProperty, "Resources.Image.BackWinImage.svg");
				badgeSource.SetBinding(global::Xamarin.Forms.Svg.SvgImageSource.ColorProperty, new Binding("LastElementColor"));

				var badge = new Image
				{
					HeightRequest = 40,
					Scale = 1.1,
					Source = badgeSource,
				};
				Grid.SetRow(badge, 0);
				var badgeTrigger = new DataTrigger(typeof(Image))
				{
					Binding = new Binding("IsLessOrMath3"),
					Value = "True",
				};
				badgeTrigger.Setters.Add(new Setter { Property = VisualElement.TranslationYProperty, Value = -5d });
				// Raises the badge from its base Scale of 1.1 to 1.5 while the trigger holds; the
				// base value returns when it stops.
				badgeTrigger.Setters.Add(new Setter { Property = VisualElement.ScaleProperty, Value = 1.5 });
				badge.Triggers.Add(badgeTrigger);
				grid.Children.Add(badge);

				var label = new Label();
				Grid.SetRow(label, 1);
				label.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Medium");
				label.FontSize = 10.5;
				label.LineBreakMode = LineBreakMode.WordWrap;
				label.SetBinding(Label.TextProperty, new Binding("ItemText"));
				// The cast throws if the Gray-700 resource is not a Color.
				label.TextColor = (Color)FindStaticResource("Gray-700");
				label.VerticalTextAlignment = TextAlignment.Center;
				label.WidthRequest = 72;
				grid.Children.Add(label);

				return grid;
			}

			private object FindStaticResource(string key)
			{
				// The first match wins, so a key defined at more than one level takes its value
				// from the earliest entry in parentValues.
				foreach (var parent in parentValues)
				{
					if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
						return value;
					if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var dictionaryValue))
						return dictionaryValue;
				}
				// Without a match in any parent, the application dictionary is indexed directly,
				// so a key missing there throws KeyNotFoundException instead of returning null.
				return Application.Current.Resources[key];
			}
		}
	}
}
