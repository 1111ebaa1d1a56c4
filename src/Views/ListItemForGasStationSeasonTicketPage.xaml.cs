/*
 * Code-behind for a compiled XAML page that builds its markup, then lays out its children.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListItemForGasStationSeasonTicketPage : ContentPage
    {
        public ListItemForGasStationSeasonTicketPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent so that the children created from XAML exist when
            // layout is requested.
            UpdateChildrenLayout();
        }
    }
}
