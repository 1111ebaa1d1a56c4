/*
 * Supplies two commands for a shared header. One dials a phone number passed as the command
 * parameter. The other switches the app's tabbed main page to tab index 6 through that page's
 * TabbedViewModel. Both commands are created on first access and then reused.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using CaltaNia.Extensions;
using CaltaNia.Helpers;
using CaltaNia.Models;
using CaltaNia.Services.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CaltaNia.ViewModels
{
    public class HeaderViewModel : ViewModelBase
    {
        private readonly INavigationService navigationService;
        private readonly IApiService apiService;

        public HeaderViewModel(INavigationService navigationService, IApiService apiService) : base(navigationService, apiService)
        {
            this.navigationService = navigationService;
            this.apiService = apiService;
        }

        DelegateCommand<object> callDispatcher;
        public DelegateCommand<object> CallDispatcherCommand =>
            callDispatcher ?? (callDispatcher = new DelegateCommand<object>(OnCallDispatcherCommand));

        DelegateCommand<object> openUserAccount;
        public DelegateCommand<object> OpenUserAccountCommand =>
            openUserAccount ?? (openUserAccount = new DelegateCommand<object>(OnOpenUserAccountCommand));

        private void OnCallDispatcherCommand(object phone)
        {
            // A null parameter does nothing; any other object is dialed using its ToString text.
            if (phone == null) return;

            // Dialer failures are recorded and not rethrown, including on a device without phone
            // support.
            try
            {
                PhoneDialer.Open(phone.ToString());
            }
            catch (ArgumentNullException ex)
            {
                ex.RecordException();
            }
            catch (FeatureNotSupportedException fe)
            {
                fe.RecordException();
            }
            catch (Exception e)
            {
                e.RecordException();
            }
        }

        /// <summary>
        /// Requires the current main page's BindingContext to be a TabbedViewModel, because the
        /// as-cast gives null otherwise.
        /// </summary>
        private void OnOpenUserAccountCommand(object parameter)
        {
            (Prism.PrismApplicationBase.Current.MainPage.BindingContext as TabbedViewModel).ShowTabCommand.Execute(6);
        }
    }
}
