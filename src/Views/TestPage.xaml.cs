using System;
using System.ComponentModel;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestPage
    {
        public TestPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Not attached in the shown XAML, so nothing here runs when a PIN is completed.
        /// </summary>
        private void PinView_OnSuccess(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Attached in XAML to the PinView's PropertyChanged, so it runs for every property change
        /// on that control, including PinLength set to 6.
        /// </summary>
        private void BindableObject_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }
    }
}
