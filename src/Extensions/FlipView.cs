/*
 * Shows one of two views layered in a single Grid cell and switches between them through
 * visibility. Setting FrontView or BackView swaps that view into the grid, and any change to a
 * face or to FlipState reruns ShowFace.
 */
using Xamarin.Forms;

namespace CaltaNia.Extensions
{
    /// <summary>
    /// Card with a front and a back face; FlipState says which face is shown.
    /// </summary>
    public class FlipView : ContentView
    {
        public static readonly BindableProperty FrontViewProperty =
            BindableProperty.Create(nameof(FrontView), typeof(View), typeof(FlipView), null, propertyChanged: OnFaceChanged);

        public static readonly BindableProperty BackViewProperty =
            BindableProperty.Create(nameof(BackView), typeof(View), typeof(FlipView), null, propertyChanged: OnFaceChanged);

        public static readonly BindableProperty FlipStateProperty =
            BindableProperty.Create(nameof(FlipState), typeof(FlipState), typeof(FlipView), FlipState.Front, propertyChanged: OnFlipStateChanged);

        /// <summary>
        /// With no rows or columns defined, both faces sit in the same default cell and overlap.
        /// </summary>
        readonly Grid faces = new Grid();

        public FlipView()
        {
            Content = faces;
        }

        public View FrontView
        {
            get => (View)GetValue(FrontViewProperty);
            set => SetValue(FrontViewProperty, value);
        }

        public View BackView
        {
            get => (View)GetValue(BackViewProperty);
            set => SetValue(BackViewProperty, value);
        }

        public FlipState FlipState
        {
            get => (FlipState)GetValue(FlipStateProperty);
            set => SetValue(FlipStateProperty, value);
        }

        static void OnFaceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var flipView = (FlipView)bindable;
            // The old face is removed first; without this, a replaced face would stay in the grid
            // beside the new one.
            if (oldValue is View oldFace)
                flipView.faces.Children.Remove(oldFace);
            if (newValue is View newFace)
                flipView.faces.Children.Add(newFace);
            // Rerun here because a newly set face arrives with its own IsVisible value, which may
            // disagree with the current FlipState.
            flipView.ShowFace();
        }

        static void OnFlipStateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((FlipView)bindable).ShowFace();
        }

        // Both faces share one cell; only the face FlipState names is visible.
        void ShowFace()
        {
            // The null checks allow a card with one face: with BackView unset and FlipState at
            // Back, nothing is visible.
            if (FrontView != null)
                FrontView.IsVisible = FlipState == FlipState.Front;
            if (BackView != null)
                BackView.IsVisible = FlipState == FlipState.Back;
        }
    }
}
