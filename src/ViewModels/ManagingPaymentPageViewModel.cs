using Prism.Commands;
using Prism.Navigation;
using CaltaNia.Extensions;
using CaltaNia.Models;
using CaltaNia.Services.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace CaltaNia.ViewModels
{
    public class ManagingPaymentPageViewModel : ViewModelBase
    {
        private readonly INavigationService navigationService;
        private readonly IApiService apiService;

        public ManagingPaymentPageViewModel(INavigationService navigationService, IApiService apiService) : base(navigationService, apiService)
        {
            this.navigationService = navigationService;
            this.apiService = apiService;
        }
    }
}
