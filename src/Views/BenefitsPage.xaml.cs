using System;
using Prism.Navigation;
using CaltaNia.Extensions;
using CaltaNia.Models;
using CaltaNia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    public partial class BenefitsPage : ContentView
    {

        public BenefitsPage()
        {
            try
            {
                // Runs first so that FirstButton and the view model in BindingContext exist before
                // the command selects the first category.
                InitializeComponent();
                (BindingContext as BenefitsPageViewModel).ButtonCommand.Execute(FirstButton);
                UpdateChildrenLayout();
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
        }


        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            try
            {
                // Only a tapped SfBorder bound to a Promotions item opens a link; any other sender
                // gives null, and that exception is recorded, not thrown.
                var border = sender as Controls.SfBorder;
                var promotions = border.BindingContext as Promotions;
                (BindingContext as BenefitsPageViewModel).OpenWebSiteCommand.Execute(promotions.PromotionLink);
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
        }
    }
}
