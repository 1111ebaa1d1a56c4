using Prism.Mvvm;
using Prism.Navigation.Xaml;
using Xamarin.Forms;
using Xamarin.Forms.Svg;
using Xamarin.Forms.Xaml;
using CaltaNia.Controls;
using CaltaNia.Converters;

namespace CaltaNia.Views
{
    public partial class HistoryTransaction : ContentPage
    {
        /// <summary>
        /// Bound to HistoryTransactionList; the item template is given this page as root, so it can
        /// reach the page's members.
        /// </summary>
        private StackLayout Container;

        public HistoryTransaction()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the whole tree in code. Root rows are header, separator, period card and list,
        /// and only the last row takes the leftover height.
        /// </summary>
        private void InitializeComponent()
        {
            Title = "History Transaction";
            ViewModelLocator.SetAutowireViewModel(this, true);
            BackgroundColor = FromResources<Color>("PageColor");
            CompressedLayout.SetIsHeadless(this, true);

            // Page header with the title and the back button
            var header = new Grid();
            header.Children.Add(new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Style = FromResources<Style>("TitleStyle"),
                Text = "История транзакций",
                VerticalOptions = LayoutOptions.Center
            });
            var backButton = new ImageButton
            {
                Margin = new Thickness(10, 0, 0, 0),
                BackgroundColor = Color.Transparent,
                HeightRequest = 37,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 18,
                Source = CreateBackIcon()
            };
            backButton.Command = new GoBackExtension { SourceElement = backButton };
            header.Children.Add(backButton);

            var headerBorder = new SfBorder
            {
                BackgroundColor = FromResources<Color>("Gray-White"),
                BorderWidth = 0,
                HeightRequest = 37,
                IsClippedToBounds = true,
                VerticalOptions = LayoutOptions.Start,
                Padding = Device.RuntimePlatform == Device.iOS
                    ? new Thickness(0, 30, 0, 0)
                    : Device.RuntimePlatform == Device.Android ? new Thickness(0, 5, 0, 0) : new Thickness(0),
                Content = header
            };
            Grid.SetRow(headerBorder, 0);

            var separator = new SfBorder
            {
                BorderWidth = 0,
                HasShadow = true,
                HeightRequest = 1,
                ShadowColor = FromResources<Color>("Gray-400")
            };
            Grid.SetRow(separator, 1);

            // Period selection: year in the first column, month in the second
            var periodGrid = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition() },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition(),
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition()
                },
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(periodGrid, 0);

            var yearLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = FromResources<Color>("Gray-700")
            };
            yearLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Regular");
            yearLabel.SetBinding(Label.TextProperty, new Binding("CurrentYear", stringFormat: "{0:yyyy}"));

            var monthLabel = new Label
            {
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = FromResources<Color>("Gray-700")
            };
            monthLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Regular");
            monthLabel.SetBinding(Label.TextProperty, new Binding("CurrentMonth", stringFormat: "{0:MMMM}"));

            periodGrid.Children.Add(CreateArrowButton("AddYearCommand", "-1", 90), 0, 0);
            periodGrid.Children.Add(yearLabel, 0, 1);
            periodGrid.Children.Add(CreateArrowButton("AddYearCommand", "1", -90), 0, 2);
            periodGrid.Children.Add(CreateArrowButton("AddMonthCommand", "-1", 90), 1, 0);
            periodGrid.Children.Add(monthLabel, 1, 1);
            periodGrid.Children.Add(CreateArrowButton("AddMonthCommand", "1", -90), 1, 2);

            // Totals for the selected period
            var accrualPanel = new StackLayout
            {
                Children =
                {
                    CreateCaption("Начислено:"),
                    CreateAmountLabel("AccrualText", "Green")
                }
            };
            Grid.SetRow(accrualPanel, 0);

            var redemptionPanel = new StackLayout
            {
                Children =
                {
                    CreateCaption("Потрачено:"),
                    CreateAmountLabel("RedemptionText", "Gray-400")
                }
            };
            Grid.SetRow(redemptionPanel, 1);

            var totalsGrid = new Grid
            {
                RowDefinitions = { new RowDefinition(), new RowDefinition() },
                RowSpacing = 15,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { accrualPanel, redemptionPanel }
            };

            var totalsColumn = new Grid { Children = { totalsGrid } };
            Grid.SetColumn(totalsColumn, 1);

            var cardGrid = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition() },
                Children = { periodGrid, totalsColumn }
            };

            var cardBorder = new SfBorder
            {
                Margin = new Thickness(10),
                BackgroundColor = Color.White,
                BorderWidth = 0,
                CornerRadius = new Thickness(12),
                HasShadow = true,
                HeightRequest = 130,
                ShadowColor = FromResources<Color>("Gray-400"),
                TopShadowHeight = 0f,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Content = cardGrid
            };
            Grid.SetRow(cardBorder, 2);

            // Transaction list
            Container = new StackLayout();
            Container.SetBinding(BindableLayout.ItemsSourceProperty, "HistoryTransactionList");

            var emptyLabel = new Label
            {
                FontSize = 20,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "За указанный период истории не найдено",
                VerticalTextAlignment = TextAlignment.Center
            };
            emptyLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Bold");
            BindableLayout.SetEmptyView(Container, new StackLayout { Children = { emptyLabel } });
            BindableLayout.SetItemTemplate(Container, new DataTemplate(new TransactionItemTemplate { root = this }.LoadDataTemplate));

            var listPanel = new StackLayout
            {
                Padding = new Thickness(0, 0, 0, 30),
                VerticalOptions = LayoutOptions.FillAndExpand,
                Resources = new ResourceDictionary
                {
                    new Style(typeof(Label))
                    {
                        Setters = { new Setter { Property = Label.FontSizeProperty, Value = 12d } }
                    }
                },
                Children = { Container }
            };
            CompressedLayout.SetIsHeadless(listPanel, true);

            var scrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Resources = new ResourceDictionary
                {
                    { "RowVisibleConverter", new RowVisibleConverter() }
                },
                Content = listPanel
            };

            var refreshContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { scrollView }
            };
            CompressedLayout.SetIsHeadless(refreshContent, true);

            var refreshView = new RefreshView
            {
                VerticalOptions = LayoutOptions.Start,
                Content = refreshContent
            };
            refreshView.SetBinding(RefreshView.CommandProperty, "RefreshViewCommand");
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsUpdateContent");

            // Busy overlay
            var busyOverlay = new CustomFrame
            {
                BackgroundColor = Color.Gray,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Opacity = 0.5,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            busyOverlay.SetBinding(IsVisibleProperty, "IsBusy");

            var busyIndicator = new ActivityIndicator
            {
                HeightRequest = 55,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 55,
                Color = FromResources<Color>("Blue")
            };
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");

            var contentGrid = new Grid { Children = { refreshView, busyOverlay, busyIndicator } };
            Grid.SetRow(contentGrid, 3);

            var rootGrid = new Grid
            {
                BackgroundColor = FromResources<Color>("PageColor"),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition()
                },
                Children = { headerBorder, separator, cardBorder, contentGrid }
            };

            Content = new RedCorners.Forms.DelayedView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                LoadingView = new ActivityIndicator
                {
                    HeightRequest = 55,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    IsRunning = true,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = 55,
                    Color = FromResources<Color>("Blue")
                },
                Content = rootGrid
            };
        }

        private static T FromResources<T>(string key)
        {
            // Throws when the key is missing from application resources, and the cast throws when
            // the resource is of another type.
            return (T)Application.Current.Resources[key];
        }

        private static SvgImageSource CreateBackIcon()
        {
            var icon = new SvgImageSource();
            icon.SetValue(SvgImageSource.SourceProperty, "Resources.Image.Back.svg");
            return icon;
        }

        /// <summary>
        /// Reuses the back icon; rotation 90 points it up for the "-1" step and -90 points it down
        /// for the "1" step. The parameter goes to the command as a string.
        /// </summary>
        private static ImageButton CreateArrowButton(string commandPath, string parameter, double rotation)
        {
            var button = new ImageButton
            {
                BackgroundColor = Color.Transparent,
                CommandParameter = parameter,
                HeightRequest = 37,
                HorizontalOptions = LayoutOptions.Center,
                Rotation = rotation,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 18,
                Source = CreateBackIcon()
            };
            button.SetBinding(ImageButton.CommandProperty, commandPath);
            return button;
        }

        private static Label CreateCaption(string text)
        {
            var label = new Label
            {
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = text,
                TextColor = FromResources<Color>("Gray-700")
            };
            label.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Regular");
            return label;
        }

        private static Label CreateAmountLabel(string path, string colorKey)
        {
            var label = new Label
            {
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = FromResources<Color>(colorKey)
            };
            label.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Bold");
            // Appends the bonus unit to whatever AccrualText or RedemptionText holds, with no
            // number formatting.
            label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: "{0} бонусов"));
            return label;
        }
    }
}
