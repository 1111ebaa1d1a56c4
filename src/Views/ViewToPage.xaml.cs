/*
 * Content page with no code-behind logic. Its layout comes from compiled XAML, which the
 * constructor builds.
 */
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewToPage : ContentPage
    {
        public ViewToPage()
        {
            InitializeComponent();
        }
    }
}
