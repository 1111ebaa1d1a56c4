using System;
using CaltaNia.Controls;
using CaltaNia.Converters;
using CaltaNia.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Svg;
using Xamarin.Forms.Xaml;
using Expander = Xamarin.CommunityToolkit.UI.Views.Expander;
namespace CaltaNia.Views
{
    [XamlFilePath("Views\\MainView\\AppealsPage.xaml")]
    public partial class AppealsPage : global::Xamarin.Forms.ContentView
    {
        private object CreateAppealItem()
        {
            var item = new SfBorder
            {
                StyleId = "item",
                Margin = new Thickness(10)
            };
            // The border properties are set through their bindable properties, while the shadow
            // colour uses the plain setter. Both forms write the same property store.
            item.SetValue(SfBorder.BorderColorProperty, Color.White);
            item.SetValue(SfBorder.CornerRadiusProperty, new Thickness(12));
            item.SetValue(SfBorder.HasShadowProperty, true);
            item.ShadowColor = (Color)GetResource("Gray-500");

            var expander = new Expander
            {
                StyleId = "Expander",
                CollapseAnimationLength = 200u,
                ExpandAnimationLength = 200u
            };
            // The handler is attached per created card. Each template instance subscribes its own
            // expander.
            expander.PropertyChanged += Expander_PropertyChanged;

            // Five header columns: date, separator, status, request number and arrow. Only the
            // number column is Star, so it absorbs spare width and pushes the arrow to the right
            // edge.
            var header = new Grid
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            var openingDateLabel = new Label { VerticalTextAlignment = TextAlignment.Center };
            // Shows the opening date as two-digit day, two-digit month and four-digit year
            // separated by dots. The format string only applies when the value is a date type.
            openingDateLabel.SetBinding(Label.TextProperty, new Binding("OpeningDateValue", stringFormat: "{0:dd.MM.yyyy}"));
            Grid.SetColumn(openingDateLabel, 0);
            header.Children.Add(openingDateLabel);

            var separator = new BoxView
            {
                Margin = new Thickness(5, 0),
                BackgroundColor = (Color)GetResource("Gray-300"),
                HeightRequest = 10,
                WidthRequest = 1
            };
            Grid.SetColumn(separator, 1);
            header.Children.Add(separator);

            var statusLabel = new Label
            {
                TextColor = (Color)GetResource("Gray-700"),
                VerticalTextAlignment = TextAlignment.Center
            };
            statusLabel.SetBinding(Label.TextProperty, new Binding("Status"));
            // Only a status text exactly equal to this value turns green. Any other status keeps
            // the Gray-700 colour set above, because a DataTrigger restores the base value when it
            // stops matching.
            var openStatusTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("Status"),
                Value = "Открыто"
            };
            openStatusTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = GetResource("Green") });
            statusLabel.Triggers.Add(openStatusTrigger);
            Grid.SetColumn(statusLabel, 2);
            header.Children.Add(statusLabel);

            var numberLabel = new Label
            {
                Margin = new Thickness(0, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            };
            numberLabel.SetBinding(Label.TextProperty, new Binding("SrNumber"));
            Grid.SetColumn(numberLabel, 3);
            header.Children.Add(numberLabel);

            var arrow = new Triangle
            {
                Margin = new Thickness(0),
                RotationX = 180,
                Scale = 0.7,
                VerticalOptions = LayoutOptions.Center
            };
            // The arrow binds to the expander itself rather than to the item's data, so it follows
            // the card's own open or closed state. Collapsed, RotationX 180 flips the triangle;
            // while the trigger matches, rotation returns to 0, and it flips back once the trigger
            // stops matching.
            var expandedTrigger = new DataTrigger(typeof(Triangle))
            {
                Binding = new Binding("IsExpanded", source: expander),
                Value = "True"
            };
            expandedTrigger.Setters.Add(new Setter { Property = VisualElement.RotationXProperty, Value = 0d });
            arrow.Triggers.Add(expandedTrigger);
            Grid.SetColumn(arrow, 4);
            header.Children.Add(arrow);

            expander.Header = header;

            // One converter instance is shared by the resource dictionary and the two visibility
            // bindings below.
            var objectBoolConverter = new ObjectBoolConverter();
            var content = new StackLayout
            {
                Resources = new ResourceDictionary
                {
                    { "ObjectBoolConverter", objectBoolConverter }
                }
            };

            // Six body rows: type, station, description, image attachments, file attachments and
            // outcome. Row 3 is Star so the image area takes any remaining height.
            var body = new Grid
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var typeLabel = new Label
            {
                Margin = new Thickness(0, 5, 0, 10),
                VerticalTextAlignment = TextAlignment.Center
            };
            // The request type is shown with a fixed prefix, and the station number below gets the
            // station prefix through its format string.
            typeLabel.SetBinding(Label.TextProperty, new Binding("Type", stringFormat: "Тип обращения: {0}"));
            Grid.SetRow(typeLabel, 0);
            Grid.SetColumn(typeLabel, 0);
            body.Children.Add(typeLabel);

            var storeLabel = new Label
            {
                Margin = new Thickness(30, 0, 0, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = (Color)GetResource("Green"),
                VerticalTextAlignment = TextAlignment.Center
            };
            storeLabel.SetBinding(Label.TextProperty, new Binding("Store", stringFormat: "АЗС №{0}"));
            Grid.SetRow(storeLabel, 1);
            Grid.SetColumn(storeLabel, 0);
            body.Children.Add(storeLabel);

            var descriptionLabel = new Label
            {
                Margin = new Thickness(30, 0, 0, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
            Grid.SetRow(descriptionLabel, 2);
            Grid.SetColumn(descriptionLabel, 0);
            body.Children.Add(descriptionLabel);

            var messageIconSource = new SvgImageSource();
            messageIconSource.SetValue(SvgImageSource.SourceProperty, "Resources.Image.MessageUnion.svg");
            var messageIcon = new Image
            {
                Margin = new Thickness(0, 5, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
                Source = messageIconSource
            };
            Grid.SetRow(messageIcon, 1);
            Grid.SetColumn(messageIcon, 0);
            body.Children.Add(messageIcon);

            // Images wrap across rows and span both body columns, so a long list grows downward
            // rather than widening the card.
            var imageAttachments = new FlexLayout
            {
                AlignContent = FlexAlignContent.Start,
                Direction = FlexDirection.Row,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                JustifyContent = FlexJustify.Center,
                VerticalOptions = LayoutOptions.Start,
                Wrap = FlexWrap.Wrap
            };
            // The same collection feeds both the item list and the visibility. The converter turns
            // it into a bool, so the layout takes no space when there is nothing to show.
            imageAttachments.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("ServiceRequestAttachment"));
            imageAttachments.SetBinding(VisualElement.IsVisibleProperty, new Binding("ServiceRequestAttachment", converter: objectBoolConverter));
            BindableLayout.SetItemTemplate(imageAttachments, new DataTemplate(CreateAttachmentItem));
            Grid.SetRow(imageAttachments, 3);
            Grid.SetColumn(imageAttachments, 0);
            Grid.SetColumnSpan(imageAttachments, 2);
            body.Children.Add(imageAttachments);

            var fileAttachments = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 0)
            };
            // File attachments come from a separate collection from images and are listed
            // vertically under the image area, one template item per file.
            fileAttachments.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("ServiceRequestAttachmentForFile"));
            fileAttachments.SetBinding(VisualElement.IsVisibleProperty, new Binding("ServiceRequestAttachmentForFile", converter: objectBoolConverter));
            BindableLayout.SetItemTemplate(fileAttachments, new DataTemplate(CreateFileAttachmentItem));
            Grid.SetRow(fileAttachments, 4);
            Grid.SetColumn(fileAttachments, 0);
            Grid.SetColumnSpan(fileAttachments, 2);
            body.Children.Add(fileAttachments);

            // MinimumHeightRequest keeps the outcome block from collapsing below 70 units when its
            // labels are short.
            var resultGrid = new Grid
            {
                MinimumHeightRequest = 70,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            // Hides the whole outcome block only while Result equals the empty string, so the
            // block stays out of the card until an outcome is recorded.
            var emptyResultTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("Result"),
                Value = ""
            };
            emptyResultTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            resultGrid.Triggers.Add(emptyResultTrigger);
            // Only the row and span are set, so the outcome grid keeps the default column 0 and
            // covers both body columns.
            Grid.SetRow(resultGrid, 5);
            Grid.SetColumnSpan(resultGrid, 2);

            var resultStoreLabel = new Label
            {
                Margin = new Thickness(0, 0, 30, 0),
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = (Color)GetResource("Green"),
                VerticalTextAlignment = TextAlignment.Center
            };
            resultStoreLabel.SetBinding(Label.TextProperty, new Binding("Store", stringFormat: ""));
            Grid.SetRow(resultStoreLabel, 0);
            Grid.SetColumn(resultStoreLabel, 1);
            resultGrid.Children.Add(resultStoreLabel);

            var resultLabel = new Label
            {
                Margin = new Thickness(0, 0, 30, 0),
                HorizontalTextAlignment = TextAlignment.End
            };
            resultLabel.SetBinding(Label.TextProperty, new Binding("Result"));
            Grid.SetRow(resultLabel, 1);
            Grid.SetColumn(resultLabel, 0);
            Grid.SetColumnSpan(resultLabel, 2);
            resultGrid.Children.Add(resultLabel);

            var resultIconSource = new SvgImageSource();
            resultIconSource.SetValue(SvgImageSource.SourceProperty, "Resources.Image.MessageUnion.svg");
            var resultIcon = new Image
            {
                Margin = new Thickness(0, 5, 0, 0),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = resultIconSource
            };
            Grid.SetRow(resultIcon, 0);
            Grid.SetColumn(resultIcon, 1);
            resultGrid.Children.Add(resultIcon);

            // The outcome grid is added last, after its own children, so it sits in the body's
            // final row.
            body.Children.Add(resultGrid);
            content.Children.Add(body);

            // Expander content is a StackLayout wrapping the body grid, and that layout also
            // carries the converter resource for the card.
            expander.Content = content;
            item.Content = expander;
            return item;
        }

        /// <summary>
        /// Looks in this view's own resources first, then falls back to the application dictionary.
        /// A key found in neither makes the application indexer throw, and callers that cast the
        /// result to Color also throw if the entry holds another type.
        /// </summary>
        private object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
