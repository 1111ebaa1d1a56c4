/*
 * Code-behind for a Xamarin.Forms content page whose layout is declared in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CaltaNia.Controls;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeasonTicketDescriptionPage : ContentPage
    {
        public SeasonTicketDescriptionPage()
        {
            // Builds the XAML-declared layout; it must run before any named element is used.
            InitializeComponent();

		}
	}
}
