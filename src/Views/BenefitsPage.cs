namespace CaltaNia.Views {
    
    
    public partial class BenefitsPage {
        
        /// <summary>
        /// Each call to the template's factory builds a fresh border, tap handler and image, so
        /// every realized card gets its own controls and name scope.
        /// </summary>
        private global::Xamarin.Forms.DataTemplate CreateBenefitItemTemplate() {
            return new global::Xamarin.Forms.DataTemplate(() => {
                var border = new global::CaltaNia.Controls.SfBorder();
                // A new name scope per card keeps names inside the template from clashing between
                // cards.
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(border, new global::Xamarin.Forms.Internals.NameScope());
                border.Margin = new global::Xamarin.Forms.Thickness(10d, 5d);
                border.SetValue(global::CaltaNia.Controls.SfBorder.BackgroundColorProperty, global::Xamarin.Forms.Color.Transparent);
                border.BorderColor = FindColorResource("Gray-200");
                // Zero border width means the Gray-200 border color is not drawn unless the width
                // is raised.
                border.SetValue(global::CaltaNia.Controls.SfBorder.BorderWidthProperty, 0d);
                border.SetValue(global::CaltaNia.Controls.SfBorder.CornerRadiusProperty, new global::Xamarin.Forms.Thickness(12d));
                border.HeightRequest = 160d;
                border.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Fill;
                
                var tap = new global::Xamarin.Forms.TapGestureRecognizer();
                tap.Tapped += TapGestureRecognizer_OnTapped;
                border.GestureRecognizers.Add(tap);
                
                var image = new global::Xamarin.Forms.Image();
                // Fill stretches the image to the 160-high card without keeping its aspect ratio,
                // so wide or tall pictures distort.
                image.Aspect = global::Xamarin.Forms.Aspect.Fill;
                image.SetBinding(global::Xamarin.Forms.Image.SourceProperty, "ImgLink");
                image.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                
                border.Content = image;
                return border;
            });
        }
        
        /// <summary>
        /// Page resources win over application resources; a key missing from both throws from the
        /// application dictionary lookup.
        /// </summary>
        private global::Xamarin.Forms.Color FindColorResource(string key) {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value)) {
                return (global::Xamarin.Forms.Color)value;
            }
            return (global::Xamarin.Forms.Color)global::Xamarin.Forms.Application.Current.Resources[key];
        }
    }
}
