/*
 * Loads the user's transactions for one calendar month, totals the accrued and redeemed points,
 * and turns the rows into one card per order for a history list. Initialization, the month and
 * year step commands and pull-to-refresh all lead to PeriodChanged. PeriodChanged builds the date
 * range from CurrentYear's year and CurrentMonth's month, calls the API and replaces
 * HistoryTransactionList. Each group of rows goes through GetOrderContent, which folds them into
 * flags and formatted totals, and then through CreateHeaderView, which builds a small
 * icon-and-label view. PeriodChanged clears IsBusy and IsUpdateContent in its finally block,
 * whatever the outcome of the load.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Svg;

using CaltaNia.Extensions;
using CaltaNia.Helpers;
using CaltaNia.Interfaces;
using CaltaNia.Models;
using CaltaNia.Services.Interfaces;
using Plugin.Connectivity;

namespace CaltaNia.ViewModels
{
    public class HistoryTransactionViewModel: ViewModelBase
    {
        private DelegateCommand<object> goToMap;
        IEventAggregator eventAggregator;
        private readonly INavigationService navigationService;
        private readonly IApiService apiService;
        private DelegateCommand<object> addYearCommand;
        private DelegateCommand<object> addMonthCommand;
        private ObservableCollection<OrderContent> historyTransactionList;
        /// <summary>
        /// Sum of RedeemedPoints over every row of the loaded month, held as a number despite the
        /// name.
        /// </summary>
        private decimal redemptionText;
        /// <summary>
        /// Sum of AccruedPoints over every row of the loaded month.
        /// </summary>
        private decimal accrualText;
        private DelegateCommand refreshViewCommand;
        /// <summary>
        /// Set to true only by OnRefreshCommand, and reset in PeriodChanged's finally block.
        /// </summary>
        private bool isUpdateContent = false;
        public bool IsUpdateContent
        {
            get { return isUpdateContent; }
            set
            {
                SetProperty(ref isUpdateContent, value);
            }
        }
        public decimal RedemptionText
        {
            get { return redemptionText; }
            set
            {
                SetProperty(ref redemptionText, value);
            }
        }
        public decimal AccrualText
        {
          get { return accrualText; }
          set
          {
                SetProperty(ref accrualText, value);
          }
        }
        public ObservableCollection<OrderContent> HistoryTransactionList
        {
            get { return historyTransactionList; }
            set
            {
                SetProperty(ref historyTransactionList, value);
            }
        }
        /// <summary>
        /// PeriodChanged reads only the Year of this value; its month and day are ignored.
        /// </summary>
        private DateTime currentYear = DateTime.Now;
        public DateTime CurrentYear
        {
            get => currentYear;
            set => SetProperty(ref currentYear, value);
        }

        /// <summary>
        /// PeriodChanged reads only the Month of this value, so a year rolled by AddMonths is
        /// ignored. For example, stepping +1 from December gives January of the following year
        /// here, but the request is for January of CurrentYear's year.
        /// </summary>
        private DateTime currentMonth = DateTime.Now;
        public DateTime CurrentMonth
        {
            get => currentMonth;
            set => SetProperty(ref currentMonth, value);
        }
        public HistoryTransactionViewModel(IEventAggregator eventAggregator, INavigationService navigationService, IApiService apiService) : base(navigationService, apiService)
        {
            this.navigationService = navigationService;
            this.apiService = apiService;
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Each command is created on first access and then reused, so bindings always get the same
        /// instance.
        /// </summary>
        public DelegateCommand<object> GoToMap => goToMap ?? (goToMap = new DelegateCommand<object> (OnGoToMap));

        public DelegateCommand<object> AddYearCommand => addYearCommand ?? (addYearCommand = new DelegateCommand<object>(OnAddYearCommand));
        
        public DelegateCommand<object> AddMonthCommand => addMonthCommand ?? (addMonthCommand = new DelegateCommand<object>(OnAddMonthCommand));

        public DelegateCommand RefreshViewCommand => refreshViewCommand ?? (refreshViewCommand = new DelegateCommand(OnRefreshCommand));

        private async void OnRefreshCommand()
        {
            // A load already in progress makes the refresh do nothing; this method does not set
            // IsBusy itself.
            if (IsBusy) { return; }
            if (CrossConnectivity.Current.IsConnected)
            {
                IsUpdateContent = true;
                // Passes true as the second argument of GetTransactions, which the step commands
                // and Initialize do not.
                await PeriodChanged(true);
            }
            else
                await Application.Current.MainPage.DisplayAlert("Что-то пошло не так!", "Проверьте подключение к интернету", "OK");
        }
        private async void OnGoToMap(object obj)
        {
            // The station id is published once the map page is open, so its view model has
            // subscribed whether or not another map subscribed before it.
            await navigationService.NavigateAsync("ViewToPage");
            eventAggregator.GetEvent<ISelectedGasStation>().Publish(obj.ToString());
        }
        /// <summary>
        /// The parameter is the signed step and must convert to an integer, so "-1" moves back one
        /// month and "1" moves forward one.
        /// </summary>
        private async void OnAddMonthCommand(object month)
        {
            IsBusy = true;
            // Convert.ToInt32 runs before PeriodChanged's try block, so a parameter it cannot
            // convert throws here, with IsBusy already set to true.
            CurrentMonth = CurrentMonth.AddMonths(Convert.ToInt32(month));
            await PeriodChanged();
        }

        private async void OnAddYearCommand(object year)
        {
            IsBusy = true;
            CurrentYear = CurrentYear.AddYears(Convert.ToInt32(year));
            await PeriodChanged();
        }
        private async Task PeriodChanged(bool isrefresh = false)
        {
            try
            {
                // February of a leap year gives days = 29, so the range runs from the 1st to the
                // 29th; both ends are formatted with Constants.DateFormat for the request.
                var startDate = new DateTime(CurrentYear.Year, CurrentMonth.Month, 1);
                var days = DateTime.DaysInMonth(CurrentYear.Year, CurrentMonth.Month);
                var endDate = new DateTime(CurrentYear.Year, CurrentMonth.Month, days);
                if (startDate.Month != CurrentMonth.Month || endDate.Month != CurrentMonth.Month)
                    return;
                var res = await apiService.ClientService().GetTransactions(new TransactionsParams() { DateFrom = startDate.ToString(Constants.DateFormat), DateTo = endDate.ToString(Constants.DateFormat) }, isrefresh);
                // A load that overlapped a later one (a refresh is not blocked by a period change)
                // answers for a period no longer shown, so its answer is dropped.
                if (startDate != new DateTime(CurrentYear.Year, CurrentMonth.Month, 1))
                    return;
                // If the call fails, data is null, and both totals and the list keep the values of
                // the previously shown period.
                var data =res.Success ?  res.Data : null;
                if (data != null)
                {
                    // Point fields arrive as strings and are parsed by StrToDecimal before
                    // summing.
                    AccrualText = data.Sum(q => DeclinationValueHelper.StrToDecimal(q.AccruedPoints));
                    RedemptionText = data.Sum(q => DeclinationValueHelper.StrToDecimal(q.RedeemedPoints));
                    // Rows that share a non-blank ParentOrderNum form one order, and any other row
                    // is keyed by its own TransactionId. For example, three rows with parent "A"
                    // and one row with a blank parent and id "7" give two cards.
                    var grouping = data.GroupBy(x => string.IsNullOrWhiteSpace(x.ParentOrderNum) ? x.TransactionId : x.ParentOrderNum).ToList();
                    // A new collection is assigned rather than the old one cleared, so the
                    // property change fires once and the cards are then added to the new instance.
                    HistoryTransactionList = new ObservableCollection<OrderContent>();
                    foreach (var group in grouping)
                    {
                        var list = group.ToList();
                        HistoryTransactionList.Add(GetOrderContent(list));

                    }
                }
            }
            catch (Exception e)
            {
                // Errors are recorded and not rethrown, because the async void callers have no way
                // to observe them.
                FirebaseExtensions.RecordException(e);
            }
            finally
            {
                IsUpdateContent = false;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Loads the month of the current date on first navigation; IsBusy is set first so that a
        /// refresh cannot start alongside this load.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            IsBusy = true;
            await PeriodChanged();
        }
       
        /// <summary>
        /// Expects a non-empty list, since the first row's GasStationCode and TransactionDate are
        /// read without a null check; groups produced by GroupBy are never empty. Point totals use
        /// the default ToString with "." replaced by ",", so 12.5 accrued becomes "+12,5" and a
        /// zero total becomes an empty string. Litres are formatted with "#,0", rounded to whole
        /// units with the current culture's separators, and "₽" is appended to the sum.
        /// </summary>
        public OrderContent GetOrderContent(List<Transaction> transactions)
        {
            bool hasOil = false;
            bool isCorrection = false;
            bool hasProducts = false;
            bool isTransfer = false;
            bool isGift = false;
            bool isCashback = false;
            decimal oils = 0;
            decimal decAccruedPoints = 0;
            decimal decRedeemedPoints = 0;
            // Starting as true matters only for an empty list, because the loop overwrites this
            // value on every row.
            var needEstimate = true;
            decimal sum = 0;

            foreach (var item in transactions)
            {
                sum += DeclinationValueHelper.StrToDecimal(item.Total);
                decAccruedPoints += DeclinationValueHelper.StrToDecimal(item.AccruedPoints);
                decRedeemedPoints += DeclinationValueHelper.StrToDecimal(item.RedeemedPoints);
                // Rows in category "НП" count as oil, and their OrderQuantity is added to the
                // litre total.
                if (item.ProductCategory == "НП")
                {
                    hasOil = true;
                    oils += DeclinationValueHelper.StrToDecimal(item.OrderQuantity);
                }
                // The product-name checks are tried in order and the first match wins for a row. A
                // row counts toward hasProducts only when no special name matches and its category
                // is not "НП".
                if (item.ProductName == Constants.ProductCorrection)
                {
                    isCorrection = true;
                }
                else if (item.ProductName == Constants.ProductCharity || item.ProductName == "Благотворительность" || (!string.IsNullOrWhiteSpace(item.GasStationName) && item.GasStationName.ToLower().StartsWith("фонд")))
                {
                    isTransfer = true;
                }
                else if (item.ProductName == Constants.ProductGift)
                {
                    isGift = true;
                }
                else if (item.ProductName == Constants.ProductCashback)
                {
                    isCashback = true;
                }
                else if (item.ProductCategory != "НП")
                {
                    hasProducts = true;
                }
                // Only the last row decides this value. It needs oil or products seen so far, a
                // non-blank station code, RateFlag "N", and a TransactionDate within the last
                // seven days measured against UtcNow.
                needEstimate = (hasOil || hasProducts) && !string.IsNullOrWhiteSpace(item?.GasStationCode) && (item?.RateFlag == "N") && (item?.TransactionDate > DateTime.UtcNow.AddDays(-7));
            }

            //превращение чека в одну строку
            var order = new OrderContent
            {                
                GasStationId = transactions.FirstOrDefault()?.GasStationCode,
                GasStationName = transactions.FirstOrDefault()?.GasStationName,
                IsHaveGasStation = !string.IsNullOrWhiteSpace(transactions.FirstOrDefault().GasStationCode),                
                DateTransaction = transactions.FirstOrDefault().TransactionDate,
                IsCorrection = isCorrection,
                HasOil = hasOil,
                IsTransfer = isTransfer,
                IsGift = isGift,
                IsCashback = isCashback,
                NeedEstimate = needEstimate,                       
                AmountOil = oils.ToString("#,0") + " л.",
                HasProducts = hasProducts,
                IsPlus = (decAccruedPoints > 0),
                PointsPlus = decAccruedPoints > 0 ? "+" + decAccruedPoints.ToString().Replace(".",",") : "",
                PointsMinus = decRedeemedPoints > 0 ? "-" + decRedeemedPoints.ToString().Replace(".", ",") : "",
                Sum = sum.ToString() + "₽",
                ListTransaction = transactions
            };

            // Built after the initializer so that the header can read the finished flags and
            // AmountOil.
            order.HeaderView = CreateHeaderView(order);


            return order;
        }

        /// <summary>
        /// The first true flag among IsCorrection, IsTransfer, IsGift and IsCashback picks a single
        /// icon and label. Otherwise the header shows the oil amount and/or a basket icon, and a
        /// card with neither stays an empty container. Every branch casts the "Gray-Text"
        /// application resource, so that key must exist.
        /// </summary>
        private View CreateHeaderView(OrderContent order)
        {
            var container = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };
            // A headless layout is left out of the native view tree to save renderers, so the
            // container itself cannot show a background or take gestures.
            CompressedLayout.SetIsHeadless(container, true);

            if (order.IsCorrection)
            {
                container.Children.Add(new Image { Source = SvgImageSource.FromSvgResource("Resources.Image.calculator.svg"), WidthRequest = 14, HeightRequest = 14 });
                container.Children.Add(new Label
                {
                    Text = "Корректировка",
                    Margin = new Thickness(3, 0),
                    TextColor = (Color)Application.Current.Resources["Gray-Text"],
                    FontSize = 14,
                    VerticalOptions = LayoutOptions.Center
                });
            }
            else if (order.IsTransfer)
            {
                container.Children.Add(new Image { Source = SvgImageSource.FromSvgResource("Resources.Image.charity.svg"), WidthRequest = 14, HeightRequest = 14 });
                container.Children.Add(new Label
                {
                    Margin = new Thickness(3, 0),
                    Text = "Перевод",
                    TextColor = (Color)Application.Current.Resources["Gray-Text"],
                    FontSize = 14,
                    VerticalOptions = LayoutOptions.Center
                });
            }
            else if (order.IsGift)
            {
                container.Children.Add(new Image { Source = SvgImageSource.FromSvgResource("Resources.Image.gift.svg"), WidthRequest = 14, HeightRequest = 14 });
                container.Children.Add(new Label
                {
                    Margin = new Thickness(3, 0),
                    Text = "Подарок",
                    TextColor = (Color)Application.Current.Resources["Gray-Text"],
                    FontSize = 14,
                    VerticalOptions = LayoutOptions.Center
                });
            }
            else if (order.IsCashback)
            {
                container.Children.Add(new Image { Source = SvgImageSource.FromSvgResource("Resources.Image.cashback.svg"), WidthRequest = 14, HeightRequest = 14 });
                container.Children.Add(new Label
                {
                    Margin = new Thickness(3, 0),
                    Text = "Баллы от банка",
                    TextColor = (Color)Application.Current.Resources["Gray-Text"],
                    FontSize = 14,
                    VerticalOptions = LayoutOptions.Center
                });
            }
            else
            {
                
                if (order.HasOil)
                {
                    container.Children.Add(new Image { Source = SvgImageSource.FromSvgResource("Resources.Image.oil.svg"), WidthRequest = 14, HeightRequest = 14 });
                    container.Children.Add(new Label
                    {
                        Margin = new Thickness(3, 0),
                        Text = order.AmountOil + (order.HasProducts ? " + " : ""),
                        TextColor = (Color)Application.Current.Resources["Gray-Text"],
                        FontSize = 14,
                        VerticalOptions = LayoutOptions.Center
                    });

                }
                if (order.HasProducts)
                {
                    // The basket icon is one unit larger than the 14-unit icons in the other
                    // branches.
                    container.Children.Add(new Image { Source = SvgImageSource.FromSvgResource("Resources.Image.basket.svg"), WidthRequest = 15, HeightRequest = 15 });
                }
            }


            return container;
        }
    }
}
