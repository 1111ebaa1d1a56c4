using System.Windows.Input;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Prism.Mvvm;
using Prism.Navigation.Xaml;
using Prism.Xaml;
using CaltaNia.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrimaryPage : ContentView
    {
        public PrimaryPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Local resources win over application resources. A key missing from both makes the
        /// Application.Current.Resources indexer throw, and a value of the wrong type fails the
        /// cast at the call site.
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
        /// Builds one subscription card in code, equivalent to an item DataTemplate; every binding
        /// path resolves against the plan object set as the border's BindingContext.
        /// </summary>
        private object LoadDataTemplate()
        {
            var template = new SfBorder();
            // A StyleId set here is kept; only an unset one gets the default name.
            if (template.StyleId == null)
            {
                template.StyleId = "Template";
            }
            template.SetValue(View.MarginProperty, new Thickness(5));
            template.SetValue(Layout.PaddingProperty, new Thickness(10, 20));
            template.SetBinding(SfBorder.BackgroundColorProperty, "Color");
            template.SetValue(SfBorder.BorderWidthProperty, 0d);
            template.SetValue(SfBorder.CornerRadiusProperty, new Thickness(12));
            template.SetValue(SfBorder.HasShadowProperty, true);
            template.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Fill);
            // Zero side and top shadow widths with ShadowX 0 leave the shadow only along the
            // bottom edge, offset by 1.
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
            // ImgBase64 is bound straight to the image source, so each plan's icon comes from its
            // own data rather than a file.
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
            // A dynamic resource follows later changes to the font resource, unlike the colors,
            // which FindResource reads once when the card is built.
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
            // The selector chooses a template per entry in ListFotTemplate, so rows of different
            // kinds can sit in one card.
            BindableLayout.SetItemTemplateSelector(itemsLayout, (DataTemplateSelector)FindResource("SubscriptionTemplateSelector"));
            itemsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "ListFotTemplate");
            card.Children.Add(itemsLayout);

            var validityLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            // Only purchased plans show the validity row; otherwise the row is hidden and lays out
            // no space.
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
            // Two labels form one sentence: the first ends with "по" and the second starts with a
            // space, e.g. "Действует с 01.02 по" + " 01.03". Both dates pass through
            // CnvDateTimeConverter before formatting.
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

            var navigateTo = new NavigateToExtension();
            navigateTo.SetValue(NavigateToExtension.NameProperty, "SeasonTicketDetailPage");
            var serviceProvider = new XamlServiceProvider();
            // NavigateToExtension resolves its target from this ancestor chain (button, card,
            // border), so the order must run from the button outward to the root of the item.
            serviceProvider.Add(typeof(IProvideValueTarget), new SimpleValueTargetProvider(new object[] { detailsButton, card, template }, Button.CommandProperty, null));
            // The command comes from the Prism markup extension, the same object the XAML
            // NavigateTo syntax produces, so tapping the button navigates to
            // SeasonTicketDetailPage.
            detailsButton.Command = ((IMarkupExtension<ICommand>)navigateTo).ProvideValue(serviceProvider);

            var parameters = new NavigationParameters();
            var parameter = new NavigationParameter
            {
                Key = "Subscription"
            };
            // The parameter is bound to the border's BindingContext rather than a fixed value, so
            // each card passes its own plan under the "Subscription" key when the button is
            // tapped.
            parameter.SetBinding(Parameter.ValueProperty, new Binding("BindingContext", source: template));
            parameters.Add(parameter);
            detailsButton.CommandParameter = parameters;

            card.Children.Add(detailsButton);

            // The card becomes the border's content last, after all children and bindings are in
            // place.
            template.SetValue(ContentView.ContentProperty, card);
            return template;
        }
    }
}
