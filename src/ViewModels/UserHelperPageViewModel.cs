/*
 * Backs a user menu page. LogOutCommand clears the auth flag and every Barrel cache entry, then
 * resets navigation to /LoginPage. OpenPage navigates to whatever page name the command parameter
 * carries. Routes containing 'AccountPage' also receive IsFirstLaunch=false.
 */
using System;
using CaltaNia.Views;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using CaltaNia.Extensions;
using CaltaNia.Helpers;
using CaltaNia.Interfaces;
using CaltaNia.Resources;
using CaltaNia.Services.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CaltaNia.ViewModels
{
    public class UserHelperPageViewModel : ViewModelBase
    {
        DelegateCommand<object> openPage;
        private INavigationService navigationService;
        private IApiService apiService;

        public TabbedViewModel MainPage { get; private set; }

        public UserHelperPageViewModel(INavigationService navigationService, IApiService apiService) : base(navigationService, apiService)
        {
            this.navigationService = navigationService;
            this.apiService = apiService;
        }

        DelegateCommand logOut;
        public DelegateCommand LogOutCommand => logOut ?? (logOut = new DelegateCommand(OnLogOut));

        public DelegateCommand<object> OpenPage => openPage ?? (openPage = new DelegateCommand<object>(OnOpenPage));

        async void OnLogOut()
        {
            Settings.IsAuth = false;
            // EmptyAll removes every cached entry, including the 'PayloadData' payload that
            // TabbedViewModel reads.
            MonkeyCache.FileStore.Barrel.Current.EmptyAll();

            // The absolute route resets the navigation stack to the login page, and the call is
            // not awaited.
            navigationService.NavigateAsync("/LoginPage");
        }

        private void OnOpenPage(object page)
        {
            try
            {
                // The parameter's text is used unchanged as the route; other routes get an empty
                // parameter set.
                var namePage = $"{page}";

                var navigationParameters = new NavigationParameters();
                // A null parameter throws at this ToString call, and the exception is only
                // recorded.
                if (page.ToString().Contains("AccountPage"))
                {
                    navigationParameters = new NavigationParameters()
                    {
                        { "IsFirstLaunch", false }
                    };
                }

                navigationService.NavigateAsync(namePage, navigationParameters);
            }
            catch (Exception e)
            {
                e.RecordException();
            }
        }
    }
}
