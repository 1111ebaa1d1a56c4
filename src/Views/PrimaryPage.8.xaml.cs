using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Navigation;
using MvvmValidation;
using CaltaNia.SecureStorage;
using Xamarin.Essentials;
using CaltaNia.Helpers;
using CaltaNia.Services;
using CaltaNia.Exceptions;
using CaltaNia.Models;
using CaltaNia.Messages;
using CaltaNia.ViewModels.MainView;
using CaltaNia.ViewModels.MainView.CategoriesPages;
using ZXing.Net.Mobile.Forms;
using Syncfusion.SfComboBox.XForms;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrimaryPage : ContentView
    {

    }
}
