using System.Windows.Input;
using Prism.Mvvm;
using Prism.Navigation.Xaml;
using Prism.Xaml;
using CaltaNia.Controls;
using CaltaNia.Converters;
using CaltaNia.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Svg;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace CaltaNia.Views
{
    public partial class SeasonTicketDetailPage : ContentPage
    {
        public SeasonTicketDetailPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the page in code in XAML-loader style: the name scope and the "Page" name are
        /// registered first so later lookups through the scope resolve this page.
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

            SetBinding(BackgroundColorProperty, "ColorPage");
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

        private SfBorder CreateLinkCard(string text, string pageName, NavigationParameters parameters, Thickness margin, INameScope nameScope, StackLayout contentLayout, ScrollView scrollView, StackLayout rootLayout)
        {
            var card = new SfBorder();
            card.SetValue(SfBorder.BackgroundColorProperty, Color.White);
            card.SetValue(SfBorder.BorderWidthProperty, 0d);
            // A 12-unit radius on every corner.
            card.SetValue(SfBorder.CornerRadiusProperty, new Thickness(12));
            card.SetValue(SfBorder.HasShadowProperty, true);
            card.HeightRequest = 44;
            card.Margin = margin;
            card.ShadowColor = (Color)Application.Current.Resources["Gray-300"];

            var tap = new TapGestureRecognizer();
            var navigateTo = new NavigateToExtension { Name = pageName };
            var valueTargetProvider = new SimpleValueTargetProvider(
                new object[] { tap, card, contentLayout, scrollView, rootLayout, this },
                TapGestureRecognizer.CommandProperty,
                nameScope);
            var serviceProvider = new XamlServiceProvider();
            serviceProvider.Add(typeof(IProvideValueTarget), valueTargetProvider);
            serviceProvider.Add(typeof(IReferenceProvider), valueTargetProvider);
            // The extension is run by hand with a service provider naming the tap recognizer and
            // its CommandProperty as target, so the command it returns is tied to this tap and
            // this page, as a XAML-declared NavigateTo would be.
            tap.Command = ((IMarkupExtension<ICommand>)navigateTo).ProvideValue(serviceProvider);
            // All parameter values on one card travel together as the command parameter; bound
            // values are read from the page's binding context.
            tap.CommandParameter = parameters;
            card.GestureRecognizers.Add(tap);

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
            // The arrow reuses the back icon turned 180 degrees to point forward, in the
            // auto-width column so the label keeps the remaining width.
            Grid.SetColumn(arrow, 1);
            grid.Children.Add(arrow);

            card.SetValue(ContentView.ContentProperty, grid);
            return card;
        }

        /// <summary>
        /// A new image source is made per call, so the header button and each card arrow never
        /// share one instance.
        /// </summary>
        private static SvgImageSource CreateBackIcon()
        {
            var icon = new SvgImageSource();
            icon.SetValue(SvgImageSource.SourceProperty, "Resources.Image.Back.svg");
            return icon;
        }
    }
}
