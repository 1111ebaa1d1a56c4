/*
 * Code-behind for a Xamarin.Forms content view whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TicketsView : ContentView
    {
        public TicketsView()
        {
            // Builds the XAML-declared elements, which cannot be used before this call.
            InitializeComponent();
        }
    }
}
