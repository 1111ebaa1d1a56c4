// Stand-in for Syncfusion's SfComboBox: keeps the items, the selection, the typed text and the filter the page sets; the drop-down is the platform's drawing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.ComboBox
{
    public class SfComboBox : View
    {
        public static readonly BindableProperty DataSourceProperty =
            BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfComboBox), null);

        public static readonly BindableProperty DisplayMemberPathProperty =
            BindableProperty.Create(nameof(DisplayMemberPath), typeof(string), typeof(SfComboBox), null);

        // Picking an item shows its text in the box; clearing the selection clears the text.
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfComboBox), null, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((SfComboBox)bindable).Text = ((SfComboBox)bindable).DisplayText(newValue));

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SfComboBox), "");

        public static readonly BindableProperty WatermarkProperty =
            BindableProperty.Create(nameof(Watermark), typeof(string), typeof(SfComboBox), "");

        public static readonly BindableProperty IsEditableModeProperty =
            BindableProperty.Create(nameof(IsEditableMode), typeof(bool), typeof(SfComboBox), false);

        // Opening the drop-down raises DropDownOpen.
        public static readonly BindableProperty IsDropDownOpenProperty =
            BindableProperty.Create(nameof(IsDropDownOpen), typeof(bool), typeof(SfComboBox), false,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    if ((bool)newValue)
                        ((SfComboBox)bindable).DropDownOpen?.Invoke(bindable, EventArgs.Empty);
                });

        public event EventHandler DropDownOpen;

        public IEnumerable DataSource
        {
            get => (IEnumerable)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        public string DisplayMemberPath
        {
            get => (string)GetValue(DisplayMemberPathProperty);
            set => SetValue(DisplayMemberPathProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        // The text in the box: the picked item's, or what the user typed.
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Watermark
        {
            get => (string)GetValue(WatermarkProperty);
            set => SetValue(WatermarkProperty, value);
        }

        // The user may type into the box to filter the items.
        public bool IsEditableMode
        {
            get => (bool)GetValue(IsEditableModeProperty);
            set => SetValue(IsEditableModeProperty, value);
        }

        public bool IsDropDownOpen
        {
            get => (bool)GetValue(IsDropDownOpenProperty);
            set => SetValue(IsDropDownOpenProperty, value);
        }

        // How one item of the drop-down is shown.
        public DataTemplate ItemTemplate { get; set; }

        // Tells whether an item matches the typed text.
        public Func<string, object, bool> Filter { get; set; }

        /// <summary>
        /// The items the drop-down lists: with text typed and a filter set, those the filter lets
        /// through; otherwise all of them.
        /// </summary>
        public IList<object> FilteredItems
        {
            get
            {
                var items = DataSource?.Cast<object>() ?? Enumerable.Empty<object>();
                if (Filter != null && !string.IsNullOrEmpty(Text))
                    items = items.Where(item => Filter(Text, item));
                return items.ToList();
            }
        }

        /// <summary>
        /// The item's text: its DisplayMemberPath property, or the item itself as text.
        /// </summary>
        public string DisplayText(object item)
        {
            if (item == null)
                return "";
            if (string.IsNullOrEmpty(DisplayMemberPath))
                return item.ToString();
            return item.GetType().GetProperty(DisplayMemberPath)?.GetValue(item)?.ToString() ?? "";
        }
    }
}
