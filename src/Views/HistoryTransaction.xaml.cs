using System;
using CaltaNia.Models;
using CaltaNia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoryTransaction : ContentPage
    {
        public HistoryTransaction() => InitializeComponent();

        /// <summary>
        /// Each row's button inherits its purchase as BindingContext; tapping it sends that
        /// purchase's GasStationId to the page view model's GoToMap command.
        /// </summary>
        void ImageButton_OnClicked(object sender, EventArgs e)
        {
            var s = (sender as ImageButton).BindingContext as OrderContent;
            // Skips the tap when the row isn't an OrderContent or the page isn't bound to
            // HistoryTransactionViewModel.
            if (s != null && BindingContext is HistoryTransactionViewModel vm)
            {
                vm.GoToMap.Execute(s.GasStationId);
            }
        }
    }
}
