using Prism.Mvvm;
using RedCorners.Forms;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    public partial class SeasonTicketsPage : ContentView
    {
        public SeasonTicketsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the view in code; templates and selector are registered first because the layout
        /// references them.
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
            header.SetValue(Layout.PaddingProperty,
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
            BindableLayout.SetEmptyView(ticketsLayout, new Label { Text = "Действующих абонементов не найдено" });

            scrollView.Content = ticketsLayout;
            refreshView.Content = scrollView;
            rootLayout.Children.Add(refreshView);

            delayedView.SetValue(DelayedView.ContentProperty, rootLayout);
            Content = delayedView;

            View2 = this;
            FirstButton = allButton;
            SecondButton = myButton;
            SeasonTicketCollectionView = ticketsLayout;
        }
    }
}
