using System.Threading.Tasks;
using Acr.UserDialogs;
using RedCorners.Forms;
using CaltaNia.Controls;
using CaltaNia.Extensions;
using CaltaNia.Models.Transaction;
using CaltaNia.Views.House;
using Xamarin.Forms;
using Xamarin.Forms.Svg;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoryTransaction : ContentPage
    {
        public HistoryTransaction()
        {
            InitializeComponent();
        }

        private async void ImageButton_OnClicked(object sender, System.EventArgs e)
        {
#if DEBUG
            UserDialogs.Instance.Toast("HistoryTransaction.xaml.cs -> async void ImageButton_OnClicked(object sender, System.EventArgs e)");
#endif
            await Task.Delay(100);
            await Navigation.PushModalAsync(new MapGasView());
        }

        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private object LoadTransactionItemTemplate()
        {
            var item = new SfBorder { StyleId = "item" };
            item.SetValue(View.MarginProperty, new Thickness(10, 1));
            item.SetValue(SfBorder.BorderWidthProperty, 0d);
            item.SetValue(SfBorder.CornerRadiusProperty, new Thickness(12));
            item.SetValue(SfBorder.HasShadowProperty, true);
            item.ShadowColor = (Color)GetStaticResource("Gray-500");

            var expander = new Xamarin.CommunityToolkit.UI.Views.Expander
            {
                StyleId = "Expander",
                BackgroundColor = (Color)GetStaticResource("Gray-White"),
                CollapseAnimationLength = 200,
                ExpandAnimationLength = 200
            };

            var header = new Grid
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(50) },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(60) }
                }
            };

            var dateLabel = new Label
            {
                TextColor = (Color)GetStaticResource("Gray-Text"),
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(dateLabel, 0);
            dateLabel.SetBinding(Label.TextProperty, new Binding("DateTransaction", stringFormat: "{0:dd.MM.yy}"));
            header.Children.Add(dateLabel);

            var separator = new BoxView
            {
                Margin = new Thickness(10, 3),
                BackgroundColor = (Color)GetStaticResource("Gray-Text"),
                HeightRequest = 7,
                Opacity = 0.2,
                WidthRequest = 1
            };
            Grid.SetColumn(separator, 1);
            header.Children.Add(separator);

            var headerContent = new SfBorder();
            Grid.SetColumn(headerContent, 2);
            headerContent.SetValue(SfBorder.BorderWidthProperty, 0d);
            headerContent.SetBinding(ContentView.ContentProperty, "HeaderView");
            header.Children.Add(headerContent);

            var arrowSource = new SvgImageSource();
            arrowSource.SetValue(SvgImageSource.SourceProperty, "Resources.Image.triangle.svg");
            arrowSource.Color = (Color)GetStaticResource("Green");

            var arrow = new Image
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                RotationX = 180,
                Scale = 0.7,
                VerticalOptions = LayoutOptions.Center,
                Source = arrowSource
            };
            Grid.SetColumn(arrow, 3);

            var expandedArrowSource = new SvgImageSource();
            expandedArrowSource.SetValue(SvgImageSource.SourceProperty, "Resources.Image.triangle.svg");
            expandedArrowSource.Color = (Color)GetStaticResource("Gray-Black");

            var expandedTrigger = new DataTrigger(typeof(Image))
            {
                Binding = new Binding("IsExpanded", source: expander),
                Value = "True"
            };
            expandedTrigger.Setters.Add(new Setter { Property = Image.SourceProperty, Value = expandedArrowSource });
            expandedTrigger.Setters.Add(new Setter { Property = VisualElement.RotationXProperty, Value = 0d });
            arrow.Triggers.Add(expandedTrigger);
            header.Children.Add(arrow);

            var pointsLabel = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                TextColor = (Color)GetStaticResource("Green")
            };
            Grid.SetColumn(pointsLabel, 4);
            pointsLabel.SetBinding(Label.TextProperty, "PointsPlus");

            var minusTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsPlus"),
                Value = "False"
            };
            minusTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = new Binding("PointsMinus") });
            minusTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = GetStaticResource("Red") });
            pointsLabel.Triggers.Add(minusTrigger);
            header.Children.Add(pointsLabel);

            expander.Header = header;

            var content = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(67) },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var stationPanel = new StackLayout();
            Grid.SetRowSpan(stationPanel, 2);
            Grid.SetColumn(stationPanel, 0);

            var stationLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = (Color)GetStaticResource("Gray-Text"),
                TextTransform = TextTransform.Uppercase
            };
            stationLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Bold");
            stationLabel.SetBinding(VisualElement.IsVisibleProperty, "IsHaveGasStation");
            stationLabel.SetBinding(Label.TextProperty, "GasStationName");

            var mobileAppTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("GasStationName"),
                Value = "Мобильное приложение"
            };
            mobileAppTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "МП" });
            stationLabel.Triggers.Add(mobileAppTrigger);
            stationPanel.Children.Add(stationLabel);

            var goToMapButton = new Xamarin.Forms.ImageButton
            {
                Margin = new Thickness(0, 20, 0, 0),
                HeightRequest = 34,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                WidthRequest = 47
            };
            goToMapButton.Clicked += ImageButton_OnClicked;
            goToMapButton.SetBinding(VisualElement.IsVisibleProperty, "IsHaveGasStation");
            goToMapButton.Source = (ImageSource)((IMarkupExtension)new ImageResourceExtension
            {
                Source = "CaltaNia.Resources.Image.GoToMap.png"
            }).ProvideValue(null);
            stationPanel.Children.Add(goToMapButton);
            content.Children.Add(stationPanel);

            var transactions = new StackLayout
            {
                Padding = new Thickness(10),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(transactions, 0);
            Grid.SetColumn(transactions, 1);
            transactions.SetBinding(BindableLayout.ItemsSourceProperty, "ListTransaction");
            BindableLayout.SetItemTemplate(transactions, new DataTemplate(LoadTransactionRowTemplate));
            content.Children.Add(transactions);

            var totalLabel = new Label
            {
                Margin = new Thickness(0, -10, 0, 10),
                Padding = new Thickness(15, 0, 0, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = (Color)GetStaticResource("Blue")
            };
            Grid.SetRow(totalLabel, 1);
            Grid.SetColumn(totalLabel, 1);
            totalLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Bold");
            totalLabel.SetBinding(Label.TextProperty, new Binding("Sum", stringFormat: "Итого: {0}"));
            content.Children.Add(totalLabel);

            expander.Content = content;
            item.Content = expander;
            return item;
        }
    }
}
