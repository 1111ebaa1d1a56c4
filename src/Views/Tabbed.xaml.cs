using System;
using Prism.Common;
using CaltaNia.Controls;
using CaltaNia.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Svg;
using ImageButton2 = RedCorners.Forms.ImageButton2;

namespace CaltaNia.Views
{
    public partial class Tabbed : ContentPage
    {
        private Grid menuGrid;
        public Tabbed()
        {
            InitializeComponent();
            try
            {
                if (Device.RuntimePlatform == "iOS" && Helpers.Settings.MarginForIOS(DeviceInfo.Model))
                {
                    TabbedContentView.Margin = new Thickness(0, 0, 0, 10);
                }
                // The tab bar's first child is taken to be the Grid of tab buttons; the code below
                // assumes it holds ImageButton2 items and that index 4 is the centre button.
                menuGrid = TabbedContentView.tabbar.Children[0] as Grid;

                (menuGrid.Children[4] as ImageButton2).Command = new Command(() =>
                {
                    TabbedContentView.Overlay.IsVisible = true;
                    TabbedContentView.HasShadow = false;

                });

                // Every button is wired the same way, including the centre one, so each keeps its
                // own icon and shows it full and visible whenever any of its properties change.
                menuGrid.Children.ForEach(q =>
                {
                    q.PropertyChanged += (sender, args) =>
                    {
                        (sender as ImageButton2).Opacity = 1f;
                        (sender as ImageButton2).IsVisible = true;
                        (sender as ImageButton2).ForceLayout();
                        (sender as ImageButton2).ResolveLayoutChanges();
                        (sender as ImageButton2).Source = (q as ImageButton2).Source;
                        UpdateChildrenLayout();
                    };
                    // A button without an image and label in the first two slots is left without
                    // the trigger.
                    try
                    {
                        var image1 = ((q as ImageButton2).Children[0] as Image);
                        var label1 = ((q as ImageButton2).Children[1] as Label);
                        // The icon turns green by watching the label: when the label's TextColor
                        // equals the Green resource, the image swaps to a green-tinted copy of its
                        // own SVG.
                        var trigger1 = new DataTrigger(typeof(Image));
                        trigger1.Binding = new Binding
                        {
                            Source = label1,
                            Path = "TextColor",
                        };
                        trigger1.Value = (Color)Prism.PrismApplicationBase.Current.Resources.GetValue<Color>("Green");

                        // Rebuilds the same SVG resource tinted with Green; this needs the image
                        // source to already be an SvgImageSource.
                        var icon3 = SvgImageSource.FromSvgResource((image1.Source as SvgImageSource).Source.ToString(), (Color)Prism.PrismApplicationBase.Current.Resources.GetValue<Color>("Green"));
                        trigger1.Setters.Add(new Setter
                        {
                            Property = Image.SourceProperty,
                            Value = (icon3)
                        });

                        image1.Triggers.Add(trigger1);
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

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            TabbedContentView.Overlay.IsVisible = false;
            TabbedContentView.HasShadow = true;
        }

        private void BindableObject_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                var tab = sender as TabbedContentView;
                if (e.PropertyName == "SelectedTab")
                {

                    // Selecting any tab brings the shadow back, which opening the overlay turns
                    // off.
                    TabbedContentView.HasShadow = true;
                    // Only tabs 0 to 3 go to the view model; the centre button at index 4 opens
                    // the overlay instead.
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

        private void ShowOverlay(object sender, EventArgs e)
        {
            TabbedContentView.Overlay.IsVisible = true;
        }
    }
}
