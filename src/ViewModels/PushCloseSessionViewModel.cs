/*
 * Backs a dialog, shown for a push notification, that asks the user to end a session. The
 * constructor reads the notification payload from the MonkeyCache barrel under "PayloadData".
 * Ending the session sends its RevokeToken to the auth service. Every way out of the dialog clears
 * that token and writes the payload back with a one-day expiry, so a later read of the cache finds
 * no token.
 */
namespace CaltaNia.ViewModels
{
    using MonkeyCache.FileStore;
    using Newtonsoft.Json;
    using Prism.Commands;
    using Prism.Navigation;
    using Prism.Services.Dialogs;
    using System;
    using CaltaNia.Extensions;
    using CaltaNia.Models;
    using CaltaNia.Services.Interfaces;

    public class PushCloseSessionViewModel : ViewModelBase, IDialogAware
    {
        private DelegateCommand closeSessionCommand;
        private PayloadData payloadData;
        private readonly INavigationService navigationService;
        private IApiService apiService;

        public PushCloseSessionViewModel(INavigationService navigationService, IApiService apiService)
        : base(navigationService, apiService)
        {
            this.navigationService = navigationService;
            this.apiService = apiService;
            // Read once here, so a payload cached after construction is not seen; the value is
            // null when the key is missing or has expired.
            payloadData = Barrel.Current.Get<PayloadData>("PayloadData");

            CloseCommand = new DelegateCommand(() =>
            {
                IsBusy = true;
                try
                {
                    // Closes without revoking; OnDialogClosed still clears the cached token.
                    RequestClose(null);
                }
                catch (Exception e)
                {
                    e.RecordException();
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        public DelegateCommand CloseSessionCommand =>
            closeSessionCommand ?? (closeSessionCommand = new DelegateCommand(OnCloseSessionCommand));

        /// <summary>
        /// Async void: an exception is recorded and the dialog stays open, so the user can try
        /// again or close it.
        /// </summary>
        private async void OnCloseSessionCommand()
        {
            IsBusy = true;
            try
            {
                if (payloadData != null)
                {
                    await apiService.AuthService().RevokeToken(payloadData.RevokeToken);

                    // Cleared only after the revoke call returns, so a failed call leaves the
                    // token in place for another try.
                    payloadData.RevokeToken = null;
                    Barrel.Current.Add("PayloadData", payloadData, TimeSpan.FromDays(1));
                }

                RequestClose(null);
            }
            catch (Exception e)
            {
                e.RecordException();
            }
            finally
            {
                IsBusy = false;
            }
        }

        public DelegateCommand CloseCommand { get; set; }

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
            // Runs on every close, even after CloseSessionCommand has already saved the payload.
            // The entry is then rewritten with the same cleared token, and its one-day expiry
            // starts again.
            if (payloadData != null)
            {
                payloadData.RevokeToken = null;
                Barrel.Current.Add("PayloadData", payloadData, TimeSpan.FromDays(1));
            }
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
        }

        public event Action<IDialogParameters> RequestClose;
    }
}
