/*
 * Drives an onboarding carousel. Initialize loads start content from the promotion service into
 * the collection the carousel binds to, and commands from the view advance, skip or veto card
 * changes. Next scrolls to the card after VisibleCardIndex; on the last card it falls through to
 * the skip path. That path navigates to the login page, or to the loading page when already
 * authenticated, and retries the login page if that navigation fails. Each handler records
 * exceptions instead of letting them escape.
 */
using System;
using Prism.Commands;
using Prism.Navigation;
using CaltaNia.Models;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using CaltaNia.Interfaces;
using System.Threading.Tasks;
using CaltaNia.Extensions;
using CaltaNia.Events;
using CaltaNia.Services.Interfaces;
using CaltaNia.Helpers;

namespace CaltaNia.ViewModels
{
    public class OnBoardingPageViewModel : ViewModelBase
    {
        private readonly IApiService apiService;
        private readonly IEnvironment environment;
        private readonly IToast toast;
        private int visibleCardIndex;
        /// <summary>
        /// Index of the card after the visible one; with VisibleCardIndex 0 it is 1, the target
        /// Next scrolls to.
        /// </summary>
        private int ScrollToIndex => 1 + VisibleCardIndex;
        public int VisibleCardIndex
        {
            get => visibleCardIndex;
            set => SetProperty(ref visibleCardIndex, value);
        }

        /// <summary>
        /// Static, so the loaded list is shared by every instance of this view model.
        /// OnNextButtonCommand reads this field directly to find the last card.
        /// </summary>
        private static ObservableCollection<StartContent> _list = new ObservableCollection<StartContent>();

        public ObservableCollection<StartContent> SizeListFromIndicatorView
        {
            get => _list;
            set => SetProperty(ref _list, value);
        }
        public OnBoardingPageViewModel(INavigationService navigationService, IEnvironment environment, IToast toast, IApiService apiService) : base(
            navigationService, apiService)
        {
            this.apiService = apiService;
            this.environment = environment;
            this.toast = toast;
            this.navigationService = navigationService;
        }

        private DelegateCommand checkRootCommand;

        public DelegateCommand CheckRootCommand
        {
            // Created on first read and then reused, so bindings get the same command each time.
            get => checkRootCommand ?? (checkRootCommand = new DelegateCommand(OnCheckRootCommand));
        }

        private async void OnCheckRootCommand()
        {
            try
            {
                // A true result ends the handler so the onboarding screen event is not reported.
                var checkRoot = await RootHelper.CheckRoot(environment, toast);
                if (checkRoot)
                    return;
                YandexMetrica.ReportEvent("screen_onboarding");
            }
            catch (System.Exception ex)
            {
                ex.RecordException();
            }
        }

        private DelegateCommand<object> getIndexVisibleViewCommand;
        public DelegateCommand<object> GetIndexVisibleViewCommand
        {
            get => getIndexVisibleViewCommand ?? (getIndexVisibleViewCommand = new DelegateCommand<object>(ExecuteGetIndexVisibleViewCommand));
        }

        private DelegateCommand<object> nextButtonCommand;

        public DelegateCommand<object> NextButtonCommand
        {
            get => nextButtonCommand ?? (nextButtonCommand = new DelegateCommand<object>(OnNextButtonCommand));
        }
        private DelegateCommand skipButtonCommand;

        public DelegateCommand SkipButtonCommand
        {
            get => skipButtonCommand ?? (skipButtonCommand = new DelegateCommand(OnSkipButtonCommand));
        }


        public override async void Initialize(INavigationParameters parameters)
        {
            // Started without awaiting; LoadContent's own catch records its failures.
            LoadContent();
        }

        private async Task LoadContent()
        {
            try
            {
                var response = await apiService.PromotionService().GetStartContent(false);
                if (response.Success)
                {
                    SizeListFromIndicatorView = response.Data;
                }
                // Raised even when the response failed, so bindings re-read whatever list is
                // current.
                RaisePropertyChanged("SizeListFromIndicatorView");
            }
            catch (System.Exception ex)
            {
                ex.RecordException();
            }
        }

        INavigationService navigationService;

        private async void OnSkipButtonCommand()
        {
            try
            {
                var nextPage = "/LoginPage";
                // Authenticated users go to the loading page; others keep the login route.
                if (Settings.IsAuth)
                {
                    nextPage = "/LoadingPage";
                }
                var result = await navigationService.NavigateAsync(nextPage);
                YandexMetrica.ReportEvent("event_finished_onboarding");
                if (!result.Success)
                {
                    // Falls back to the login page when the chosen navigation reports failure.
                    navigationService.NavigateAsync("/LoginPage");
                }
            }
            catch (System.Exception ex)
            {
                ex.RecordException();
            }
        }

        private void OnNextButtonCommand(object obj)
        {
            try
            {
                // On the last card, e.g. index 2 of 3 cards, Next acts like Skip and finishes
                // onboarding instead of scrolling.
                if (VisibleCardIndex == _list.Count - 1)
                {
                    OnSkipButtonCommand();
                    return;
                }

                (obj as CarouselView).ScrollTo(ScrollToIndex, -1, ScrollToPosition.MakeVisible, true);
            }
            catch (System.Exception ex)
            {
                ex.RecordException();
            }
        }

        private void ExecuteGetIndexVisibleViewCommand(object currentView)
        {
            try
            {
                // Cast from object: a null argument yields null and returns, while another type
                // throws into the catch.
                VisibleCardIndexChangingEventArgs args = (VisibleCardIndexChangingEventArgs)currentView;
                if (args == null)
                {
                    return;
                }

                if (args.NewCard == null)
                {
                    // Cancelling when there is no new card keeps the carousel on its current card.
                    args.Cancel = true;
                }
            }
            catch (System.Exception ex)
            {
                ex.RecordException();
            }
        }
    }
}
