/*
 * Shows the user's season tickets as tabs filtered from one downloaded list. The first
 * IContentViewPresenter event for page index 1 runs ShowContent, which sets IsLoadContent, loads
 * AllListSubscription through LoadData and then applies the remembered tab with OnButtonClicked.
 * OnButtonClicked moves the underline and text color to the chosen tab button and puts one of the
 * computed filter collections into ListSubscription, which is the collection the view binds. The
 * IUpdateSubscription event, the refresh command and the tab commands all reload or refilter
 * through these same two methods, with currentButton and historyButton shared between them.
 * Tapping a ticket opens the SelectBuyTypeView dialog, whose result comes back to Callback.
 */
using ImTools;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CaltaNia.Extensions;
using CaltaNia.Helpers;
using CaltaNia.Interfaces;
using CaltaNia.Models;
using CaltaNia.Services.Interfaces;
using Xamarin.Forms;

namespace CaltaNia.ViewModels
{
    public class SeasonTicketsPageViewModel : ViewModelBase
    {
        private DelegateCommand _refreshViewCommand;
        private DelegateCommand<object> _itemAppearingCommand;
        private readonly INavigationService _navigationService;
        private readonly IApiService _apiService;
        /// <summary>
        /// Set once by ShowContent and never cleared. The event filter in the constructor uses it
        /// to stop further ShowContent runs, and OnButtonClicked uses it to skip styling before the
        /// data exists.
        /// </summary>
        private bool IsLoadContent;
        /// <summary>
        /// The button that currently carries the underline and the blue text, so the next tap can
        /// undo its styling.
        /// </summary>
        private Button historyButton;
        /// <summary>
        /// The last value passed to OnButtonClicked, which may be null. Reloads re-apply the filter
        /// from it.
        /// </summary>
        private Button currentButton;
        private DelegateCommand<object> _buttonCommand;
        private ObservableCollection<Subscription> listSubscription = new ObservableCollection<Subscription>();
        private ObservableCollection<Subscription> allListSubscription = new ObservableCollection<Subscription>();
        private bool isUpdateContent;
     
        public string EmptyMessage
        {
            get => _emptyMessage;
            set => SetProperty(ref _emptyMessage, value);
        }

        public bool IsUpdateContent
        {
            get => isUpdateContent;
            set => SetProperty(ref isUpdateContent, value);
        }

        private DelegateCommand<object> _openBuyTicketPageCommand;
        private readonly IDialogService _dialogService;
        private string _emptyMessage;

        public Subscription HistorySubscription { get; set; }

        public ObservableCollection<Subscription> ListSubscription
        {
            get { return listSubscription; }
            set { SetProperty(ref listSubscription, value); }
        }


        public ObservableCollection<Subscription> AllListSubscription
        {
            get { return allListSubscription; }
            set { SetProperty(ref allListSubscription, value); }
        }

        /// <summary>
        /// Each filter property builds a new collection from AllListSubscription on every read.
        /// Archive holds purchased items that are used up (AvailableQuantity 0), past EndDt or
        /// ExpireDt, or have the "Закрыт" status.
        /// </summary>
        public ObservableCollection<Subscription> ArchiveListSubscription => new ObservableCollection<Subscription>(AllListSubscription.Where(q => q.PurchaseDt.HasValue && (q.AvailableQuantity == 0 || q.EndDt < DateTime.Now || q?.ExpireDt < DateTime.Now || q.Status == "Закрыт")));
        /// <summary>
        /// Current tickets are those purchased before now, with quantity left, not in the "Закрыт"
        /// status, and with neither EndDt nor ExpireDt passed.
        /// </summary>
        public ObservableCollection<Subscription> MyListSubscription => new ObservableCollection<Subscription>(AllListSubscription.Where(q => (q.AvailableQuantity != 0 && q.PurchaseDt.HasValue && q?.PurchaseDt < DateTime.Now && q.Status != "Закрыт" && q.EndDt >= DateTime.Now && q.ExpireDt >= DateTime.Now)));
        /// <summary>
        /// Offers not yet bought, whose EndDt has not passed and whose status is not "Закрыт".
        /// </summary>
        public ObservableCollection<Subscription> OtherSubscription => new ObservableCollection<Subscription>(AllListSubscription.Where(q => (q.PurchaseDt.HasValue == false && q.EndDt >= DateTime.Now && q.Status != "Закрыт")));
        /// <summary>
        /// Combines the conditions of OtherSubscription and MyListSubscription with OR. The "All"
        /// tab shows this collection.
        /// </summary>
        public ObservableCollection<Subscription> UnionSubscription => new ObservableCollection<Subscription>(AllListSubscription.Where(q => (q.PurchaseDt.HasValue == false && q.EndDt >= DateTime.Now && q.Status != "Закрыт") || (q.AvailableQuantity != 0 && q.PurchaseDt.HasValue && q?.PurchaseDt < DateTime.Now && q.Status != "Закрыт" && q.EndDt >= DateTime.Now && q.ExpireDt >= DateTime.Now)));
        
        public SeasonTicketsPageViewModel(IDialogService dialogService,
            IEventAggregator eventAggregator,
            INavigationService navigationService,
            IApiService apiService) : base(navigationService, apiService)
        {
            _navigationService = navigationService;
            _apiService = apiService;
            _dialogService = dialogService;

            // The filter lets ShowContent run only for index 1, and only until content has loaded.
            // Passing false subscribes by weak reference, and both handlers run on the UI thread
            // because they change bound properties.
            eventAggregator.GetEvent<IContentViewPresenter>().Subscribe(ShowContent, ThreadOption.UIThread, false, indexpage => indexpage == 1 && !IsLoadContent);
            // The Subscription carried by the event is not read. Any update reloads the whole list
            // from the server.
            eventAggregator.GetEvent<IUpdateSubscription>().Subscribe(UpdateContent, ThreadOption.UIThread, false);
        }

        private async void UpdateContent(Subscription obj)
        {
            IsBusy = true;
            // Lists are nulled before the reload, so bindings see a change even if the server
            // returns the same instance; a failed reload puts the previous full list back.
            var allList = AllListSubscription;
            AllListSubscription = null;
            ListSubscription = null;
          
            // Passing true asks GetSubscription to refresh. LoadData replaces AllListSubscription
            // only when the response succeeds.
            await LoadData(true);
            AllListSubscription = AllListSubscription ?? allList;
            try
            {                
                // Walks from currentButton up two parents to a Grid, then takes the first child of
                // the Grid's second child, a StackLayout. If currentButton is null or the layout
                // has another shape, the chain throws and the catch records it, so no tab is
                // re-applied. The fallback below runs only when that child exists but is not a
                // Button.
                Button myListButton = (((currentButton.Parent.Parent as Grid).Children[1] as StackLayout).Children[0] as Button);
                if (myListButton == null)
                {
                    if (currentButton != null)
                        OnButtonClicked(currentButton);
                    return;
                }
                OnButtonClicked(myListButton);
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
        }

        /// <summary>
        /// Each command is created on its first read and then cached in its backing field.
        /// </summary>
        public DelegateCommand<object> OpenBuyTicketPageCommand => _openBuyTicketPageCommand ?? (_openBuyTicketPageCommand = new DelegateCommand<object>(OnOpenBuyTicketPageCommand));
        public DelegateCommand<object> ButtonCommand => _buttonCommand ?? (_buttonCommand = new DelegateCommand<object>(OnButtonClicked));
        public DelegateCommand RefreshViewCommand => _refreshViewCommand ?? (_refreshViewCommand = new DelegateCommand(OnRefreshViewCommand));
        public DelegateCommand<object> ItemAppearingCommand => _itemAppearingCommand ?? (_itemAppearingCommand = new DelegateCommand<object>(OnItemAppearingCommand));
        private void OnItemAppearingCommand(object obj)
        {
        }

        private void OnOpenBuyTicketPageCommand(object obj)
        {
            // The "Ticket" key is the one SelectBuyTypeViewModel.OnDialogOpened reads back.
            DialogParameters parameters = new DialogParameters
            {
                { "Ticket", obj }
            };

            HistorySubscription = obj as Subscription;
            // A parameter that is not a Subscription does nothing. An expired one shows an alert
            // instead of the dialog.
            if (HistorySubscription != null)
            {
                if (HistorySubscription.EndDt >= DateTime.Now)
                {
                    _dialogService.ShowDialog("SelectBuyTypeView", parameters, Callback);
                    return;
                }

                Application.Current.MainPage.DisplayAlert("Информация о покупке", "Срок действия абонемента завершён, покупка невозможна", "OK");
            }
        }

        private void Callback(IDialogResult result)
        {
            try
            {
                if (result == null)
                    return;

                // The finally block clears IsBusy right after this, so IsBusy ends false whatever
                // the dialog returned.
                if (result.Parameters.ContainsKey("Success"))
                    IsBusy = true;

                return;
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

        private void OnButtonClicked(object obj)        
        {  
            Button button = obj as Button;
            currentButton = button;
            // Tapping the tab that is already selected filters it again, so a reload re-applies
            // it. Before the first content load, only currentButton is remembered, so ShowContent
            // can apply it later.
            if (button == null || !IsLoadContent) return;

            // A new underline is built on every tap. It is found again later through its "Line"
            // AutomationId.
            BoxView line = new BoxView
            {           
                Margin = new Thickness(5, 0),
                AutomationId = "Line",
                HeightRequest = 1.5,
                BackgroundColor = (Color)Application.Current.Resources["Green"]
            };

            // Tapping the selected tab again removes its old line before the new one is inserted,
            // so each layout keeps one line at most.
            if (historyButton != null)
            {
                (historyButton.Parent as StackLayout).Children.Remove((historyButton.Parent as StackLayout).Children.FindFirst(q => q.AutomationId == "Line"));
                historyButton.TextColor = (Color)Application.Current.Resources["Gray-Black"];
            }

            (button.Parent as StackLayout).Children.Insert(0,line);
            button.TextColor = (Color)Application.Current.Resources["Blue"];
            historyButton = button;
            // An unknown AutomationId still styles the button but leaves ListSubscription as it
            // was. EmptyMessage is assigned only when the chosen list is empty, otherwise it keeps
            // its previous text. For example, switching from an empty archive to a non-empty "My"
            // tab keeps the archive message.
            switch (button.AutomationId)
            {
                // The "All" tab shows UnionSubscription and uses an empty EmptyMessage.
                case "All":
                    ListSubscription = UnionSubscription;                
                    if (!UnionSubscription.Any())
                        EmptyMessage = "";                  
                    return;                   
                case "ArchiveListSubscription":
                    ListSubscription = ArchiveListSubscription;
                    if (!ArchiveListSubscription.Any())
                        EmptyMessage = "Архивных абонементов пока нет";
                    return;
                case "MyListSubscription":
                    ListSubscription = MyListSubscription;
                    if (!MyListSubscription.Any())
                        EmptyMessage = "Действующих абонементов не найдено";
                    return;

                default:
                    return;
            }  
            
        }

        private async void OnRefreshViewCommand()
        {
            
             // The tab is re-applied once the refreshed list has arrived.
             await LoadData(true);
             OnButtonClicked(currentButton);       
        }

        /// <summary>
        /// The int argument is the page index the event filter already checked, and it is not used
        /// here.
        /// </summary>
        async void ShowContent(int obj)
        {
            IsLoadContent = true;
            IsBusy = true;
            // OnButtonClicked runs once the list has arrived, and LoadData clears IsBusy when it
            // completes.
            await LoadData();
            OnButtonClicked(currentButton);
        }

        /// <summary>
        /// IsUpdateContent is true for the duration of the call. On a failed response or an
        /// exception, AllListSubscription keeps whatever it held before, which is null during
        /// UpdateContent.
        /// </summary>
        public async Task LoadData(bool refresh = false)        
        {
            IsUpdateContent = true;
            try
            {               
                var response = await _apiService.PromotionService().GetSubscription(refresh);
                
                if (response.Success)
                    AllListSubscription = response.Data;                

                return;
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
            finally
            {              
                // Runs on success, failure and exception alike, which is why the callers do not
                // clear IsBusy themselves.
                IsBusy = false;
                IsUpdateContent = false;
            }           
        }
    }
}
