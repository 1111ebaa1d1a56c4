/*
 * Lets the user pay for one subscription inside a Prism dialog. OnDialogOpened stores the
 * subscription passed under "Ticket" in CurrentDiscount, and BuyTicketCommand places a points
 * order for it with the saved card number. After a successful order it publishes refresh events
 * for subscriptions and client info, shows a confirmation and closes with "Success" set to true,
 * which the caller reads. A failed order or a missing subscription shows an alert and leaves the
 * dialog open. An exception closes it, reporting "Success" only if the order had already gone
 * through.
 */
namespace CaltaNia.ViewModels
{
    using Prism.Commands;
    using Prism.Events;
    using Prism.Navigation;
    using Prism.Services.Dialogs;
    using System;
    using CaltaNia.Extensions;
    using CaltaNia.Interfaces;
    using CaltaNia.Models;
    using CaltaNia.Services.Interfaces;
    using Xamarin.Forms;

        public class BuyTicketPageViewModel : ViewModelBase, IDialogAware
    {
        private DelegateCommand buyTicketCommand;
        private IEventAggregator eventAggregator;
        private readonly INavigationService navigationService;
        private IApiService apiService;
        /// <summary>
        /// Set as soon as the order succeeds, so the catch block can still report success if a
        /// later step throws.
        /// </summary>
        private bool IsSuccess;
        private Subscription currentDiscount;
        public Subscription CurrentDiscount
        {
            get => currentDiscount;
            set => SetProperty(ref currentDiscount, value);
        }
        /// <summary>
        /// Set to true when a purchase starts and back to false after a failed order or a missing
        /// subscription; after a success it stays true.
        /// </summary>
        private bool isCanActon;
        public bool IsCanActon
        {
            get => isCanActon;
            set => SetProperty(ref isCanActon, value);
        }

        public BuyTicketPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator, IApiService apiService)
            : base(navigationService, apiService)
        {
            this.navigationService = navigationService;
            this.apiService = apiService;
            this.eventAggregator = eventAggregator;
            // Closing this way passes no parameters, so the caller finds no "Success" key.
            this.CloseCommand = new DelegateCommand(() =>
            {
                RequestClose(null);
            });
        }

        public DelegateCommand BuyTicketCommand =>
            buyTicketCommand ?? (buyTicketCommand = new DelegateCommand(OnBuyTicketCommand));

        private async void OnBuyTicketCommand()
        {
            IsBusy = true;
            IsCanActon = true;
            try
            {
            if (CurrentDiscount != null)
            {
                // A null Price yields a null BaseItemPoints instead of throwing.
                var response = await apiService.PromotionService().Order(new OrderPoints() { CardNum = Helpers.Settings.CardNum, TatProductIntegrationId = CurrentDiscount.ProductCode, BaseItemPoints = CurrentDiscount?.Price?.ToString() });
                if (response.Success)
                {
                    IsSuccess = true;
                    // Both events go out before the confirmation alert, so subscribers are told of
                    // the purchase while the user is still reading it.
                    eventAggregator.GetEvent<IUpdateSubscription>().Publish(null);
                    eventAggregator.GetEvent<IUpdateClientInfo>().Publish(0);
                        await Application.Current.MainPage.DisplayAlert("Оплата", "Абонемент успешно приобретен", "Ок");
                        var response2 = await apiService.PromotionService().GetSubscription(true);
                        DialogParameters dialogParameters = new DialogParameters();
                        dialogParameters.Add("Success", true);
                        RequestClose(dialogParameters);
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Произошла ошибка", "При попытке оплатить абонемент произошла ошибка. Попробуйте оплатить позже.", "Ок");
                        this.IsCanActon = false;
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Произошла ошибка", "При попытке оплатить абонемент произошла ошибка. Попробуйте оплатить позже.", "Ок");
                    this.IsCanActon = false;
                }
            }
            catch (Exception e)
            {
                // Catches throws from the order call and from every later step; IsSuccess tells
                // which side of the order failed. For example, a throwing alert after a good order
                // still closes with "Success".
                e.RecordException();
                try
                {
                    if (IsSuccess)
                    {
                        DialogParameters dialogParameters = new DialogParameters();
                        dialogParameters.Add("Success", true);
                        RequestClose(dialogParameters);
                    }
                    else
                    {
                        RequestClose(null);
                    } 
                }
                catch(Exception e1)
                {
                    e1.RecordException();
                }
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

        }

        /// <summary>
        /// Without a "Ticket" key, CurrentDiscount stays null, and buying only shows the error
        /// alert.
        /// </summary>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters.ContainsKey("Ticket"))
            {
                CurrentDiscount = parameters.GetValue<Subscription>("Ticket");
            }
        }
        public event Action<IDialogParameters> RequestClose;
    }
}
