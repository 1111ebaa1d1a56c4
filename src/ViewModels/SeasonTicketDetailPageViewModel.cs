/*
 * Shows one subscription, passed as the "Subscription" navigation parameter, and starts its
 * purchase. Initialize wraps it in a one-item HelpSubscription collection and takes ColorPage and
 * CurrentSubscription from it. OpenBuyTicketPageCommand opens the "SelectBuyTypeView" dialog with
 * the subscription under "Ticket", but only while its end date has not passed. When the dialog
 * returns a "Success" key, Callback updates the subscription locally and hands the bound list a
 * fresh collection.
 */
namespace CaltaNia.ViewModels
{
    using Prism.Commands;
    using Prism.Events;
    using Prism.Navigation;
    using Prism.Services.Dialogs;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using CaltaNia.Extensions;
    using CaltaNia.Helpers;
    using CaltaNia.Interfaces;
    using CaltaNia.Models;
    using CaltaNia.Services.Interfaces;
    using Xamarin.Forms;

    public class SeasonTicketDetailPageViewModel : ViewModelBase
    {
        private readonly INavigationService navigationService;
        private readonly IApiService apiService;
        private ObservableCollection<Subscription> helpSubscription;
        private IDialogService dialogService;
        private DelegateCommand<object> openBuyTicketPageCommand;
        private IEventAggregator eventAggregator;

        public ObservableCollection<Subscription> HelpSubscription
        {
            get => helpSubscription;
            set => SetProperty(ref helpSubscription, value);
        }

        /// <summary>
        /// A plain auto-property; its changes are announced by the explicit RaisePropertyChanged
        /// calls in Initialize and Callback.
        /// </summary>
        public Subscription CurrentSubscription { get; set; }

        public string ColorPage { get; set; }

        public SeasonTicketDetailPageViewModel(IDialogService dialogService, IEventAggregator eventAggregator, INavigationService navigationService, IApiService apiService)
            : base(navigationService, apiService)
        {
            this.navigationService = navigationService;
            this.apiService = apiService;
            this.dialogService = dialogService;
            this.eventAggregator = eventAggregator;
        }

        public DelegateCommand<object> OpenBuyTicketPageCommand =>
            openBuyTicketPageCommand ?? (openBuyTicketPageCommand = new DelegateCommand<object>(OnOpenBuyTicketPageCommand));
        /// <summary>
        /// A new command is built on every read. The GoBackAsync task is not awaited, so the catch
        /// sees only exceptions thrown before the task is returned.
        /// </summary>
        public DelegateCommand GoBackCommand =>
        new DelegateCommand(() =>
        {
            try
            {
                navigationService.GoBackAsync();
            }
            catch (Exception e)
            {
                e.RecordException();
            }
        });
        private void OnOpenBuyTicketPageCommand(object obj)
        {
            DialogParameters keyValuePairs = new DialogParameters();
            // Added before the null check; with no subscription, nothing is shown at all.
            keyValuePairs.Add("Ticket", CurrentSubscription);
            if (CurrentSubscription != null)
            {
                // Compared with the current local time. For example, an EndDt of today at 00:00
                // already counts as expired later today.
                if (CurrentSubscription.EndDt >= DateTime.Now)
                {
                    dialogService.ShowDialog("SelectBuyTypeView", keyValuePairs, Callback);
                }
                else
                {
                    Application.Current.MainPage.DisplayAlert("Информация о покупке", "Срок действия абонемента завершён, покупка невозможна", "OK");
                }
            }
        }

        private async void Callback(IDialogResult result)
        {
            try
            {
                if (result != null)
                {
                    if (result.Parameters.ContainsKey("Success"))
                    {
                        IsBusy = true;
                        // Cleared first and then given a new collection, so bindings receive a
                        // different collection object rather than the one already shown.
                        this.HelpSubscription = null;
                        CurrentSubscription.PurchaseDt = DateTime.Now;
                        // The purchase is reflected only locally: the purchase time becomes now
                        // and the available quantity is reset to the full product amount.
                        CurrentSubscription.AvailableQuantity = CurrentSubscription.ProductAmount;
                        ObservableCollection<Subscription> helpSubscription = new ObservableCollection<Subscription>();
                        helpSubscription.Add(CurrentSubscription);
                        this.HelpSubscription = helpSubscription;
                        RaisePropertyChanged(nameof(HelpSubscription));
                        RaisePropertyChanged(nameof(CurrentSubscription));
                    }
                }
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

        public override void Initialize(INavigationParameters parameters)
        {
            var value = new ObservableCollection<Subscription>();
            // A missing "Subscription" parameter adds null, so HelpSubscription holds one null
            // item while ColorPage and CurrentSubscription stay null.
            value.Add(parameters.GetValue<Subscription>("Subscription"));
            this.HelpSubscription = value;
            ColorPage = HelpSubscription?.FirstOrDefault()?.Color;
            CurrentSubscription = HelpSubscription?.FirstOrDefault();
            RaisePropertyChanged(nameof(ColorPage));
            RaisePropertyChanged(nameof(CurrentSubscription));
        }
    }
}
