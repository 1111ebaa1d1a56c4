/*
 * Builds a Xamarin.Forms page from its compiled XAML, then has the page lay out its children once.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CaltaNia.Controls;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListItemForProductsSeasonTicketPage : ContentPage
    {
        public ListItemForProductsSeasonTicketPage()
        {
            InitializeComponent();

            // Must follow InitializeComponent, since the page's children exist only once the XAML
            // has loaded.
            UpdateChildrenLayout();
        }
    }
}
