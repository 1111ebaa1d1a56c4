using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CaltaNia.Views
{
    public partial class HistoryTransaction : ContentPage
    {
        private sealed partial class TransactionItemTemplate
        {
            internal sealed partial class PointsItemTemplate
            {
                /// <summary>
                /// Builds one history row in code: name on the left, a two-row points column on the
                /// right. Runs once per item; all bindings resolve against the item's
                /// BindingContext.
                /// </summary>
                internal object LoadDataTemplate()
                {
                    var nameLabel = new Label();
                    var labelAccrPoints = new Label();
                    var labelRedmPoints = new Label();
                    var pointsGrid = new Grid();
                    var rootGrid = new Grid();

                    var nameScope = new NameScope();
                    // The scope lets the two points labels be found by name and serve as binding
                    // sources for triggers and row heights.
                    NameScope.SetNameScope(rootGrid, nameScope);
                    ((INameScope)nameScope).RegisterName("LabelAccrPoints", labelAccrPoints);
                    if (labelAccrPoints.StyleId == null)
                    {
                        labelAccrPoints.StyleId = "LabelAccrPoints";
                    }
                    ((INameScope)nameScope).RegisterName("LabelRedmPoints", labelRedmPoints);
                    if (labelRedmPoints.StyleId == null)
                    {
                        labelRedmPoints.StyleId = "LabelRedmPoints";
                    }

                    // The negative bottom margin pulls the next entry up by 30 into this row's
                    // space; the 10 bottom padding keeps the text clear of it.
                    rootGrid.Margin = new Thickness(0, 0, 0, -30);
                    rootGrid.Padding = new Thickness(0, 0, 2, 10);
                    rootGrid.ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    };
                    rootGrid.RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = GridLength.Auto }
                    };
                    rootGrid.VerticalOptions = LayoutOptions.Start;

                    Grid.SetRow(nameLabel, 0);
                    Grid.SetColumn(nameLabel, 0);
                    nameLabel.Margin = new Thickness(5, 5, 20, 5);
                    nameLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                    nameLabel.HorizontalTextAlignment = TextAlignment.Start;
                    nameLabel.LineBreakMode = LineBreakMode.WordWrap;
                    // Long names wrap to at most three lines so a row cannot grow without bound.
                    nameLabel.MaxLines = 3;
                    nameLabel.SetBinding(Label.TextProperty, new Binding("FullNameToLayout"));
                    nameLabel.TextColor = (Color)FindResource("Gray-Text");
                    nameLabel.VerticalOptions = LayoutOptions.FillAndExpand;
                    nameLabel.VerticalTextAlignment = TextAlignment.Center;
                    rootGrid.Children.Add(nameLabel);

                    // pointsGrid takes the Auto column, so its width follows the longer points
                    // text and the name gets the rest.
                    Grid.SetColumn(pointsGrid, 1);

                    // The row height follows the accrued label's visibility through
                    // RowVisibleConverter, so a hidden label's row can collapse instead of leaving
                    // a gap.
                    var accrRow = new RowDefinition();
                    accrRow.SetBinding(RowDefinition.HeightProperty, new Binding("IsVisible",
                        converter: (IValueConverter)FindResource("RowVisibleConverter"),
                        converterParameter: "VisibleOn",
                        source: labelAccrPoints));
                    pointsGrid.RowDefinitions.Add(accrRow);

                    var redmRow = new RowDefinition();
                    redmRow.SetBinding(RowDefinition.HeightProperty, new Binding("IsVisible",
                        converter: (IValueConverter)FindResource("RowVisibleConverter"),
                        converterParameter: "VisibleOn",
                        source: labelRedmPoints));
                    pointsGrid.RowDefinitions.Add(redmRow);

                    Grid.SetRow(labelAccrPoints, 0);
                    labelAccrPoints.HorizontalTextAlignment = TextAlignment.End;
                    labelAccrPoints.SetBinding(Label.TextProperty, new Binding("AccrPoints"));
                    labelAccrPoints.TextColor = (Color)FindResource("Green");
                    labelAccrPoints.VerticalOptions = LayoutOptions.CenterAndExpand;
                    labelAccrPoints.VerticalTextAlignment = TextAlignment.Center;

                    // Text.Length compares against the string "0" because trigger values are
                    // matched after conversion; an empty points string hides the label.
                    var accrEmptyTrigger = new DataTrigger(typeof(Label))
                    {
                        Binding = new Binding("Text.Length", source: labelAccrPoints),
                        Value = "0"
                    };
                    accrEmptyTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
                    labelAccrPoints.Triggers.Add(accrEmptyTrigger);

                    // When the redeemed label is hidden, the accrued label spans both rows and
                    // centres, so a lone value sits in the middle of the entry.
                    var accrAloneTrigger = new DataTrigger(typeof(Label))
                    {
                        Binding = new Binding("IsVisible", source: labelRedmPoints),
                        Value = "False"
                    };
                    accrAloneTrigger.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
                    accrAloneTrigger.Setters.Add(new Setter { Property = Grid.RowSpanProperty, Value = 2 });
                    labelAccrPoints.Triggers.Add(accrAloneTrigger);
                    pointsGrid.Children.Add(labelAccrPoints);

                    Grid.SetRow(labelRedmPoints, 1);
                    labelRedmPoints.HorizontalTextAlignment = TextAlignment.End;
                    labelRedmPoints.SetBinding(Label.TextProperty, new Binding("RedmPoints"));
                    labelRedmPoints.TextColor = (Color)FindResource("Red");
                    labelRedmPoints.VerticalOptions = LayoutOptions.CenterAndExpand;
                    labelRedmPoints.VerticalTextAlignment = TextAlignment.Center;

                    // Mirror of the accrued rule: a hidden accrued label lets the redeemed one
                    // take both rows.
                    var redmAloneTrigger = new DataTrigger(typeof(Label))
                    {
                        Binding = new Binding("IsVisible", source: labelAccrPoints),
                        Value = "False"
                    };
                    redmAloneTrigger.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
                    redmAloneTrigger.Setters.Add(new Setter { Property = Grid.RowSpanProperty, Value = 2 });
                    labelRedmPoints.Triggers.Add(redmAloneTrigger);

                    // Added after redmAloneTrigger; each label's empty trigger and alone trigger
                    // set different properties, so their order does not change the result.
                    var redmEmptyTrigger = new DataTrigger(typeof(Label))
                    {
                        Binding = new Binding("Text.Length", source: labelRedmPoints),
                        Value = "0"
                    };
                    redmEmptyTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
                    labelRedmPoints.Triggers.Add(redmEmptyTrigger);
                    pointsGrid.Children.Add(labelRedmPoints);

                    rootGrid.Children.Add(pointsGrid);
                    return rootGrid;
                }

                /// <summary>
                /// Looks up a StaticResource the way XAML does: nearest parent's Resources first,
                /// then the application's. A missing key throws rather than returning null, so a
                /// renamed resource fails at template load.
                /// </summary>
                private object FindResource(string key)
                {
                    // parentValues may be null when the template is created outside a page; the
                    // lookup then falls through to application resources.
                    if (parentValues != null)
                    {
                        foreach (var parent in parentValues)
                        {
                            if (parent is VisualElement element && element.Resources != null
                                && element.Resources.TryGetValue(key, out var value))
                            {
                                return value;
                            }
                        }
                    }
                    if (Application.Current?.Resources != null
                        && Application.Current.Resources.TryGetValue(key, out var appValue))
                    {
                        return appValue;
                    }
                    throw new KeyNotFoundException($"StaticResource not found for key {key}");
                }
            }
        }
    }
}
