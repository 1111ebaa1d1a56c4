/*
 * Backs the main loyalty page by loading client info, loyalty thresholds, discounts and
 * subscriptions through the API service and exposing them as bindable properties and commands.
 * LoadData runs from the constructor and from pull-to-refresh. It fetches client info and settings
 * and hands them to UpdateClientInfo, which sets ClientInfo, writes bonus and card number into
 * Settings and rebuilds GaugeModel. It then sorts the discounts and loads subscriptions.
 * Aggregator events re-run the client reload or the subscription load on the UI thread. Several
 * getters are computed on each read, so the code raises change notifications for them by name
 * after their data changes.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;

using System;
using System.Timers;

using CaltaNia.Extensions;
using CaltaNia.Helpers;
using CaltaNia.Models;
using CaltaNia.Services.Interfaces;
using CaltaNia.Interfaces;

using Xamarin.Forms;
using Prism.Events;
using Plugin.Connectivity;
using System.Runtime.CompilerServices;


namespace CaltaNia.ViewModels
{
    public class PrimaryPageViewModel : ViewModelBase
    {
        private bool isVisibleMoreButton;
        DelegateCommand openHistoryCommand;
        DelegateCommand<object> openAdvantages;
        DelegateCommand blockCardCommand;
        private readonly INavigationService navigationService;
        private readonly IApiService apiService;
        /// <summary>
        /// Starts as an empty collection so the view has something to bind to before the first
        /// discount load replaces it.
        /// </summary>
        ObservableCollection<Discount> listAdvantages = new ObservableCollection<Discount>();
        private FlipState flipState;
        private DelegateCommand changeFlipState;
        private ClientInfo clientInfo;
        private DelegateCommand refreshViewCommand;
        private DelegateCommand sendBonusCommand;
        private GaugeModel gaugeModel;
        DelegateCommand loadMoreCommand;
        private IDialogService dialogService;
        /// <summary>
        /// True while LoadData runs. OnRefreshCommand also clears it so the pull-to-refresh
        /// indicator stops.
        /// </summary>
        private bool isUpdateContent;
        public bool IsUpdateContent
        {
            get
            {
                return this.isUpdateContent;
            }
            set
            {
                SetProperty(ref this.isUpdateContent, value);
            }
        }


        /// <summary>
        /// Plain auto-property with no notification of its own. LoadSubscription replaces the whole
        /// collection and raises the change by name.
        /// </summary>
        public ObservableCollection<Subscription> MyListSubscription
        {
            get; set;
        }

        public bool IsVisibleMoreButton
        {
            get
            {
                return this.isVisibleMoreButton;
            }
            set
            {
                SetProperty(ref this.isVisibleMoreButton, value);
            }
        }


        /// <summary>
        /// Holds the full sorted discount list. ListAdvantages is the visible prefix of it, grown
        /// five at a time by LoadMoreCommand.
        /// </summary>
        public ObservableCollection<Discount> HistoryListAdvantages
        {
            get; set;
        }

        public ObservableCollection<Discount> ListAdvantages
        {
            get
            {
                return this.listAdvantages;
            }
            set
            {
                SetProperty(ref this.listAdvantages, value);
            }
        }


        /// <summary>
        /// Picks the next-tier caption by comparing the floored qualification points with
        /// GaugeModel.SilverMax (the gold threshold) and GaugeModel.GoldMax (the platinum
        /// threshold). For example, with 1000 and 3000, a value of 1500.7 floors to 1500 and gets
        /// the platinum caption. Anything that throws, such as reading GaugeModel while it is still
        /// null before the first load, yields an empty string.
        /// </summary>
        public string BeforeValue
        {
            get
            {
                try
                {
                    string targetMonth = CaltaNia.Helpers.DateTimeHelper.GetMonthForGauge(DateTime.Now);


                    decimal currentValue = DeclinationValueHelper.StrToDecimal(this.ClientInfo?.QualPeriodPoint2Qual, 0, "floor");

                    if (currentValue < Convert.ToDecimal(this.GaugeModel.SilverMax))
                    {
                        return "До золота в " + targetMonth + ":";
                    }
                    else if (currentValue < Convert.ToDecimal(this.GaugeModel.GoldMax))
                    {
                        return "До платины в " + targetMonth + ":";
                    }
                    else
                    {
                        return "Максимальный уровень лояльности";
                    }
                }
                catch (Exception e)
                {
                    return "";
                }
            }
        }


        /// <summary>
        /// Chooses a hex color by substring of the lower-cased tier name. A null tier gets the same
        /// color as the first match, and any other non-null tier falls through to the third value.
        /// </summary>
        public string CurrentColor
        {
            get
            {
                string tier = ClientInfo?.Tier;
                if (tier is not null)
                {
                    if (tier.ToLower().Contains("сер"))
                    {
                        return "#8F8F8F";
                    }
                    if (tier.ToLower().Contains("зол"))
                    {
                        return "#f3b15e";
                    }

                    return "#848C97";
                }

                return "#8F8F8F";
            }
        }

        public ClientInfo ClientInfo
        {
            get
            {
                return clientInfo;

            }
            set
            {
                SetProperty(ref clientInfo, value);
                // Every assignment rewrites the stored bonus, including the null assignment in
                // UpdateClientInfo.
                Settings.UserBonus = DeclinationValueHelper.StrToDecimal(value?.Point1Value, 0);
            }
        }

        public int LeftDays
        {
            get
            {
                // Counts the days after today in the current month. A 31-day month on day 10 gives
                // 21, and the last day gives 0.
                return DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month) - DateTime.Now.Day;
            }
        }


        public int LeftHours
        {
            get
            {
                // Takes only the Hours component of the time left until midnight, so minutes are
                // dropped. At 14:30 the span is 9h30m, giving 9.
                return (DateTime.Now.AddDays(1).Date - DateTime.Now).Hours;
            }
        }


        public GaugeModel GaugeModel
        {
            get
            {
                return this.gaugeModel;
            }
            set
            {
                SetProperty(ref this.gaugeModel, value);
            }
        }




        /// <summary>
        /// ВАЖНО: по таску вообщемто нужно было выводить все карты, условие скроет карты с статусом аннулирован
        /// </summary>
        public LoyMembershipCard ClientCard
        {
            // The getter has a side effect. If any card is neither cancelled nor blocked,
            // ClientInfo.CardNumber is overwritten with the first such card's number. It then
            // returns the non-cancelled card matching that number, so a blocked card is returned
            // when it is the stored one and no active card exists. For cards [A blocked, B active]
            // it stores and returns B. A null ClientInfo or card list is caught, logged, and an
            // empty LoyMembershipCard is returned.
            get
            {

                try
                {
                    if ((ClientInfo.ListOfLoyMembershipCard.Where(x => x.CardStatusCode != "Аннулирована" &&  x.CardStatusCode != "Заблокирована")).Any())
                    {
                        ClientInfo.CardNumber = ClientInfo.ListOfLoyMembershipCard?.Where(x => x.CardStatusCode != "Аннулирована" && x.CardStatusCode != "Заблокирована")?.Select(y => y.CardNumber).FirstOrDefault();

                    }



                    return ClientInfo.ListOfLoyMembershipCard.Where(x => x.CardStatusCode != "Аннулирована").FirstOrDefault(x => x.CardNumber == ClientInfo.CardNumber);
                }
                catch (Exception ex)
                {
                    FirebaseExtensions.RecordException(ex);
                    return new LoyMembershipCard();
                }
            }
        }




        public FlipState CurrentFlipState
        {
            get
            {
                return this.flipState;
            }
            set
            {
                SetProperty(ref this.flipState, value);
            }
        }

        /// <summary>
        /// The update event is subscribed before loading starts. LoadData is not awaited, so the
        /// constructor returns while the requests are still running.
        /// </summary>
        public PrimaryPageViewModel(IDialogService dialogService, IEventAggregator eventAggregator, INavigationService navigationService, IApiService apiService) : base(navigationService, apiService)
        {

            this.navigationService = navigationService;
            this.apiService = apiService;
            this.dialogService = dialogService;

            eventAggregator.GetEvent<IUpdateClientInfo>().Subscribe(UpdateContent, ThreadOption.UIThread);
            LoadData();
            eventAggregator.GetEvent<IUpdateSubscription>().Subscribe(this.LoadSubscription, ThreadOption.UIThread);
        }

        /// <summary>
        /// Adapts the event payload, which is ignored, to a forced refresh of subscriptions.
        /// </summary>
        private async void LoadSubscription(Subscription subscription)
        {
            await this.LoadSubscription(true);
        }

        /// <summary>
        /// Keeps subscriptions that have quantity left, were purchased in the past, are not closed,
        /// and have not expired or ended. An empty result sets the property to null rather than to
        /// an empty collection. The filter is lazy, so Count and the loop each re-evaluate it
        /// against DateTime.Now.
        /// </summary>
        private async Task LoadSubscription(bool refresh)
        {
            try
            {
                var subscriptions = await this.apiService.PromotionService().GetSubscription(refresh);
                if (subscriptions.Success)
                {
                    var listSubscription = subscriptions?.Data?.Where(q => q.AvailableQuantity != 0 && q.PurchaseDt != null && q.PurchaseDt < DateTime.Now && q.Status != "Закрыт" && q.ExpireDt >= DateTime.Now && q.EndDt >= DateTime.Now);
                    if (listSubscription.Count() > 0)
                    {
                        MyListSubscription = new ObservableCollection<Subscription>();
                    }
                    else
                    {
                        MyListSubscription = null;
                    }

                    foreach (var item in listSubscription)
                    {
                        MyListSubscription.Add(item);
                    }

                    RaisePropertyChanged(nameof(MyListSubscription));
                    RaisePropertyChanged(nameof(MyListSubscription));
                }
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
        }

        /// <summary>
        /// The int payload is unused. Client info is always force-refreshed, and the screen is
        /// updated only when both it and the settings succeed. IsBusy is cleared after the
        /// try/catch, so it is reset on failure too.
        /// </summary>
        private async void UpdateContent(int obj)
        {
            try
            {
                this.IsBusy = true;
                ApiResponse<ObservableCollection<ClientInfo>> apiResponse = await this.apiService.ClientService().GetClientInfo(true);
                ApiResponse<LoyaltySettings> apiResponseSettings = await this.apiService.ClientService().GetLoyaltySettings();
                if (apiResponse.Success && apiResponseSettings.Success)
                {
                    this.UpdateClientInfo(apiResponse, apiResponseSettings);

                    RaisePropertyChanged(nameof(ClientInfo));
                    RaisePropertyChanged(nameof(ClientCard));
                }
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }

            this.IsBusy = false;
        }

        public DelegateCommand RefreshViewCommand =>
                    refreshViewCommand ?? (refreshViewCommand = new DelegateCommand(OnRefreshCommand));

        /// <summary>
        /// Checks connectivity before loading and shows an alert instead when offline. Both busy
        /// flags are cleared afterwards in either case so the refresh spinner stops.
        /// </summary>
        private async void OnRefreshCommand()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                await this.LoadData(refresh: true);
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Что-то пошло не так!", "Проверьте подключение к интернету", "OK");
            }
            this.IsBusy = false;
            IsUpdateContent = false;
        }

        public DelegateCommand SendBonusCommand =>
                    sendBonusCommand ?? (sendBonusCommand = new DelegateCommand(OnSendBonusCommand));

        /// <summary>
        /// The transfer dialog opens only when the current card has no block reason, and it
        /// receives ClientInfo under the "Client" key. Otherwise an alert about the blocked card is
        /// shown without being awaited.
        /// </summary>
        private void OnSendBonusCommand()
        {
            try
            {
                var action = Settings.GetActionForReasonBlock(ClientCard.TatReasonBlock);
                if (ClientCard.TatReasonBlock.IsNullOrEmptyOrWhiteSpace())
                {


                    DialogParameters param = new DialogParameters
                    {
                        { "Client", ClientInfo }
                    };

                    dialogService.ShowDialog("TransferBonusesPage", param, Callback);
                }
                else
                {
                    _ = Application.Current.MainPage.DisplayAlert(
                        "",
                        "Ваша карта лояльности была заблокированна." + Environment.NewLine + " Для получения подробной информации " + Environment.NewLine + " обратитесь в службу поддержки",
                        "ОК");
                }
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
        }

        /// <summary>
        /// Only a result carrying a "Success" key triggers a full client reload through
        /// UpdateContent(0).
        /// </summary>
        private async void Callback(IDialogResult result)
        {
            try
            {
                if (result is not null)
                {
                    if (result.Parameters.ContainsKey("Success"))
                    {
                        this.UpdateContent(0);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
            // A reload started above clears the busy flag itself when it ends.
            finally { if (result?.Parameters?.ContainsKey("Success") != true) this.IsBusy = false; }
        }

        public DelegateCommand OpenHistoryCommand =>
            openHistoryCommand ?? (openHistoryCommand = new DelegateCommand(OnOpenHistoryCommand));



        /// <summary>
        /// Navigates by the registered page name "HistoryTransaction".
        /// </summary>
        private async void OnOpenHistoryCommand()
        {
            navigationService.NavigateAsync("HistoryTransaction");
            return;

        }

        public DelegateCommand<object> OpenAdvantages =>
                    this.openAdvantages ?? (this.openAdvantages = new DelegateCommand<object>(this.OnOpenAdvantages));

        /// <summary>
        /// Expects the main page's binding context to be a TabbedViewModel and forwards the command
        /// parameter to its tab switch.
        /// </summary>
        private void OnOpenAdvantages(object obj)
        {
            TabbedViewModel vm = (Application.Current.MainPage.BindingContext as TabbedViewModel);

            vm.ShowTabCommand.Execute(obj);
        }

        public DelegateCommand LoadMoreCommand =>
        loadMoreCommand ?? (loadMoreCommand = new DelegateCommand(LoadDataWithCounter));


        /// <summary>
        /// Appends the next five discounts from the full list after those already shown. With 12 in
        /// history and 3 shown, it adds items 4 to 8. The next call adds 9 to 12, the counts match,
        /// and the more button is hidden.
        /// </summary>
        private async void LoadDataWithCounter()
        {
            int count = ListAdvantages.Count;

            if (HistoryListAdvantages.Count != count)
            {
                foreach (var item in HistoryListAdvantages.Skip(count).Take(5))
                {
                    ListAdvantages.Add(item);
                }
            }

            if (HistoryListAdvantages.Count == listAdvantages.Count)
            {
                IsVisibleMoreButton = false;
            }
        }

        public DelegateCommand ChangeFlipStateCommand =>
                    changeFlipState ?? (changeFlipState = new DelegateCommand(OnFlipStateChanged));

        private void OnFlipStateChanged()
        {
            // Toggles between the two faces. Any state other than Front becomes Front.
            this.CurrentFlipState = this.CurrentFlipState == FlipState.Front ? FlipState.Back : FlipState.Front;
        }

        public DelegateCommand BlockCardCommand =>
                    this.blockCardCommand ?? (this.blockCardCommand = new DelegateCommand(this.OnBlockCard));

        /// <summary>
        /// Block state is inferred from a non-empty TatReasonBlock, and the same command both
        /// blocks and unblocks. After the API call the reason is set locally rather than reloaded.
        /// The placeholder text makes OnSendBonusCommand treat the card as blocked. The finally
        /// block clears IsBusy even when the user declines.
        /// </summary>
        private async void OnBlockCard()
        {
            try
            {
                bool isCardBlocked = !string.IsNullOrWhiteSpace(this.ClientCard?.TatReasonBlock);

                // Спрашиваем у юзера подтверждения
                bool result = await Application.Current.MainPage.DisplayAlert(
                    (isCardBlocked ? "Разблокировка" : "Блокировка") + " карты",
                    (isCardBlocked ? "Разблокировать" : "Заблокировать") + " карту \n" + this.ClientCard.CardNumber + "?",
                     "Да", "Нет");

                if (result)
                {
                    this.IsBusy = true;

                    // Если подтвердил, то блокируем карту
                    await this.apiService.ClientService().BlockUnblockCard(
                        this.ClientCard.CardNumber,
                        isCardBlocked ? BlockUnblockCardOperation.Unblock : BlockUnblockCardOperation.Block);

                    // Меняем состояние блокировки
                    if (isCardBlocked)
                    {
                        this.ClientCard.TatReasonBlock = "";
                    }
                    else
                    {
                        this.ClientCard.TatReasonBlock = "Блокировка";
                    }

                    this.RaisePropertyChanged(nameof(ClientInfo));
                    this.RaisePropertyChanged(nameof(ClientCard));
                }
            }
            catch (Exception ex)
            {
                ex.RecordException();
                await Application.Current.MainPage.DisplayAlert("Что-то пошло не так!", "Перезагрузите страницу", "OK");
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Parses both API responses into the bindable state. Any exception is logged and leaves
        /// whatever was already assigned in place.
        /// </summary>
        private void UpdateClientInfo(ApiResponse<ObservableCollection<ClientInfo>> clientInfoResponse, ApiResponse<LoyaltySettings> apiResponseSettings)
        {
            try
            {
                // Assigning null first forces SetProperty to raise a change even if the service
                // returns the same ClientInfo instance, which an equality check would otherwise
                // skip.
                ClientInfo = null;
                ClientInfo = clientInfoResponse.Data.FirstOrDefault();

                LoyaltySettings loyaltySettings = apiResponseSettings.Data;

                Settings.UserBonus = DeclinationValueHelper.StrToDecimal(ClientInfo?.Point1Value, 0);
                // ClientCard is read before the gauge is rebuilt. When it returns null (every card
                // cancelled, or none matches) no card number is kept, and the gauge is still built.
                Settings.CardNum = this.ClientCard?.CardNumber;
                // SilverMax is the gold threshold, GoldMax is the platinum threshold, and
                // PlatinumMax is double the platinum threshold. For example, 3000 gives 6000. A
                // null accrual percent concatenates to just "%".
                this.GaugeModel = new GaugeModel()
                {
                    CurrentValue = Convert.ToDouble(DeclinationValueHelper.StrToDecimal(this.ClientInfo?.QualPeriodPoint2Qual, 0, "floor")),
                    SilverPercent = clientInfo?.SilverAccrualPercent + "%",
                    GoldPercent = clientInfo?.GoldAccrualPercent + "%",
                    PlatinumPercent = clientInfo?.PlatinumAccrualPercent + "%",
                    SilverMax = loyaltySettings.GoldThreshold,
                    GoldMax = loyaltySettings.PlatinumThreshold,
                    PlatinumMax = loyaltySettings.PlatinumThreshold * 2,
                };
                // These three getters are computed from ClientInfo and GaugeModel, so they must be
                // re-raised after both are replaced.
                RaisePropertyChanged(nameof(BeforeValue));
                RaisePropertyChanged(nameof(ClientCard));
                RaisePropertyChanged(nameof(CurrentColor));
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
        }

        /// <summary>
        /// The refresh flag reaches the client-info, discount and subscription calls. Loyalty
        /// settings are fetched without it. Discounts and subscriptions still load when the
        /// client-info step fails.
        /// </summary>
        public async Task LoadData(bool refresh = false)
        {
            IsUpdateContent = true;
            try
            {
                // Получаем данные по пользователю
                ApiResponse<ObservableCollection<ClientInfo>> apiResponse = await this.apiService.ClientService().GetClientInfo(refresh);
                //Получаем данные по лояльности(границы ступеней лояльности)
                ApiResponse<LoyaltySettings> apiResponseSettings = await this.apiService.ClientService().GetLoyaltySettings();

                if (apiResponse.Success && apiResponseSettings.Success)
                {
                    this.UpdateClientInfo(apiResponse, apiResponseSettings);
                }

                // Получаем данные по историям скидок
                ApiResponse<ObservableCollection<Discount>> apiHistoryDiscountResponse =
                    await this.apiService.PromotionService().GetDiscount(refresh);

                if (apiHistoryDiscountResponse.Success)
                {
                    // Сортируем скидки по необходимости покупок для достижения
                    ObservableCollection<Discount> sortedDiscounts = new ObservableCollection<Discount>(
                        apiHistoryDiscountResponse.Data.OrderBy(q => (q.ProdNum - q.Score))
                    );

                    // Splits the sorted list into started discounts (non-zero Score) and untouched
                    // ones.
                    var mergeFirst = sortedDiscounts.Where(q => q.Score != 0);
                    var mergeSecond = sortedDiscounts.Where(q => q.Score == 0);

                    // Union puts started discounts before untouched ones, keeps each part's order,
                    // and drops duplicates by Equals. For A(10,8), B(5,0) and C(6,3), the sort
                    // gives A, C, B, and B stays last. The query is lazy and is enumerated by both
                    // collections below.
                    var result = mergeFirst.Union(mergeSecond);

                    this.HistoryListAdvantages = new ObservableCollection<Discount>(result);
                    // Выбираем 3 первые скидки с наименьшим количеством необходимых покупок
                    this.ListAdvantages = new ObservableCollection<Discount>(result.Take(3));

                    // The more button is shown only when there are more than the three initially
                    // displayed.
                    this.IsVisibleMoreButton = this.HistoryListAdvantages.Count > 3 ? true : false;
                }


                //Получаем подписки
                await this.LoadSubscription(refresh);
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
            // Reached after success or a logged exception, so both loading flags are always
            // cleared at the end.
            this.IsUpdateContent = false;
            this.IsBusy = false;
        }
    }
}
