using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrimaryPage : ContentView
    {
        public PrimaryPage()
        {
            // Builds the XAML card; bindings read the inherited BindingContext.
            InitializeComponent();
        }
    }
}
