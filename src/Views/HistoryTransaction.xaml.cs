/*
 * Builds the transaction history page in code: a header with a back button, a card for picking
 * year and month that shows accrual and redemption totals, and a pull-to-refresh list of receipts
 * under a busy overlay. Every binding path resolves against the view model that Prism's locator
 * attaches to the page, so the page keeps no data of its own. Each receipt is an expander card
 * whose header shows the date and points and whose body lists the receipt's lines through a nested
 * template. The map button on a card hands the receipt's gas station id to the view model's
 * GoToMap command. The nested line template finds its resources by walking up from Container, so
 * Container must already be assigned when the first line is built.
 */
using System;
using System.Collections.Generic;
using Prism.Mvvm;
using Prism.Navigation.Xaml;
using CaltaNia.Controls;
using CaltaNia.Converters;
using CaltaNia.Extensions;
using CaltaNia.Models;
using CaltaNia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Svg;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoryTransaction : ContentPage
    {
        /// <summary>
        /// InitializeComponent here is the private method below, which builds the whole visual tree
        /// in code at construction.
        /// </summary>
        public HistoryTransaction() => InitializeComponent();

        /// <summary>
        /// Click handler attached to every receipt's map button in LoadTransactionItemTemplate,
        /// rather than bound as a command.
        /// </summary>
        void ImageButton_OnClicked(object sender, EventArgs e)
        {
            // The button inherits the receipt item as its BindingContext from the list template,
            // so any other context gives null and the click does nothing.
            var order = (sender as ImageButton).BindingContext as OrderContent;
            // The view model is read from the page's own BindingContext, which Prism's autowiring
            // sets; before that, the click is ignored.
            if (order != null && BindingContext is HistoryTransactionViewModel vm)
            {
                // Only the station id is passed as the command parameter, not the whole order.
                vm.GoToMap.Execute(order.GasStationId);
            }
        }

        /// <summary>
        /// The receipt list, kept as a field so LoadTransactionRowTemplate can walk its parent
        /// chain, which includes the ScrollView that holds RowVisibleConverter.
        /// </summary>
        private StackLayout Container;

        /// <summary>
        /// The root grid has four rows: header (row 0), shadow line (row 1), period card (row 2)
        /// and list area (row 3). Only the last row is star-sized, so the list gets the leftover
        /// height. The header's top padding is 30 on iOS, 5 on Android and 0 elsewhere. The year
        /// and month labels format CurrentYear and CurrentMonth with the yyyy and MMMM patterns. In
        /// row 3 a half-transparent gray overlay and a spinner follow IsBusy, drawn above the
        /// refresh view. The whole grid sits inside a delayed view that shows its own spinner until
        /// the content loads.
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

        /// <summary>
        /// Reads only the application dictionary and casts the value, ignoring page resources; a
        /// missing key or a value of another type fails while the page is being constructed.
        /// </summary>
        private static T FromResources<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// Each call creates a new source, so the back button and every arrow button get their own
        /// instance.
        /// </summary>
        private static SvgImageSource CreateBackIcon()
        {
            var icon = new SvgImageSource();
            // The path names an embedded SVG resource and is set through the source bindable
            // property.
            icon.SetValue(SvgImageSource.SourceProperty, "Resources.Image.Back.svg");
            return icon;
        }

        /// <summary>
        /// Reuses the back icon as an arrow: rotation 90 is used for the upper button and -90 for
        /// the lower one. The parameter is a string ("-1" or "1") handed unchanged to the bound
        /// command, so the upper month button calls AddMonthCommand with "-1". AutomationId joins
        /// path and parameter, giving distinct ids such as AddYearCommand-1 and AddMonthCommand1
        /// across the four buttons.
        /// </summary>
        private static ImageButton CreateArrowButton(string commandPath, string parameter, double rotation)
        {
            var button = new ImageButton
            {
                AutomationId = commandPath + parameter,
                BackgroundColor = Color.Transparent,
                CommandParameter = parameter,
                HeightRequest = 37,
                HorizontalOptions = LayoutOptions.Center,
                Rotation = rotation,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 18,
                Source = CreateBackIcon()
            };
            // Only the command is bound; the parameter stays a constant set above.
            button.SetBinding(ImageButton.CommandProperty, commandPath);
            return button;
        }

        /// <summary>
        /// Left-aligned caption in the regular font, used above each total.
        /// </summary>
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

        /// <summary>
        /// The bound value is shown with the " бонусов" suffix, so an AccrualText of 150 renders as
        /// "150 бонусов". colorKey is looked up in application resources: Green for accruals,
        /// Gray-400 for redemptions.
        /// </summary>
        private static Label CreateAmountLabel(string path, string colorKey)
        {
            var label = new Label
            {
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = FromResources<Color>(colorKey)
            };
            label.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Bold");
            label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: "{0} бонусов"));
            return label;
        }

        /// <summary>
        /// Looks in the page's own Resources first, then in the application's. No other ancestors
        /// are searched, so resources on the ScrollView are not visible here. A key missing from
        /// both makes the application dictionary's indexer throw.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds one receipt card. It runs through TransactionItemTemplate each time the list
        /// creates an item, so no controls are shared between cards. Its binding paths
        /// (DateTransaction, HeaderView, PointsPlus, IsPlus, PointsMinus, GasStationName,
        /// IsHaveGasStation, ListTransaction, Sum) resolve against the receipt item.
        /// </summary>
        private object LoadTransactionItemTemplate()
        {
            var item = new SfBorder { StyleId = "item" };
            item.SetValue(View.MarginProperty, new Thickness(10, 1));
            item.SetValue(SfBorder.BorderWidthProperty, 0d);
            item.SetValue(SfBorder.CornerRadiusProperty, new Thickness(12));
            item.SetValue(SfBorder.HasShadowProperty, true);
            item.ShadowColor = (Color)GetStaticResource("Gray-500");

            // The header stays visible, and the expander toggles the content grid below it with
            // 200 ms expand and collapse animations.
            var expander = new Xamarin.CommunityToolkit.UI.Views.Expander
            {
                StyleId = "Expander",
                BackgroundColor = (Color)GetStaticResource("Gray-White"),
                CollapseAnimationLength = 200,
                ExpandAnimationLength = 200
            };

            // Five columns: date in a fixed 50, separator and HeaderView auto-sized, arrow in the
            // star column, points in a fixed 60.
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
            // The date is shown as two-digit day, month and year separated by dots.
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
            // The receipt supplies a ready-made view as HeaderView, and the border simply hosts
            // it.
            headerContent.SetBinding(ContentView.ContentProperty, "HeaderView");
            header.Children.Add(headerContent);

            var arrowSource = new SvgImageSource();
            arrowSource.SetValue(SvgImageSource.SourceProperty, "Resources.Image.triangle.svg");
            // The collapsed arrow is green and flipped by RotationX 180. The trigger below swaps
            // in a gray-black source and resets the flip to 0 while the card is expanded.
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

            // The binding source is the expander itself, not the item, so the arrow follows the
            // card's own expanded state.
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

            // PointsPlus in green is the default. When IsPlus is false, the trigger rebinds Text
            // to PointsMinus and turns it red, so a card shows only one of the two values.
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

            // The left column (67 wide) holds the station panel across both rows. The right column
            // has the line list in row 0 and the total in row 1.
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
            // The station name and the map button are both hidden when IsHaveGasStation is false.
            stationLabel.SetBinding(VisualElement.IsVisibleProperty, "IsHaveGasStation");
            stationLabel.SetBinding(Label.TextProperty, "GasStationName");

            // When the station name equals this exact text, it is replaced by a short form. Other
            // names are shown uppercased and wrapped.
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
                AutomationId = "GoToMap",
                Margin = new Thickness(0, 20, 0, 0),
                HeightRequest = 34,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                WidthRequest = 47
            };
            goToMapButton.Clicked += ImageButton_OnClicked;
            goToMapButton.SetBinding(VisualElement.IsVisibleProperty, "IsHaveGasStation");
            // The image markup extension is called directly with a null service provider to load
            // the embedded PNG.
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
            // Each line in ListTransaction is built by LoadTransactionRowTemplate, which needs
            // Container already in the tree to reach RowVisibleConverter.
            BindableLayout.SetItemTemplate(transactions, new DataTemplate(LoadTransactionRowTemplate));
            content.Children.Add(transactions);

            // The negative top margin pulls the total up against the line list above it.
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

        /// <summary>
        /// One line of a receipt. Its resources (RowVisibleConverter on the list's ScrollView) are
        /// looked up through the list's parents, as a StaticResource in XAML would be.
        /// </summary>
        private object LoadTransactionRowTemplate()
        {
            // Collects Container and each of its ancestors, nearest first, at the moment a line is
            // created. The array is rebuilt on every call, so it reflects the current tree.
            var parentValues = new List<object>();
            for (Element parent = Container; parent != null; parent = parent.Parent)
            {
                parentValues.Add(parent);
            }
            // The collected chain becomes the search order for the line template's FindResource.
            return new TransactionItemTemplate.PointsItemTemplate { parentValues = parentValues.ToArray() }.LoadDataTemplate();
        }

        private sealed partial class TransactionItemTemplate
        {
            /// <summary>
            /// The page whose LoadTransactionItemTemplate builds each card; it is set before the
            /// DataTemplate is handed to the list.
            /// </summary>
            internal HistoryTransaction root;

            /// <summary>
            /// One receipt card, built by the page.
            /// </summary>
            internal object LoadDataTemplate() => root.LoadTransactionItemTemplate();

            internal sealed partial class PointsItemTemplate
            {
                /// <summary>
                /// Elements searched in order by FindResource, so the nearest ancestor that defines
                /// a key wins.
                /// </summary>
                internal object[] parentValues;

                /// <summary>
                /// Builds one receipt line: a name of up to three lines on the left, and a two-row
                /// grid on the right with accrued points (green) and redeemed points (red). Each
                /// row's height is bound to its label's IsVisible through RowVisibleConverter. A
                /// label hides itself when its text length is 0, and when one label is hidden the
                /// other spans both rows, centered. For example, with AccrPoints "+10" and
                /// RedmPoints "", the red label hides and the green one spans two rows.
                /// </summary>
                internal object LoadDataTemplate()
                {
                    var nameLabel = new Label();
                    var labelAccrPoints = new Label();
                    var labelRedmPoints = new Label();
                    var pointsGrid = new Grid();
                    var rootGrid = new Grid();

                    // Each line gets its own name scope, so the two labels can be registered under
                    // fixed names in every row without clashing.
                    var nameScope = new NameScope();
                    NameScope.SetNameScope(rootGrid, nameScope);
                    ((INameScope)nameScope).RegisterName("LabelAccrPoints", labelAccrPoints);
                    // StyleId falls back to the registered name only when nothing set it earlier.
                    if (labelAccrPoints.StyleId == null)
                    {
                        labelAccrPoints.StyleId = "LabelAccrPoints";
                    }
                    ((INameScope)nameScope).RegisterName("LabelRedmPoints", labelRedmPoints);
                    if (labelRedmPoints.StyleId == null)
                    {
                        labelRedmPoints.StyleId = "LabelRedmPoints";
                    }

                    // The negative bottom margin of 30 overlaps consecutive lines, offsetting the
                    // 10 of bottom padding and the row spacing.
                    rootGrid.Margin = new Thickness(0, 0, 0, -30);
                    rootGrid.Padding = new Thickness(0, 0, 2, 10);
                    rootGrid.ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    };
                    rootGrid.RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = GridLength.Auto }
                    };
                    rootGrid.VerticalOptions = LayoutOptions.Start;

                    Grid.SetRow(nameLabel, 0);
                    Grid.SetColumn(nameLabel, 0);
                    nameLabel.Margin = new Thickness(5, 5, 20, 5);
                    nameLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                    nameLabel.HorizontalTextAlignment = TextAlignment.Start;
                    nameLabel.LineBreakMode = LineBreakMode.WordWrap;
                    nameLabel.MaxLines = 3;
                    nameLabel.SetBinding(Label.TextProperty, new Binding("FullNameToLayout"));
                    nameLabel.TextColor = (Color)FindResource("Gray-Text");
                    nameLabel.VerticalOptions = LayoutOptions.FillAndExpand;
                    nameLabel.VerticalTextAlignment = TextAlignment.Center;
                    rootGrid.Children.Add(nameLabel);

                    Grid.SetColumn(pointsGrid, 1);

                    var accrRow = new RowDefinition();
                    // The source is the label, not the item, so the row's height follows the
                    // label's visibility as the triggers below change it.
                    accrRow.SetBinding(RowDefinition.HeightProperty, new Binding("IsVisible",
                        converter: (IValueConverter)FindResource("RowVisibleConverter"),
                        converterParameter: "VisibleOn",
                        source: labelAccrPoints));
                    pointsGrid.RowDefinitions.Add(accrRow);

                    var redmRow = new RowDefinition();
                    redmRow.SetBinding(RowDefinition.HeightProperty, new Binding("IsVisible",
                        converter: (IValueConverter)FindResource("RowVisibleConverter"),
                        converterParameter: "VisibleOn",
                        source: labelRedmPoints));
                    pointsGrid.RowDefinitions.Add(redmRow);

                    Grid.SetRow(labelAccrPoints, 0);
                    labelAccrPoints.HorizontalTextAlignment = TextAlignment.End;
                    labelAccrPoints.SetBinding(Label.TextProperty, new Binding("AccrPoints"));
                    labelAccrPoints.TextColor = (Color)FindResource("Green");
                    labelAccrPoints.VerticalOptions = LayoutOptions.CenterAndExpand;
                    labelAccrPoints.VerticalTextAlignment = TextAlignment.Center;

                    // A text length of 0 hides the label. A null Text gives no Length value, so
                    // this trigger does not fire for it.
                    var accrEmptyTrigger = new DataTrigger(typeof(Label))
                    {
                        Binding = new Binding("Text.Length", source: labelAccrPoints),
                        Value = "0"
                    };
                    accrEmptyTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
                    labelAccrPoints.Triggers.Add(accrEmptyTrigger);

                    // When the redeemed label is hidden, the accrued label takes both rows and
                    // centers vertically.
                    var accrAloneTrigger = new DataTrigger(typeof(Label))
                    {
                        Binding = new Binding("IsVisible", source: labelRedmPoints),
                        Value = "False"
                    };
                    accrAloneTrigger.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
                    accrAloneTrigger.Setters.Add(new Setter { Property = Grid.RowSpanProperty, Value = 2 });
                    labelAccrPoints.Triggers.Add(accrAloneTrigger);
                    pointsGrid.Children.Add(labelAccrPoints);

                    Grid.SetRow(labelRedmPoints, 1);
                    labelRedmPoints.HorizontalTextAlignment = TextAlignment.End;
                    labelRedmPoints.SetBinding(Label.TextProperty, new Binding("RedmPoints"));
                    labelRedmPoints.TextColor = (Color)FindResource("Red");
                    labelRedmPoints.VerticalOptions = LayoutOptions.CenterAndExpand;
                    labelRedmPoints.VerticalTextAlignment = TextAlignment.Center;

                    // The mirror of the trigger on the accrued label: if that label is hidden,
                    // this one spans both rows.
                    var redmAloneTrigger = new DataTrigger(typeof(Label))
                    {
                        Binding = new Binding("IsVisible", source: labelAccrPoints),
                        Value = "False"
                    };
                    redmAloneTrigger.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
                    redmAloneTrigger.Setters.Add(new Setter { Property = Grid.RowSpanProperty, Value = 2 });
                    labelRedmPoints.Triggers.Add(redmAloneTrigger);

                    var redmEmptyTrigger = new DataTrigger(typeof(Label))
                    {
                        Binding = new Binding("Text.Length", source: labelRedmPoints),
                        Value = "0"
                    };
                    redmEmptyTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
                    labelRedmPoints.Triggers.Add(redmEmptyTrigger);
                    pointsGrid.Children.Add(labelRedmPoints);

                    rootGrid.Children.Add(pointsGrid);
                    return rootGrid;
                }

                /// <summary>
                /// Follows StaticResource-style lookup: the first match in parentValues order, then
                /// application resources. A key found in neither throws KeyNotFoundException naming
                /// the key, rather than returning null.
                /// </summary>
                private object FindResource(string key)
                {
                    if (parentValues != null)
                    {
                        foreach (var parent in parentValues)
                        {
                            // Entries that are not VisualElements, or that have no resources, are
                            // skipped.
                            if (parent is VisualElement element && element.Resources != null
                                && element.Resources.TryGetValue(key, out var value))
                            {
                                return value;
                            }
                        }
                    }
                    // The null-conditional check lets the lookup fall through to the exception
                    // when no application instance exists.
                    if (Application.Current?.Resources != null
                        && Application.Current.Resources.TryGetValue(key, out var appValue))
                    {
                        return appValue;
                    }
                    throw new KeyNotFoundException($"StaticResource not found for key {key}");
                }
            }
        }
    }
}
