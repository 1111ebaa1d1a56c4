/*
 * A Xamarin.Forms page whose whole layout comes from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadDataPage : ContentPage
    {
        public LoadDataPage()
        {
            // Builds the controls declared in the XAML.
            InitializeComponent();
        }
    }
}
