/*
 * Xamarin.Forms page code-behind whose constructor builds the page from its XAML markup.
 */
namespace CaltaNia.Views
{
    public partial class BenefitsDetailPage : global::Xamarin.Forms.ContentPage
    {
        public BenefitsDetailPage()
        {
            InitializeComponent();
        }
    }
}
