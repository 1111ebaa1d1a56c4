using CaltaNia.Controls;
using CaltaNia.Resources;
using Xamarin.Forms;

namespace CaltaNia.Views
{
    public partial class PrimaryPage : ContentView
    {
        public PrimaryPage()
        {
          
        }

        private DataTemplate CreateDiscountGroupTemplate()
        {
            // The factory runs once for each item the template renders, so every card gets its own
            // label, layout and border; views are never shared between items.
            return new DataTemplate(() =>
            {
                // The cast from FindResource throws if "Gray-700" is missing, because unboxing
                // null to Color fails. The same holds for "Gray-300" below.
                var title = new Label
                {
                    Margin = new Thickness(10, 0, 0, 15),
                    FontSize = 18,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = (Color)FindResource("Gray-700"),
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(title, 0);
                // A dynamic resource, so the heading font follows later changes to the
                // "Roboto-Bold" entry rather than keeping the value found when the card was built.
                title.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Bold");
                title.SetBinding(Label.TextProperty, "Name");

                var items = new FlexLayout
                {
                    AlignContent = FlexAlignContent.Center,
                    Direction = FlexDirection.Row,
                    JustifyContent = FlexJustify.SpaceEvenly,
                    VerticalOptions = LayoutOptions.Start,
                    Wrap = FlexWrap.Wrap
                };
                Grid.SetRow(items, 1);
                // The selector is set before ItemsSource is bound, so each discount item can pick
                // its own template as it is added.
                items.SetValue(BindableLayout.ItemTemplateSelectorProperty, FindResource("DiscountItemTemplateSelector"));
                items.SetBinding(BindableLayout.ItemsSourceProperty, "ListItemDiscount");

                // The title row sizes to its text and the item rows take the rest of the card.
                var grid = new Grid
                {
                    Padding = new Thickness(20, 18, 10, 20),
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Star }
                    }
                };
                grid.Children.Add(title);
                grid.Children.Add(items);

                var border = new SfBorder
                {
                    LeftShadowWidth = 0f,
                    RightShadowWidth = 0f,
                    ShadowColor = (Color)FindResource("Gray-300"),
                    TopShadowHeight = 0f,
                    VerticalOptions = LayoutOptions.Center
                };
                border.SetBinding(SfBorder.BackgroundColorProperty, "Color");
                border.SetValue(SfBorder.BorderWidthProperty, 0d);
                border.SetValue(SfBorder.CornerRadiusProperty, new Thickness(12));
                border.SetValue(SfBorder.HasShadowProperty, true);
                border.Content = grid;

                var container = new StackLayout();
                container.Children.Add(border);
                return container;
            });
        }

        /// <summary>
        /// Looks up a key in this view's own resources first, then in the application's, so a
        /// page-level entry overrides an app-wide one with the same key. Returns null when neither
        /// has it.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
