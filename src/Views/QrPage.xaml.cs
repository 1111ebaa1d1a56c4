/*
 * Code-behind for a XAML content view; constructing it only loads the compiled markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QrPage : ContentView
    {
        public QrPage()
        {
            // Builds the XAML-declared controls, which stay null until this runs.
            InitializeComponent();
        }
    }
}
