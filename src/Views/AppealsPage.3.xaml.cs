using CaltaNia.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Svg;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
	[XamlFilePath("Views\\MainView\\AppealsPage.xaml")]
public partial class AppealsPage : ContentView
	{
		private object LoadImageItemTemplate()
		{
			var container = new SfBorder();
			container.StyleId = "Conteiner";
			container.SetValue(View.MarginProperty, new Thickness(5d));
			container.BorderColor = FindColorResource("Gray-White");
			container.SetValue(SfBorder.HasShadowProperty, true);
			container.SetValue(VisualElement.HeightRequestProperty, 80d);
			container.ShadowColor = FindColorResource("Gray-400");
			container.SetValue(VisualElement.WidthRequestProperty, 80d);

			var grid = new Grid();

			var image = new Image();
			// AspectFit keeps the whole photo visible inside the fixed 80 by 80 tile.
			image.SetValue(Image.AspectProperty, Aspect.AspectFit);
			image.SetBinding(Image.SourceProperty, new Binding("Image"));
			image.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
			grid.Children.Add(image);

			var deleteButton = new ImageButton();
			deleteButton.SetValue(View.MarginProperty, new Thickness(0d, 5d, 2d, 0d));
			deleteButton.Clicked += ImageButton_OnClicked;
			// CommandParameter is bound to the border's BindingContext, which is the photo item of
			// this tile, so the click handler receives that item rather than anything on the
			// button itself.
			deleteButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("BindingContext", source: container));
			// End and Start place the trash button at the top-right corner, over the image in the
			// same grid cell.
			deleteButton.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
			deleteButton.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);

			var trashIcon = new SvgImageSource();
			trashIcon.SetValue(SvgImageSource.SourceProperty, "Resources.Image.Trash.svg");
			trashIcon.Color = FindColorResource("Blue");
			deleteButton.SetValue(ImageButton.SourceProperty, trashIcon);
			grid.Children.Add(deleteButton);

			container.SetValue(ContentView.ContentProperty, grid);
			return container;
		}

		private Color FindColorResource(string key)
		{
			// The view's own resources are checked first; if the key is absent there, the lookup
			// falls back to the application resources, whose indexer throws when the key is
			// missing everywhere.
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return (Color)value;
			}
			return (Color)Application.Current.Resources[key];
		}
	}
}
