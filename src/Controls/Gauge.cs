/*
 * Draws a three-tier progress bar and rebuilds it from scratch each time a new GaugeModel is
 * bound. The property-changed callback builds an outer grid with a caption row above a rounded
 * bar. It works out how far the current value lies into the tier it falls in, and splits that
 * tier's column into a filled and an unfilled share. A pointer row under the bar repeats the same
 * split, and percentage labels are laid over the three columns. The finished tree replaces the
 * control's Content, so nothing from an earlier build is reused.
 */
using MvvmValidation;
using CaltaNia.Helpers;
using CaltaNia.Models;
using CaltaNia.Resources;
using Xamarin.Forms;

namespace CaltaNia.Controls
{
    public class Gauge : ContentView
    {
        public Gauge()
        {
            // Keeps the gauge out of the keyboard tab order; the grids and borders built below opt
            // out as well.
            IsTabStop = false;
        }

        /// <summary>
        /// Changes to this property drive all rendering. The default mode is TwoWay, though the
        /// gauge itself only reads the value.
        /// </summary>
        public static readonly BindableProperty CurrentGaugeModelProperty =
            BindableProperty.Create(propertyName: "CurrentGaugeModel",
                returnType: typeof(GaugeModel),
                declaringType: typeof(Gauge),
                defaultValue: null,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: CurrentGaugeModelChanged);
        public GaugeModel CurrentGaugeModel
        {
            get { return (GaugeModel)GetValue(CurrentGaugeModelProperty); }
            set { SetValue(CurrentGaugeModelProperty, value); }
        }
        /// <summary>
        /// Runs when the bound value changes; assigning a value equal to the current one does not
        /// trigger a rebuild.
        /// </summary>
        static void CurrentGaugeModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as Gauge;
            if (control == null)
                return;

            // A null model leaves whatever the last build drew in place rather than clearing it.
            if (newValue == null)
                return;

            var common = (GaugeModel)newValue;
            // Each build gets its own pointer, so no other gauge or earlier build shares it or
            // its margin.
            var triangle = new Triangle();

            Grid mainGrid = new Grid()
            {
                Margin = new Thickness(5, 0),
                IsTabStop = false,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition{ Width = new GridLength(1,GridUnitType.Star) },
                    new ColumnDefinition{ Width = new GridLength(1,GridUnitType.Star) },
                    new ColumnDefinition{ Width = new GridLength(1,GridUnitType.Star) }
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition{ Height = new GridLength(1,GridUnitType.Auto) },
                    new RowDefinition{ Height = new GridLength(1,GridUnitType.Star) },
                    new RowDefinition{ Height = new GridLength(1,GridUnitType.Auto) }
                }
            };
            // Styles are read through the gauge's own Resources indexer, so LabelRegular must be
            // present there or in a merged dictionary; otherwise the lookup throws instead of
            // falling back to application resources.
            Label silverLabel = new Label()
            {
                Margin = new Thickness(5, 0, 0, 0),
                Text = "Серебро",
                TextColor = Color.FromHex("#8F8F8F"),
                Style = (Style)control.Resources["LabelRegular"]
            },
            goldLabel = new Label()
            {
                Text = "Золото",
                TextColor = Color.FromHex("#955A02"),
                Style = (Style)control.Resources["LabelRegular"]
            },
            platinumLabel = new Label()
            {
                Margin = new Thickness(0, 0, 5, 0),
                Text = "Платина",
                TextColor = Color.FromHex("#848C97"),
                Style = (Style)control.Resources["LabelRegular"]
            };
            mainGrid.Children.Add(silverLabel, 0, 0);
            mainGrid.Children.Add(goldLabel, 1, 0);
            mainGrid.Children.Add(platinumLabel, 2, 0);
            double currentPercent;
            // Gives the position within the value's tier, in percent. With SilverMax 1000, GoldMax
            // 3000 and PlatinumMax 6000: a value of 500 gives 500*100/1000 = 50, 2000 gives
            // (2000-1000)*100/2000 = 50, and 4500 gives (4500-3000)*100/3000 = 50. GoldMax itself
            // still counts as the middle tier and gives 100.
            if (common.CurrentValue < common.SilverMax)
                currentPercent = common.CurrentValue * 100d / common.SilverMax;
            else if (common.CurrentValue <= common.GoldMax)
                currentPercent = (common.CurrentValue - common.SilverMax) * 100d / (common.GoldMax - common.SilverMax);
            else
                currentPercent = (common.CurrentValue - common.GoldMax) * 100d / (common.PlatinumMax - common.GoldMax);
            // Any result outside 0 to 100, a negative one included, becomes 100. With the example
            // above, 7000 gives (7000-3000)*100/3000 = 133.3, which shows as a full top tier.
            currentPercent = currentPercent > 100 || currentPercent < 0 ? 100 : currentPercent;
            Grid grid = new Grid()
            {
                IsTabStop = false,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition{ Width = new GridLength(1,GridUnitType.Star) },
                    new ColumnDefinition{ Width = new GridLength(1,GridUnitType.Star) },
                    new ColumnDefinition{ Width = new GridLength(1,GridUnitType.Star) }
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition{ Height = new GridLength(1,GridUnitType.Auto) },
                    new RowDefinition{ Height = new GridLength(1,GridUnitType.Auto) }
                }
            };
            // Splits one tier column into a filled share and the rest using star weights. At 50
            // the two halves are equal; at 100 the second column gets zero weight.
            Grid placeForArrow = new Grid
            {
                IsTabStop = false,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition{ Width = new GridLength(currentPercent,GridUnitType.Star) },
                    new ColumnDefinition{ Width = new GridLength(100-currentPercent,GridUnitType.Star) }
                }
            };

            // The pointer strip uses the same star split as the bar, so its second column starts
            // where the fill ends; row 1 has a fixed height of 20 for the triangle.
            Grid placeForArrow1 = new Grid
            {
                HeightRequest = 20,
                IsTabStop = false,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition{ Width = new GridLength(currentPercent,GridUnitType.Star) },
                    new ColumnDefinition{ Width = new GridLength(100-currentPercent,GridUnitType.Star) }
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition{ Height = new GridLength(1,GridUnitType.Auto) },
                    new RowDefinition{ Height = new GridLength(20)  }
                }
            };
            // Repeats the tier test used for currentPercent, so the split bar and pointer land in
            // the column whose percentage was computed.
            if (common.CurrentValue < common.SilverMax)
            {
                placeForArrow.Children.Add(new BoxView { Color = Color.FromHex("#F6F6F6") }, 0, 0);
                placeForArrow.Children.Add(new BoxView { Color = Color.FromHex("#DFDFDF") }, 1, 0);
                // Outer columns are wrapped in SfBorder so that only their outer top corner is
                // rounded; the middle column stays square.
                grid.Children.Add(new SfBorder()
                {
                    IsTabStop = false,
                    Margin = new Thickness(5, 0, 0, 0),
                    BorderWidth = 0,
                    CornerRadius = new Thickness(8, 0, 0, 0),
                    Content = placeForArrow
                }, 0, 0);
                grid.Children.Add(new BoxView { Color = Color.FromHex("#F3CA5E") }, 1, 0);
                grid.Children.Add(new SfBorder()
                {
                    Margin = new Thickness(0, 0, 5, 0),
                    IsTabStop = false,
                    BorderWidth = 0,
                    CornerRadius = new Thickness(0, 8, 0, 0),
                    Content = new BoxView { Color = Color.FromHex("#848C97") }
                }, 2, 0);
                // A 2-unit line over the unfilled share, with the triangle beneath the start of
                // that share, marks where the fill stops.
                placeForArrow1.Children.Add(new BoxView { HeightRequest = 2, Color = Color.FromHex("#4B5C66") }, 1, 0);
                // Only this branch moves the triangle, shifting it 5 units left and 3 down within
                // its cell.
                triangle.Margin = new Thickness(-5, 3, 0, 0);
                placeForArrow1.Children.Add(triangle, 1, 1);
                // Matches the silver border's 5-unit left margin so the pointer split lines up
                // with the bar split.
                placeForArrow1.Margin = new Thickness(5, 0, 0, 0);
                grid.Children.Add(placeForArrow1, 0, 1);
            }
            else if (common.CurrentValue <= common.GoldMax)
            {
                placeForArrow.Children.Add(new BoxView { Color = Color.FromHex("#F3CA5E") }, 0, 0);
                placeForArrow.Children.Add(new BoxView { Color = Color.FromHex("#f3b15e") }, 1, 0);
                grid.Children.Add(new SfBorder()
                {
                    IsTabStop = false,
                    Margin = new Thickness(5, 0, 0, 0),
                    BorderWidth = 0,
                    CornerRadius = new Thickness(8, 0, 0, 0),
                    Content = new BoxView { Color = Color.FromHex("#F6F6F6") }
                }, 0, 0);
                // Here the middle column holds the split bar directly, with no border, because its
                // corners are not rounded.
                grid.Children.Add(placeForArrow, 1, 0);
                grid.Children.Add(new SfBorder()
                {
                    Margin = new Thickness(0, 0, 5, 0),
                    IsTabStop = false,
                    BorderWidth = 0,
                    CornerRadius = new Thickness(0, 8, 0, 0),
                    Content = new BoxView { Color = Color.FromHex("#848C97") }
                }, 2, 0);
                placeForArrow1.Children.Add(new BoxView { HeightRequest = 2, Color = Color.FromHex("#4B5C66") }, 1, 0);
                placeForArrow1.Children.Add(triangle, 1, 1);
                // Placed under the middle column with no margin, matching the unmargined bar cell
                // above it.
                grid.Children.Add(placeForArrow1, 1, 1);
            }
            else
            {
                placeForArrow.Children.Add(new BoxView { Color = Color.FromHex("#848C97") }, 0, 0);
                placeForArrow.Children.Add(new BoxView { Color = Color.Silver }, 1, 0);
                grid.Children.Add(new SfBorder()
                {
                    IsTabStop = false,
                    Margin = new Thickness(5, 0, 0, 0),
                    BorderWidth = 0,
                    CornerRadius = new Thickness(8, 0, 0, 0),
                    Content = new BoxView { Color = Color.FromHex("#F6F6F6") }
                }, 0, 0);
                grid.Children.Add(new BoxView { Color = Color.FromHex("#F3CA5E") }, 1, 0);
                // In this branch the split bar goes inside the rounded right-hand border in place
                // of a solid fill.
                grid.Children.Add(new SfBorder()
                {
                    IsTabStop = false,
                    BorderWidth = 0,
                    CornerRadius = new Thickness(0, 8, 0, 0),
                    Content = placeForArrow,
                    Margin = new Thickness(0, 0, 5, 0)
                }, 2, 0);
                placeForArrow1.Children.Add(new BoxView { HeightRequest = 2, Color = Color.FromHex("#4B5C66") }, 1, 0);
                // Mirrors that border's 5-unit right margin, keeping the pointer aligned with the
                // fill.
                placeForArrow1.Margin = new Thickness(0, 0, 5, 0);
                placeForArrow1.Children.Add(triangle, 1, 1);
                grid.Children.Add(placeForArrow1, 2, 1);
            }
            Label labelSPers = new Label() { Margin = new Thickness(5, 0, 0, 0) }, labelGPers = new Label(), labelPPers = new Label() { Margin = new Thickness(0, 0, 5, 0) };
            // Text that is exactly "%" falls back to the matching Constants default; any other
            // text, null included, is shown as given.
            labelSPers.Text = common.SilverPercent!="%"? common.SilverPercent:Constants.SilverPercent;
            labelSPers.TextColor = Color.Black;
            labelGPers.Text = common.GoldPercent!="%"? common.GoldPercent : Constants.GoldPercent;
            labelGPers.TextColor = Color.FromHex("#955A02");
            labelPPers.Text = common.PlatinumPercent!="%"? common.PlatinumPercent : Constants.PlatinumPercent;
            labelPPers.TextColor = Color.White;
            labelSPers.Style = (Style)control.Resources["LabelBold"];
            labelGPers.Style = (Style)control.Resources["LabelBold"];
            labelPPers.Style = (Style)control.Resources["LabelBold"];
            // These labels are added after the fills in the same row-0 cells, so they draw on top
            // of the bar colors.
            grid.Children.Add(labelSPers, 0, 0);
            grid.Children.Add(labelGPers, 1, 0);
            grid.Children.Add(labelPPers, 2, 0);
            // Rounds the top corners of the whole bar, in addition to the per-column rounding
            // inside it.
            SfBorder sfb = new SfBorder()
            {
                IsTabStop = false,
                BorderWidth = 0,
                CornerRadius = new Thickness(8, 8, 0, 0),
                Content = grid
            };
            mainGrid.Children.Add(sfb, 0, 1);
            // Spans all three caption columns so the bar runs the full width beneath them.
            Grid.SetColumnSpan(sfb, 3);
            // Replacing Content discards the previous build entirely, so each model change costs a
            // full rebuild.
            control.Content = mainGrid;
        }
    }
}
