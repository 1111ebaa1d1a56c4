/*
 * Builds in code the data templates for a Xamarin.Forms view that lists subscription cards and
 * discount groups, and installs them into template selectors declared in the view's XAML
 * resources. The constructor loads the XAML, fills the selectors, gives SubscriptionList its card
 * template, and rearranges the flipper's back and front views. It turns on view model auto-wiring
 * last. Each subscription card shows an icon, a name and a description, then rows whose template
 * the subscription selector picks per entry, then a validity line and a details button that
 * navigates with the card's item as its parameter. Discount groups hold wrapping tiles chosen by
 * the discount item selector, including a last-element tile built by a nested loader that resolves
 * resources through this view. Every resource lookup checks the view's own dictionary before the
 * application's.
 */
using System.Linq;
using System.Collections.Generic;

using System.Threading.Tasks;
using System.Windows.Input;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Prism.Mvvm;
using Prism.Navigation.Xaml;
using Prism.Services.Dialogs.Xaml;
using Prism.Xaml;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Svg;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;
using CaltaNia.Controls;
using CaltaNia.Extensions;
using CaltaNia.Helpers;
using CaltaNia.ViewModels.Base;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrimaryPage : ContentView, IPagePrimary
    {
        /// <summary>
        /// Holds the first two children of the flipper's back grid, captured in the constructor, so
        /// other code can reach them after the first one has been added to the front view.
        /// </summary>
        public List<View> FlipList = new List<View>();
        public PrimaryPage()
        {
            // Must run first: Resources, SubscriptionList and Flipper only exist once the XAML is
            // loaded, so every lookup below depends on it.
            InitializeComponent();
            // The templates built in code join the selectors that the layout's resources declare.
            var subscriptionSelector = (SubscriptionTemplateSelector)Resources["SubscriptionTemplateSelector"];
            // Methods are passed as factories, so each row gets a fresh view tree; which of the
            // three templates a row receives is decided by the selector class itself.
            subscriptionSelector.PurchasedLessTen = new DataTemplate(LoadHelperListTemplate);
            subscriptionSelector.PurchasedMoreTen = CreateQuantityTemplate();
            subscriptionSelector.NotPurchased = CreatePaymentTemplate();
            var discountItemSelector = (DiscountItemTemplateSelector)Resources["DiscountItemTemplateSelector"];
            discountItemSelector.BoldElement = new DataTemplate(LoadCheckedElementTemplate);
            discountItemSelector.LightElement = new DataTemplate(LoadElementTemplate);
            // The last-element loader is a nested class with no resources of its own, so it is
            // handed this view in parentValues to resolve color keys here before falling back to
            // the application.
            discountItemSelector.LastElement = new DataTemplate(new LastElementTemplateLoader { parentValues = new object[] { this } }.LoadDataTemplate);
            ((DiscountTemplateSelector)Resources["DiscountTemplateSelector"]).BasicTemplate = CreateDiscountGroupTemplate();
            // SubscriptionList uses one plain template for every card, and each card then picks
            // its inner rows through SubscriptionTemplateSelector.
            BindableLayout.SetItemTemplate(SubscriptionList, new DataTemplate(LoadSubscriptionTemplate));
            // Both references are read before the front view is changed, so they follow the back
            // grid's original child order, index 0 then index 1.
            FlipList.Add((Flipper.BackView as Grid).Children.ElementAt(0));
            FlipList.Add((Flipper.BackView as Grid).Children.ElementAt(1));
            Flipper.Parent = this;
            (Flipper.FrontView as StackLayout).Children.Add((Flipper.BackView as Grid).Children.ElementAt(0));
            // The view model comes last, so every template is in place before its lists fill.
            ViewModelLocator.SetAutowireViewModel(this, true);
        }

		/// <summary>
		/// Row template whose binding context is one entry of a card's ListForTemplate: a single
		/// line of helper icons from HelperList, then a centered counter line.
		/// </summary>
		private object LoadHelperListTemplate()
		{
			var rootLayout = new StackLayout
			{
				Margin = new Thickness(0, 20, 0, 0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			var helperLayout = new FlexLayout
			{
				AlignContent = FlexAlignContent.Start,
				Direction = FlexDirection.Row,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				JustifyContent = FlexJustify.SpaceBetween,
				VerticalOptions = LayoutOptions.Start,
				Wrap = FlexWrap.NoWrap
			};
			// HelperList entries are drawn with LoadHelperItemTemplate, and NoWrap keeps them all
			// on one line.
			helperLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("HelperList"));
			BindableLayout.SetItemTemplate(helperLayout, LoadHelperItemTemplate());
			rootLayout.Children.Add(helperLayout);

			var counterLayout = new StackLayout
			{
				Margin = new Thickness(0, 10),
				HorizontalOptions = LayoutOptions.Center,
				Orientation = StackOrientation.Horizontal
			};

			var remainingLabel = new Label
			{
				FontSize = 14,
				Text = "Осталось: ",
				TextColor = GetColorResource("Gray-700")
			};
			remainingLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Medium");
			counterLayout.Children.Add(remainingLabel);

			var availableLabel = new Label
			{
				FontSize = 14,
				TextColor = GetColorResource("Gray-700")
			};
			availableLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Regular");
			// Example: with AvailableQuantity 3 and ProductAmount 10, the horizontal stack shows
			// the fixed caption, then " 3 из", then " 10", which reads as one line.
			availableLabel.SetBinding(Label.TextProperty, new Binding("AvailableQuantity", stringFormat: " {0} из"));
			counterLayout.Children.Add(availableLabel);

			var amountLabel = new Label
			{
				FontSize = 14,
				TextColor = GetColorResource("Gray-700")
			};
			amountLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Regular");
			amountLabel.SetBinding(Label.TextProperty, new Binding("ProductAmount", stringFormat: " {0}"));
			counterLayout.Children.Add(amountLabel);

			rootLayout.Children.Add(counterLayout);
			return rootLayout;
		}

		/// <summary>
		/// Looks in this view's Resources first, then the application's. The application indexer
		/// throws KeyNotFoundException when neither has the key, and the cast throws if the value
		/// found is not a Color.
		/// </summary>
		private Color GetColorResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return (Color)value;
			return (Color)Application.Current.Resources[key];
		}

        public async Task FadeToPage()
        {
            
        }

        /// <summary>
        /// Each helper item is a one-cell grid holding two images in row 0: the bound icon and a
        /// fixed mark.
        /// </summary>
        private DataTemplate LoadHelperItemTemplate()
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
                icon.SetBinding(CachedImage.SourceProperty, new Binding("ImgBase64"));

                // When IsUsed matches, the icon fades to 0.1 opacity while the mark in the same
                // cell becomes visible, so a used item shows as a faint icon under the mark.
                var usedTrigger = new DataTrigger(typeof(SvgCachedImage))
                {
                    Binding = new Binding("IsUsed"),
                    Value = "True"
                };
                usedTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.OpacityProperty,
                    Value = 0.1
                });
                icon.Triggers.Add(usedTrigger);
                grid.Children.Add(icon);

                var usedSource = new SvgImageSource();
                usedSource.SetValue(SvgImageSource.SourceProperty, "Resources.Image.UsedItem.svg");

                var usedMark = new Image
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Source = usedSource
                };
                // The mark shares row 0 with the icon and is added after it, so it is drawn on
                // top.
                Grid.SetRow(usedMark, 0);
                usedMark.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUsed"));
                grid.Children.Add(usedMark);

                return grid;
            });
        }

		/// <summary>
		/// Wraps CreateQuantityTemplateView as the factory, so every row gets its own bar and
		/// labels.
		/// </summary>
		private DataTemplate CreateQuantityTemplate()
		{
			return new DataTemplate(CreateQuantityTemplateView);
		}

		/// <summary>
		/// Row template of a two-part bar whose column widths come from the quantities, followed by
		/// the same counter line as the helper row.
		/// </summary>
		private object CreateQuantityTemplateView()
		{
			var columnHeightConverter = (IValueConverter)FindResource("ColumnHeightConverter");

			var availableColumn = new ColumnDefinition();
			// The bound quantities set the two widths through ColumnHeightConverter, so the
			// converter's output decides how the bar is split between the green part in column 0
			// and the gray part in column 1.
			availableColumn.SetBinding(ColumnDefinition.WidthProperty, new Binding("AvailableQuantity", converter: columnHeightConverter));

			var remainingColumn = new ColumnDefinition();
			remainingColumn.SetBinding(ColumnDefinition.WidthProperty, new Binding("AvailableQuantityWithoutProductAmount", converter: columnHeightConverter));

			var availableBorder = new SfBorder
			{
				BackgroundColor = (Color)FindResource("Green"),
				HeightRequest = 10
			};
			availableBorder.SetValue(SfBorder.BorderWidthProperty, 0d);
			// The corner values of the two borders are complementary, each rounding the corners
			// the other leaves at zero, so together they draw as one bar.
			availableBorder.SetValue(SfBorder.CornerRadiusProperty, new Thickness(12, 0, 0, 12));
			Grid.SetColumn(availableBorder, 0);

			var remainingBorder = new SfBorder
			{
				BackgroundColor = (Color)FindResource("Gray-700"),
				HeightRequest = 10
			};
			remainingBorder.SetValue(SfBorder.BorderWidthProperty, 0d);
			remainingBorder.SetValue(SfBorder.CornerRadiusProperty, new Thickness(0, 12, 12, 0));
			Grid.SetColumn(remainingBorder, 1);

			// The grid's height matches the two borders' height of 10, and the margin insets the
			// bar from the card's edges.
			var progressGrid = new Grid
			{
				Margin = new Thickness(50, 30, 50, 10),
				HeightRequest = 10
			};
			progressGrid.ColumnDefinitions.Add(availableColumn);
			progressGrid.ColumnDefinitions.Add(remainingColumn);
			progressGrid.Children.Add(availableBorder);
			progressGrid.Children.Add(remainingBorder);

			// This method reads colors through FindResource, which returns object, so each value
			// is cast to Color where it is used.
			var textColor = (Color)FindResource("Gray-700");

			var quantityTitleLabel = new Label
			{
				FontSize = 14,
				Text = "Осталось: ",
				TextColor = textColor
			};
			quantityTitleLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Medium");

			var quantityLabel = new Label
			{
				FontSize = 14,
				TextColor = textColor
			};
			quantityLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Regular");
			// Uses the same formats as LoadHelperListTemplate, so both kinds of rows print the
			// same counter line.
			quantityLabel.SetBinding(Label.TextProperty, new Binding("AvailableQuantity", stringFormat: " {0} из"));

			var productAmountLabel = new Label
			{
				FontSize = 14,
				TextColor = textColor
			};
			productAmountLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Regular");
			productAmountLabel.SetBinding(Label.TextProperty, new Binding("ProductAmount", stringFormat: " {0}"));

			var quantityTextLayout = new StackLayout
			{
				Margin = new Thickness(0, 10),
				HorizontalOptions = LayoutOptions.Center,
				Orientation = StackOrientation.Horizontal
			};
			quantityTextLayout.Children.Add(quantityTitleLabel);
			quantityTextLayout.Children.Add(quantityLabel);
			quantityTextLayout.Children.Add(productAmountLabel);

			var rootLayout = new StackLayout();
			rootLayout.Children.Add(progressGrid);
			rootLayout.Children.Add(quantityTextLayout);

			return rootLayout;
		}

        /// <summary>
        /// Row template for the not-purchased case: the price sits in the Auto column on the left,
        /// and the star column takes the remaining width so the button ends up on the right.
        /// </summary>
        private DataTemplate CreatePaymentTemplate()
        {
            return new DataTemplate(() =>
            {
                var root = new StackLayout();

                var grid = new Grid
                {
                    Margin = new Thickness(0, 30, 0, 10)
                };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var priceStack = new StackLayout();
                Grid.SetColumn(priceStack, 0);

                // Colors here are read straight from the application's resources, not through
                // FindResource, so a key defined only in this view's dictionary is not found here
                // and the indexer throws.
                var captionLabel = new Label
                {
                    FontSize = 12,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Text = "Стоимость",
                    TextColor = (Color)Application.Current.Resources["Gray-700"]
                };
                captionLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Regular");
                priceStack.Children.Add(captionLabel);

                var priceLabel = new Label
                {
                    FontSize = 22,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = (Color)Application.Current.Resources["Gray-700"]
                };
                priceLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Bold");
                // Example: a Price of 150 shows as "150" followed by the fixed suffix, because G0
                // is general formatting with default precision.
                priceLabel.SetBinding(Label.TextProperty, "Price", stringFormat: "{0:G0} бонусов");
                priceStack.Children.Add(priceLabel);

                grid.Children.Add(priceStack);

                var payButton = new Button
                {
                    CornerRadius = 12,
                    HeightRequest = 46,
                    HorizontalOptions = LayoutOptions.End,
                    Text = "Оплатить",
                    WidthRequest = 130
                };
                Grid.SetColumn(payButton, 1);

                // The command is built the way XAML would build it: the provider reports the
                // button as the target, the grid and root as the ancestors above it, and
                // CommandProperty as the property being set.
                var serviceProvider = new XamlServiceProvider();
                serviceProvider.Add(typeof(IProvideValueTarget),
                    new SimpleValueTargetProvider(new object[] { payButton, grid, root }, Button.CommandProperty, null));
                var showDialog = new ShowDialogExtension { Name = "BuyTicketPage" };
                // No XAML parser runs here, so the extension's value is requested directly and
                // assigned as the button's command.
                payButton.Command = ((IMarkupExtension<ICommand>)showDialog).ProvideValue(serviceProvider);

                grid.Children.Add(payButton);
                root.Children.Add(grid);

                return root;
            });
        }

        /// <summary>
        /// Same lookup order as GetColorResource, but it returns the raw object so callers can cast
        /// it to a Style, Color, converter or selector. A missing key throws from the application
        /// indexer.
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
        /// Builds one subscription card: an SfBorder whose background binds to the item's Color,
        /// holding a header, the row list, the validity line and the details button. The card's
        /// item is its binding context, which the navigation parameter reads back through the
        /// border.
        /// </summary>
        private object LoadSubscriptionTemplate()
        {
            var template = new SfBorder();
            if (template.StyleId == null)
            {
                template.StyleId = "Template";
            }
            template.SetValue(View.MarginProperty, new Thickness(5));
            template.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(10, 20));
            template.SetBinding(SfBorder.BackgroundColorProperty, "Color");
            template.SetValue(SfBorder.BorderWidthProperty, 0d);
            template.SetValue(SfBorder.CornerRadiusProperty, new Thickness(12));
            template.SetValue(SfBorder.HasShadowProperty, true);
            template.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Fill);
            // The left, right and top shadow extents are set to zero, so the bottom is the only
            // side left at its default.
            template.LeftShadowWidth = 0f;
            template.RightShadowWidth = 0f;
            template.ShadowColor = (Color)FindResource("Gray-300");
            template.ShadowOffset = 1f;
            template.ShadowX = 0f;
            template.TopShadowHeight = 0f;

            var card = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            // The header puts the icon in an Auto column and the text block in the star column, so
            // the text gets all the width the icon leaves.
            var header = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var icon = new SvgCachedImage
            {
                Margin = new Thickness(10, 13, 15, 0),
                HeightRequest = 38,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 29
            };
            Grid.SetColumn(icon, 0);
            icon.SetBinding(CachedImage.SourceProperty, "ImgBase64");
            header.Children.Add(icon);

            var titleBlock = new StackLayout();
            Grid.SetColumn(titleBlock, 1);

            var nameLabel = new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = (Color)FindResource("Gray-Black"),
                VerticalTextAlignment = TextAlignment.Start
            };
            nameLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Bold");
            nameLabel.SetBinding(Label.TextProperty, "Name");
            titleBlock.Children.Add(nameLabel);

            var subHeadLabel = new Label
            {
                Margin = new Thickness(0, 3),
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Start
            };
            subHeadLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Medium");
            subHeadLabel.SetBinding(Label.TextProperty, "SubHead");
            titleBlock.Children.Add(subHeadLabel);

            var descriptionLabel = new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = (Color)FindResource("Gray-700")
            };
            descriptionLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Regular");
            descriptionLabel.SetBinding(Label.TextProperty, "DescriptionShort");
            titleBlock.Children.Add(descriptionLabel);

            header.Children.Add(titleBlock);
            card.Children.Add(header);

            var itemsLayout = new StackLayout();
            // The selector chooses a template per entry in ListForTemplate, so rows of different
            // kinds can sit in one card.
            BindableLayout.SetItemTemplateSelector(itemsLayout, (DataTemplateSelector)FindResource("SubscriptionTemplateSelector"));
            // Rows come from ListForTemplate. Cards are only built after the constructor has
            // filled the selector's three templates, so the selector is complete when this lookup
            // runs.
            itemsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "ListForTemplate");
            card.Children.Add(itemsLayout);

            var validityLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            // The whole validity line, icon included, appears only when IsPurchase is true.
            validityLayout.SetBinding(VisualElement.IsVisibleProperty, "IsPurchase");

            var clockPath = new Path
            {
                Margin = new Thickness(0, 1, 10, 0),
                Data = (Geometry)new PathGeometryConverter().ConvertFromInvariantString("M7.27191 0C3.6879 0 0.771912 2.91583 0.771912 6.5C0.771912 10.0842 3.6879 13 7.27191 13C10.8561 13 13.7719 10.0842 13.7719 6.5C13.7719 2.91583 10.8559 0 7.27191 0ZM7.27191 12.0511C4.21107 12.0511 1.72081 9.56084 1.72081 6.5C1.72081 3.43916 4.21107 0.948898 7.27191 0.948898C10.3328 0.948898 12.823 3.43913 12.823 6.49985C12.823 9.56084 10.3328 12.0511 7.27191 12.0511Z M9.48608 6.50001H7.43013V3.65329C7.43013 3.39123 7.21774 3.17884 6.95568 3.17884C6.69362 3.17884 6.48123 3.39123 6.48123 3.65329V6.97446C6.48123 7.23652 6.69362 7.44891 6.95568 7.44891H9.48608C9.74814 7.44891 9.96053 7.23652 9.96053 6.97446C9.96053 6.7124 9.74814 6.50001 9.48608 6.50001Z"),
                Fill = new SolidColorBrush(Color.FromHex("#4B5C66")),
                HeightRequest = 13,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 15
            };
            validityLayout.Children.Add(clockPath);

            var purchaseLabel = new Label
            {
                FontSize = 12,
                TextColor = (Color)FindResource("Gray-700"),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            // The converter turns PurchaseDt and ExpireDt into text first and each format then
            // wraps it, so the two side-by-side labels read as one sentence: fixed words with the
            // start date, then the end date.
            purchaseLabel.SetBinding(Label.TextProperty, new Binding("PurchaseDt", converter: (IValueConverter)FindResource("CnvDateTimeConverter"), stringFormat: "Действует с {0} по"));
            validityLayout.Children.Add(purchaseLabel);

            var expireLabel = new Label
            {
                FontSize = 12,
                TextColor = (Color)FindResource("Gray-700"),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            expireLabel.SetBinding(Label.TextProperty, new Binding("ExpireDt", converter: (IValueConverter)FindResource("CnvDateTimeConverter"), stringFormat: " {0}"));
            validityLayout.Children.Add(expireLabel);

            card.Children.Add(validityLayout);

            var detailsButton = new Button
            {
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                Style = (Style)FindResource("TransparentButton"),
                Text = "Подробнее"
            };

            // The navigation command is built the same way as the pay button's dialog command,
            // with the button as the target and the card and border as its ancestors.
            var navigateTo = new NavigateToExtension();
            navigateTo.SetValue(NavigateToExtension.NameProperty, "SeasonTicketDetailPage");
            var serviceProvider = new XamlServiceProvider();
            serviceProvider.Add(typeof(IProvideValueTarget), new SimpleValueTargetProvider(new object[] { detailsButton, card, template }, Button.CommandProperty, null));
            detailsButton.Command = ((IMarkupExtension<ICommand>)navigateTo).ProvideValue(serviceProvider);

            var parameters = new NavigationParameters();
            var parameter = new NavigationParameter
            {
                Key = "Subscription"
            };
            // The value is bound to the border's BindingContext, so each card passes the item it
            // currently shows under the key "Subscription" instead of a value fixed when the card
            // was built.
            parameter.SetBinding(Parameter.ValueProperty, new Binding("BindingContext", source: template));
            parameters.Add(parameter);
            detailsButton.CommandParameter = parameters;

            card.Children.Add(detailsButton);

            // Content is set last, once the card's full tree of children has been assembled.
            template.SetValue(ContentView.ContentProperty, card);
            return template;
        }

        /// <summary>
        /// Template for one discount group: a bordered card with a bound background, the title in
        /// the Auto row, and a wrapping flex of element tiles in the star row below it.
        /// </summary>
        private DataTemplate CreateDiscountGroupTemplate()
        {
            return new DataTemplate(() =>
            {
                var title = new Label
                {
                    Margin = new Thickness(10, 0, 0, 15),
                    FontSize = 18,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = (Color)FindResource("Gray-700"),
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(title, 0);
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
                // Tiles come from ListItemDiscount, and each is chosen by
                // DiscountItemTemplateSelector, which holds the bold, light and last templates set
                // in the constructor. Wrap lets tiles continue on new lines, and SpaceEvenly
                // spreads each line.
                items.SetValue(BindableLayout.ItemTemplateSelectorProperty, FindResource("DiscountItemTemplateSelector"));
                items.SetBinding(BindableLayout.ItemsSourceProperty, "ListItemDiscount");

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
        /// Tile for a bold element: the icon in row 0 and a fixed checked mark in the 14-unit row
        /// 1. When IsMore6 matches, the right margin of 5 is removed and the flex basis follows
        /// Percent.
        /// </summary>
        private static object LoadCheckedElementTemplate()
        {
            var grid = CreateElementGrid();

            var moreThanSixTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("IsMore6"),
                Value = "True"
            };
            moreThanSixTrigger.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0) });
            // A Binding given as a setter value is applied as a binding, so the basis tracks the
            // item's Percent rather than holding one fixed value.
            moreThanSixTrigger.Setters.Add(new Setter { Property = FlexLayout.BasisProperty, Value = new Binding("Percent") });
            grid.Triggers.Add(moreThanSixTrigger);

            var icon = CreateElementIcon();
            Grid.SetColumn(icon, 0);
            grid.Children.Add(icon);

            var checkedSource = new SvgImageSource();
            checkedSource.SetValue(SvgImageSource.SourceProperty, "Resources.Image.CheckedElement.svg");

            var checkMark = new Image
            {
                HeightRequest = 14,
                WidthRequest = 14
            };
            Grid.SetRow(checkMark, 1);
            checkMark.SetValue(Image.SourceProperty, checkedSource);
            grid.Children.Add(checkMark);

            return grid;
        }

        /// <summary>
        /// Tile for a light element: same grid and icon as the bold tile, but the row 1 image has
        /// no source, so it only holds the space. With IsMore6, only the basis changes and the
        /// margin of 5 stays.
        /// </summary>
        private static object LoadElementTemplate()
        {
            var grid = CreateElementGrid();

            var moreThanSixTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("IsMore6"),
                Value = "True"
            };
            moreThanSixTrigger.Setters.Add(new Setter { Property = FlexLayout.BasisProperty, Value = new Binding("Percent") });
            grid.Triggers.Add(moreThanSixTrigger);

            var icon = CreateElementIcon();
            Grid.SetRow(icon, 0);
            grid.Children.Add(icon);

            var checkMark = new Image
            {
                HeightRequest = 14,
                WidthRequest = 14
            };
            Grid.SetRow(checkMark, 1);
            grid.Children.Add(checkMark);

            return grid;
        }

        /// <summary>
        /// Shared by both element tiles. The grid is 70 high; after the fixed 14-unit mark row and
        /// the 5-unit spacing, the star row gives the icon 70 - 14 - 5 = 51.
        /// </summary>
        private static Grid CreateElementGrid()
        {
            var grid = new Grid
            {
                Margin = new Thickness(0, 0, 5, 0),
                HeightRequest = 70,
                RowSpacing = 5
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(14) });
            return grid;
        }

        /// <summary>
        /// The icon's opacity and source both come from the item, so single entries can be dimmed;
        /// its height is fixed at 35.
        /// </summary>
        private static SvgCachedImage CreateElementIcon()
        {
            var icon = new SvgCachedImage
            {
                HeightRequest = 35
            };
            icon.SetBinding(VisualElement.OpacityProperty, new Binding("Opacity"));
            icon.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding("ImgSource"));
            return icon;
        }

		/// <summary>
		/// Loads the data template.
		/// </summary>
		private sealed partial class LastElementTemplateLoader
		{
			/// <summary>
			/// Set by the constructor to hold this view; FindStaticResource searches these entries
			/// in order before trying the application.
			/// </summary>
			internal object[] parentValues;

			/// <summary>
			/// Last-element tile: the same 70-high, two-row grid, with the bound icon and a tinted
			/// badge image sharing row 0, and the item's text in row 1.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var grid = new Grid
				{
					ColumnDefinitions = new ColumnDefinitionCollection
					{
						new ColumnDefinition { Width = GridLength.Auto },
					},
					HeightRequest = 70,
					HorizontalOptions = LayoutOptions.Center,
					RowDefinitions = new RowDefinitionCollection
					{
						new RowDefinition { Height = GridLength.Star },
						new RowDefinition { Height = new GridLength(14) },
					},
					RowSpacing = 5,
				};

				// When IsMore6 matches, the basis follows Percent and the grow factor becomes 2,
				// so this tile takes extra free space on its line.
				var moreTrigger = new DataTrigger(typeof(Grid))
				{
					Binding = new Binding("IsMore6"),
					Value = "True",
				};
				moreTrigger.Setters.Add(new Setter { Property = FlexLayout.BasisProperty, Value = new Binding("Percent") });
				moreTrigger.Setters.Add(new Setter { Property = FlexLayout.GrowProperty, Value = 2f });
				grid.Triggers.Add(moreTrigger);

				// Example: when IsLessOrEqual3 matches, the grid moves down 5 while the icon and
				// badge each move up 5. The shifts add up, so those two stay in place, only the
				// text row ends 5 lower, and the badge grows from scale 1.1 to 1.5.
				var lessTrigger = new DataTrigger(typeof(Grid))
				{
					Binding = new Binding("IsLessOrEqual3"),
					Value = "True",
				};
				lessTrigger.Setters.Add(new Setter { Property = VisualElement.TranslationYProperty, Value = 5d });
				grid.Triggers.Add(lessTrigger);

				var icon = new SvgCachedImage
				{
					HeightRequest = 35,
					VerticalOptions = LayoutOptions.Center,
				};
				Grid.SetRow(icon, 0);
				icon.SetBinding(VisualElement.OpacityProperty, new Binding("Opacity"));
				icon.SetBinding(CachedImage.SourceProperty, new Binding("ImgSource"));
				var iconTrigger = new DataTrigger(typeof(SvgCachedImage))
				{
					Binding = new Binding("IsLessOrEqual3"),
					Value = "True",
				};
				iconTrigger.Setters.Add(new Setter { Property = VisualElement.TranslationYProperty, Value = -5d });
				icon.Triggers.Add(iconTrigger);
				grid.Children.Add(icon);

				var badgeSource = new global::Xamarin.Forms.Svg.SvgImageSource();
				badgeSource.SetValue(global::Xamarin.Forms.Svg.SvgImageSource.SourceProperty, "Resources.Image.BackWinImage.svg");
				// The badge's tint is bound to LastElementColor, so each last tile can recolor the
				// same image.
				badgeSource.SetBinding(global::Xamarin.Forms.Svg.SvgImageSource.ColorProperty, new Binding("LastElementColor"));

				var badge = new Image
				{
					HeightRequest = 40,
					Scale = 1.1,
					Source = badgeSource,
				};
				// The badge shares row 0 with the icon and is added after it, so it is drawn above
				// the icon.
				Grid.SetRow(badge, 0);
				var badgeTrigger = new DataTrigger(typeof(Image))
				{
					Binding = new Binding("IsLessOrEqual3"),
					Value = "True",
				};
				badgeTrigger.Setters.Add(new Setter { Property = VisualElement.TranslationYProperty, Value = -5d });
				badgeTrigger.Setters.Add(new Setter { Property = VisualElement.ScaleProperty, Value = 1.5 });
				badge.Triggers.Add(badgeTrigger);
				grid.Children.Add(badge);

				var label = new Label();
				Grid.SetRow(label, 1);
				label.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Medium");
				label.FontSize = 10.5;
				label.LineBreakMode = LineBreakMode.WordWrap;
				label.SetBinding(Label.TextProperty, new Binding("ItemText"));
				// Resolved through FindStaticResource because this nested class has no Resources
				// of its own.
				label.TextColor = (Color)FindStaticResource("Gray-700");
				label.VerticalTextAlignment = TextAlignment.Center;
				// The fixed width of 72 together with WordWrap makes longer text break onto more
				// lines instead of widening the tile.
				label.WidthRequest = 72;
				grid.Children.Add(label);

				return grid;
			}

			/// <summary>
			/// Walks parentValues in order and returns the first match found in an element's
			/// Resources or in a bare ResourceDictionary; entries of any other type are skipped. If
			/// nothing matches, it falls back to the application, whose indexer throws when the key
			/// is missing there too. Example: with only this view in parentValues and "Gray-700"
			/// absent from its dictionary, the color comes from the application.
			/// </summary>
			private object FindStaticResource(string key)
			{
				foreach (var parent in parentValues)
				{
					if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
						return value;
					if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var dictionaryValue))
						return dictionaryValue;
				}
				return Application.Current.Resources[key];
			}
		}
    }
}
