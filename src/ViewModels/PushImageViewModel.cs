/*
 * Backs a dialog that shows an image from a push notification and can open the link that came with
 * it. The constructor reads the payload from the MonkeyCache barrel under "PayloadData" and puts
 * its Image into ImageS. Opening the link, or any close that goes through CanCloseDialog, clears
 * Image and OpenUrl in the payload. The payload is then saved back with a one-day expiry, so the
 * cached image and link are gone for any later showing.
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
    using CaltaNia.Helpers;
    using CaltaNia.Models;
    using CaltaNia.Services.Interfaces;
    using Xamarin.Essentials;

    public class PushImageViewModel : ViewModelBase, IDialogAware
    {
        private DelegateCommand openLinkCommand;
        private PayloadData payloadData;
        private readonly INavigationService navigationService;
        private IApiService apiService;

        public PushImageViewModel(INavigationService navigationService, IApiService apiService)
        : base(navigationService, apiService)
        {
            payloadData = Barrel.Current.Get<PayloadData>("PayloadData");
            if (payloadData != null)
            {
                // Set in the constructor, so the bound image is ready when the dialog first
                // appears.
                ImageS = payloadData.Image;
            }

            this.navigationService = navigationService;
            this.apiService = apiService;
            CloseCommand = new DelegateCommand(() =>
            {
                IsBusy = true;
                try
                {
                    RequestClose(null);
                }
                catch
                {
                    // ignored
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        public DelegateCommand OpenLinkCommand =>
            openLinkCommand ?? (openLinkCommand = new DelegateCommand(OnOpenLinkCommand));

        private async void OnOpenLinkCommand()
        {
            IsBusy = true;
            try
            {
                if (payloadData != null && !payloadData.OpenUrl.IsNullOrEmptyOrWhiteSpace())
                {
                    // Not awaited, so the dialog closes without waiting for the launcher; a
                    // malformed OpenUrl throws here and the dialog stays open. A push with no link
                    // just closes.
                    Launcher.OpenAsync(new Uri(payloadData.OpenUrl));
                }

                if (payloadData != null)
                {
                    // Cleared only after the launch above has read OpenUrl.
                    payloadData.Image = null;
                    payloadData.OpenUrl = null;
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

        /// <summary>
        /// Besides allowing every close, this clears the image and link and saves the payload. As a
        /// result, each close request that reaches it empties the cached notification.
        /// </summary>
        public bool CanCloseDialog()
        {
            if (payloadData != null)
            {
                payloadData.Image = null;
                payloadData.OpenUrl = null;
                Barrel.Current.Add("PayloadData", payloadData, TimeSpan.FromDays(1));
            }

            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Runs on every opening; the passed parameters are not used.
            Settings.IsImageSOpen = false;
        }

        /// <summary>
        /// Holds the payload's image value; it is set only in the constructor.
        /// </summary>
        private string imageS;

        public string ImageS
        {
            get => imageS;
            set => SetProperty(ref imageS, value);
        }

        public event Action<IDialogParameters> RequestClose;
    }
}
