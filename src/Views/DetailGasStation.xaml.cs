/*
 * Xamarin.Forms page whose constructor only loads its XAML-declared layout.
 */
using CaltaNia.Controls;
using Xamarin.Forms;

namespace CaltaNia.Views
{
    public partial class DetailGasStation : ContentPage
    {
        public DetailGasStation()
        {
            // XAML-declared elements exist only after this call.
            InitializeComponent();
        }
    }
}
