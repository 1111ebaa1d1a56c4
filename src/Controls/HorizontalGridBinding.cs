/*
 * A Grid that gives each item of ItemsSource its own star-width column, building the views through
 * the ItemTemplateView callback rather than a DataTemplate, and keeps a two-way SelectedItem. Each
 * view must contain an element that XContainerHelpers.TryFindById finds under
 * XAMLViewHelpers.TappableViewId. That element receives the item as its binding context and a tap
 * recogniser that sets SelectedItem. Replacing ItemsSource rebuilds everything, so
 * ItemTemplateView must be assigned first. GapProperty maps onto ColumnSpacing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace CaltaNia.Controls
{
    public class HorizontalGridBinding : Grid
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HorizontalGridBinding" /> class.
        /// </summary>
        public HorizontalGridBinding()
        {
            // This is only the starting value; a value set in markup or later replaces it.
            VerticalOptions = LayoutOptions.FillAndExpand;
        }

        #region BindableProperties
        /// <summary>
        /// TwoWay by default, so a tap that sets SelectedItem also updates the bound source.
        /// </summary>
        public static BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(HorizontalGridBinding), default(object), BindingMode.TwoWay, propertyChanged: OnSelectedItemPropertyChanged);

        public static BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(HorizontalGridBinding), default(IEnumerable), propertyChanged: OnItemsSourcePropertyChanged);


        public static BindableProperty GapPropertyProperty =
            BindableProperty.Create(nameof(GapProperty), typeof(double), typeof(HorizontalGridBinding), default(double), propertyChanged: OnGapPropertyChanged);

        private static void OnGapPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            HorizontalGridBinding gl = (HorizontalGridBinding)bindable;
            // For example, a gap of 8 leaves 8 units between neighbouring columns.
            gl.ColumnSpacing = (double)newValue;
        }


        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public double GapProperty
        {
            get { return (double)GetValue(GapPropertyProperty); }
            set { SetValue(GapPropertyProperty, value); }
        }
        #endregion

        #region BindableProperties
        public object SelectedItem
        {
            get { return (object)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }
        static void OnItemsSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            HorizontalGridBinding gl = (HorizontalGridBinding)bindable;
            gl.UpdateItems();
        }

        void UpdateItems()
        {
            // Clearing first means that a missing callback or source leaves the grid empty.
            this.Children.Clear();
            this.RowDefinitions.Clear();
            this.ColumnDefinitions.Clear();

            if (ItemTemplateView == null)
                return;

            if (ItemsSource != null)
            {
                foreach (var item in ItemsSource)
                {
                    // Null items are passed to the callback too, and a null result skips that item
                    // without creating a column.
                    View view = ItemTemplateView.Invoke(item);
                    if (view != null)
                    {
                        View tappableView = null;

                        // A view with no element found under the id, or whose element is not a
                        // View, is dropped without a column.
                        if (XContainerHelpers.TryFindById(view, XAMLViewHelpers.TappableViewId, out Element element))
                        {
                            tappableView = element as View;
                        }

                        if (tappableView == null)
                            continue;

                        // The tappable element starts transparent; the selection handler colours
                        // it later.
                        tappableView.BackgroundColor = Color.Transparent;
                        // Only the tappable element gets the item as its context, and the
                        // selection handler compares that context with each item.
                        tappableView.BindingContext = item;
                        this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                        var gestureRecognizer = new TapGestureRecognizer();
                        // The closure captures this item, and the reference check stops a repeat
                        // tap from reassigning SelectedItem.
                        gestureRecognizer.Command = new Command(() =>
                        {
                            if (SelectedItem != item)
                            {
                                SelectedItem = item;
                            }
                        });
                        tappableView.GestureRecognizers.Add(gestureRecognizer);


                        // The whole view, not just its tappable part, goes into the newly added
                        // last column.
                        Grid.SetColumn(view, this.ColumnDefinitions.Count - 1);
                        this.Children.Add(view);
                    }
                }
            }
        }

        /// <summary>
        /// Called for every item in UpdateItems.
        /// </summary>
        public Func<object, View> ItemTemplateView { get; set; }

        #endregion


        /// <summary>
        /// Recolours the tappable child of each view in the grid: the selected item's gets the
        /// highlight, the rest go transparent.
        /// </summary>
        static void OnSelectedItemPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            HorizontalGridBinding gl = (HorizontalGridBinding)bindable;
            // An empty or missing source ends the handler before it reads Children.
            if (gl.ItemsSource == null || gl.ItemsSource.Cast<object>().Count() == 0)
                return;

            // The values are compared by reference, so a new object equal to the old one still
            // causes a repaint.
            if (newValue != oldValue)
            {
                int currentIndex = 0;
                for (int i = 0; i < gl.ItemsSource.Cast<object>().Count(); i++)
                {
                    // Each pass re-enumerates the source with ElementAt; for example, 10 items
                    // mean about 10 walks of the sequence. ElementAtOrDefault yields null once the
                    // index runs past the last child.
                    var item = gl.ItemsSource.Cast<object>().ElementAt(i);
                    View view = gl.Children.ElementAtOrDefault(currentIndex);

                    View tappableView = null;
                    if (view != null && XContainerHelpers.TryFindById(view, XAMLViewHelpers.TappableViewId, out Element element))
                    {
                        tappableView = element as View;
                    }

                    gl.BackgroundColor = Color.Transparent;

                    // UpdateItems gave each built item's tappable child the item as its context; an
                    // item it skipped has no view in the grid and is passed over here too.
                    if (tappableView == null || !Equals(tappableView.BindingContext, item))
                        continue;

                    // The static Equals accepts a null item or a null newValue without throwing.
                    if (Equals(item, newValue))
                    {
                        // The selected item's tappable element gets a fixed highlight colour.
                        tappableView.BackgroundColor = Color.FromHex("#939EAE");
                    }
                    else
                    {
                        tappableView.BackgroundColor = Color.Transparent;
                    }
                    gl.UpdateLayout();

                    // currentIndex counts only the items UpdateItems built, so it follows their
                    // columns and children.
                    gl.ColumnDefinitions[currentIndex].Width = GridLength.Star;
                    currentIndex++;
                }
            }
        }
    }
}
