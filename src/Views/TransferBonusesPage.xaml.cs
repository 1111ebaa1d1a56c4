/*
 * Code-behind for a view whose content is defined in XAML, compiled at build time.
 */
using CaltaNia.Controls;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferBonusesPage : SfBorder
    {
        public TransferBonusesPage()
        {
            // Builds the XAML-defined content, which stays unset until this call runs.
            InitializeComponent();
        }
    }
}
