/*
 * Code-behind for a XAML page built on Controls.SfBorder, with its markup compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuyTicketPage : Controls.SfBorder
    {
        public BuyTicketPage()
        {
            // Loads the layout declared in XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
