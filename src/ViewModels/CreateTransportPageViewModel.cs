/*
 * Backs the page for creating a transport. The constructor passes the navigation and API services
 * to ViewModelBase and also stores them in its own read-only fields. No commands or properties are
 * defined yet.
 */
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
    public class CreateTransportPageViewModel : ViewModelBase
    {
        private readonly INavigationService navigationService;
        private readonly IApiService apiService;

        public CreateTransportPageViewModel(INavigationService navigationService, IApiService apiService) : base(navigationService, apiService)
        {
            this.navigationService = navigationService;
            this.apiService = apiService;
        }
    }
}
