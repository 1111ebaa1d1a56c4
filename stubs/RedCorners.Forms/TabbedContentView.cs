// Stand-in for RedCorners.Forms' TabbedContentView: shows the selected one of its ContentView2 Children, a tab bar ("tabbar") of one ImageButton2 per child visible as a tab, and an Overlay above them.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace RedCorners.Forms
{
    public class TabbedContentView : ContentView
    {
        public static readonly BindableProperty ChildrenProperty =
            BindableProperty.Create(nameof(Children), typeof(ICollection<ContentView2>), typeof(TabbedContentView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((TabbedContentView)bindable).OnChildrenChanged((ICollection<ContentView2>)oldValue, (ICollection<ContentView2>)newValue),
                defaultValueCreator: bindable => new ObservableCollection<ContentView2>());

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabbedContentView), 0, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((TabbedContentView)bindable).UpdateSelection());

        public static readonly BindableProperty OverlayProperty =
            BindableProperty.Create(nameof(Overlay), typeof(View), typeof(TabbedContentView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((TabbedContentView)bindable).OnOverlayChanged((View)oldValue, (View)newValue));

        public static readonly BindableProperty HasShadowProperty =
            BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(TabbedContentView), false);

        public static readonly BindableProperty IsTabBarVisibleProperty =
            BindableProperty.Create("IsTabBarVisible", typeof(bool), typeof(TabbedContentView), true,
                propertyChanged: (bindable, oldValue, newValue) => ((TabbedContentView)bindable).TabBar.IsVisible = (bool)newValue);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(TabbedContentView), Color.Default,
                propertyChanged: (bindable, oldValue, newValue) => ((TabbedContentView)bindable).UpdateSelection());

        public static readonly BindableProperty SelectedTextColorProperty =
            BindableProperty.Create(nameof(SelectedTextColor), typeof(Color), typeof(TabbedContentView), Color.Default,
                propertyChanged: (bindable, oldValue, newValue) => ((TabbedContentView)bindable).UpdateSelection());

        public static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create("FontFamily", typeof(string), typeof(TabbedContentView), null);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create("FontSize", typeof(double), typeof(TabbedContentView), -1d);

        public static readonly BindableProperty ItemOrientationProperty =
            BindableProperty.Create("ItemOrientation", typeof(ImageButtonOrientations), typeof(TabbedContentView), ImageButtonOrientations.Up);

        public static readonly BindableProperty TabStyleProperty =
            BindableProperty.Create("TabStyle", typeof(ImageButtonStyles), typeof(TabbedContentView), ImageButtonStyles.ImageText);

        public static readonly BindableProperty TextHeightProperty =
            BindableProperty.Create("TextHeight", typeof(GridLength), typeof(TabbedContentView), GridLength.Auto);

        public static readonly BindableProperty TabBarBackgroundProperty =
            BindableProperty.Create("TabBarBackground", typeof(View), typeof(TabbedContentView), null);

        public static readonly BindableProperty TabBarBackgroundColorProperty =
            BindableProperty.Create("TabBarBackgroundColor", typeof(Color), typeof(TabbedContentView), Color.Default);

        public static readonly BindableProperty TabBarPaddingProperty =
            BindableProperty.Create("TabBarPadding", typeof(Thickness), typeof(TabbedContentView), default(Thickness));

        public static readonly BindableProperty TabBarPositionProperty =
            BindableProperty.Create("TabBarPosition", typeof(TabBarPositions), typeof(TabbedContentView), TabBarPositions.Bottom);

        public static readonly BindableProperty TabBarSizeRequestProperty =
            BindableProperty.Create("TabBarSizeRequest", typeof(double), typeof(TabbedContentView), -1d);

        public static readonly BindableProperty TransitionProperty =
            BindableProperty.Create("Transition", typeof(TabbedContentTransitions), typeof(TabbedContentView), TabbedContentTransitions.Slide);

        public static readonly BindableProperty TransitionDurationProperty =
            BindableProperty.Create("TransitionDuration", typeof(double), typeof(TabbedContentView), 0d);

        private readonly Grid root = new Grid { RowSpacing = 0 };
        private readonly Grid body = new Grid();

        public TabbedContentView()
        {
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.Children.Add(body);
            Grid.SetRow(TabBar, 1);
            root.Children.Add(TabBar);
            Content = root;

            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("tabbar", TabBar);

            OnChildrenChanged(null, Children);
        }

        public new ICollection<ContentView2> Children
        {
            get { return (ICollection<ContentView2>)GetValue(ChildrenProperty); }
            set { SetValue(ChildrenProperty, value); }
        }

        /// <summary>
        /// The index in Children of the child shown; a change raises PropertyChanged "SelectedIndex".
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Shown above the children and the tab bar while it is visible; it is hidden when given,
        /// until the app shows it.
        /// </summary>
        public View Overlay
        {
            get { return (View)GetValue(OverlayProperty); }
            set { SetValue(OverlayProperty, value); }
        }

        public bool HasShadow
        {
            get { return (bool)GetValue(HasShadowProperty); }
            set { SetValue(HasShadowProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public Color SelectedTextColor
        {
            get { return (Color)GetValue(SelectedTextColorProperty); }
            set { SetValue(SelectedTextColorProperty, value); }
        }

        /// <summary>
        /// The tab bar, also found by FindByName("tabbar").
        /// </summary>
        protected TabBar TabBar { get; } = new TabBar();

        private void OnChildrenChanged(ICollection<ContentView2> oldValue, ICollection<ContentView2> newValue)
        {
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= OnChildrenCollectionChanged;
            }

            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += OnChildrenCollectionChanged;
            }

            ResetBody();
            ResetTabBar();
        }

        private void OnChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex == body.Children.Count)
            {
                foreach (ContentView2 child in e.NewItems)
                {
                    body.Children.Add(child);
                }
            }
            else
            {
                ResetBody();
            }

            ResetTabBar();
        }

        private void ResetBody()
        {
            body.Children.Clear();
            if (Children != null)
            {
                foreach (var child in Children)
                {
                    body.Children.Add(child);
                }
            }
        }

        /// <summary>
        /// One button per child visible as a tab, in order; a tap selects that child.
        /// </summary>
        private void ResetTabBar()
        {
            var buttons = TabBar.Buttons;
            buttons.Children.Clear();
            buttons.ColumnDefinitions.Clear();
            if (Children != null)
            {
                var index = 0;
                foreach (var child in Children)
                {
                    if (child.IsVisibleAsTab)
                    {
                        var childIndex = index;
                        var button = new ImageButton2 { Command = new Command(() => SelectedIndex = childIndex) };
                        Grid.SetColumn(button, buttons.ColumnDefinitions.Count);
                        buttons.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                        buttons.Children.Add(button);
                    }

                    index++;
                }
            }

            UpdateSelection();
        }

        /// <summary>
        /// Shows the selected child only, and gives each tab button its child's title, its icon
        /// (the selected icon, if any, for the selected child) and the text colour for its state.
        /// </summary>
        private void UpdateSelection()
        {
            if (Children == null)
            {
                return;
            }

            var buttons = TabBar.Buttons.Children;
            var index = 0;
            var tab = 0;
            foreach (var child in Children)
            {
                var selected = index == SelectedIndex;
                child.IsVisible = selected;
                if (child.IsVisibleAsTab && tab < buttons.Count)
                {
                    var button = (ImageButton2)buttons[tab++];
                    button.Text = child.Title;
                    button.Source = selected && child.SelectedIcon != null ? child.SelectedIcon : child.Icon;
                    button.TextLabel.TextColor = selected ? SelectedTextColor : TextColor;
                }

                index++;
            }
        }

        private void OnOverlayChanged(View oldValue, View newValue)
        {
            if (oldValue != null)
            {
                root.Children.Remove(oldValue);
            }

            if (newValue != null)
            {
                newValue.IsVisible = false;
                Grid.SetRowSpan(newValue, 2);
                root.Children.Add(newValue);
            }
        }
    }
}
