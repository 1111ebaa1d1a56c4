/*
 * Stores the navigation and API services it receives and passes the same references to the base
 * constructor. It defines no commands, properties or behavior of its own.
 */
using CaltaNia.Services.Interfaces;
using Prism.Navigation;

namespace CaltaNia.ViewModels
{
    public class BenefitsDetailPageViewModel : ViewModelBase
    {
        private readonly INavigationService navigationService;
        private readonly IApiService apiService;

        public BenefitsDetailPageViewModel(
            INavigationService navigationService,
            IApiService apiService) : base(navigationService, apiService)
        {
            // These private fields give this class its own references to both services.
            this.navigationService = navigationService;
            this.apiService = apiService;
        }
    }
}
