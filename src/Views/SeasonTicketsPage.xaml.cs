/*
 * Builds a subscription list screen entirely in code: a header, three filter buttons, and a
 * pull-to-refresh list with one card per entry of the view model's ListSubscription.
 * InitializeComponent creates the resources, the view tree and a name scope that holds "View2".
 * The item templates are factories that run later, when the bindable layouts realize items. They
 * depend on state InitializeComponent leaves behind: the View2 field and the DelayedView set as
 * Content. Each card holds a nested list whose entries SubscriptionTemplateSelector routes to one
 * of three templates. The nested SubscriptionTemplateLoader resolves resources, names and
 * navigation commands through markup extensions, using a parent chain it builds itself.
 */
using System;
using System.Windows.Input;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Prism.Mvvm;
using Prism.Navigation.Xaml;
using Prism.Xaml;
using RedCorners.Forms;
using CaltaNia.Controls;
using CaltaNia.Models;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Svg;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;
using Parameter = Prism.Xaml.Parameter;

#pragma warning disable 1591

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeasonTicketsPage : ContentView
    {
        /// <summary>
        /// Holds this same view. LoadNotPurchasedTemplate binds its buy tap to this view's
        /// BindingContext, so the field must be set before any not-purchased entry is realized;
        /// InitializeComponent sets it in its final steps.
        /// </summary>
        private ContentView View2;
        /// <summary>
        /// These two fields point to the "All" and "MyListSubscription" filter buttons; the archive
        /// button gets no field.
        /// </summary>
        private Button FirstButton;
        private Button SecondButton;
        /// <summary>
        /// Despite its name, this is the StackLayout that hosts the bindable list of cards.
        /// </summary>
        private StackLayout SeasonTicketCollectionView;

        /// <summary>
        /// Autowiring in InitializeComponent lets Prism supply the BindingContext that
        /// ButtonCommand, RefreshViewCommand, IsUpdateContent, ListSubscription and EmptyMessage
        /// resolve against.
        /// </summary>
        public SeasonTicketsPage()
        {
            // All layout and resource wiring happens in this call. Only the DataTemplate bodies
            // run later, and they read View2 and Content as this call leaves them.
            InitializeComponent();
        }

        /// <summary>
        /// The three entry templates are created before the selector that holds them. The selector
        /// and "Template" go into the dictionary assigned to rootLayout.Resources, which is why
        /// card templates look resources up through rootLayout. Each filter button binds its
        /// CommandParameter to itself, so ButtonCommand receives the Button and can tell the
        /// filters apart, for example by AutomationId. The empty view's TargetNullValue keeps the
        /// initial text while EmptyMessage is null. Content must be the DelayedView before
        /// LoadSubscriptionTemplate runs, because that method casts Content back to DelayedView.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            resources.Add("CnvDateTimeConverter", new CaltaNia.Converters.DatetimeToDeclinationStringConverter());
            resources.Add("ColumnHeightConverter", new CaltaNia.Converters.ColumnHeightConverter());

            var purchasedLessTen = new DataTemplate(LoadPurchasedLessTenTemplate);
            resources.Add("PurchasedLessTen", purchasedLessTen);
            var purchasedMoreTen = new DataTemplate(LoadPurchasedMoreTenTemplate);
            resources.Add("PurchasedMoreTen", purchasedMoreTen);
            var notPurchased = new DataTemplate(LoadNotPurchasedTemplate);
            resources.Add("NotPurchased", notPurchased);

            var templateSelector = new CaltaNia.Helpers.SubscriptionTemplateSelector();
            templateSelector.NotPurchased = notPurchased;
            templateSelector.PurchasedLessTen = purchasedLessTen;
            templateSelector.PurchasedMoreTen = purchasedMoreTen;
            resources.Add("SubscriptionTemplateSelector", templateSelector);

            var itemTemplate = new DataTemplate(LoadSubscriptionTemplate);
            resources.Add("Template", itemTemplate);

            ViewModelLocator.SetAutowireViewModel(this, true);
            BackgroundColor = (Color)Application.Current.Resources["White"];

            var delayedView = new DelayedView();
            delayedView.SetValue(DelayedView.DelayProperty, 1000);
            delayedView.VerticalOptions = LayoutOptions.FillAndExpand;

            var loadingIndicator = new ActivityIndicator
            {
                Color = (Color)Application.Current.Resources["Blue"],
                HeightRequest = 55d,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsRunning = true,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 55d
            };
            delayedView.SetValue(DelayedView.LoadingViewProperty, loadingIndicator);

            var rootLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Resources = resources
            };

            var headerGrid = new Grid
            {
                BackgroundColor = Color.White
            };
            headerGrid.SetValue(Grid.RowDefinitionsProperty, new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,Auto,Auto"));

            var header = new HeaderView
            {
                BackgroundColor = Color.White,
                HeightRequest = 30d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(header, 0);
            header.SetValue(Xamarin.Forms.Layout.PaddingProperty,
                Device.RuntimePlatform == Device.Android ? new Thickness(10d, 5d, 10d, 0d)
                : Device.RuntimePlatform == Device.iOS ? new Thickness(10d, 0d, 10d, 0d)
                : default(Thickness));
            headerGrid.Children.Add(header);

            var titleLabel = new Label
            {
                Margin = new Thickness(0d, -5d, 0d, 10d),
                Style = (Style)Application.Current.Resources["TitleStyle"],
                Text = "Абонементы",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(titleLabel, 1);
            headerGrid.Children.Add(titleLabel);

            var separator = new CaltaNia.Controls.SfBorder();
            separator.SetValue(CaltaNia.Controls.SfBorder.BorderWidthProperty, 0d);
            Grid.SetRow(separator, 2);
            separator.SetValue(CaltaNia.Controls.SfBorder.HasShadowProperty, true);
            separator.HeightRequest = 1d;
            separator.ShadowY = 1f;
            separator.VerticalOptions = LayoutOptions.Start;
            headerGrid.Children.Add(separator);

            rootLayout.Children.Add(headerGrid);

            var filterGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Start
            };
            filterGrid.SetValue(Grid.ColumnDefinitionsProperty, new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,*,*"));
            filterGrid.SetValue(Grid.RowDefinitionsProperty, new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto"));

            var allLayout = new StackLayout();
            Grid.SetColumn(allLayout, 0);
            var allButton = new Button { AutomationId = "All" };
            allButton.SetBinding(Button.CommandProperty, new Binding("ButtonCommand", BindingMode.TwoWay));
            allButton.SetBinding(Button.CommandParameterProperty, new Binding(".", BindingMode.TwoWay, source: RelativeBindingSource.Self));
            allButton.SetDynamicResource(Button.FontFamilyProperty, "Roboto-Light");
            allButton.Margin = new Thickness(0d);
            allButton.Padding = new Thickness(0d);
            allButton.Style = (Style)Application.Current.Resources["TransparentButton"];
            allButton.Text = "Все";
            allButton.TextColor = (Color)Application.Current.Resources["Gray-Black"];
            allButton.VerticalOptions = LayoutOptions.Start;
            allLayout.Children.Add(allButton);
            filterGrid.Children.Add(allLayout);

            var myLayout = new StackLayout();
            Grid.SetColumn(myLayout, 1);
            var myButton = new Button { AutomationId = "MyListSubscription" };
            myButton.SetBinding(Button.CommandProperty, new Binding("ButtonCommand", BindingMode.TwoWay));
            myButton.SetBinding(Button.CommandParameterProperty, new Binding(".", BindingMode.TwoWay, source: RelativeBindingSource.Self));
            myButton.SetDynamicResource(Button.FontFamilyProperty, "Roboto-Light");
            myButton.Margin = new Thickness(0d);
            myButton.Padding = new Thickness(0d);
            myButton.Style = (Style)Application.Current.Resources["TransparentButton"];
            myButton.Text = "Мои";
            myButton.TextColor = (Color)Application.Current.Resources["Gray-Black"];
            myButton.VerticalOptions = LayoutOptions.Start;
            myLayout.Children.Add(myButton);
            filterGrid.Children.Add(myLayout);

            var archiveLayout = new StackLayout();
            Grid.SetColumn(archiveLayout, 2);
            var archiveButton = new Button { AutomationId = "ArchiveListSubscription" };
            archiveButton.SetBinding(Button.CommandProperty, new Binding("ButtonCommand", BindingMode.TwoWay));
            archiveButton.SetBinding(Button.CommandParameterProperty, new Binding(".", BindingMode.TwoWay, source: RelativeBindingSource.Self));
            archiveButton.SetDynamicResource(Button.FontFamilyProperty, "Roboto-Light");
            archiveButton.Margin = new Thickness(0d);
            archiveButton.Padding = new Thickness(0d);
            archiveButton.Style = (Style)Application.Current.Resources["TransparentButton"];
            archiveButton.Text = "Архив";
            archiveButton.TextColor = (Color)Application.Current.Resources["Gray-Black"];
            archiveButton.VerticalOptions = LayoutOptions.Start;
            archiveLayout.Children.Add(archiveButton);
            filterGrid.Children.Add(archiveLayout);

            rootLayout.Children.Add(filterGrid);

            var refreshView = new RefreshView();
            refreshView.SetBinding(RefreshView.CommandProperty, new Binding("RefreshViewCommand"));
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsUpdateContent"));
            refreshView.VerticalOptions = LayoutOptions.Start;

            var scrollView = new ScrollView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            };

            var ticketsLayout = new StackLayout();
            BindableLayout.SetItemTemplate(ticketsLayout, itemTemplate);
            ticketsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("ListSubscription"));
            ticketsLayout.Margin = new Thickness(5d, 0d);
            ticketsLayout.VerticalOptions = LayoutOptions.Start;
            var emptyLabel = new Label { Text = "Действующих абонементов не найдено" };
            // The view model names what is missing for the chosen filter.
            emptyLabel.SetBinding(Label.TextProperty, new Binding("EmptyMessage") { TargetNullValue = emptyLabel.Text });
            BindableLayout.SetEmptyView(ticketsLayout, emptyLabel);

            scrollView.Content = ticketsLayout;
            refreshView.Content = scrollView;
            rootLayout.Children.Add(refreshView);

            delayedView.SetValue(DelayedView.ContentProperty, rootLayout);
            Content = delayedView;

            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("View2", this);
            View2 = this;
            FirstButton = allButton;
            SecondButton = myButton;
            SeasonTicketCollectionView = ticketsLayout;
        }

        /// <summary>
        /// Template for nested entries chosen as "PurchasedLessTen": a row of helper icons from
        /// HelperList above a caption showing the remaining and total quantity.
        /// </summary>
        private View LoadPurchasedLessTenTemplate()
        {
            var container = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 20, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // NoWrap keeps every helper icon on one row, and SpaceBetween spreads the icons across
            // that row.
            var helpers = new FlexLayout
            {
                AlignContent = FlexAlignContent.Start,
                Direction = FlexDirection.Row,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                JustifyContent = FlexJustify.SpaceBetween,
                VerticalOptions = LayoutOptions.Start,
                Wrap = FlexWrap.NoWrap
            };
            helpers.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("HelperList", BindingMode.OneWay));
            // A new helper DataTemplate is created each time this template is realized.
            BindableLayout.SetItemTemplate(helpers, CreateHelperSubscriptionTemplate());
            container.Children.Add(helpers);

            var quantity = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 10),
                Orientation = StackOrientation.Horizontal
            };

            // This label and the next form one caption. With AvailableQuantity 3 and ProductAmount
            // 8 they render "Осталось: 3 из" and " 8" side by side.
            var available = new Label { FontSize = 18 };
            available.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Medium");
            available.SetBinding(Label.TextProperty, new Binding("AvailableQuantity", BindingMode.OneWay, stringFormat: "Осталось: {0} из"));
            available.TextColor = GetResourceColor("Gray-700");
            quantity.Children.Add(available);

            var amount = new Label { FontSize = 18 };
            amount.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Medium");
            amount.SetBinding(Label.TextProperty, new Binding("ProductAmount", BindingMode.OneWay, stringFormat: " {0}"));
            amount.TextColor = GetResourceColor("Gray-700");
            quantity.Children.Add(amount);

            container.Children.Add(quantity);
            return container;
        }

        /// <summary>
        /// Looks the key up in this view's own Resources first, then falls back to the application
        /// dictionary. The result is cast to Color, so the entry must hold a Color.
        /// </summary>
        private Color GetResourceColor(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Color)value;
            return (Color)Application.Current.Resources[key];
        }

        /// <summary>
        /// Icon template for one HelperSubscription entry. The image and the used mark share row 0
        /// of the same grid, so the mark is drawn over the image.
        /// </summary>
        private DataTemplate CreateHelperSubscriptionTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();

                var itemImage = new SvgCachedImage
                {
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 23d
                };
                Grid.SetRow(itemImage, 0);
                itemImage.SetBinding(CachedImage.SourceProperty,
                    new Binding(nameof(HelperSubscription.ImgBase64), BindingMode.OneWay));

                // While IsUsed matches the trigger value, the image's opacity drops to 0.1 beneath
                // the mark.
                var usedTrigger = new DataTrigger(typeof(SvgCachedImage))
                {
                    Binding = new Binding(nameof(HelperSubscription.IsUsed), BindingMode.OneWay),
                    Value = "True"
                };
                usedTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.OpacityProperty,
                    Value = 0.1
                });
                itemImage.Triggers.Add(usedTrigger);
                grid.Children.Add(itemImage);

                var usedMarkSource = new SvgImageSource();
                // The mark comes from an embedded SVG resource path and is the same for every
                // entry.
                usedMarkSource.SetValue(SvgImageSource.SourceProperty, "Resources.Image.UsedItem.svg");

                var usedMark = new Image
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Source = usedMarkSource
                };
                Grid.SetRow(usedMark, 0);
                // The mark is visible only when IsUsed is true, which pairs it with the dimming
                // trigger above.
                usedMark.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding(nameof(HelperSubscription.IsUsed), BindingMode.OneWay));
                grid.Children.Add(usedMark);

                return grid;
            });
        }

        /// <summary>
        /// Template for "PurchasedMoreTen" entries: a two-segment bar, followed by the same
        /// remaining/total caption as the less-than-ten template.
        /// </summary>
        private object LoadPurchasedMoreTenTemplate()
        {
            StackLayout root = new StackLayout();

            Grid progressGrid = new Grid
            {
                HeightRequest = 10d,
                Margin = new Thickness(50d, 30d, 50d, 0d)
            };

            // Both column widths pass through ColumnHeightConverter: this one from
            // AvailableQuantity, the next from AvailableQuantityWithoutProductAmount. The split
            // between the green and gray segments therefore follows those two values.
            ColumnDefinition availableColumn = new ColumnDefinition();
            availableColumn.SetBinding(ColumnDefinition.WidthProperty, new Binding(nameof(Subscription.AvailableQuantity), BindingMode.OneWay, (IValueConverter)FindStaticResource("ColumnHeightConverter")));
            progressGrid.ColumnDefinitions.Add(availableColumn);

            ColumnDefinition usedColumn = new ColumnDefinition();
            usedColumn.SetBinding(ColumnDefinition.WidthProperty, new Binding("AvailableQuantityWithoutProductAmount", BindingMode.OneWay, (IValueConverter)FindStaticResource("ColumnHeightConverter")));
            progressGrid.ColumnDefinitions.Add(usedColumn);

            SfBorder availableBorder = new SfBorder();
            availableBorder.BackgroundColor = (Color)FindStaticResource("Green");
            availableBorder.SetValue(SfBorder.BorderWidthProperty, 0d);
            // The two segments take mirrored corner values: 12,0,0,12 here and 0,12,12,0 on the
            // gray one.
            availableBorder.SetValue(SfBorder.CornerRadiusProperty, new Thickness(12d, 0d, 0d, 12d));
            availableBorder.SetValue(Grid.ColumnProperty, 0);
            availableBorder.SetValue(VisualElement.HeightRequestProperty, 10d);
            progressGrid.Children.Add(availableBorder);

            SfBorder usedBorder = new SfBorder();
            usedBorder.BackgroundColor = (Color)FindStaticResource("Gray-700");
            usedBorder.SetValue(SfBorder.BorderWidthProperty, 0d);
            usedBorder.SetValue(SfBorder.CornerRadiusProperty, new Thickness(0d, 12d, 12d, 0d));
            usedBorder.SetValue(Grid.ColumnProperty, 1);
            usedBorder.SetValue(VisualElement.HeightRequestProperty, 10d);
            progressGrid.Children.Add(usedBorder);

            root.Children.Add(progressGrid);

            StackLayout captionLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0d, 10d),
                Orientation = StackOrientation.Horizontal
            };

            Label remainingLabel = new Label();
            remainingLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Medium");
            remainingLabel.FontSize = 18d;
            // Same caption pattern as in LoadPurchasedLessTenTemplate. The two positional nulls
            // are the converter and its parameter.
            remainingLabel.SetBinding(Label.TextProperty, new Binding(nameof(Subscription.AvailableQuantity), BindingMode.OneWay, null, null, "Осталось: {0} из"));
            remainingLabel.TextColor = (Color)FindStaticResource("Gray-700");
            captionLayout.Children.Add(remainingLabel);

            Label totalLabel = new Label();
            totalLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Medium");
            totalLabel.FontSize = 18d;
            totalLabel.SetBinding(Label.TextProperty, new Binding(nameof(Subscription.ProductAmount), BindingMode.OneWay, null, null, " {0}"));
            totalLabel.TextColor = (Color)FindStaticResource("Gray-700");
            captionLayout.Children.Add(totalLabel);

            root.Children.Add(captionLayout);
            return root;
        }

        /// <summary>
        /// Same local-then-application lookup as GetResourceColor, but uncast, so each caller casts
        /// to the type it expects.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            return Application.Current.Resources[key];
        }

		/// <summary>
		/// Template for "NotPurchased" entries. The price sits in an Auto column on the left, and
		/// the pay button is pushed to the right end of the Star column.
		/// </summary>
		private View LoadNotPurchasedTemplate ()
		{
			// This outer layout is also the source of the command parameter: its BindingContext is
			// the nested entry that the buy tap passes on.
			var notPurchasedContext = new StackLayout ();

			var grid = new Grid
			{
				ColumnDefinitions = new ColumnDefinitionCollection
				{
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Star }
				},
				Margin = new Thickness (0, 15, 0, 0)
			};

			var priceContainer = new StackLayout ();
			Grid.SetColumn (priceContainer, 0);

			var priceCaption = new Label
			{
				FontSize = 12,
				HorizontalTextAlignment = TextAlignment.Start,
				Text = "Стоимость",
				TextColor = (Color)FindResource ("Gray-700")
			};
			priceCaption.SetDynamicResource (Label.FontFamilyProperty, "Roboto-Regular");
			priceContainer.Children.Add (priceCaption);

			var priceLabel = new Label
			{
				FontSize = 22,
				HorizontalTextAlignment = TextAlignment.Start,
				TextColor = (Color)FindResource ("Gray-700")
			};
			priceLabel.SetDynamicResource (Label.FontFamilyProperty, "Roboto-Bold");
			// "{0:G0}" prints the number in general format, so a Price of 1500 shows as "1500 ₽".
			priceLabel.SetBinding (Label.TextProperty, new Binding ("Price", BindingMode.TwoWay, stringFormat: "{0:G0} ₽"));
			priceContainer.Children.Add (priceLabel);

			grid.Children.Add (priceContainer);

			// The Frame acts as the button and reacts only through the tap recognizer added below.
			var buyButton = new Frame
			{
				BackgroundColor = (Color)FindResource ("Green"),
				CornerRadius = 12,
				HasShadow = false,
				HeightRequest = 46,
				HorizontalOptions = LayoutOptions.End,
				WidthRequest = 130
			};
			Grid.SetColumn (buyButton, 1);

			var buyTap = new TapGestureRecognizer ();
			// Rebinding the recognizer's BindingContext to View2's BindingContext makes
			// OpenBuyTicketPageCommand resolve on the page view model instead of on the entry.
			buyTap.SetBinding (BindableObject.BindingContextProperty, new Binding ("BindingContext", BindingMode.TwoWay, source: View2));
			buyTap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("OpenBuyTicketPageCommand", BindingMode.TwoWay));
			// The parameter still comes from the entry, read through notPurchasedContext, so the
			// command receives the entry that was tapped.
			buyTap.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("BindingContext", BindingMode.TwoWay, source: notPurchasedContext));
			buyButton.GestureRecognizers.Add (buyTap);

			// The "Roboto-Medium" resource is cast to OnPlatform<string>, so it must be stored in
			// that form. The cast value then converts implicitly to the font name for the current
			// platform.
			buyButton.Content = new Label
			{
				FontFamily = (OnPlatform<string>)FindResource ("Roboto-Medium"),
				FontSize = 16,
				HorizontalTextAlignment = TextAlignment.Center,
				Text = "Оплатить",
				TextColor = Color.White,
				VerticalTextAlignment = TextAlignment.Center
			};

			grid.Children.Add (buyButton);

			notPurchasedContext.Children.Add (grid);

			return notPurchasedContext;
		}

		/// <summary>
		/// A third copy of the same local-then-application lookup, used by the not-purchased
		/// template.
		/// </summary>
		private object FindResource (string key)
		{
			if (Resources != null && Resources.TryGetValue (key, out var value))
				return value;

			return Application.Current.Resources[key];
		}

        /// <summary>
        /// The item card: its resources are on the layout the delayed view shows, and "View2" is
        /// named on this view.
        /// </summary>
        private object LoadSubscriptionTemplate()
        {
            // A new loader is created for each realized card, so each card gets its own name
            // scope.
            var loader = new SubscriptionTemplateLoader();
            // The parent chain ends with two objects. rootLayout's Resources hold the converters
            // and the selector, and this view's name scope holds "View2". The cast assumes Content
            // is still the DelayedView.
            loader.parentValues = new object[] { ((DelayedView)Content).Content, this };
            return loader.LoadDataTemplate();
        }

        private sealed partial class SubscriptionTemplateLoader
        {
            /// <summary>
            /// These outer ancestors are appended after each element chain in
            /// CreateServiceProvider, so they must be set before LoadDataTemplate is called.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Builds one card and its name scope. The card is registered as "Template" in a scope
            /// owned by this card's root. Later FindByName("Template") calls therefore resolve to
            /// this card and its BindingContext, the current list entry, and not to any other card.
            /// </summary>
            internal object LoadDataTemplate()
            {
                StackLayout template = new StackLayout();
                INameScope nameScope = new NameScope();
                NameScope.SetNameScope(template, nameScope);
                SfBorder card = new SfBorder();
                nameScope.RegisterName("Template", card);
                // StyleId takes the registered name only if nothing set it earlier.
                if (card.StyleId == null)
                {
                    card.StyleId = "Template";
                }
                template.SetValue(View.MarginProperty, new Thickness(10, 5, 10, 5));

                card.SetBinding(SfBorder.BackgroundColorProperty, new Binding("Color", BindingMode.OneWay));
                card.SetValue(SfBorder.BorderWidthProperty, 0D);
                card.SetValue(SfBorder.CornerRadiusProperty, new Thickness(12));
                card.SetValue(SfBorder.HasShadowProperty, true);
                card.LeftShadowWidth = 0f;
                card.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(20, 30, 20, 10));
                card.RightShadowWidth = 0f;
                // Each lookup passes the element chain from the target up to the template root,
                // innermost first. With parentValues appended, the search can reach rootLayout's
                // resources and, beyond them, the application's.
                card.ShadowColor = (Color)FindStaticResource("Gray-300", nameScope, SfBorder.ShadowColorProperty, card, template);
                card.ShadowOffset = 1f;
                card.ShadowX = 0f;
                card.TopShadowHeight = 0f;

                StackLayout content = new StackLayout();
                content.SetValue(View.VerticalOptionsProperty, LayoutOptions.StartAndExpand);

                SvgCachedImage image = new SvgCachedImage();
                image.SetValue(VisualElement.HeightRequestProperty, 57D);
                image.SetValue(View.MarginProperty, new Thickness(0, 0, 0, 15));
                image.SetBinding(CachedImage.SourceProperty, new Binding("ImgBase64", BindingMode.OneWay));
                image.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
                image.SetValue(VisualElement.WidthRequestProperty, 43D);
                content.Children.Add(image);

                Label nameLabel = new Label();
                nameLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Bold");
                nameLabel.SetValue(Label.FontSizeProperty, 24D);
                nameLabel.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Start);
                nameLabel.SetValue(View.MarginProperty, new Thickness(0, 10, 0, 0));
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name", BindingMode.OneWay));
                nameLabel.TextColor = (Color)FindStaticResource("Gray-Black", nameScope, Label.TextColorProperty, nameLabel, content, card, template);
                content.Children.Add(nameLabel);

                Label subHeadLabel = new Label();
                subHeadLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Medium");
                subHeadLabel.SetValue(Label.FontSizeProperty, 18D);
                subHeadLabel.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Start);
                subHeadLabel.SetValue(View.MarginProperty, new Thickness(0, 3));
                subHeadLabel.SetBinding(Label.TextProperty, new Binding("SubHead", BindingMode.OneWay));
                content.Children.Add(subHeadLabel);

                Label descriptionLabel = new Label();
                descriptionLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Regular");
                descriptionLabel.SetValue(Label.FontSizeProperty, 14D);
                descriptionLabel.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Start);
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("DescriptionShort", BindingMode.OneWay));
                descriptionLabel.TextColor = (Color)FindStaticResource("Gray-700", nameScope, Label.TextColorProperty, descriptionLabel, content, card, template);
                content.Children.Add(descriptionLabel);

                StackLayout itemsLayout = new StackLayout();
                // The selector picks a template per nested entry, so the entries in
                // ListForTemplate may be of different kinds.
                object templateSelector = FindStaticResource("SubscriptionTemplateSelector", nameScope, BindableLayout.ItemTemplateSelectorProperty, itemsLayout, content, card, template);
                itemsLayout.SetValue(BindableLayout.ItemTemplateSelectorProperty, templateSelector);
                itemsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("ListForTemplate", BindingMode.OneWay));
                content.Children.Add(itemsLayout);

                StackLayout periodLayout = new StackLayout();
                periodLayout.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
                // The validity-period row appears only when IsPurchase is true.
                periodLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPurchase", BindingMode.OneWay));
                periodLayout.SetValue(View.MarginProperty, new Thickness(0, 27, 0, 10));
                periodLayout.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
                periodLayout.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);

                Path clockIcon = new Path();
                clockIcon.SetValue(Shape.AspectProperty, Stretch.Uniform);
                clockIcon.SetValue(Path.DataProperty, new PathGeometryConverter().ConvertFromInvariantString("M7.27191 0C3.6879 0 0.771912 2.91583 0.771912 6.5C0.771912 10.0842 3.6879 13 7.27191 13C10.8561 13 13.7719 10.0842 13.7719 6.5C13.7719 2.91583 10.8559 0 7.27191 0ZM7.27191 12.0511C4.21107 12.0511 1.72081 9.56084 1.72081 6.5C1.72081 3.43916 4.21107 0.948898 7.27191 0.948898C10.3328 0.948898 12.823 3.43913 12.823 6.49985C12.823 9.56084 10.3328 12.0511 7.27191 12.0511Z M9.48608 6.50001H7.43013V3.65329C7.43013 3.39123 7.21774 3.17884 6.95568 3.17884C6.69362 3.17884 6.48123 3.39123 6.48123 3.65329V6.97446C6.48123 7.23652 6.69362 7.44891 6.95568 7.44891H9.48608C9.74814 7.44891 9.96053 7.23652 9.96053 6.97446C9.96053 6.7124 9.74814 6.50001 9.48608 6.50001Z"));
                // The icon's fill follows the same Color value as the card background.
                clockIcon.SetBinding(Shape.FillProperty, new Binding("Color", BindingMode.OneWay));
                clockIcon.SetValue(VisualElement.HeightRequestProperty, 13D);
                clockIcon.SetValue(View.MarginProperty, new Thickness(0, 1, 10, 0));
                clockIcon.SetValue(Shape.StrokeProperty, new BrushTypeConverter().ConvertFromInvariantString("#4B5C66"));
                clockIcon.SetValue(Shape.StrokeThicknessProperty, 1D);
                clockIcon.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                clockIcon.SetValue(VisualElement.WidthRequestProperty, 15D);
                periodLayout.Children.Add(clockIcon);

                Label purchaseLabel = new Label();
                purchaseLabel.SetValue(Label.FontSizeProperty, 12D);
                // The converter is fetched separately for each label, and each fetch returns the
                // same instance from rootLayout's dictionary.
                IValueConverter purchaseConverter = (IValueConverter)FindStaticResource("CnvDateTimeConverter", nameScope, null, purchaseLabel, periodLayout, content, card, template);
                // The converter turns PurchaseDt into the text that fills {0}. The next label does
                // the same with ExpireDt, so the two labels read as one sentence holding both
                // dates.
                purchaseLabel.SetBinding(Label.TextProperty, new Binding("PurchaseDt", BindingMode.OneWay, purchaseConverter, null, "Действует с {0} по"));
                purchaseLabel.TextColor = (Color)FindStaticResource("Gray-700", nameScope, Label.TextColorProperty, purchaseLabel, periodLayout, content, card, template);
                purchaseLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                purchaseLabel.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center);
                periodLayout.Children.Add(purchaseLabel);

                Label expireLabel = new Label();
                expireLabel.SetValue(Label.FontSizeProperty, 12D);
                IValueConverter expireConverter = (IValueConverter)FindStaticResource("CnvDateTimeConverter", nameScope, null, expireLabel, periodLayout, content, card, template);
                expireLabel.SetBinding(Label.TextProperty, new Binding("ExpireDt", BindingMode.OneWay, expireConverter, null, " {0}"));
                expireLabel.TextColor = (Color)FindStaticResource("Gray-700", nameScope, Label.TextColorProperty, expireLabel, periodLayout, content, card, template);
                expireLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                expireLabel.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center);
                periodLayout.Children.Add(expireLabel);
                content.Children.Add(periodLayout);

                Grid buttonsGrid = new Grid();
                // Column 0 (Auto) holds the icon, which gets no explicit column. The stations and
                // details buttons take columns 1 and 2, which share the remaining width equally.
                buttonsGrid.SetValue(Grid.ColumnDefinitionsProperty, new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,*,*"));
                buttonsGrid.SetValue(View.VerticalOptionsProperty, LayoutOptions.End);

                Path stationIcon = new Path();
                stationIcon.SetValue(Shape.AspectProperty, Stretch.Uniform);
                stationIcon.SetValue(Path.DataProperty, new PathGeometryConverter().ConvertFromInvariantString("M9.09033 4.7666H5.12939C4.76537 4.7666 4.46924 4.47045 4.46924 4.10645V2.17676C4.46924 1.81276 4.76537 1.5166 5.12939 1.5166H9.09033C9.45436 1.5166 9.75049 1.81276 9.75049 2.17676V4.10645C9.75049 4.47045 9.45436 4.7666 9.09033 4.7666ZM5.28174 3.9541H8.93799V2.3291H5.28174V3.9541ZM9.09033 2.3291H9.09059H9.09033Z M7.10986 10.0479C6.10183 10.0479 5.28174 9.22776 5.28174 8.21973C5.28174 7.80378 5.53808 7.23292 6.06537 6.47458C6.42863 5.95217 6.78687 5.53474 6.80193 5.51722C6.87911 5.42755 6.99154 5.37598 7.10986 5.37598C7.22818 5.37598 7.34061 5.42755 7.4178 5.51722C7.43286 5.53472 7.79109 5.95217 8.15436 6.47458C8.68164 7.23292 8.93799 7.80378 8.93799 8.21973C8.93799 9.22776 8.1179 10.0479 7.10986 10.0479ZM7.10996 6.42504C6.62475 7.0497 6.09424 7.86573 6.09424 8.21973C6.09424 8.77974 6.54985 9.23535 7.10986 9.23535C7.66988 9.23535 8.12549 8.77974 8.12549 8.21973C8.12549 7.86502 7.59518 7.04935 7.10996 6.42504Z M12.4372 8.51703C12.8057 8.01025 13.0005 7.41124 13.0005 6.78467V3.34473C13.0005 3.19083 12.9136 3.05017 12.7759 2.98136L11.3755 2.28114V1.2627C11.3755 0.618688 10.8515 0.0947266 10.2075 0.0947266H4.01221C3.3682 0.0947266 2.84424 0.618688 2.84424 1.2627V10.6572H2.28564C1.92162 10.6572 1.62549 10.9534 1.62549 11.3174V12.4346C1.62549 12.7986 1.92162 13.0947 2.28564 13.0947H11.9341C12.2981 13.0947 12.5942 12.7986 12.5942 12.4346V11.3174C12.5942 10.9534 12.2981 10.6572 11.9341 10.6572H11.3755V9.97683L12.4372 8.51703ZM12.188 3.59581V6.7847C12.188 7.2384 12.0469 7.6722 11.7801 8.03917L11.3755 8.59546V3.18956L12.188 3.59581ZM11.7817 12.2822H2.43799V11.4697H3.25049H10.9692H11.7817V12.2822ZM3.65674 10.6572V1.2627C3.65674 1.06668 3.81619 0.907227 4.01221 0.907227H10.2075C10.4035 0.907227 10.563 1.06668 10.563 1.2627V10.6572H3.65674Z"));
                stationIcon.SetValue(VisualElement.HeightRequestProperty, 15D);
                stationIcon.SetValue(View.MarginProperty, new Thickness(0, 1, 2, 0));
                stationIcon.SetValue(Shape.StrokeProperty, new BrushTypeConverter().ConvertFromInvariantString("#2F3E8E"));
                stationIcon.SetValue(Shape.StrokeThicknessProperty, 0.3);
                stationIcon.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                stationIcon.SetValue(VisualElement.WidthRequestProperty, 15D);
                buttonsGrid.Children.Add(stationIcon);

                Button stationsButton = new Button();
                // "View2" is registered only in the scope on this view, so the lookup reaches it
                // through the last parent value. Binding the button's context to View2's
                // BindingContext moves this button onto the page view model.
                object pageView = FindByName("View2", nameScope, stationsButton, buttonsGrid, content, card, template);
                stationsButton.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", BindingMode.OneWay, source: pageView));
                // The command comes from Prism's NavigateToExtension for the named page, with this
                // button in the parent chain.
                stationsButton.SetValue(Button.CommandProperty, CreateNavigateCommand("ListItemForGasStationSeasonTicketPage", nameScope, stationsButton, buttonsGrid, content, card, template));
                stationsButton.SetValue(Button.FontSizeProperty, 12D);
                stationsButton.SetValue(Grid.ColumnProperty, 1);
                stationsButton.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
                stationsButton.Style = (Style)FindStaticResource("TransparentButton", nameScope, VisualElement.StyleProperty, stationsButton, buttonsGrid, content, card, template);
                stationsButton.SetValue(Button.TextProperty, "Список АЗС");
                NavigationParameters stationsParameters = new NavigationParameters();
                NavigationParameter gasStationsParameter = new NavigationParameter();
                gasStationsParameter.Key = "GasStations";
                // The button's BindingContext is the page view model, so the GasStations value is
                // read from the card instead, via "BindingContext.GasStations" on the card found
                // as "Template".
                object stationsCard = FindByName("Template", nameScope, gasStationsParameter, stationsParameters, stationsButton, buttonsGrid, content, card, template);
                gasStationsParameter.SetBinding(Parameter.ValueProperty, new Binding("BindingContext.GasStations", BindingMode.OneWay, source: stationsCard));
                stationsParameters.Add(gasStationsParameter);
                NavigationParameter titleParameter = new NavigationParameter();
                titleParameter.Key = "Title";
                // Title is a fixed string, identical to the button text.
                titleParameter.SetValue(Parameter.ValueProperty, "Список АЗС");
                stationsParameters.Add(titleParameter);
                stationsButton.SetValue(Button.CommandParameterProperty, stationsParameters);
                buttonsGrid.Children.Add(stationsButton);

                Button detailsButton = new Button();
                // This button gets no BindingContext override, so it keeps the entry as its
                // context.
                detailsButton.SetValue(Button.CommandProperty, CreateNavigateCommand("SeasonTicketDetailPage", nameScope, detailsButton, buttonsGrid, content, card, template));
                detailsButton.SetValue(Button.FontSizeProperty, 12D);
                detailsButton.SetValue(Grid.ColumnProperty, 2);
                detailsButton.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
                detailsButton.Style = (Style)FindStaticResource("TransparentButton", nameScope, VisualElement.StyleProperty, detailsButton, buttonsGrid, content, card, template);
                detailsButton.SetValue(Button.TextProperty, "Подробнее");
                NavigationParameters detailsParameters = new NavigationParameters();
                NavigationParameter subscriptionParameter = new NavigationParameter();
                subscriptionParameter.Key = "Subscription";
                object detailsCard = FindByName("Template", nameScope, subscriptionParameter, detailsParameters, detailsButton, buttonsGrid, content, card, template);
                // Passes the whole entry, which is the card's BindingContext, under the key
                // "Subscription".
                subscriptionParameter.SetBinding(Parameter.ValueProperty, new Binding("BindingContext", BindingMode.OneWay, source: detailsCard));
                detailsParameters.Add(subscriptionParameter);
                detailsButton.SetValue(Button.CommandParameterProperty, detailsParameters);
                buttonsGrid.Children.Add(detailsButton);
                content.Children.Add(buttonsGrid);

                // content becomes the card's content, and the card becomes the single child of the
                // returned root.
                card.SetValue(ContentView.ContentProperty, content);
                template.Children.Add(card);
                return template;
            }

            /// <summary>
            /// Builds the service provider that markup extensions read. Parent objects are ordered
            /// from the target element outwards, followed by parentValues. For nameLabel the array
            /// is nameLabel, content, card, template, rootLayout, this view: 4 + 2 = 6 entries.
            /// </summary>
            private IServiceProvider CreateServiceProvider(INameScope nameScope, object targetProperty, object[] elements)
            {
                object[] objectAndParents = new object[elements.Length + parentValues.Length];
                Array.Copy(elements, 0, objectAndParents, 0, elements.Length);
                Array.Copy(parentValues, 0, objectAndParents, elements.Length, parentValues.Length);
                SimpleValueTargetProvider valueTarget = new SimpleValueTargetProvider(objectAndParents, targetProperty, nameScope);
                XamlServiceProvider serviceProvider = new XamlServiceProvider();
                // The same provider object answers both the value-target query and the reference
                // query.
                serviceProvider.Add(typeof(IProvideValueTarget), valueTarget);
                serviceProvider.Add(typeof(IReferenceProvider), valueTarget);
                return serviceProvider;
            }

            /// <summary>
            /// Resolves a key the way a StaticResource markup would from the given element. The
            /// result is returned uncast.
            /// </summary>
            private object FindStaticResource(string key, INameScope nameScope, object targetProperty, params object[] elements)
            {
                IMarkupExtension resource = new StaticResourceExtension { Key = key };
                return resource.ProvideValue(CreateServiceProvider(nameScope, targetProperty, elements));
            }

            /// <summary>
            /// Resolves a name through the name scopes along the chain. The target property is null
            /// because the result is used only as a binding source.
            /// </summary>
            private object FindByName(string name, INameScope nameScope, params object[] elements)
            {
                IMarkupExtension reference = new ReferenceExtension { Name = name };
                return reference.ProvideValue(CreateServiceProvider(nameScope, null, elements));
            }

            /// <summary>
            /// The target property is fixed to Button.CommandProperty, which matches both callers:
            /// each assigns the result to a Button's Command.
            /// </summary>
            private ICommand CreateNavigateCommand(string pageName, INameScope nameScope, params object[] elements)
            {
                NavigateToExtension navigateTo = new NavigateToExtension();
                navigateTo.SetValue(NavigateToExtension.NameProperty, pageName);
                return ((IMarkupExtension<ICommand>)navigateTo).ProvideValue(CreateServiceProvider(nameScope, Button.CommandProperty, elements));
            }
        }


        #region OnPropertyChanged;
        private void HorizontalViewPagerElementScrolled(object sender, ItemsViewScrolledEventArgs e)
        {

        }

        #endregion
    }
}
