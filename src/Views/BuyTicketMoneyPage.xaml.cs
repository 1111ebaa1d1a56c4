/*
 * Code-behind for a XAML view compiled at build time; it only loads the XAML layout.
 */
using System.Net.Http;
using Prism.Commands;
using Prism.Navigation;
using CaltaNia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuyTicketMoneyPage
    {
        public BuyTicketMoneyPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
