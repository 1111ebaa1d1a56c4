/*
 * Backs a Prism dialog that shows a payment form in a web view and closes itself depending on the
 * URLs the form navigates to. OnDialogOpened takes the form address and order id from the dialog
 * parameters. WebNavigatingCommandCommand inspects each navigation and, on a success address,
 * fetches the order status for that order id before closing. A successful status is returned to
 * the caller under the key OrderStatusExtended, after an update event has been published; every
 * other outcome closes the dialog with no parameters.
 */
using Prism;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services.Dialogs;
using System;
using CaltaNia.Interfaces;
using CaltaNia.Services.Interfaces;
using Xamarin.Forms;
using CaltaNia.Helpers;
using CaltaNia.Extensions;
using CaltaNia.Models;

namespace CaltaNia.ViewModels
{
    public class BuyTicketMoneyPageViewModel : ViewModelBase, IDialogAware
    {
        public event Action<IDialogParameters> RequestClose;

        private IEventAggregator eventAggregator;

        private readonly INavigationService navigationService;

        private IApiService apiService;

        /// <summary>
        /// Read from the main page on every access, so the dialog always gets the page's current
        /// size.
        /// </summary>
        public double Width => Application.Current.MainPage.Width;
        public double Height => Application.Current.MainPage.Height;

        private string formUrl;
        public string FormUrl { get => formUrl; set { SetProperty(ref formUrl, value); } }

        public string OrderId { get => orderId; set { SetProperty(ref orderId, value);} }

        public bool IsVisibleWebView { get => isVisibleWebView; set => SetProperty(ref isVisibleWebView, value); }

        private bool isVisibleWebView = true;

        public BuyTicketMoneyPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator, IApiService apiService) : base(navigationService, apiService)
        {
            this.navigationService = navigationService;
            this.apiService = apiService;
            this.eventAggregator = eventAggregator; 
            // RequestClose is raised directly, so this relies on the dialog service having
            // subscribed to it.
            CloseCommand = new DelegateCommand(() => { RequestClose(null); });
        }

        public DelegateCommand CloseCommand { get; set; }

        public DelegateCommand<object> WebNavigatingCommandCommand => webNavigatingCommand ?? (webNavigatingCommand = new DelegateCommand<object>(WebNavigatingCommandOnCommand));

        private DelegateCommand<object> webNavigatingCommand;

        private string orderId;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Each key is optional; a missing key leaves its property at the previous value.
            if (parameters.ContainsKey("FormUrl"))
                FormUrl = parameters.GetValue<string>("FormUrl");
            if (parameters.ContainsKey("OrderId"))
                OrderId = parameters.GetValue<string>("OrderId");
        }

        private async void WebNavigatingCommandOnCommand(object obj)
        {
            WebNavigatingEventArgs eventArgs = obj as WebNavigatingEventArgs;
            try
            {
                if (eventArgs != null)
                {
                    // Comparisons ignore case through ToLower. A URL containing both words goes to
                    // the failure branch, and URLs containing neither word are allowed to load.
                    if (eventArgs.Url.ToLower().Contains("champion") && !eventArgs.Url.ToLower().Contains("fail"))
                    {
                        // The web view is hidden and the navigation cancelled first, so the form
                        // cannot be used while the status is being fetched.
                        IsVisibleWebView = false;
                        eventArgs.Cancel = true;
                        // Uses the OrderId received in the dialog parameters; the web view stays
                        // hidden whatever the result.
                        ApiResponse<OrderStatusExtended> response = await apiService.PromotionService().OrderStatusSber(OrderId);
                        if (response.Success)
                        {
                            DialogParameters parameters = new DialogParameters();
                            parameters.Add("OrderStatusExtended", response.Data);
                            // Published with no payload before closing, so subscribers can refresh
                            // while the caller receives the status.
                            eventAggregator.GetEvent<IUpdateSubscription>().Publish(null);
                            RequestClose(parameters);
                            eventArgs.Cancel = true;
                        }
                        else
                        {
                            RequestClose(null);
                            eventArgs.Cancel = true;
                        }
                    }
                    else if (eventArgs.Url.ToLower().Contains("fail"))
                    {
                        RequestClose(null);
                        eventArgs.Cancel = true;
                    }
                }

            }
            catch (Exception ex)
            {
                ex.RecordException();
                // Closing is attempted again after an error; if that also throws, the second error
                // is dropped.
                try
                {
                    RequestClose(null);
                    eventArgs.Cancel = true;
                }
                catch
                {
                    return;
                }
            }
        }

    }
}
