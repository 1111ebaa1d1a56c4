/*
 * Loads the page's XAML and forwards button clicks to the bound view model's filter command.
 */
using Xamarin.Forms;

namespace CaltaNia.Views
{
    public partial class FilterGasStationPage
    {
        public FilterGasStationPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The clicked button itself is passed as the command parameter.
        /// </summary>
        private void Button_OnClicked(object sender, System.EventArgs e)
        {
            (BindingContext as ViewModels.FilterGasStationPageViewModel).FilterElementButtonCommand.Execute(sender as Button);
        }
    }
}
