using Xamarin.Forms;

namespace CaltaNia.Views
{
    public partial class SeasonTicketDetailPage : ContentPage
    {
        /// <summary>
        /// Prism autowires the view model from the XAML, so no BindingContext is set here.
        /// </summary>
        public SeasonTicketDetailPage()
        {
            InitializeComponent();
        }
    }
}
