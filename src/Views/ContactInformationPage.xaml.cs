/*
 * Code-behind for a Xamarin.Forms page whose content is declared entirely in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactInformationPage : ContentPage
    {
        public ContactInformationPage()
        {
            // Builds the controls declared in the page's compiled XAML markup.
            InitializeComponent();
        }
    }
}
