/*
 * A CollectionView that scrolls to a bound Index and passes a non-empty selection to a bound
 * command. Setting Index goes through SetPosition, which scrolls only when the new position
 * differs from the last one it scrolled to and lies inside ItemsSource. PreviousPosition is the
 * state shared between those calls. Assigning SelectionChangedCommand hooks SelectionChanged, and
 * that handler hands the first selected item to the command when CanExecute allows it.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace CaltaNia.Controls
{
    public class Carousel : CollectionView
    {
        #region BindableProperties

        #region Index

        public static BindableProperty IndexProperty = BindableProperty.Create(
            propertyName: nameof(Index),
            returnType: typeof(int),
            declaringType: typeof(Carousel),
            defaultValue: 0,
            propertyChanged: OnIndexPropertyChanged);

        private static void OnIndexPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var self = (Carousel)bindable;

            // The property is declared as int, so the cast holds for every value that reaches this
            // handler.
            self.SetPosition((int)newValue);
        }

        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }

        #endregion

        #region SelectionChangedCommand

        public static BindableProperty SelectionChangedCommandProperty = BindableProperty.Create(
            propertyName: nameof(SelectionChangedCommand),
            returnType: typeof(ICommand),
            declaringType: typeof(Carousel),
            defaultValue: null,
            propertyChanged: OnSelectionChangedCommandPropertyChanged);

        private static void OnSelectionChangedCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var self = (Carousel)bindable;

            // Removing the handler before adding it keeps exactly one subscription however often
            // the command is replaced. A later null command leaves the handler attached, and it
            // then does nothing.
            self.SelectionChanged -= self.Self_SelectionChanged;
            self.SelectionChanged += self.Self_SelectionChanged;
        }

        private void Self_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection arrives as an empty list; returning here keeps the command from
            // running without an item.
            if (e.CurrentSelection.Count == 0)
                return;

            if (SelectionChangedCommand != null && SelectionChangedCommand.CanExecute(e.CurrentSelection[0]))
                SelectionChangedCommand.Execute(e.CurrentSelection[0]);
        }

        public ICommand SelectionChangedCommand
        {
            get { return (ICommand)GetValue(SelectionChangedCommandProperty); }
            set { SetValue(SelectionChangedCommandProperty, value); }
        }

        #endregion

        #endregion

        /// <summary>
        /// The last position scrolled to. It starts at 0, so setting Index to 0 first causes no
        /// scroll.
        /// </summary>
        private int PreviousPosition = 0;

        private void SetPosition(int position)
        {
            if (PreviousPosition != position)
            {
                if (ItemsSource != null)
                {
                    // The item count comes from enumerating the whole source on each call. For
                    // example, with 5 items, positions 0 to 4 scroll, while 5 or -1 are ignored.
                    if (position < ItemsSource.Cast<object>().Count() 
                        && position >= 0)
                    {
                        ScrollTo(position);
                        // This is updated only after a scroll, so an out-of-range Index leaves the
                        // earlier position as the value compared next time.
                        PreviousPosition = position;
                    }
                }
            }
        }
    }
}
