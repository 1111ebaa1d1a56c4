using Syncfusion.XForms.ComboBox;
using System;
using CaltaNia.Controls;
using CaltaNia.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    public partial class AppealsPage : ContentView
    {
        /// <summary>
        /// Each read of this property builds a new DataTemplate, and every item gets its own image,
        /// tap recognizer and border.
        /// </summary>
        private DataTemplate ImageItemTemplate => new DataTemplate(() =>
        {
            var mainImage = new Image
            {
                StyleId = "MainImage",
                Aspect = Aspect.AspectFill,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Each bound item must expose an "Image" property to fill the picture.
            mainImage.SetBinding(Image.SourceProperty, "Image");

            var tapGestureRecognizer = new TapGestureRecognizer();
            // The tap handler reaches the grid through the tapped image's Parent, so the image
            // must stay a direct child of the grid.
            tapGestureRecognizer.Tapped += TapGestureRecognizer_OnTapped;
            mainImage.GestureRecognizers.Add(tapGestureRecognizer);

            var grid = new Grid();
            grid.Children.Add(mainImage);

            var container = new SfBorder
            {
                StyleId = "Conteiner",
                Margin = new Thickness(5),
                BorderColor = (Color)Application.Current.Resources["Gray-White"],
                HeightRequest = 80,
                ShadowColor = (Color)Application.Current.Resources["Gray-400"],
                WidthRequest = 80
            };
            container.SetValue(SfBorder.HasShadowProperty, true);
            container.Content = grid;
            return container;
        });

        private DataTemplate DocumentButtonTemplate => new DataTemplate(() =>
        {
            var button = new Button
            {
                Margin = new Thickness(0, 5),
                Padding = new Thickness(5),
                BackgroundColor = Color.Transparent,
                BorderColor = (Color)Application.Current.Resources["Green"],
                BorderWidth = 1,
                CornerRadius = 10,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = (Color)Application.Current.Resources["Blue"],
                VerticalOptions = LayoutOptions.Center
            };
            button.SetBinding(Button.CommandProperty, "OpenDocumentCommand");
            // For example, an ActivityFileName of "12" gives the text "Открыть документ №12".
            button.SetBinding(Button.TextProperty, new Binding("ActivityFileName", stringFormat: "Открыть документ №{0}"));
            return button;
        });

        /// <summary>
        /// Toggles the grid's second child. When it is hidden, the handler shows it and gives row 1
        /// the remaining space (Star). Otherwise it hides it and sets row 1 to one absolute unit.
        /// Row 0 stays Auto in both cases.
        /// </summary>
        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // Taps whose sender's parent is not a Grid do nothing.
            if ((sender as VisualElement).Parent is Grid grid)
            {
                if (grid.Children[1] is Image image
                    && image.IsVisible == false)
                {
                    grid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Auto);
                    grid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                    image.IsVisible = true;
                }
                else
                {
                    grid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Auto);
                    grid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Absolute);
                    grid.Children[1].IsVisible = false;
                }
            }
        }
    }
}
