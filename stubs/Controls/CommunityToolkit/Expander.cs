// Stand-in for Xamarin.CommunityToolkit's Expander: a header that shows or hides the content when tapped; no animation.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class Expander : ContentView
    {
        public static readonly BindableProperty IsExpandedProperty =
            BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false);

        readonly StackLayout layout = new StackLayout { Spacing = 0 };
        readonly TapGestureRecognizer headerTap = new TapGestureRecognizer();
        View header;
        View content;

        public Expander()
        {
            headerTap.Tapped += (sender, e) => IsExpanded = !IsExpanded;
            base.Content = layout;
        }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public View Header
        {
            get { return header; }
            set
            {
                if (header != null)
                {
                    header.GestureRecognizers.Remove(headerTap);
                    layout.Children.Remove(header);
                }
                header = value;
                if (header != null)
                {
                    header.GestureRecognizers.Add(headerTap);
                    layout.Children.Insert(0, header);
                }
            }
        }

        // In the layout only while expanded.
        public new View Content
        {
            get { return content; }
            set
            {
                if (content != null)
                {
                    layout.Children.Remove(content);
                }
                content = value;
                ShowContent();
            }
        }

        /// <summary>
        /// Both animation lengths are stored here but never read, so content appears and disappears
        /// at once; the toolkit's Expander uses them as the durations of its collapse and expand
        /// animations.
        /// </summary>
        public uint CollapseAnimationLength { get; set; }

        public uint ExpandAnimationLength { get; set; }

        public void ForceUpdateSize()
        {
            InvalidateMeasure();
        }

        // The content is shown or hidden before PropertyChanged "IsExpanded" reaches listeners.
        protected override void OnPropertyChanged(string propertyName = null)
        {
            if (propertyName == nameof(IsExpanded))
            {
                ShowContent();
            }
            base.OnPropertyChanged(propertyName);
        }

        void ShowContent()
        {
            if (content == null)
            {
                return;
            }
            var shown = layout.Children.Contains(content);
            if (IsExpanded && !shown)
            {
                layout.Children.Add(content);
            }
            else if (!IsExpanded && shown)
            {
                layout.Children.Remove(content);
            }
        }
    }
}
