// Stand-in for RedCorners.Forms' DelayedView: shows LoadingView, then its Content once Delay milliseconds have passed.
using System;
using Xamarin.Forms;

namespace RedCorners.Forms
{
    public class DelayedView : ContentView
    {
        public static readonly BindableProperty DelayProperty =
            BindableProperty.Create(nameof(Delay), typeof(int), typeof(DelayedView), 1000);

        public static readonly BindableProperty LoadingViewProperty =
            BindableProperty.Create(nameof(LoadingView), typeof(View), typeof(DelayedView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((DelayedView)bindable).Show());

        /// <summary>
        /// The content to show after the delay; what is on screen is ContentView's Content.
        /// </summary>
        public static new readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(DelayedView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((DelayedView)bindable).OnContentChanged());

        private bool started;
        private bool elapsed;

        public int Delay
        {
            get { return (int)GetValue(DelayProperty); }
            set { SetValue(DelayProperty, value); }
        }

        public View LoadingView
        {
            get { return (View)GetValue(LoadingViewProperty); }
            set { SetValue(LoadingViewProperty, value); }
        }

        public new View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// The delay starts when the content is first given.
        /// </summary>
        private void OnContentChanged()
        {
            if (!started)
            {
                started = true;
                Device.StartTimer(TimeSpan.FromMilliseconds(Delay), () =>
                {
                    elapsed = true;
                    Show();
                    return false;
                });
            }

            Show();
        }

        private void Show()
        {
            base.Content = elapsed ? Content : LoadingView;
        }
    }
}
