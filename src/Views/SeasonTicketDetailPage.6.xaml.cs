using CaltaNia.Models;
using CaltaNia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeasonTicketDetailPage : ContentPage
    {
        public SeasonTicketDetailPage()
        {
            // Loads the compiled XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
