/*
 * Code-behind for a content view whose layout comes from compiled XAML.
 */
namespace CaltaNia.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GasStationPage : Xamarin.Forms.ContentView
    {
        public GasStationPage()
        {
            // Builds the child elements declared in the XAML markup.
            this.InitializeComponent();
        }
    }
}
