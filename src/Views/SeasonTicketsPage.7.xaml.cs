using Newtonsoft.Json.Linq;
using CaltaNia.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeasonTicketsPage : ContentView
    {
        public SeasonTicketsPage()
        {
            // Loads the XAML, which also creates the view model that serves as BindingContext.
            InitializeComponent();
        }
    }
}
