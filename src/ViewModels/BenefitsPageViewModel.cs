/*
 * Loads the promotions list from the promotion service the first time the page with index 2 is
 * presented and splits it by PartnerCategory into personal, accumulative, partnership and other
 * sections. It also controls which sections, "show more" buttons and the empty-list label are
 * visible. Each section property filters ListPromotions anew on every read and, as a side effect,
 * writes the match count into that section's counter; the IsVisibleMore flags compare that counter
 * with the current count. Category buttons go through OnButtonClicked, which only records the
 * button while FirstLoad is true, and LoadData replays that button once the data has arrived. The
 * ListPromotions setter raises every derived property, so a reload refreshes all sections
 * together.
 */
using ImTools;
using Prism;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CaltaNia.Enum;
using CaltaNia.Extensions;
using CaltaNia.Helpers;
using CaltaNia.Interfaces;
using CaltaNia.Models;
using CaltaNia.Services.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CaltaNia.ViewModels
{
    public class BenefitsPageViewModel : ViewModelBase
    {
        private readonly INavigationService navigationService;
        private readonly IApiService apiService;

        private ObservableCollection<Promotions> listPromotions = new ObservableCollection<Promotions>(); // Коллекция

        /// <summary>
        /// Set once by ShowContent; after that the event filter in the constructor rejects further
        /// presentations, so the automatic load happens only on the first one.
        /// </summary>
        private bool IsLoadContent = false;

        /// <summary>
        /// While true, OnButtonClicked stores the tapped button but changes no visibility; LoadData
        /// clears the flag and then replays the stored button.
        /// </summary>
        public bool FirstLoad { get => firstLoad; set { SetProperty(ref firstLoad, value); } }

        private bool firstLoad = true;

        #region Конструктор
        public BenefitsPageViewModel(IEventAggregator eventAggregator, INavigationService navigationService, IApiService apiService) : base(navigationService, apiService)
        {

            this.navigationService = navigationService;
            this.apiService = apiService;

            // The filter passes only page index 2, and only until IsLoadContent is set. The
            // handler runs on the UI thread, and the false argument means the aggregator keeps
            // only a weak reference to this view model.
            eventAggregator.GetEvent<IContentViewPresenter>().Subscribe(ShowContent, ThreadOption.UIThread, false, (indexpage) => (indexpage == 2) && !IsLoadContent);
        }
        #endregion

        #region Property
        private bool isVisiblePersonalPromotions;
        private bool isVisibleAccumulativePromotions;
        private bool isVisiblePartnershipPromotions;
        private bool isVisibleNotPromotionsLabel;
        private bool isVisibleOtherPromotions;

        // Показать Персональные
        public bool IsVisiblePersonalPromotions { get => isVisiblePersonalPromotions; set => SetProperty(ref isVisiblePersonalPromotions, value); }
        // Показать Накопительные
        public bool IsVisibleAccumulativePromotions { get => isVisibleAccumulativePromotions; set => SetProperty(ref isVisibleAccumulativePromotions, value); }
        // Показать Партнерские
        public bool IsVisiblePartnershipPromotions { get => isVisiblePartnershipPromotions; set => SetProperty(ref isVisiblePartnershipPromotions, value); }
        // Показать надпись об отсутствии акций
        public bool IsVisibleNotPromotionsLabel { get => isVisibleNotPromotionsLabel; set => SetProperty(ref isVisibleNotPromotionsLabel, value); }

        public bool IsVisibleOtherPromotions { get => isVisibleOtherPromotions; set => SetProperty(ref isVisibleOtherPromotions, value); }

        // Показать все персональные акции
        public ObservableCollection<Promotions> PersonalPromotions => GetFilteredPromotions(EnumDescription.GetDescription(PromotionEnum.Personal), ref personalPromotionsCount);

        // Показать все накопительные акции
        public ObservableCollection<Promotions> AccumulativePromotions => GetFilteredPromotions(EnumDescription.GetDescription(PromotionEnum.Accumulative), ref accumulativePromotionsCount);

        // Показать все партнерские акции
        public ObservableCollection<Promotions> PartnershipPromotions => GetFilteredPromotions(EnumDescription.GetDescription(PromotionEnum.PartnerOffers), ref partnershipPromotionsCount);

        // Показать остальные акции
        public ObservableCollection<Promotions> OtherPromotions => GetFilteredPromotions(EnumDescription.GetDescription(PromotionEnum.Default), ref otherPromotionsCount);

        /// <summary>
        /// These counters are written by GetFilteredPromotions whenever a section is read and
        /// compared by GetVisibleState; LoadData resets them to zero before it assigns a new list.
        /// </summary>
        private int personalPromotionsCount = 0;
        private int accumulativePromotionsCount = 0;
        private int partnershipPromotionsCount = 0;
        private int otherPromotionsCount = 0;

        /// <summary>
        /// True while the stored counter differs from the current match count, e.g. 0 stored
        /// against 3 matches before the section is read.
        /// </summary>
        public bool IsVisibleMorePersonalPromotions => GetVisibleState(EnumDescription.GetDescription(PromotionEnum.Personal), personalPromotionsCount);
        public bool IsVisibleMoreAccumulativePromotions => GetVisibleState(EnumDescription.GetDescription(PromotionEnum.Accumulative), accumulativePromotionsCount);
        public bool IsVisibleMorePartnershipPromotions => GetVisibleState(EnumDescription.GetDescription(PromotionEnum.PartnerOffers), partnershipPromotionsCount);
        public bool IsVisibleMoreOtherPromotions => GetVisibleState(EnumDescription.GetDescription(PromotionEnum.Default), otherPromotionsCount);

        /// <summary>
        /// Коллекция акций
        /// </summary>
        public ObservableCollection<Promotions> ListPromotions
        {
            get { return listPromotions; }
            set
            {
                SetProperty(ref listPromotions, value);
                // Runs even when SetProperty finds the same instance, so assigning an unchanged
                // list still makes bindings re-read every section and flag.
                RaiseAll();
            }
        }
        #endregion

        #region Command

        private DelegateCommand refreshViewCommand;
        /// <summary>
        /// Holds the last tab the user tapped, stored even while data is loading so that LoadData
        /// can apply it afterwards.
        /// </summary>
        private Button CurrentButton;

        public DelegateCommand RefreshViewCommand => refreshViewCommand ?? (refreshViewCommand = new DelegateCommand(OnRefreshViewCommand));

        /// <summary>
        /// A new command is built on every read. All four share OnLoadMore and are told apart only
        /// by the command parameter.
        /// </summary>
        public DelegateCommand<object> LoadMorePersonalPromotions => new DelegateCommand<object>(OnLoadMore);

        public DelegateCommand<object> LoadMoreAccumulativePromotions => new DelegateCommand<object>(OnLoadMore);

        public DelegateCommand<object> LoadMorePartnershipPromotions => new DelegateCommand<object>(OnLoadMore);
        public DelegateCommand<object> LoadMoreOtherPromotions => new DelegateCommand<object>(OnLoadMore);

        //Категории
        public DelegateCommand<object> ButtonCommand => buttonCommand ?? (buttonCommand = new DelegateCommand<object>(OnButtonClicked));

        private DelegateCommand<object> buttonCommand;

        // Открыть в браузере
        public DelegateCommand<object> OpenWebSiteCommand => openWebSite ?? (openWebSite = new DelegateCommand<object>(OnOpenWebSiteCommand));

        private DelegateCommand<object> openWebSite;
        #endregion

        #region -- Private helpers --

        /// <summary>
        /// Holds the button currently shown as selected, meaning its parent holds the underline and
        /// its text is blue; the next click undoes both.
        /// </summary>
        private Button historyButton;

        private void RaiseAll()
        {
            RaisePropertyChanged(nameof(PersonalPromotions));
            RaisePropertyChanged(nameof(AccumulativePromotions));
            RaisePropertyChanged(nameof(PartnershipPromotions));
            RaisePropertyChanged(nameof(OtherPromotions));
            // Section getters update the counters that these flags compare against, so the
            // sections are raised before the flags.
            RaisePropertyChanged(nameof(IsVisibleMorePersonalPromotions));
            RaisePropertyChanged(nameof(IsVisibleMoreAccumulativePromotions));
            RaisePropertyChanged(nameof(IsVisibleMorePartnershipPromotions));
            RaisePropertyChanged(nameof(IsVisibleMoreOtherPromotions));
            RaisePropertyChanged(nameof(IsVisibleNotPromotionsLabel));
        }

        private void OnRefreshViewCommand()
        {
            // Setting FirstLoad means taps made during the refresh are only recorded. The true
            // argument is passed on to the service as its refresh flag, and the task is not
            // awaited.
            FirstLoad = true;
            LoadData(true);
        }

        private void OnButtonClicked(object obj)
        {
            try
            {
                var currentButton = obj as Button;
                // Stored before the FirstLoad check so that a tap made while loading is replayed
                // by LoadData.
                CurrentButton = currentButton;
                if (FirstLoad)
                    return;
                // A non-Button argument leaves currentButton null, so this throws and the catch
                // records it. An AutomationId that matches no case changes no visibility but still
                // moves the underline.
                switch (currentButton.AutomationId)
                {
                    case "All":
                        // A null section means no matches, so each section shows only if it has
                        // promotions. For example, a list holding only two uncategorised items
                        // shows just the other section. The label appears only when all four
                        // sections are null.
                        IsVisiblePersonalPromotions = PersonalPromotions != null;
                        IsVisibleAccumulativePromotions = AccumulativePromotions != null;
                        IsVisiblePartnershipPromotions = PartnershipPromotions != null;
                        IsVisibleOtherPromotions = OtherPromotions != null;
                        if (!IsVisibleAccumulativePromotions && !IsVisiblePersonalPromotions && !IsVisiblePartnershipPromotions)
                            IsVisibleNotPromotionsLabel = !IsVisibleOtherPromotions;
                        else IsVisibleNotPromotionsLabel = false;
                        break;
                    case "PersonalPromotions":
                        IsVisiblePersonalPromotions = true;
                        // Picking one category hides the other three sections and the empty label,
                        // even if the chosen section is itself null.
                        IsVisiblePartnershipPromotions = IsVisibleAccumulativePromotions = IsVisibleOtherPromotions = IsVisibleNotPromotionsLabel = false;
                        break;
                    case "AccumulativePromotions":
                        IsVisibleAccumulativePromotions = true;
                        IsVisiblePartnershipPromotions = IsVisiblePersonalPromotions = IsVisibleOtherPromotions = IsVisibleNotPromotionsLabel = false;
                        break;
                    case "PartnershipPromotions":
                        IsVisiblePartnershipPromotions = true;
                        IsVisibleAccumulativePromotions = IsVisibleOtherPromotions = IsVisibleNotPromotionsLabel = IsVisiblePersonalPromotions = false;
                        break;
                    case "OtherPromotions":
                        IsVisibleOtherPromotions = true;
                        IsVisibleAccumulativePromotions = IsVisiblePartnershipPromotions = IsVisibleNotPromotionsLabel = IsVisiblePersonalPromotions = false;
                        break;
                }
                RaiseAll();

                var lineAnimation = new BoxView
                {
                    Margin = new Thickness(5, 0),
                    AutomationId = "Line",
                    HeightRequest = 1.5,
                    BackgroundColor = (Color)Application.Current.Resources["Green"]
                };

                // Removes the underline added on the previous tap and restores that button's gray
                // text; on the first tap there is nothing to undo.
                if (historyButton != null)
                {
                    (historyButton.Parent as StackLayout).Children.Remove((historyButton.Parent as StackLayout).Children.FindFirst(q => q.AutomationId == "Line"));
                    historyButton.TextColor = (Color)Application.Current.Resources["Gray-Black"];
                }

                // Assumes the button sits in a StackLayout whose grandparent is a ScrollView; any
                // other layout tree throws, and the exception is recorded.
                var layout = currentButton.Parent as StackLayout;
                var scrollView = layout.Parent.Parent as ScrollView;

                // Index 0 places the underline ahead of the button's other children.
                layout.Children.Insert(0, lineAnimation);
                // Not awaited, so the colour change and bookkeeping below run while the scroll
                // animates.
                scrollView.ScrollToAsync(currentButton, ScrollToPosition.Center, true);

                currentButton.TextColor = (Color)Application.Current.Resources["Blue"];
                historyButton = currentButton;
            }
            catch (Exception exception)
            {
                exception.RecordException();
            }
        }

        private void OnLoadMore(object obj)
        {
            try
            {
                // The parameter is a section property name, for example PersonalPromotions, so
                // this line re-raises that section.
                RaisePropertyChanged($"{obj}");

                // A null parameter throws here and is recorded; a name that matches no case leaves
                // every counter unchanged.
                switch (obj.ToString())
                {
                    case "PersonalPromotions":
                        // The returned collection is discarded; the call serves only to set the
                        // counter to the current match count.
                        GetFilteredPromotions(EnumDescription.GetDescription(PromotionEnum.Personal), ref personalPromotionsCount);
                        break;
                    case "AccumulativePromotions":
                        GetFilteredPromotions(EnumDescription.GetDescription(PromotionEnum.Accumulative), ref accumulativePromotionsCount);
                        break;
                    case "PartnershipPromotions":
                        GetFilteredPromotions(EnumDescription.GetDescription(PromotionEnum.PartnerOffers), ref partnershipPromotionsCount);
                        break;
                    case "OtherPromotions":
                        GetFilteredPromotions(EnumDescription.GetDescription(PromotionEnum.Default), ref otherPromotionsCount);
                        break;
                }

                // The counter and the match count are now equal, for example 3 against 3, so the
                // re-read flag is false and the button hides.
                RaisePropertyChanged($"IsVisibleMore{obj}");
            }
            catch (Exception e)
            {
                e.RecordException();
            }
        }
        #endregion

        #region Загрузка данных
        private void ShowContent(int obj)
        {
            // Sets FirstLoad so that taps made before the data arrives are only recorded, then
            // starts LoadData without awaiting it.
            FirstLoad = true;
            IsLoadContent = true;
            LoadData();
        }
        #endregion

        #region Метод загрузки
        public async Task LoadData(bool refresh = false)
        {
            try
            {
                // The label is hidden during loading and is set again only by OnButtonClicked.
                IsVisibleNotPromotionsLabel = false;
                ApiResponse<ObservableCollection<Promotions>> response = await apiService.PromotionService().GetPromotionsList(refresh);
                if (response.Success)
                {
                    // Promotions without a category are given the Default description, so they
                    // fall into the other section instead of matching no section at all.
                    if (response.Data != null)
                        response.Data.ForEach(q => q.PartnerCategory = q.PartnerCategory != null ? q.PartnerCategory : EnumDescription.GetDescription(PromotionEnum.Default));
                    // Counters reset before the list is set, so the sections and "show more" flags
                    // that its setter raises are read against the new list.
                    personalPromotionsCount = accumulativePromotionsCount = partnershipPromotionsCount = otherPromotionsCount = 0;
                    // A successful response with null data sets the list to null, which makes
                    // every section null; a failed response leaves the old list in place.
                    ListPromotions = response.Data;
                }
            }
            catch (Exception e)
            {
                e.RecordException();
            }

            // Runs after success, failure or a caught exception alike, so a tab chosen during
            // loading is applied and IsBusy is cleared in every case.
            if (FirstLoad)
            {
                FirstLoad = false;
                if (CurrentButton != null)
                    OnButtonClicked(CurrentButton);
            }
            IsBusy = false;
        }

        #endregion

        #region Получение отфилтрованных данных
        /// <summary>
        /// counter is passed by ref so the caller's field receives the match count, and null rather
        /// than an empty collection signals "no items" to OnButtonClicked. For example, three
        /// promotions with this category set counter to 3 and return a collection of three. A null
        /// list returns null and leaves counter as it was.
        /// </summary>
        public ObservableCollection<Promotions> GetFilteredPromotions(string type, ref int counter)
        {
            try
            {
                if (ListPromotions != null)
                {
                    var filteredPromotions =
                        ListPromotions.Where(q => q.PartnerCategory== type);
                    counter = filteredPromotions.Count();
                    return filteredPromotions.Count() > 0 ? new ObservableCollection<Promotions>(filteredPromotions) : null;
                }
                else return null;
            }
            catch (Exception e)
            {
                e.RecordException();
                return null;
            }
        }
        #endregion

        #region Получение состояния кнопки ПОКАЗАТЬ ЕЩЕ
        /// <summary>
        /// A null list counts as zero matches, so the result is then true only when counter is
        /// non-zero; an exception yields false.
        /// </summary>
        public bool GetVisibleState(string type, int counter)
        {
            try
            {
                var filteredPromotions = new ObservableCollection<Promotions>();
                if (ListPromotions != null)
                    filteredPromotions = new ObservableCollection<Promotions>(ListPromotions.Where(q => q.PartnerCategory== type));
                if (filteredPromotions.Count() != counter)
                    return true;
                else return false;
            }
            catch (Exception e)
            {
                e.RecordException();
                return false;
            }
        }
        #endregion

        #region Метод открытия сайта
        private async void OnOpenWebSiteCommand(object webSite)
        {
            // A null parameter is ignored. Otherwise its text is parsed as an absolute URI, and a
            // malformed one throws and is recorded.
            if (webSite == null) return;
            try
            {
                await Browser.OpenAsync(new Uri($"{webSite}"));
            }
            catch (Exception exception)
            {
                exception.RecordException();
            }
        }

        #endregion
    }
}
