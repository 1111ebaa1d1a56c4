/*
 * Dialog view model for buying one season ticket, paid with money, bonuses or both. OnDialogOpened
 * takes the "Ticket" subscription, starts CurrentPay at its price and sets MaxPay and UsedBonus to
 * the smaller of the price and Settings.UserBonus. The IsUsedBonus and UsedBonus setters recompute
 * CurrentPay and EndStr. BuyCommand takes the bonus path, the BuyTicketPage dialog, when bonuses
 * cover the whole price. Otherwise it creates an order with OrderSber and opens BuyTicketMoneyPage
 * with the returned FormUrl and OrderId. Both dialogs report back to CallbackDialog, which closes
 * this dialog through RequestClose with "Success" for the tickets page's Callback to read.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using CaltaNia.Extensions;
using CaltaNia.Helpers;
using CaltaNia.Interfaces;
using CaltaNia.Models;
using CaltaNia.Services.Interfaces;
using CaltaNia.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CaltaNia.ViewModels
{
    public class SelectBuyTypeViewModel : ViewModelBase, IDialogAware
    {
        private DelegateCommand _buyCommand;
        private Subscription selectSubscription;
        private readonly IEventAggregator _eventAggregator;
        private IApiService _apiService;
        private readonly IDialogService _dialogService;
        /// <summary>
        /// Bonus amount to spend. While IsUsedBonus is true the setter clamps it to the price and
        /// to the user's bonus balance.
        /// </summary>
        private decimal usedBonus;
        private decimal currentPay;
        /// <summary>
        /// Upper limit for bonuses, min(price, Settings.UserBonus), set in OnDialogOpened.
        /// </summary>
        private decimal maxPay;
        private bool isUsedBonus;
        private DelegateCommand<object> openPolicy;

        /// <summary>
        /// Turning the toggle on charges the price minus UsedBonus. For example, price 500 and
        /// UsedBonus 200 give CurrentPay 300 with "₽". If bonuses cover the price exactly,
        /// CurrentPay shows MaxPay with the bonus suffix instead. Turning it off restores the full
        /// price, or 0 when there is no price. With the toggle on and a null Price, CurrentPay is
        /// left unchanged.
        /// </summary>
        public bool IsUsedBonus
        {
            get => isUsedBonus;
            set
            {
                try
                {
                    SetProperty(ref isUsedBonus, value);

                    if (value)
                    {
                        if (SelectSubscription.Price != null)
                        {
                            decimal delta = SelectSubscription.Price.Value - UsedBonus;

                            if (delta == 0m)
                            {
                                CurrentPay = MaxPay;
                                EndStr = "бонусов";
                            }
                            else
                            {
                                CurrentPay = delta;
                                EndStr = "₽";
                            }

                        }
                    }
                    else
                    {
                        // Uses ?. here, so a null subscription gives 0 rather than an exception.
                        CurrentPay = SelectSubscription?.Price ?? 0m;
                        EndStr = "₽";
                    }

                }
                catch (Exception ex)
                {
                    ex.RecordException();
                }
            }
        }

        public decimal MaxPay
        {
            get => maxPay;
            set => SetProperty(ref maxPay, value);
        }
        /// <summary> Свойство-событие для окончания валюты в конце значения бонусов </summary>
        public string EndStr
        {
            get => endStr;
            set => SetProperty(ref endStr, value);
        }

        public decimal CurrentPay
        {
            get => currentPay;
            set => SetProperty(ref currentPay, value);
        }

        /// <summary>
        /// Width and Height are read from the main page on each get and raise no change
        /// notification.
        /// </summary>
        public double Width
        {
            get => Application.Current.MainPage.Width;
        }

        public double Height
        {
            get => Application.Current.MainPage.Height;
        }

        public decimal UsedBonus
        {
            get => usedBonus;
            set
            {

                // Clamping only happens while the toggle is on. With the toggle off the value is
                // stored as given and CurrentPay is not touched.
                if (IsUsedBonus)
                {
                    try
                    {
                        decimal price = (SelectSubscription?.Price ?? 0m);
                        // The three branches reduce the value to min(value, UserBonus, price), and
                        // values already within both limits pass unchanged. For example, UserBonus
                        // 300 and price 500: 400 becomes 300, then CurrentPay = 500 − 300 = 200
                        // "₽". Negative values are not clamped.
                        if (value > Settings.UserBonus && value < price)
                        {
                            value = Settings.UserBonus;                           
                        }
                        else if (value <= Settings.UserBonus && value > price)
                        {
                            value = price;                          
                        }
                        else if (value > Settings.UserBonus) 
                        {
                            if (price > Settings.UserBonus)
                                value = Settings.UserBonus;
                            else
                                value = price;
                        }
                      
                        // A zero bonus charges the full price in rubles.
                        if (value != 0m)
                        {
                            decimal delta = price - value;

                            if (delta == 0m)
                            {
                                CurrentPay = MaxPay;
                                EndStr = "бонусов";
                            }
                            else
                            {
                                CurrentPay = delta;
                                EndStr = "₽";
                            }
                        }
                        else
                        {
                            CurrentPay = (SelectSubscription?.Price ?? 0m);
                            EndStr = "₽";
                        }                        
                    }
                    catch (Exception ex)
                    {
                        ex.RecordException();
                    }
                }

                SetProperty(ref usedBonus, value);
                // Raised even when CurrentPay did not change, so the bound total always refreshes
                // after an edit.
                RaisePropertyChanged(nameof(CurrentPay));
            }
        }

        /// <summary>
        /// Assigned by the Prism dialog service. Invoking it closes this dialog, passing its
        /// parameters to the opener's callback.
        /// </summary>
        public event Action<IDialogParameters> RequestClose;

        public Subscription SelectSubscription
        {
            get { return selectSubscription; }
            set { SetProperty(ref selectSubscription, value); }
        }


        public SelectBuyTypeViewModel(INavigationService navigationService, IEventAggregator eventAggregator, IApiService apiService, IDialogService dialogService) : base(navigationService, apiService)
        {
            _eventAggregator = eventAggregator;
            _apiService = apiService;
            _dialogService = dialogService;
            CloseCommand = new DelegateCommand(() =>
            {
                IsBusy = true;
                try
                {
                    // Closes with null parameters, so the opener's Callback receives no "Success"
                    // key.
                    RequestClose.Invoke(null);
                }
                catch (Exception ex)
                {
                    ex.RecordException();
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        public DelegateCommand CloseCommand { get; set; }

        public DelegateCommand BuyCommand => _buyCommand ?? (_buyCommand = new DelegateCommand(OnBuyCommand));
        public DelegateCommand<object> OpenPolicy => openPolicy ?? (openPolicy = new DelegateCommand<object>(OnOpenPolicy));


        /// <summary> Установить значение <see cref="UsedBonus"/> параметра для списания бонусов  </summary>
        /// <param name="valueString">Свойство в виде строки для неоходимости отлова исключения</param>
        /// <returns>Указанное значение, в случае неудачной конвертации или если не указан параметр <see cref="UsedBonus"/> -- <see cref="decimal.Zero"/></returns>
        public decimal SetUsedBonus(string valueString)
        {
            try
            {
                // Convert.ToDecimal parses with the current culture and returns 0 for a null
                // string. A string that fails to parse jumps to the catch, which leaves UsedBonus
                // unchanged. The same min(value, UserBonus, price) clamp as in the UsedBonus
                // setter runs here whether or not the toggle is on.
                decimal val = Convert.ToDecimal(valueString);
                decimal price = (SelectSubscription?.Price ?? 0m);
                if (val > Settings.UserBonus && val < price)
                {
                    val = Settings.UserBonus;                   
                }
                else if (val <= Settings.UserBonus && val > price)
                {
                    val = price;                   
                }
                else if (val > Settings.UserBonus) 
                {
                    if (price > Settings.UserBonus)
                        val = Settings.UserBonus;
                    else
                        val = price;
                }

                // Assigning through the property recomputes CurrentPay when the toggle is on. The
                // stored value is then returned.
                return UsedBonus = val;
            }
            catch
            {                
                return decimal.Zero;
            }
        }

        private async void OnOpenPolicy(object uri)
        {
            // The command parameter's text must form an absolute URI. The Uri constructor throws
            // on anything else.
            await Xamarin.Essentials.Browser.OpenAsync(new Uri(uri.ToString()), BrowserLaunchMode.SystemPreferred);
        }

        private void OnBuyCommand()
        { 
            // A bonus-only purchase requires the bonuses used to cover the whole price
            // (CurrentPay = MaxPay = UsedBonus = Price).
            if (UsedBonus == SelectSubscription.Price && IsUsedBonus)
            {
                OnBuyBonusTicketCommand();                
            }
            else
            {
                // A null Price never equals UsedBonus, so such a ticket always takes the money
                // path.
                OnBuyMoneyTicketCommand();
            }
        }


        private async void OnBuyBonusTicketCommand()
        {
            IsBusy = true;
            try
            {
                DialogParameters parameters = new DialogParameters
                {
                    {"Ticket", SelectSubscription }
                };

                // The end date is checked again here because time may have passed since the
                // tickets page checked it.
                if (SelectSubscription.EndDt >= DateTime.Now)
                {
                    // ShowDialog returns without waiting for the dialog, so the finally clears
                    // IsBusy right away. The outcome arrives later in CallbackDialog.
                    _dialogService.ShowDialog("BuyTicketPage", parameters, CallbackDialog);
                }
                else
                {
                    Application.Current.MainPage.DisplayAlert("Информация о покупке", "Срок действия абонемента завершён, покупка невозможна", "OK");
                    return;
                }

            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Null or empty parameters do nothing, so the dialog stays open.
        /// </summary>
        private async void CallbackDialog(IDialogResult dialogResult)
        {
            try
            {
                DialogParameters parameters = new DialogParameters();

                if (dialogResult != null && dialogResult.Parameters != null && dialogResult.Parameters.Any() && dialogResult.Parameters != null)
                {
                    // OrderStatusExtended comes back from the money dialog. Only the "DEPOSITED"
                    // payment state counts as paid.
                    if (dialogResult.Parameters.ContainsKey("OrderStatusExtended"))
                    {
                        OrderStatusExtended orderStatusExtended = dialogResult.Parameters.GetValue<OrderStatusExtended>("OrderStatusExtended");

                        if (orderStatusExtended != null && orderStatusExtended?.PaymentAmountInfo?.PaymentState == "DEPOSITED")
                        {
                            // After a paid order the bonus balance is announced for update and the
                            // subscription list is fetched with refresh. The fetched result is not
                            // used here.
                            _eventAggregator.GetEvent<IUpdateClientInfo>().Publish(Models.UpdateClientType.BONUS);
                            await _apiService.PromotionService().GetSubscription(true);
                            parameters.Add("Success", true);
                            RequestClose.Invoke(parameters);
                        }
                        else
                        {
                            // On an unpaid or unknown state the alert is shown and this dialog
                            // stays open.
                            Application.Current.MainPage.DisplayAlert("Информация о покупке", "При оплате произошла ошибка. Обновите список абонементов.", "OK");
                            return;
                        }
                    }
                    else
                    {
                        // Results without an order status close this dialog, and pass "Success" on
                        // only if the child dialog returned it.
                        if (dialogResult.Parameters.ContainsKey("Success"))
                        {
                            parameters.Add("Success", true);
                        }
                        RequestClose.Invoke(parameters);
                        IsBusy = false;
                    }
                }

            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
        }

        private string endStr = "₽";

        private async void OnBuyMoneyTicketCommand()
        {
            if (SelectSubscription.EndDt >= DateTime.Now)
            {
                IsBusy = true;
                try
                {
                    // Sends one order item of quantity 1, priced at the ticket price or 0. The
                    // bonus amount is included as OrderPoints only while the toggle is on.
                    var r = await _apiService.PromotionService().OrderSber(new Order
                    {
                        OrderItems = new List<OrderItem>
                        {
                            new OrderItem
                            {
                                ProductCode = SelectSubscription.ProductCode,
                                QuantityRequested = 1,
                                BaseItemCost = SelectSubscription.Price?? 0m
                            }
                        },
                        OrderPoints = IsUsedBonus ? UsedBonus : 0m
                    });

                    if (r.Success)
                    {
                        DialogParameters parameters = new DialogParameters
                        {
                            { "FormUrl", r.Data.FormUrl },
                            {"OrderId", r.Data.OrderId }
                        };

                        // The payment form URL and order id go to the money dialog, which reports
                        // back through CallbackDialog.
                        _dialogService.ShowDialog("BuyTicketMoneyPage", parameters, CallbackDialog);
                    }
                    else
                    {
                        Application.Current.MainPage.DisplayAlert("Ошибка обработки", "При получении ссылки на оплату, произошла ошибка. Пожалуйста обратитесь в службу поддержки.", "OK");
                        return;
                    }
                }
                catch (Exception ex)
                {
                    ex.RecordException();
                    // An exception shows the same alert as a failed response.
                    Application.Current.MainPage.DisplayAlert("Ошибка обработки", "При получении ссылки на оплату, произошла ошибка. Пожалуйста обратитесь в службу поддержки.", "OK");
                }
                finally
                {
                    IsBusy = false;
                }
            }
            else
            {
                Application.Current.MainPage.DisplayAlert("Информация о покупке", "Срок действия абонемента завершён, покупка невозможна", "OK");
                return;
            }
        }

        /// <summary>
        /// Closing is never refused.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            try
            {
                if (parameters.ContainsKey("Ticket"))
                {
                    // For example, price 500 with UserBonus 300 gives CurrentPay 500, MaxPay 300
                    // and UsedBonus 300. Because the toggle starts off, UsedBonus is stored
                    // without clamping and CurrentPay stays 500 until the toggle is turned on.
                    SelectSubscription = parameters.GetValue<Subscription>("Ticket");
                    // Price ?? 0m handles a null Price only. A null Ticket value throws here and
                    // is recorded by the catch.
                    CurrentPay = SelectSubscription.Price ?? 0m;

                    if (CurrentPay > Settings.UserBonus)
                        MaxPay = Settings.UserBonus;
                    else
                        MaxPay = CurrentPay;

                    UsedBonus = MaxPay;

                }
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
        }

    }
}
