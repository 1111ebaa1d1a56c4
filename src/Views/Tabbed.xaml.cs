/*
 * Builds a bottom-tabbed page entirely in code and wires the tab bar's behaviour after
 * construction. InitializeComponent creates a TabbedContentView holding five visible tabs, three
 * hidden tabs and a bottom side-bar overlay menu, then stores the view in the fields the
 * constructor relies on. The constructor then reaches into the tab bar's grid: the fifth button
 * opens the overlay, and every button gets a trigger that swaps its icon for a green one.
 * Selection changes for the first four tabs are forwarded to the view model's ShowTabCommand.
 */
using System;
using System.Collections.Generic;
using Prism.Common;
using Prism.Mvvm;
using Prism.Navigation.Xaml;
using CaltaNia.Controls;
using CaltaNia.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Svg;
using Xamarin.Forms.Xaml;
using ContentView2 = RedCorners.Forms.ContentView2;
using ImageButton2 = RedCorners.Forms.ImageButton2;
using iOSPage = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using SideBar = RedCorners.Forms.SideBar;
using SvgImageSource = Xamarin.Forms.Svg.SvgImageSource;
using TitledContentView = RedCorners.Forms.TitledContentView;
using TitledGroup = RedCorners.Forms.TitledGroup;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Tabbed : ContentPage
    {
        /// <summary>
        /// Points back at this page; set at the end of InitializeComponent or by the XAML lookup in
        /// __InitComponentRuntime.
        /// </summary>
        private Tabbed Container;
        private TabbedContentView TabbedContentView;
        /// <summary>
        /// The fifth tab (index 4), whose body is a HeaderView and whose bar button opens the
        /// overlay menu.
        /// </summary>
        private TitledContentView MoreItem;
        /// <summary>
        /// First child of the tab bar; its children are the tab buttons in the order the visible
        /// tabs were added.
        /// </summary>
        private Grid menuGrid;
        public Tabbed()
        {
            // Must run first: it assigns TabbedContentView, which every line below dereferences.
            InitializeComponent();
            // Any exception in the wiring below is caught and ignored, so a failure part way
            // leaves the remaining buttons unwired without stopping page creation.
            try
            {
                // Adds a 10-unit bottom margin on iOS when the settings helper flags the current
                // device model.
                if (Device.RuntimePlatform == "iOS" && Helpers.Settings.MarginForIOS(Xamarin.Essentials.DeviceInfo.Model))
                {
                    TabbedContentView.Margin = new Thickness(0, 0, 0, 10);
                }
                // Assumes the tab bar's first child is a Grid; if not, menuGrid is null and the
                // outer catch skips all wiring.
                menuGrid = TabbedContentView.tabbar.Children[0] as Grid;

                (menuGrid.Children[4] as ImageButton2).Command = new Command(() =>
                {
                    // Opening the menu hides the shadow; TapGestureRecognizer_OnTapped and a tab
                    // selection turn it back on.
                    TabbedContentView.Overlay.IsVisible = true;
                    TabbedContentView.HasShadow = false;

                });

                // Each button is handled independently; an inner try keeps one failing button from
                // stopping the others.
                menuGrid.Children.ForEach(q =>
                {
                    // On any property change of a button, it is forced back to fully opaque and
                    // visible, its source is reassigned from itself, and the page relays out its
                    // children.
                    q.PropertyChanged += (sender, args) =>
                    {
                        (sender as ImageButton2).Opacity = 1f;
                        (sender as ImageButton2).IsVisible = true;
                        (sender as ImageButton2).ForceLayout();
                        (sender as ImageButton2).ResolveLayoutChanges();
                        (sender as ImageButton2).Source = (q as ImageButton2).Source;
                        UpdateChildrenLayout();
                    };
                    // Builds a trigger that swaps the icon for a green version when the tab's
                    // label text turns green.
                    try
                    {
                        var image = ((q as ImageButton2).Children[0] as Image);
                        var label = ((q as ImageButton2).Children[1] as Label);
                        // The trigger watches the label's TextColor, and Green is also the tab
                        // view's SelectedTextColor, so the icon is swapped while the label shows
                        // that colour.
                        var greenTrigger = new DataTrigger(typeof(Image));
                        greenTrigger.Binding = new Binding
                        {
                            Source = label,
                            Path = "TextColor",
                        };
                        greenTrigger.Value = Prism.PrismApplicationBase.Current.Resources.GetValue<Color>("Green");

                        // Rebuilds the same SVG resource tinted green; needs the image source to
                        // be an SvgImageSource, otherwise the cast yields null and the inner catch
                        // skips this button.
                        var greenIcon = SvgImageSource.FromSvgResource((image.Source as SvgImageSource).Source.ToString(), Prism.PrismApplicationBase.Current.Resources.GetValue<Color>("Green"));
                        greenTrigger.Setters.Add(new Setter
                        {
                            Property = Image.SourceProperty,
                            Value = greenIcon
                        });

                        // When the label colour no longer matches, the trigger's setter is undone
                        // and the original icon returns.
                        image.Triggers.Add(greenTrigger);
                    }
                    catch
                    {


                    }
                });
            }
            catch
            {

            }
        }

        /// <summary>
        /// Tapping anywhere on the side bar, including the grey shade above the menu, closes the
        /// overlay and restores the shadow.
        /// </summary>
        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            TabbedContentView.Overlay.IsVisible = false;
            TabbedContentView.HasShadow = true;
        }

        /// <summary>
        /// Listens to every property change on the tab view and reacts only to SelectedTab.
        /// </summary>
        private void BindableObject_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // If the sender is not a TabbedContentView, or its BindingContext is not a
                // TabbedViewModel, the resulting exception is swallowed by the catch.
                var tab = sender as TabbedContentView;
                if (e.PropertyName == "SelectedTab")
                {

                    TabbedContentView.HasShadow = true;
                    // Only indices 0–3 (the first four tabs) go to the view model; selecting the
                    // more tab (index 4) does not execute ShowTabCommand.
                    if (tab.SelectedTab < 4)
                    {
                        (tab.BindingContext as TabbedViewModel).ShowTabCommand.Execute(tab.SelectedTab);
                    }
                }
            }
            catch
            {

            }


        }

        /// <summary>
        /// Unlike the menu button's command, this shows the overlay without turning the shadow off.
        /// </summary>
        private void ShowOverlay(object sender, EventArgs e)
        {
            TabbedContentView.Overlay.IsVisible = true;
        }

        /// <summary>
        /// Creates the UI in code. Tabs are added in this order: indices 0–3 are the four main
        /// pages, index 4 is MoreItem, and hidden tabs 5, 6 and 7 are the appeals, helper and QR
        /// pages. The menu rows pass "5" and "7" to ShowTabCommand, which match the appeals and QR
        /// tab positions. SelectedIndex is bound to the view model's SelectedTab. The fields are
        /// assigned only at the end, so the constructor must not read them before this returns.
        /// </summary>
        private void InitializeComponent()
        {
            var titledStyle = new Style(typeof(TitledContentView));
            titledStyle.Setters.Add(new Setter { Property = TitledGroup.TitleFontFamilyProperty, Value = StaticResource("Roboto-Bold") });
            titledStyle.Setters.Add(new Setter { Property = TitledGroup.TitleFontSizeProperty, Value = 0d });
            titledStyle.Setters.Add(new Setter { Property = TitledGroup.TitleTextColorProperty, Value = StaticResource("Gray-700") });
            titledStyle.Setters.Add(new Setter { Property = TitledGroup.TitleHeightRequestProperty, Value = 0d });
            titledStyle.Setters.Add(new Setter { Property = TitledGroup.TitleAlignmentProperty, Value = RedCorners.Forms.TitleAlignments.Center });
            titledStyle.Setters.Add(new Setter { Property = TitledGroup.TitlePositionProperty, Value = RedCorners.Forms.TitleBarPositions.Top });
            Resources = new ResourceDictionary { titledStyle };

            Title = "Tabbed";
            SetValue(iOSPage.PrefersHomeIndicatorAutoHiddenProperty, true);
            SetValue(ViewModelLocator.AutowireViewModelProperty, true);
            BackgroundColor = (Color)StaticResource("Gray-White");

            var tabbedContentView = new TabbedContentView
            {
                BackgroundColor = Color.White,
                Opacity = 1
            };
            tabbedContentView.SetDynamicResource(TabbedContentView.FontFamilyProperty, "Roboto-Bold");
            tabbedContentView.SetValue(TabbedContentView.FontSizeProperty, 11d);
            tabbedContentView.SetValue(TabbedContentView.HasShadowProperty, true);
            tabbedContentView.SetValue(TabbedContentView.IsTabBarVisibleProperty, true);
            tabbedContentView.SetValue(TabbedContentView.ItemOrientationProperty, RedCorners.Forms.ImageButtonOrientations.Up);
            tabbedContentView.PropertyChanged += BindableObject_OnPropertyChanged;
            tabbedContentView.SetBinding(TabbedContentView.SelectedIndexProperty, "SelectedTab");
            tabbedContentView.SelectedTextColor = (Color)StaticResource("Green");
            tabbedContentView.SetValue(TabbedContentView.TabBarBackgroundColorProperty, Color.White);
            tabbedContentView.SetValue(TabbedContentView.TabBarPaddingProperty, new Thickness(0, 5));
            tabbedContentView.SetValue(TabbedContentView.TabBarPositionProperty, RedCorners.Forms.TabBarPositions.Bottom);
            tabbedContentView.SetValue(TabbedContentView.TabBarSizeRequestProperty, 50d);
            tabbedContentView.SetValue(TabbedContentView.TabStyleProperty, RedCorners.Forms.ImageButtonStyles.ImageText);
            tabbedContentView.TextColor = (Color)StaticResource("Blue");
            tabbedContentView.SetValue(TabbedContentView.TextHeightProperty, GridLength.Auto);
            tabbedContentView.SetValue(TabbedContentView.TransitionProperty, RedCorners.Forms.TabbedContentTransitions.Slide);
            tabbedContentView.SetValue(TabbedContentView.TransitionDurationProperty, 250d);

            var tabBarBackground = new Grid();
            tabBarBackground.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-White");
            tabbedContentView.SetValue(TabbedContentView.TabBarBackgroundProperty, tabBarBackground);

            var sideBar = new SideBar
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            sideBar.SetValue(SideBar.IsFullSizeProperty, true);
            sideBar.SetValue(SideBar.IsSwipeEnabledProperty, false);
            sideBar.SetValue(SideBar.SideProperty, RedCorners.Forms.SideBarSides.Bottom);
            var sideBarTap = new TapGestureRecognizer();
            sideBarTap.Tapped += TapGestureRecognizer_OnTapped;
            sideBar.GestureRecognizers.Add(sideBarTap);

            var sideBarBody = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };
            var shade = new StackLayout
            {
                BackgroundColor = (Color)StaticResource("Gray-400"),
                Opacity = 0.5,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            sideBarBody.Children.Add(shade);

            var menuFrame = new CustomFrame
            {
                Margin = new Thickness(0, 0, 0, 50),
                Padding = new Thickness(10),
                BackgroundColor = (Color)StaticResource("Gray-White"),
                HeightRequest = 130,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            menuFrame.SetValue(Xamarin.Forms.PancakeView.PancakeView.BorderProperty, new Xamarin.Forms.PancakeView.Border
            {
                Color = (Color)StaticResource("Gray-White"),
                Thickness = 1
            });

            var menu = new StackLayout();

            var contactTap = new TapGestureRecognizer { CommandParameter = "5" };
            contactTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShowTabCommand");
            menu.Children.Add(CreateMenuRow("Resources.Image.Menu.MailMenu.svg", "Связаться с нами", contactTap));
            menu.Children.Add(CreateSeparator());

            var qrTap = new TapGestureRecognizer { CommandParameter = "7" };
            qrTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShowTabCommand");
            menu.Children.Add(CreateMenuRow("Resources.Image.Menu.QrCode.svg", "Открыть QR-код", qrTap));
            menu.Children.Add(CreateSeparator());

            var logoutTap = new TapGestureRecognizer
            {
                Command = new NavigateToExtension { Name = "/LoginPage", SourcePage = this }
            };
            menu.Children.Add(CreateMenuRow("Resources.Image.Menu.LogOutMenu.svg", "Выход", logoutTap));

            menuFrame.Content = menu;
            sideBarBody.Children.Add(menuFrame);
            sideBar.SetValue(SideBar.BodyProperty, sideBarBody);
            tabbedContentView.SetValue(TabbedContentView.OverlayProperty, sideBar);

            var tabs = (ICollection<ContentView2>)tabbedContentView.GetValue(TabbedContentView.ChildrenProperty);

            tabs.Add(CreateTab("Главная", "Resources.Image.Menu.Menu1.svg", Color.Transparent, new PrimaryPage()));

            var seasonTicketsItem = new TitledContentView
            {
                BackgroundColor = PageBackground,
                Opacity = 1
            };
            seasonTicketsItem.SetValue(ContentView2.TitleProperty, "Абонементы");
            seasonTicketsItem.SetValue(TitledGroup.HasShadowProperty, false);
            seasonTicketsItem.SetValue(TitledGroup.IsBackButtonVisibleProperty, (bool?)false);
            seasonTicketsItem.SetValue(ContentView2.IsVisibleAsTabProperty, true);
            seasonTicketsItem.SetValue(TitledGroup.TitleAlignmentProperty, RedCorners.Forms.TitleAlignments.Center);
            seasonTicketsItem.SetValue(TitledGroup.TitleColorProperty, Color.White);
            seasonTicketsItem.SetValue(TitledGroup.TitleFontAttributesProperty, FontAttributes.Bold);
            seasonTicketsItem.SetValue(TitledGroup.TitleFontSizeProperty, 17d);
            seasonTicketsItem.SetValue(TitledGroup.TitleHeightRequestProperty, 0d);
            seasonTicketsItem.SetValue(TitledGroup.TitleTextColorProperty, Color.Black);
            seasonTicketsItem.SetValue(ContentView2.IconProperty, CreateIcon("Resources.Image.Menu.Menu2.svg"));
            seasonTicketsItem.SetValue(TitledGroup.BodyProperty, new SeasonTicketsPage());
            tabs.Add(seasonTicketsItem);

            tabs.Add(CreateTab("Акции", "Resources.Image.Menu.Menu3.svg", Color.White, new BenefitsPage()));
            tabs.Add(CreateTab("АЗС", "Resources.Image.Menu.Menu4.svg", Color.White, new GasStationPage()));

            var moreItem = new TitledContentView
            {
                BackgroundColor = Color.Black,
                HeightRequest = 0,
                Opacity = 1
            };
            moreItem.SetValue(ContentView2.TitleProperty, "Ещё");
            moreItem.SetValue(TitledGroup.IsBackButtonVisibleProperty, (bool?)false);
            moreItem.SetValue(ContentView2.IsVisibleAsTabProperty, true);
            moreItem.SetValue(TitledGroup.TitleAlignmentProperty, RedCorners.Forms.TitleAlignments.Center);
            moreItem.SetValue(TitledGroup.TitleColorProperty, Color.White);
            moreItem.SetValue(TitledGroup.TitleFontAttributesProperty, FontAttributes.Bold);
            moreItem.SetValue(TitledGroup.TitleFontSizeProperty, 17d);
            moreItem.SetValue(TitledGroup.TitleTextColorProperty, Color.Black);
            moreItem.SetValue(ContentView2.IconProperty, CreateMoreIcon());
            moreItem.SetValue(ContentView2.SelectedIconProperty, CreateMoreIcon());
            moreItem.SetValue(TitledGroup.BodyProperty, new HeaderView());
            tabs.Add(moreItem);

            tabs.Add(CreateHiddenTab(new AppealsPage()));
            tabs.Add(CreateHiddenTab(new UserHelperPage()));
            tabs.Add(CreateHiddenTab(new QrPage()));

            Container = this;
            TabbedContentView = tabbedContentView;
            MoreItem = moreItem;

            Content = tabbedContentView;
        }

        /// <summary>
        /// Light grey background shared by the main tabs and the hidden tabs.
        /// </summary>
        private static readonly Color PageBackground = Color.FromHex("#F4F4F4");

        /// <summary>
        /// Looks up the application-level dictionary only, not this page's Resources.
        /// </summary>
        private static object StaticResource(string key)
        {
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Tints the icon with the same Blue resource used for unselected tab text.
        /// </summary>
        private static SvgImageSource CreateIcon(string source)
        {
            var icon = new SvgImageSource();
            icon.SetValue(SvgImageSource.SourceProperty, source);
            icon.Color = (Color)StaticResource("Blue");
            return icon;
        }

        /// <summary>
        /// Fixed 30×15 with no tint; the more tab uses it for both its normal and selected icons.
        /// </summary>
        private static SvgImageSource CreateMoreIcon()
        {
            var icon = new SvgImageSource();
            icon.SetValue(SvgImageSource.WidthProperty, 30d);
            icon.SetValue(SvgImageSource.HeightProperty, 15d);
            icon.SetValue(SvgImageSource.SourceProperty, "Resources.Image.Menu.Menu5.svg");
            return icon;
        }

        /// <summary>
        /// A title font size and height of zero keep the title bar collapsed, so only the body
        /// shows.
        /// </summary>
        private static TitledContentView CreateTab(string title, string icon, Color titleColor, View body)
        {
            var item = new TitledContentView
            {
                BackgroundColor = PageBackground,
                Opacity = 1
            };
            item.SetValue(ContentView2.TitleProperty, title);
            item.SetValue(TitledGroup.HasShadowProperty, false);
            item.SetValue(TitledGroup.IsBackButtonVisibleProperty, (bool?)false);
            item.SetValue(ContentView2.IsVisibleAsTabProperty, true);
            item.SetValue(TitledGroup.TitleColorProperty, titleColor);
            item.SetValue(TitledGroup.TitleFontSizeProperty, 0d);
            item.SetValue(TitledGroup.TitleHeightRequestProperty, 0d);
            item.SetValue(TitledGroup.TitlePaddingProperty, new Thickness(0));
            item.SetValue(TitledGroup.TitlePositionProperty, RedCorners.Forms.TitleBarPositions.Top);
            item.SetValue(ContentView2.IconProperty, CreateIcon(icon));
            item.SetValue(TitledGroup.BodyProperty, body);
            return item;
        }

        /// <summary>
        /// IsVisibleAsTab is false, so the tab gets no bar button and is reachable only by
        /// selecting its index.
        /// </summary>
        private static TitledContentView CreateHiddenTab(View body)
        {
            var item = new TitledContentView { BackgroundColor = PageBackground };
            item.SetValue(ContentView2.TitleProperty, "");
            item.SetValue(TitledGroup.HasShadowProperty, false);
            item.SetValue(TitledGroup.IsBackButtonVisibleProperty, (bool?)false);
            item.SetValue(ContentView2.IsVisibleAsTabProperty, false);
            item.SetValue(TitledGroup.TitleAlignmentProperty, RedCorners.Forms.TitleAlignments.Center);
            item.SetValue(TitledGroup.TitleColorProperty, Color.White);
            item.SetDynamicResource(TitledGroup.TitleFontFamilyProperty, "Roboto-Bold");
            item.SetValue(TitledGroup.TitleFontSizeProperty, 17d);
            item.SetValue(TitledGroup.TitleHeightRequestProperty, 0d);
            item.TitleTextColor = (Color)StaticResource("Gray-700");
            item.SetValue(TitledGroup.BodyProperty, body);
            return item;
        }

        /// <summary>
        /// The tap recognizer covers the whole row; the icon sits in an auto-width column and the
        /// text fills the rest.
        /// </summary>
        private static Grid CreateMenuRow(string icon, string text, TapGestureRecognizer tap)
        {
            var row = new Grid
            {
                Padding = new Thickness(20, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            row.GestureRecognizers.Add(tap);

            var imageSource = new SvgImageSource();
            imageSource.SetValue(SvgImageSource.SourceProperty, icon);
            var image = new Image
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Source = imageSource
            };
            Grid.SetColumn(image, 0);
            row.Children.Add(image);

            var label = new Label
            {
                Margin = new Thickness(30, 0, 0, 0),
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = text,
                TextColor = (Color)StaticResource("Gray-700"),
                VerticalTextAlignment = TextAlignment.Center
            };
            label.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Regular");
            Grid.SetColumn(label, 1);
            row.Children.Add(label);

            return row;
        }

        /// <summary>
        /// Thin, semi-transparent grey line placed between menu rows.
        /// </summary>
        private static BoxView CreateSeparator()
        {
            return new BoxView
            {
                Margin = new Thickness(10, 15),
                BackgroundColor = (Color)StaticResource("Gray-400"),
                HeightRequest = 1,
                Opacity = 0.3
            };
        }

        /// <summary>
        /// Loads the page from XAML and then fills the three fields by looking up elements by their
        /// XAML names.
        /// </summary>
        void __InitComponentRuntime()
        {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(Tabbed));
            Container = this.FindByName<Tabbed>("Container");
            TabbedContentView = this.FindByName<Controls.TabbedContentView>("TabbedContentView");
            MoreItem = this.FindByName<TitledContentView>("MoreItem");
        }
    }
}
