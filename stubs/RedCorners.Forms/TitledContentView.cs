// Stand-in for RedCorners.Forms' TitledContentView: shows its TitledGroup.Body below a title bar with its Title.
using Xamarin.Forms;

namespace RedCorners.Forms
{
    public class TitledContentView : ContentView2
    {
        private readonly Label titleLabel = new Label();
        private readonly ContentView body = new ContentView();

        public TitledContentView()
        {
            var layout = new Grid { RowSpacing = 0 };
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            layout.Children.Add(titleLabel);
            Grid.SetRow(body, 1);
            layout.Children.Add(body);
            Content = layout;
            Apply();
        }

        public Color TitleTextColor
        {
            get { return (Color)GetValue(TitledGroup.TitleTextColorProperty); }
            set { SetValue(TitledGroup.TitleTextColorProperty, value); }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Only Title, Body and TitleHeightRequest redraw here, so colour, font, shadow and
            // position settings are ignored, while RedCorners.Forms applies them to its title bar.
            if (propertyName == TitleProperty.PropertyName
                || propertyName == TitledGroup.BodyProperty.PropertyName
                || propertyName == TitledGroup.TitleHeightRequestProperty.PropertyName)
            {
                Apply();
            }
        }

        /// <summary>
        /// The title bar is left out when its height is 0, the way the app hides it.
        /// </summary>
        private void Apply()
        {
            titleLabel.Text = Title;
            titleLabel.IsVisible = (double)GetValue(TitledGroup.TitleHeightRequestProperty) != 0;
            body.Content = (View)GetValue(TitledGroup.BodyProperty);
        }
    }
}
