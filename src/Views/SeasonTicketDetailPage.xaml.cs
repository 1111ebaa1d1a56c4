/*
 * Builds the season-ticket detail screen entirely in code. A fixed header holds a title and a back
 * button bound to GoBackCommand. Below it, a scrolling column shows items from the view model's
 * HelpSubscription collection, then three cards that navigate to other pages with values bound to
 * CurrentSubscription. ItemTemplateLoader draws each item and hands its voucher list to a
 * SubscriptionTemplateSelector, which picks one of three templates registered in the content
 * layout's resources. The loaders keep the chain of objects around their template so resource
 * lookups can walk outward to the page. The view model is attached through Prism's autowiring.
 */
using System;
using System.Windows.Input;
using Prism.Mvvm;
using Prism.Navigation.Xaml;
using Prism.Xaml;
using CaltaNia.Controls;
using CaltaNia.Converters;
using CaltaNia.Helpers;
using CaltaNia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Svg;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;
using Parameter = Prism.Xaml.Parameter;
using CachedImage = FFImageLoading.Forms.CachedImage;
using SvgCachedImage = FFImageLoading.Svg.Forms.SvgCachedImage;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeasonTicketDetailPage : ContentPage
    {
        /// <summary>
        /// Holds the page itself; it is assigned once in InitializeComponent, next to the "Page"
        /// name registration.
        /// </summary>
        private ContentPage Page;

        /// <summary>
        /// InitializeComponent creates all layout, resources and bindings, so the page has full
        /// content as soon as construction returns.
        /// </summary>
        public SeasonTicketDetailPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Order matters here. The name scope and the "Page" name come first. Next, the converter,
        /// the three voucher templates, the selector and the item template are added to the content
        /// layout's resources, before any view that looks them up is created. The selector refers
        /// to the same template instances that are registered. The ColorPage binding and autowiring
        /// follow, then the header, the item list and the link cards. On iOS the header gets 30
        /// units of top padding; other platforms get none. The scroll view joins the root only once
        /// its content is complete.
        /// </summary>
        private void InitializeComponent()
        {
            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("Page", this);
            if (StyleId == null)
            {
                StyleId = "Page";
            }
            Page = this;

            var rootLayout = new StackLayout { VerticalOptions = LayoutOptions.StartAndExpand };
            var scrollView = new ScrollView { VerticalScrollBarVisibility = ScrollBarVisibility.Never };
            var contentLayout = new StackLayout();
            var resources = new ResourceDictionary();
            contentLayout.Resources = resources;

            resources.Add("ColumnHeightConverter", new ColumnHeightConverter());

            var purchasedLessTen = new DataTemplate();
            var purchasedLessTenLoader = new PurchasedLessTenTemplateLoader();
            purchasedLessTenLoader.parentValues = new object[] { purchasedLessTen, resources, contentLayout, scrollView, rootLayout, this };
            purchasedLessTenLoader.root = this;
            ((IDataTemplate)purchasedLessTen).LoadTemplate = purchasedLessTenLoader.LoadDataTemplate;
            resources.Add("PurchasedLessTen", purchasedLessTen);

            var purchasedMoreTen = new DataTemplate();
            var purchasedMoreTenLoader = new PurchasedMoreTenTemplateLoader();
            purchasedMoreTenLoader.parentValues = new object[] { purchasedMoreTen, resources, contentLayout, scrollView, rootLayout, this };
            purchasedMoreTenLoader.root = this;
            ((IDataTemplate)purchasedMoreTen).LoadTemplate = purchasedMoreTenLoader.LoadDataTemplate;
            resources.Add("PurchasedMoreTen", purchasedMoreTen);

            var notPurchased = new DataTemplate();
            var notPurchasedLoader = new NotPurchasedTemplateLoader();
            notPurchasedLoader.parentValues = new object[] { notPurchased, resources, contentLayout, scrollView, rootLayout, this };
            notPurchasedLoader.root = this;
            ((IDataTemplate)notPurchased).LoadTemplate = notPurchasedLoader.LoadDataTemplate;
            resources.Add("NotPurchased", notPurchased);

            var templateSelector = new SubscriptionTemplateSelector
            {
                NotPurchased = notPurchased,
                PurchasedLessTen = purchasedLessTen,
                PurchasedMoreTen = purchasedMoreTen
            };
            resources.Add("SubscriptionTemplateSelector", templateSelector);

            var itemTemplate = new DataTemplate();
            var itemTemplateLoader = new ItemTemplateLoader();
            itemTemplateLoader.parentValues = new object[] { itemTemplate, resources, contentLayout, scrollView, rootLayout, this };
            itemTemplateLoader.root = this;
            ((IDataTemplate)itemTemplate).LoadTemplate = itemTemplateLoader.LoadDataTemplate;
            resources.Add("Template", itemTemplate);

            this.SetBinding(BackgroundColorProperty, "ColorPage");
            Title = "Season Ticket Detail";
            ViewModelLocator.SetAutowireViewModel(this, true);

            var header = new Grid
            {
                BackgroundColor = Color.White,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 30, 0, 0) : default(Thickness)
            };

            var titleBorder = new SfBorder();
            titleBorder.BackgroundColor = (Color)Application.Current.Resources["Gray-White"];
            titleBorder.SetValue(SfBorder.BorderWidthProperty, 0d);
            titleBorder.SetValue(Grid.RowProperty, 0);
            titleBorder.VerticalOptions = LayoutOptions.Start;
            var titleLabel = new Label
            {
                Padding = new Thickness(0, 5, 0, 10),
                Style = (Style)Application.Current.Resources["TitleStyle"],
                Text = "Абонементы",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            titleBorder.SetValue(ContentView.ContentProperty, titleLabel);
            header.Children.Add(titleBorder);

            var backButton = new ImageButton
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 37,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(10, 0, 0, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 18,
                Source = CreateBackIcon()
            };
            backButton.SetBinding(ImageButton.CommandProperty, "GoBackCommand");
            Grid.SetRow(backButton, 0);
            header.Children.Add(backButton);

            var headerShadow = new SfBorder();
            headerShadow.SetValue(SfBorder.BorderWidthProperty, 0d);
            headerShadow.SetValue(Grid.RowProperty, 1);
            headerShadow.SetValue(SfBorder.HasShadowProperty, true);
            headerShadow.HeightRequest = 1;
            headerShadow.ShadowY = 1f;
            headerShadow.VerticalOptions = LayoutOptions.Start;
            header.Children.Add(headerShadow);

            rootLayout.Children.Add(header);

            var subscriptionsLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            BindableLayout.SetItemTemplate(subscriptionsLayout, itemTemplate);
            subscriptionsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "HelpSubscription");
            contentLayout.Children.Add(subscriptionsLayout);

            var descriptionParameters = new NavigationParameters();
            var descriptionParameter = new NavigationParameter { Key = "Description" };
            descriptionParameter.SetBinding(Parameter.ValueProperty, "CurrentSubscription.Description");
            descriptionParameters.Add(descriptionParameter);
            var descriptionCard = CreateLinkCard("Описание", "SeasonTicketDescriptionPage", descriptionParameters, new Thickness(10, 0), nameScope, contentLayout, scrollView, rootLayout);
            descriptionCard.VerticalOptions = LayoutOptions.Start;
            contentLayout.Children.Add(descriptionCard);

            var productsParameters = new NavigationParameters();
            var productsParameter = new NavigationParameter { Key = "Products" };
            productsParameter.SetBinding(Parameter.ValueProperty, "CurrentSubscription.Products");
            productsParameters.Add(productsParameter);
            var productsTitleParameter = new NavigationParameter { Key = "Title" };
            productsTitleParameter.SetValue(Parameter.ValueProperty, "Список товаров");
            productsParameters.Add(productsTitleParameter);
            var productsCard = CreateLinkCard("Список товаров", "ListItemForProductsSeasonTicketPage", productsParameters, new Thickness(10, 0, 10, 0), nameScope, contentLayout, scrollView, rootLayout);
            contentLayout.Children.Add(productsCard);

            var gasStationsParameters = new NavigationParameters();
            var gasStationsParameter = new NavigationParameter { Key = "GasStations" };
            gasStationsParameter.SetBinding(Parameter.ValueProperty, "CurrentSubscription.GasStations");
            gasStationsParameters.Add(gasStationsParameter);
            var gasStationsTitleParameter = new NavigationParameter { Key = "Title" };
            gasStationsTitleParameter.SetValue(Parameter.ValueProperty, "Список АЗС");
            gasStationsParameters.Add(gasStationsTitleParameter);
            var gasStationsCard = CreateLinkCard("Список АЗС", "ListItemForGasStationSeasonTicketPage", gasStationsParameters, new Thickness(10, 0, 10, 20), nameScope, contentLayout, scrollView, rootLayout);
            contentLayout.Children.Add(gasStationsCard);

            scrollView.Content = contentLayout;
            rootLayout.Children.Add(scrollView);
            Content = rootLayout;
        }

        /// <summary>
        /// Builds one white, rounded, shadowed card 44 units high, with a label on the left and a
        /// forward arrow on the right. Tapping it runs Prism's navigate-to command for pageName
        /// with the given parameters. The parent objects passed in let that command be created as
        /// if it were written in XAML inside this page.
        /// </summary>
        private SfBorder CreateLinkCard(string text, string pageName, NavigationParameters parameters, Thickness margin, INameScope nameScope, StackLayout contentLayout, ScrollView scrollView, StackLayout rootLayout)
        {
            var card = new SfBorder();
            card.SetValue(SfBorder.BackgroundColorProperty, Color.White);
            card.SetValue(SfBorder.BorderWidthProperty, 0d);
            card.SetValue(SfBorder.CornerRadiusProperty, new Thickness(12));
            card.SetValue(SfBorder.HasShadowProperty, true);
            card.HeightRequest = 44;
            card.Margin = margin;
            card.ShadowColor = (Color)Application.Current.Resources["Gray-300"];

            var tap = new TapGestureRecognizer();
            var navigateTo = new NavigateToExtension { Name = pageName };
            // The parent chain runs from the innermost object outward: tap, card, content layout,
            // scroll view, root layout, then the page. The gesture's Command property is the
            // target, so the extension can see where it sits in the visual tree.
            var valueTargetProvider = new SimpleValueTargetProvider(
                new object[] { tap, card, contentLayout, scrollView, rootLayout, this },
                TapGestureRecognizer.CommandProperty,
                nameScope);
            var serviceProvider = new XamlServiceProvider();
            serviceProvider.Add(typeof(IProvideValueTarget), valueTargetProvider);
            serviceProvider.Add(typeof(IReferenceProvider), valueTargetProvider);
            // ProvideValue yields the ICommand assigned to the gesture. The navigation parameters
            // built by the caller are sent along as its CommandParameter.
            tap.Command = ((IMarkupExtension<ICommand>)navigateTo).ProvideValue(serviceProvider);
            tap.CommandParameter = parameters;
            card.GestureRecognizers.Add(tap);

            // The star column gives the label all remaining width, while the auto column only fits
            // the arrow.
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                Padding = new Thickness(20, 0, 26, 0)
            };

            var label = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Text = text,
                TextColor = (Color)Application.Current.Resources["Gray-700"],
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(label, 0);
            grid.Children.Add(label);

            // Reuses the back icon, turned 180 degrees so it points forward.
            var arrow = new Image
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 37,
                HorizontalOptions = LayoutOptions.Start,
                Rotation = 180,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 18,
                Source = CreateBackIcon()
            };
            Grid.SetColumn(arrow, 1);
            grid.Children.Add(arrow);

            card.SetValue(ContentView.ContentProperty, grid);
            return card;
        }

        /// <summary>
        /// Each call returns a new image source, so the back button and every card arrow get their
        /// own instance, all read from the same embedded SVG resource path.
        /// </summary>
        private static SvgImageSource CreateBackIcon()
        {
            var icon = new SvgImageSource();
            icon.SetValue(SvgImageSource.SourceProperty, "Resources.Image.Back.svg");
            return icon;
        }

        /// <summary>
        /// Returns a template rather than a view; PurchasedLessTenTemplateLoader creates one per
        /// call and immediately runs CreateContent on it. The view it builds shows a row of helper
        /// icons from HelperList above a quantity caption.
        /// </summary>
        private DataTemplate CreateSubscriptionTemplate()
        {
            return new DataTemplate(() =>
            {
                // With NoWrap and SpaceBetween, the icons stay on one line with the free space
                // spread between them, so many items squeeze together rather than wrap.
                var helperList = new FlexLayout
                {
                    AlignContent = FlexAlignContent.Start,
                    Direction = FlexDirection.Row,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    JustifyContent = FlexJustify.SpaceBetween,
                    VerticalOptions = LayoutOptions.Start,
                    Wrap = FlexWrap.NoWrap
                };
                helperList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("HelperList"));
                BindableLayout.SetItemTemplate(helperList, CreateHelperSubscriptionTemplate());

                var availableLabel = new Label
                {
                    FontSize = 18,
                    TextColor = (Color)Application.Current.Resources["Gray-700"]
                };
                availableLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Medium");
                // The two labels sit side by side. With AvailableQuantity 3 and ProductAmount 10,
                // this one reads "Осталось: 3 из" and the next reads " 10"; the leading space in
                // the second format separates the numbers.
                availableLabel.SetBinding(Label.TextProperty, new Binding("AvailableQuantity", stringFormat: "Осталось: {0} из"));

                var amountLabel = new Label
                {
                    FontSize = 18,
                    TextColor = (Color)Application.Current.Resources["Gray-700"]
                };
                amountLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Medium");
                amountLabel.SetBinding(Label.TextProperty, new Binding("ProductAmount", stringFormat: " {0}"));

                var quantityStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 10),
                    Orientation = StackOrientation.Horizontal
                };
                quantityStack.Children.Add(availableLabel);
                quantityStack.Children.Add(amountLabel);

                var contentStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 20, 0, 0),
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                contentStack.Children.Add(helperList);
                contentStack.Children.Add(quantityStack);

                return new SfBorder
                {
                    BackgroundColor = Color.White,
                    BorderWidth = 0,
                    CornerRadius = new Thickness(12),
                    HasShadow = true,
                    Padding = new Thickness(15, 10),
                    ShadowColor = (Color)Application.Current.Resources["Gray-400"],
                    Content = contentStack
                };
            });
        }

        /// <summary>
        /// Each helper item is a single-cell grid that places the item's icon and a used mark both
        /// in row 0, so the mark is drawn over the icon.
        /// </summary>
        private static DataTemplate CreateHelperSubscriptionTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();

                var icon = new SvgCachedImage
                {
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 23d
                };
                Grid.SetRow(icon, 0);
                icon.SetBinding(CachedImage.SourceProperty, nameof(HelperSubscription.ImgBase64));

                // When IsUsed matches "True", the trigger drops the icon to 0.1 opacity, fading it
                // under the mark.
                var usedTrigger = new DataTrigger(typeof(SvgCachedImage))
                {
                    Binding = new Binding(nameof(HelperSubscription.IsUsed)),
                    Value = "True"
                };
                usedTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.1 });
                icon.Triggers.Add(usedTrigger);
                grid.Children.Add(icon);

                var usedMark = new Image
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(usedMark, 0);
                // The mark is shown only while IsUsed is true, so unused items show just the icon.
                usedMark.SetBinding(VisualElement.IsVisibleProperty, nameof(HelperSubscription.IsUsed));

                var usedSource = new SvgImageSource();
                usedSource.SetValue(SvgImageSource.SourceProperty, "Resources.Image.UsedItem.svg");
                usedMark.Source = usedSource;
                grid.Children.Add(usedMark);

                return grid;
            });
        }

        /// <summary>
        /// Builds the voucher card chosen by PurchasedMoreTenTemplateLoader: a two-part bar above
        /// the same remaining-of-total caption as the other purchased template. Each call looks up
        /// its colors and converter through FindResource.
        /// </summary>
        private View CreateSubscriptionQuantityView()
        {
            var card = new SfBorder
            {
                BackgroundColor = Color.White,
                BorderWidth = 0d,
                CornerRadius = new Thickness(12d),
                HasShadow = true,
                Padding = new Thickness(15d, 10d),
                ShadowColor = (Color)FindResource("Gray-400")
            };

            var cardLayout = new StackLayout();

            var quantityBar = new Grid
            {
                HeightRequest = 10d,
                Margin = new Thickness(50d, 10d, 50d, 0d)
            };

            // The two column widths are whatever ColumnHeightConverter returns for
            // AvailableQuantity and AvailableQuantityWithoutProductAmount. The split between the
            // green part in column 0 and the gray part in column 1 follows those two converted
            // values.
            var availableColumn = new ColumnDefinition();
            availableColumn.SetBinding(
                ColumnDefinition.WidthProperty,
                "AvailableQuantity",
                converter: (IValueConverter)FindResource("ColumnHeightConverter"));
            quantityBar.ColumnDefinitions.Add(availableColumn);

            var usedColumn = new ColumnDefinition();
            usedColumn.SetBinding(
                ColumnDefinition.WidthProperty,
                "AvailableQuantityWithoutProductAmount",
                converter: (IValueConverter)FindResource("ColumnHeightConverter"));
            quantityBar.ColumnDefinitions.Add(usedColumn);

            // Only the outer corners are rounded, on the left for the green part and on the right
            // for the gray part, so the two parts read as one pill-shaped bar.
            var availablePart = new SfBorder
            {
                BackgroundColor = (Color)FindResource("Green"),
                BorderWidth = 0d,
                CornerRadius = new Thickness(12d, 0d, 0d, 12d),
                HeightRequest = 10d
            };
            Grid.SetColumn(availablePart, 0);
            quantityBar.Children.Add(availablePart);

            var usedPart = new SfBorder
            {
                BackgroundColor = (Color)FindResource("Gray-700"),
                BorderWidth = 0d,
                CornerRadius = new Thickness(0d, 12d, 12d, 0d),
                HeightRequest = 10d
            };
            Grid.SetColumn(usedPart, 1);
            quantityBar.Children.Add(usedPart);

            cardLayout.Children.Add(quantityBar);

            var captionLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0d, 10d),
                Orientation = StackOrientation.Horizontal
            };

            var availableLabel = new Label
            {
                FontSize = 18d
            };
            availableLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Medium");
            availableLabel.SetBinding(Label.TextProperty, "AvailableQuantity", stringFormat: "Осталось: {0} из");
            availableLabel.TextColor = (Color)FindResource("Gray-700");
            captionLayout.Children.Add(availableLabel);

            var totalLabel = new Label
            {
                FontSize = 18d
            };
            totalLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Medium");
            totalLabel.SetBinding(Label.TextProperty, "ProductAmount", stringFormat: " {0}");
            totalLabel.TextColor = (Color)FindResource("Gray-700");
            captionLayout.Children.Add(totalLabel);

            cardLayout.Children.Add(captionLayout);

            card.Content = cardLayout;
            return card;
        }

        /// <summary>
        /// Checks the page's own Resources first, then falls back to the application dictionary.
        /// The application indexer throws if the key is missing there too.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }

  /// <summary>
  /// Builds the not-purchased voucher: the price on the left and a green "Оплатить" button on the
  /// right, inside a white rounded card 73 units high.
  /// </summary>
  private object LoadNotPurchasedTemplate()
  {
   var priceCaptionLabel = new Label()
   {
    FontSize = 14,
    HorizontalTextAlignment = TextAlignment.Start,
    Text = "Стоимость:",
    TextColor = (Color)FindStaticResource("Gray-700")
   };
   priceCaptionLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Regular");

   var priceLabel = new Label()
   {
    FontSize = 22,
    HorizontalTextAlignment = TextAlignment.Start,
    TextColor = (Color)FindStaticResource("Gray-700")
   };
   priceLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Bold");
   // G0 prints the number without forced decimals, so a Price of 1500 shows as "1500 ₽".
   priceLabel.SetBinding(Label.TextProperty, new Binding("Price", stringFormat: "{0:G0} ₽"));

   var priceLayout = new StackLayout()
   {
    Children = { priceCaptionLabel, priceLabel }
   };
   Grid.SetColumn(priceLayout, 0);

   var buyLabel = new Label()
   {
    FontSize = 16,
    HorizontalTextAlignment = TextAlignment.Center,
    Text = "Оплатить",
    TextColor = Color.White,
    VerticalTextAlignment = TextAlignment.Center
   };
   // The font family is set once from the resource's current value, unlike the dynamic-resource
   // fonts elsewhere. Later changes to "Roboto-Medium" therefore do not reach this label.
   buyLabel.SetValue(Label.FontFamilyProperty, FindStaticResource("Roboto-Medium"));

   var tapGesture = new TapGestureRecognizer();
   // The gesture takes the page's BindingContext instead of the voucher item's, so
   // OpenBuyTicketPageCommand on the next line resolves on the page's view model. No
   // CommandParameter is set.
   tapGesture.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: this));
   tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OpenBuyTicketPageCommand"));

   var buyButton = new Frame()
   {
    BackgroundColor = (Color)FindStaticResource("Green"),
    CornerRadius = 12,
    HasShadow = false,
    HeightRequest = 46,
    HorizontalOptions = LayoutOptions.End,
    WidthRequest = 130,
    StyleId = "BuyButton",
    Content = buyLabel,
    GestureRecognizers = { tapGesture }
   };
   // Column 1 is star width, but HorizontalOptions End and a 130-unit WidthRequest keep the button
   // at its right edge.
   Grid.SetColumn(buyButton, 1);

   var border = new SfBorder()
   {
    BackgroundColor = Color.White,
    BorderWidth = 0,
    CornerRadius = new Thickness(12),
    HasShadow = true,
    HeightRequest = 73,
    Padding = new Thickness(15, 2),
    ShadowColor = (Color)FindStaticResource("Gray-400"),

    Content = new Grid()
    {
     ColumnDefinitions =
     {
      new ColumnDefinition { Width = GridLength.Auto },
      new ColumnDefinition { Width = GridLength.Star }
     },
     Margin = new Thickness(5, 0, 0, 0),
     VerticalOptions = LayoutOptions.Center,
     Children = { priceLayout, buyButton }
    }
   };

   // Gives each created card its own name scope holding BuyButton, instead of registering the name
   // in the page's scope.
   var nameScope = new NameScope();
   NameScope.SetNameScope(border, nameScope);
   ((INameScope)nameScope).RegisterName("BuyButton", buyButton);

   return border;
  }

  /// <summary>
  /// Uses the same lookup order as FindResource: the page's Resources, then the application's.
  /// </summary>
  private object FindStaticResource(string key)
  {
   if (Resources.TryGetValue(key, out var value))
    return value;
   return Application.Current.Resources[key];
  }

        /// <summary>
        /// Loaders of the page's templates: each is given the objects around its template and the
        /// page, and builds one item view per call.
        /// </summary>
        private sealed class PurchasedLessTenTemplateLoader
        {
            /// <summary>
            /// Set in InitializeComponent to the template, followed by the resources, content
            /// layout, scroll view, root layout and page, innermost first.
            /// </summary>
            internal object[] parentValues;
            internal SeasonTicketDetailPage root;

            internal object LoadDataTemplate()
            {
                // Builds a fresh template and returns its content, so every voucher using this
                // template gets a new view tree.
                return root.CreateSubscriptionTemplate().CreateContent();
            }
        }

        private sealed class PurchasedMoreTenTemplateLoader
        {
            internal object[] parentValues;
            internal SeasonTicketDetailPage root;

            internal object LoadDataTemplate()
            {
                // Returns the quantity card directly, one new view per call.
                return root.CreateSubscriptionQuantityView();
            }
        }

        private sealed class NotPurchasedTemplateLoader
        {
            internal object[] parentValues;
            internal SeasonTicketDetailPage root;

            internal object LoadDataTemplate()
            {
                // Delegates to the page, which builds a new not-purchased card with its own name
                // scope on each call.
                return root.LoadNotPurchasedTemplate();
            }
        }

        /// <summary>
        /// The item card of SeasonTicketDetailPage.xaml: picture, name, subhead and short
        /// description over the vouchers, which the page's selector draws.
        /// </summary>
        private sealed class ItemTemplateLoader
        {
            internal object[] parentValues;
            internal SeasonTicketDetailPage root;

            /// <summary>
            /// Called once per HelpSubscription item. The card gets its own name scope, with itself
            /// registered as "Template".
            /// </summary>
            internal object LoadDataTemplate()
            {
                var card = new SfBorder();
                INameScope nameScope = new NameScope();
                NameScope.SetNameScope(card, nameScope);
                nameScope.RegisterName("Template", card);
                card.BorderWidth = 0d;
                card.HorizontalOptions = LayoutOptions.Fill;
                card.Margin = new Thickness(10, 10, 10, 5);

                var content = new StackLayout { VerticalOptions = LayoutOptions.StartAndExpand };

                var image = new SvgCachedImage
                {
                    HeightRequest = 57,
                    Margin = new Thickness(15),
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 43
                };
                image.SetBinding(CachedImage.SourceProperty, "ImgBase64");
                content.Children.Add(image);

                var nameLabel = new Label
                {
                    FontSize = 24,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(10, 10, 10, 0),
                    TextColor = (Color)FindStaticResource("Gray-Black", card)
                };
                nameLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Bold");
                nameLabel.SetBinding(Label.TextProperty, "Name");
                content.Children.Add(nameLabel);

                var subHeadLabel = new Label
                {
                    FontSize = 18,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(10, 3)
                };
                subHeadLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Medium");
                subHeadLabel.SetBinding(Label.TextProperty, "SubHead");
                content.Children.Add(subHeadLabel);

                var descriptionLabel = new Label
                {
                    FontSize = 14,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(10, 0, 10, 20),
                    TextColor = (Color)FindStaticResource("Gray-700", card)
                };
                descriptionLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Regular");
                descriptionLabel.SetBinding(Label.TextProperty, "DescriptionShort");
                content.Children.Add(descriptionLabel);

                var vouchers = new StackLayout();
                // The selector is resolved by walking vouchers, content and card, then the
                // parentValues chain, which reaches the dictionary where InitializeComponent
                // registered it. For each entry of ListForTemplate, the selector then supplies one
                // of the three voucher templates.
                BindableLayout.SetItemTemplateSelector(vouchers, (DataTemplateSelector)FindStaticResource("SubscriptionTemplateSelector", vouchers, content, card));
                vouchers.SetBinding(BindableLayout.ItemsSourceProperty, "ListForTemplate");
                content.Children.Add(vouchers);

                card.Content = content;
                return card;
            }

            /// <summary>
            /// Looks the key up from the given elements outward through parentValues, then in the
            /// application's resources, as a StaticResource in the XAML would.
            /// </summary>
            private object FindStaticResource(string key, params object[] elements)
            {
                // The given elements come first and parentValues after, so the lookup runs
                // nearest-first. For the selector, the chain is vouchers, content, card, the item
                // template, the resources, content layout, scroll view, root layout, then the
                // page.
                object[] objectAndParents = new object[elements.Length + parentValues.Length];
                Array.Copy(elements, 0, objectAndParents, 0, elements.Length);
                Array.Copy(parentValues, 0, objectAndParents, elements.Length, parentValues.Length);
                var serviceProvider = new XamlServiceProvider();
                // No target property or name scope is given, because only the resource lookup is
                // needed.
                serviceProvider.Add(typeof(IProvideValueTarget), new SimpleValueTargetProvider(objectAndParents, null, null));
                return ((IMarkupExtension)new StaticResourceExtension { Key = key }).ProvideValue(serviceProvider);
            }
        }
    }
}
