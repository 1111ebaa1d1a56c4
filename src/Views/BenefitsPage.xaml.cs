/*
 * Builds a promotions view entirely in code: a header, a horizontal row of filter buttons bound to
 * ButtonCommand, and a pull-to-refresh scroll holding four promotion sections, with a translucent
 * frame shown while FirstLoad is true. The whole layout sits inside a DelayedView that shows an
 * activity indicator first. After building the layout, the constructor runs ButtonCommand with
 * FirstButton to apply the first filter. Item cards come from CreateBenefitItemTemplate through
 * PromotionTemplateLoader, and tapping a card sends its PromotionLink to OpenWebSiteCommand.
 */
using System;
using Prism.Mvvm;
using Prism.Navigation;
using CaltaNia.Extensions;
using CaltaNia.Models;
using CaltaNia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BenefitsPage : ContentView
    {

        private Button FirstButton;

        public BenefitsPage()
        {
            try
            {
                // This must run first, because it turns on view-model autowiring and creates
                // FirstButton, both of which the next line relies on.
                InitializeComponent();
                (BindingContext as BenefitsPageViewModel).ButtonCommand.Execute(FirstButton);
                UpdateChildrenLayout();
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
        }


        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            try
            {
                // The sender is the card border built by CreateBenefitItemTemplate, whose
                // BindingContext is the Promotions item from its section's ItemsSource.
                var border = sender as Controls.SfBorder;
                var promotions = border.BindingContext as Promotions;
                (BindingContext as BenefitsPageViewModel).OpenWebSiteCommand.Execute(promotions.PromotionLink);
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
        }

		/// <summary>
		/// Each section hides itself through a DataTrigger when its collection's Count is 0. Its
		/// load-more button sends the collection name as the parameter.
		/// </summary>
		private void InitializeComponent()
		{
			Button CreateFilterButton(string automationId, string text)
			{
				var button = new Button { AutomationId = automationId };
				button.SetBinding(Button.CommandProperty, new Binding("ButtonCommand"));
				button.SetBinding(Button.CommandParameterProperty, new Binding(".", source: RelativeBindingSource.Self));
				button.SetDynamicResource(Button.FontFamilyProperty, "Roboto-Light");
				button.Style = (Style)Application.Current.Resources["TransparentButton"];
				button.Text = text;
				button.TextColor = (Color)Application.Current.Resources["Gray-Black"];
				return button;
			}

			StackLayout CreatePromotionsSection(string isVisiblePath, string collectionName, string title, string emptyText,
				string loadMorePath, string isVisibleMorePath, DataTemplate itemTemplate)
			{
				var section = new StackLayout();
				section.SetBinding(VisualElement.IsVisibleProperty, new Binding(isVisiblePath));

				var emptyTrigger = new DataTrigger(typeof(StackLayout))
				{
					Binding = new Binding($"{collectionName}.Count"),
					Value = "0"
				};
				emptyTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
				section.Triggers.Add(emptyTrigger);

				var titleLabel = new Label { Margin = new Thickness(10, 20, 0, 0) };
				titleLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Bold");
				titleLabel.FontSize = 18;
				titleLabel.HorizontalTextAlignment = TextAlignment.Start;
				titleLabel.Text = title;
				titleLabel.TextColor = (Color)Application.Current.Resources["Gray-700"];
				titleLabel.VerticalTextAlignment = TextAlignment.End;
				section.Children.Add(titleLabel);

				var itemsLayout = new StackLayout();
				itemsLayout.SetValue(BindableLayout.ItemTemplateProperty, itemTemplate);
				itemsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding(collectionName));
				itemsLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
				itemsLayout.VerticalOptions = LayoutOptions.Center;
				itemsLayout.SetValue(BindableLayout.EmptyViewProperty, new Label
				{
					Margin = new Thickness(10, 0, 0, 0),
					HorizontalTextAlignment = TextAlignment.Start,
					Text = emptyText
				});
				section.Children.Add(itemsLayout);

				var loadMoreButton = new Button();
				loadMoreButton.SetBinding(Button.CommandProperty, new Binding(loadMorePath));
				loadMoreButton.CommandParameter = collectionName;
				loadMoreButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(isVisibleMorePath));
				loadMoreButton.Style = (Style)Application.Current.Resources["TransparentButton"];
				loadMoreButton.Text = "Показать еще";
				section.Children.Add(loadMoreButton);

				return section;
			}

			var template = new DataTemplate();
			var resources = new ResourceDictionary();

			FirstButton = CreateFilterButton("All", "Все");
			var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
			NameScope.SetNameScope(this, nameScope);
			nameScope.RegisterName("FirstButton", FirstButton);
			if (FirstButton.StyleId == null)
				FirstButton.StyleId = "FirstButton";

			SetValue(ViewModelLocator.AutowireViewModelProperty, (bool?)true);

			var delayedView = new RedCorners.Forms.DelayedView();
			delayedView.SetValue(RedCorners.Forms.DelayedView.DelayProperty, 1000);
			delayedView.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);

			var loadingIndicator = new ActivityIndicator
			{
				HeightRequest = 55,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				IsRunning = true,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				WidthRequest = 55,
				Color = (Color)Application.Current.Resources["Blue"]
			};
			delayedView.SetValue(RedCorners.Forms.DelayedView.LoadingViewProperty, loadingIndicator);

			var pageLayout = new StackLayout { VerticalOptions = LayoutOptions.StartAndExpand };

			var headerGrid = new Grid
			{
				BackgroundColor = Color.White,
				RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,Auto,Auto")
			};

			var headerView = new HeaderView
			{
				BackgroundColor = Color.White,
				HeightRequest = 30,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Fill
			};
			Grid.SetRow(headerView, 0);
			headerView.SetValue(Xamarin.Forms.Layout.PaddingProperty, (Thickness)new OnPlatform<Thickness>
			{
				Android = new Thickness(10, 5, 10, 0),
				iOS = new Thickness(10, 0, 10, 0)
			});
			headerGrid.Children.Add(headerView);

			var titleLabel = new Label
			{
				Margin = new Thickness(0, -5, 0, 10),
				Style = (Style)Application.Current.Resources["TitleStyle"],
				Text = "Акции",
				VerticalOptions = LayoutOptions.CenterAndExpand,
				VerticalTextAlignment = TextAlignment.Center
			};
			Grid.SetRow(titleLabel, 1);
			headerGrid.Children.Add(titleLabel);

			var headerBorder = new CaltaNia.Controls.SfBorder();
			Grid.SetRow(headerBorder, 2);
			headerBorder.SetValue(CaltaNia.Controls.SfBorder.BorderWidthProperty, 0d);
			headerBorder.SetValue(CaltaNia.Controls.SfBorder.HasShadowProperty, true);
			headerBorder.HeightRequest = 1;
			headerBorder.ShadowY = 1f;
			headerBorder.VerticalOptions = LayoutOptions.Start;
			headerGrid.Children.Add(headerBorder);

			pageLayout.Children.Add(headerGrid);

			var bodyGrid = new Grid { VerticalOptions = LayoutOptions.Fill };
			var contentLayout = new StackLayout();

			var filterButtonsLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 20 };
			foreach (var filterButton in new[]
			{
				FirstButton,
				CreateFilterButton("PersonalPromotions", "Персональные"),
				CreateFilterButton("AccumulativePromotions", "Накопительные"),
				CreateFilterButton("PartnershipPromotions", "Предложения партнеров"),
				CreateFilterButton("OtherPromotions", "Другие")
			})
			{
				filterButtonsLayout.Children.Add(new StackLayout { Children = { filterButton } });
			}

			var filtersScroll = new ScrollView
			{
				HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
				Orientation = ScrollOrientation.Horizontal,
				Content = filterButtonsLayout
			};
			contentLayout.Children.Add(filtersScroll);

			var refreshView = new RefreshView();
			refreshView.SetBinding(RefreshView.CommandProperty, new Binding("RefreshViewCommand"));
			refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsBusy"));

			var promotionsScroll = new ScrollView();
			var promotionsLayout = new StackLayout { Resources = resources };

			var noPromotionsLayout = new StackLayout();
			noPromotionsLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisibleNotPromotionsLabel"));
			noPromotionsLayout.Children.Add(new Label
			{
				Margin = new Thickness(10, 20, 10, 0),
				HorizontalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.WordWrap,
				Text = "На данный момент для вас нет актуальных предложений"
			});
			promotionsLayout.Children.Add(noPromotionsLayout);

			promotionsLayout.Children.Add(CreatePromotionsSection("IsVisiblePersonalPromotions", "PersonalPromotions",
				"Персональные предложения", "На данный момент для вас нет персональных предложений",
				"LoadMorePersonalPromotions", "IsVisibleMorePersonalPromotions", template));
			promotionsLayout.Children.Add(CreatePromotionsSection("IsVisibleAccumulativePromotions", "AccumulativePromotions",
				"Накопительные акции", "На данный момент для вас нет накопительных акций",
				"LoadMoreAccumulativePromotions", "IsVisibleMoreAccumulativePromotions", template));
			promotionsLayout.Children.Add(CreatePromotionsSection("IsVisiblePartnershipPromotions", "PartnershipPromotions",
				"Предложения партнеров", "На данный момент для вас нет предложений партнеров",
				"LoadMorePartnershipPromotions", "IsVisibleMorePartnershipPromotions", template));
			promotionsLayout.Children.Add(CreatePromotionsSection("IsVisibleOtherPromotions", "OtherPromotions",
				"Другие акции", "На данный момент для вас нет других акций",
				"LoadMoreOtherPromotions", "IsVisibleMoreOtherPromotions", template));

			promotionsScroll.Content = promotionsLayout;
			refreshView.Content = promotionsScroll;
			contentLayout.Children.Add(refreshView);
			bodyGrid.Children.Add(contentLayout);

			var loadingFrame = new CaltaNia.Controls.CustomFrame
			{
				BackgroundColor = Color.Gray,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Opacity = 0.5,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			loadingFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("FirstLoad"));
			bodyGrid.Children.Add(loadingFrame);

			pageLayout.Children.Add(bodyGrid);

			var templateLoader = new PromotionTemplateLoader
			{
				parentValues = new object[]
				{
					template, resources, promotionsLayout, promotionsScroll, refreshView,
					contentLayout, bodyGrid, pageLayout, delayedView, this
				},
				root = this
			};
			((IDataTemplate)template).LoadTemplate = templateLoader.LoadDataTemplate;
			resources.Add("Template", template);

			delayedView.SetValue(RedCorners.Forms.DelayedView.ContentProperty, pageLayout);
			SetValue(ContentView.ContentProperty, delayedView);
		}

        /// <summary>
        /// Each call returns a new template whose factory builds a 160-high rounded card with an
        /// image bound to ImgLink and wires its tap to the page handler.
        /// </summary>
        private global::Xamarin.Forms.DataTemplate CreateBenefitItemTemplate() {
            return new global::Xamarin.Forms.DataTemplate(() => {
                var border = new global::CaltaNia.Controls.SfBorder();
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(border, new global::Xamarin.Forms.Internals.NameScope());
                border.Margin = new global::Xamarin.Forms.Thickness(10d, 5d);
                border.SetValue(global::CaltaNia.Controls.SfBorder.BackgroundColorProperty, global::Xamarin.Forms.Color.Transparent);
                border.BorderColor = FindColorResource("Gray-200");
                border.SetValue(global::CaltaNia.Controls.SfBorder.BorderWidthProperty, 0d);
                border.SetValue(global::CaltaNia.Controls.SfBorder.CornerRadiusProperty, new global::Xamarin.Forms.Thickness(12d));
                border.HeightRequest = 160d;
                border.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Fill;
                
                var tap = new global::Xamarin.Forms.TapGestureRecognizer();
                tap.Tapped += TapGestureRecognizer_OnTapped;
                border.GestureRecognizers.Add(tap);
                
                var image = new global::Xamarin.Forms.Image();
                image.Aspect = global::Xamarin.Forms.Aspect.Fill;
                image.SetBinding(global::Xamarin.Forms.Image.SourceProperty, "ImgLink");
                image.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                
                border.Content = image;
                return border;
            });
        }
        
        private global::Xamarin.Forms.Color FindColorResource(string key) {
            object value;
            // The page's own resources are checked before the application's, and a key missing
            // from both makes the application indexer throw.
            if (Resources != null && Resources.TryGetValue(key, out value)) {
                return (global::Xamarin.Forms.Color)value;
            }
            return (global::Xamarin.Forms.Color)global::Xamarin.Forms.Application.Current.Resources[key];
        }

        /// <summary>
        /// Loads one promotion card from the page's item template.
        /// </summary>
        private sealed class PromotionTemplateLoader
        {
            internal object[] parentValues;
            internal BenefitsPage root;

            /// <summary>
            /// Each load builds a fresh template and content, so every item gets its own card and
            /// tap recognizer.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateBenefitItemTemplate().CreateContent();
        }
    }
}
