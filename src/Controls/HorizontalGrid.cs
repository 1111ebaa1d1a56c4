/*
 * A Grid that gives each non-null item of ItemsSource its own star-width column. Each item's
 * ItemTemplate view is wrapped in a Frame whose look is copied from this control's properties, and
 * a tap on a frame sets the two-way SelectedItem. Replacing ItemsSource rebuilds every column
 * through UpdateItems. A SelectedItem change walks the items again, colours the matching frame and
 * clears the others, and it relies on the frames sitting in Children in item order. GapProperty
 * maps onto ColumnSpacing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace CaltaNia.Controls
{
    public partial class HorizontalGrid : Grid
    {
        #region BindableProperties
        /// <summary>
        /// TwoWay by default, so a tap that sets SelectedItem also updates the bound source.
        /// </summary>
        public static BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(HorizontalGrid), default(object), BindingMode.TwoWay, propertyChanged: OnSelectedItemPropertyChanged);

        public static BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(HorizontalGrid), default(IEnumerable), propertyChanged: OnItemsSourcePropertyChanged);

        public static BindableProperty ItemTemplateProperty =
           BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(HorizontalGrid), default(DataTemplate));

        public static BindableProperty GapPropertyProperty =
            BindableProperty.Create(nameof(GapProperty), typeof(double), typeof(HorizontalGrid), default(double), propertyChanged: OnGapPropertyChanged);

        private static void OnGapPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            HorizontalGrid gl = (HorizontalGrid)bindable;
            // The gap is the grid's ColumnSpacing; for example, 8 leaves 8 units between
            // neighbouring frames.
            gl.ColumnSpacing = (double)newValue;
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public double GapProperty
        {
            get => (double)GetValue(GapPropertyProperty);
            set => SetValue(GapPropertyProperty, value);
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
            HorizontalGrid gl = (HorizontalGrid)bindable;
            gl.UpdateItems();
        }

        /// <summary>
        /// Everything is cleared first, so a null template or source leaves an empty grid. Only an
        /// ItemsSource change calls this method, so ItemTemplate must be set before ItemsSource for
        /// any columns to appear.
        /// </summary>
        void UpdateItems()
        {
            this.Children.Clear();
            this.RowDefinitions.Clear();
            this.ColumnDefinitions.Clear();

            if (ItemTemplate == null)
                return;

            if (ItemsSource != null)
            {
                foreach (var item in ItemsSource)
                {
                    DataTemplate dataTemplate = ItemTemplate as DataTemplate;
                    // A null item gets no frame or column. The selection handler skips null items
                    // in the same way, which keeps its frame index aligned with the built columns.
                    if (dataTemplate != null && item != null)
                    {
                        View view = dataTemplate.CreateContent() as View;
                        var frame = new Frame();

                        // A template root with its own background colour passes that colour to the
                        // frame; otherwise the frame is transparent.
                        if (!view.BackgroundColor.Equals(Color.Default))
                            frame.BackgroundColor = view.BackgroundColor;
                        else
                            frame.BackgroundColor = Color.Transparent;

                        // The frame's BindingContext is the item, and the template view placed
                        // inside the frame inherits it.
                        frame.BindingContext = item;
                        frame.Content = view;
                        // These values are copied once, at rebuild time, so later changes to the
                        // control do not reach frames that already exist.
                        frame.CornerRadius = CornerRadius;
                        frame.HasShadow = HasShadow;
                        frame.Padding = new Thickness(0);
                        frame.BorderColor = BorderColor;
                        frame.Margin = Margin;
                        frame.HeightRequest = HeightRequest;
                        frame.HorizontalOptions = HorizontalOptions;

                        // One star column per built item splits the width evenly; for example,
                        // four items each get a quarter.
                        this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                        var gestureRecognizer = new TapGestureRecognizer();
                        // The closure captures this item. The reference comparison stops a repeat
                        // tap on the selected frame from reassigning SelectedItem.
                        gestureRecognizer.Command = new Command(() =>
                        {
                            if (SelectedItem != item)
                            {
                                SelectedItem = item;
                            }
                        });
                        frame.GestureRecognizers.Add(gestureRecognizer);

                        // The column just added is the last one, so its index is Count - 1.
                        Grid.SetColumn(frame, this.ColumnDefinitions.Count - 1);
                        this.Children.Add(frame);
                    }
                }
            }
        }

        #endregion

        static void OnSelectedItemPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            HorizontalGrid gl = (HorizontalGrid)bindable;
            if (gl.ItemsSource == null || gl.ItemsSource.Cast<object>().Count() == 0)
                return;

            // The values are compared by reference, and the handler recounts and re-enumerates
            // ItemsSource on every pass through the loop.
            if (newValue != oldValue)
            {
                int currentIndex = 0;
                int currentSelectedIndex = 0;
                for (int i = 0; i < gl.ItemsSource.Cast<object>().Count(); i++)
                {
                    var item = gl.ItemsSource.Cast<object>().ElementAt(i);

                    DataTemplate dataTemplate = gl.ItemTemplate as DataTemplate;
                    if (dataTemplate != null && item != null)
                    {
                        // A fresh template view is created for each item; in this handler it is
                        // used to check whether the template root is an Editor and, for unselected
                        // frames, as replacement content.
                        View view = dataTemplate.CreateContent() as View;

                        gl.BackgroundColor = Color.Transparent;

                        // Matching uses Equals, so an equal but distinct object also counts as the
                        // selected item.
                        if (item.Equals(newValue))
                        {
                            currentSelectedIndex = currentIndex;
                            // Children is indexed by the count of built items, which matches
                            // UpdateItems only while the grid holds no other children.
                            var frame = gl.Children[currentSelectedIndex] as Frame;
                            frame.BackgroundColor = Color.FromHex("#939EAE");
                            var editor = view as Editor;
                            if (editor != null)
                            {
                                editor.TextColor = Color.White;
                                editor.BackgroundColor = Color.White;
                                // For an Editor template, the selected frame shows the result of
                                // ToEditorPreview applied to the Editor it currently holds.
                                frame.Content = (frame.Content as Editor).ToEditorPreview();
                            }
                            
                        }
                        else
                        {
                            var frame = gl.Children[currentIndex] as Frame;
                            frame.BackgroundColor = Color.Transparent;
                            var editor = view as Editor;
                            if (editor != null)
                                frame.Content = view;
                        }

                        gl.UpdateLayout();

                        // Every built column is reset to star width, so all columns stay equal
                        // after the repaint.
                        gl.ColumnDefinitions[currentIndex].Width = GridLength.Star;
                        currentIndex++;
                    }
                }
            }
        }
    }
}
