/*
 * Shows the client's QR code and lets the user refresh it. Loading starts when the content
 * presenter event is published with page index 7. ShowContent then fetches the code into QrValue.
 * RefreshQrCodeCommand fetches again but writes straight into the barcode view passed as the
 * command parameter, fading it out and back in. A failure shows the fixed error message, and
 * ShowContent also restores the placeholder.
 */
namespace CaltaNia.ViewModels
{
    using Prism.Commands;
    using Prism.Events;
    using Prism.Navigation;
    using System;
    using CaltaNia.Extensions;
    using CaltaNia.Helpers;
    using CaltaNia.Interfaces;
    using CaltaNia.Services.Interfaces;
    using Xamarin.Forms;
    using ZXing.Net.Mobile.Forms;

    public class QrPageViewModel : ViewModelBase
    {
        private DelegateCommand<object> refreshQrCodeCommand;
        private bool isVisibleErrorMessage;

        public string ErrorMessage
        {
            get => "Не удалось получить QR-код";
        }

        public bool IsVisibleErrorMessage
        {
            get => isVisibleErrorMessage;
            set => SetProperty(ref isVisibleErrorMessage, value);
        }

        public string QrValue
        {
            get => qrValue;
            set => SetProperty(ref qrValue, value);
        }

        /// <summary>
        /// "0" is the placeholder shown before loading and after a failed fetch in ShowContent.
        /// </summary>
        private string qrValue = "0";

        public QrPageViewModel(IEventAggregator eventAggregator, INavigationService navigationService, IApiService apiService)
            : base(navigationService, apiService)
        {
            // The filter lets only index 7 through, and the handler runs on the publisher's
            // thread. Passing false for keepSubscriberReferenceAlive makes the subscription weak,
            // so it does not keep this view model alive.
            eventAggregator.GetEvent<IContentViewPresenter>().Subscribe(ShowContent, ThreadOption.PublisherThread, false, indexpage => indexpage == 7);
        }

        public DelegateCommand<object> RefreshQrCodeCommand =>
            refreshQrCodeCommand ?? (refreshQrCodeCommand = new DelegateCommand<object>(OnRefreshQrCodeCommand));

        private async void ShowContent(int obj)
        {
            IsBusy = true;
            // Hidden first, so a message left by an earlier failure disappears while the new
            // request runs.
            IsVisibleErrorMessage = false;
            try
            {
                var qrCodeResponse = await ApiService.ClientService().GetClientQrCode();
                if (qrCodeResponse.Success)
                {
                    QrValue = qrCodeResponse.Data;
                }
                else
                {
                    QrValue = "0";
                    IsVisibleErrorMessage = true;
                }
            }
            catch (Exception e)
            {
                e.RecordException();
                // A thrown request is shown as a failed one: the placeholder and the error message.
                QrValue = "0";
                IsVisibleErrorMessage = true;
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void OnRefreshQrCodeCommand(object barcodeView)
        {
            IsBusy = true;
            IsVisibleErrorMessage = false;
            try
            {
                // A parameter that is not a ZXingBarcodeImageView gives null here, and the next
                // line throws into the catch.
                var barCode = barcodeView as ZXingBarcodeImageView;
                await barCode.FadeTo(0.3, 250);
                var qrCodeResponse = await ApiService.ClientService().GetClientQrCode();
                if (qrCodeResponse.Success)
                {
                    // The new value goes to the view directly, so QrValue keeps the value from
                    // ShowContent.
                    barCode.BarcodeValue = qrCodeResponse.Data;
                }
                else
                {
                    IsVisibleErrorMessage = true;
                }

                await barCode.FadeTo(1, 250);
            }
            catch (Exception e)
            {
                e.RecordException();
                IsVisibleErrorMessage = true;
                // The fade back was skipped, so the view is set back to full opacity here.
                if (barcodeView is ZXingBarcodeImageView barCode)
                {
                    barCode.Opacity = 1;
                }
            }

            // Reached after a caught exception too.
            IsBusy = false;
        }
    }
}
