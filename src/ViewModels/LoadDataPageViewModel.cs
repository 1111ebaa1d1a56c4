/*
 * Backs a data-loading page. IsBusy is set to true during construction, and the navigation and API
 * services are stored. Initialize is overridden with an empty body, so nothing in this class
 * clears IsBusy.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using CaltaNia.Services.Interfaces;

namespace CaltaNia.ViewModels
{
    public class LoadDataPageViewModel : ViewModelBase
    {
        private IApiService apiService;
        private INavigationService navigationService;

        public LoadDataPageViewModel(INavigationService navigationService, IApiService apiService) : base(navigationService, apiService)
        {
            IsBusy = true;

            this.apiService = apiService;
            this.navigationService = navigationService;
        }

        public override void Initialize(INavigationParameters parameters)
        {
        }
    }
}
