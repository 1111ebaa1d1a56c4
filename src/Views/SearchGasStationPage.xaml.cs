/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using CaltaNia.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchGasStationPage : ContentPage
    {
        public SearchGasStationPage()
        {
            // Builds the XAML layout; its named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
