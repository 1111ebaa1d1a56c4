/*
 * Drives the app's tabbed main page. ShowTabCommand sets SelectedTab from any non-negative index
 * and publishes that index through an IContentViewPresenter event. Selecting tab 7 sets screen
 * brightness to full and remembers the earlier level, which is restored when another tab is
 * chosen. While tab 7 is shown, a brightness event re-applies full brightness. GetNotification
 * acts on cached push payload data; it runs on Initialize and on every true 'InvokePush' message
 * from App.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CaltaNia.Interfaces;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using Prism.Services.Dialogs;
using System.Net.Http;
using Xamarin.Essentials;
using Newtonsoft.Json;
using CaltaNia.Helpers;
using Prism.Events;
using Prism.Navigation;
using Prism.Commands;
using CaltaNia.Extensions;
using CaltaNia.Services.Interfaces;
using CaltaNia.Models;
using CaltaNia.Views;
using MonkeyCache.FileStore;

namespace CaltaNia.ViewModels
{
    public class TabbedViewModel : ViewModelBase
    {
        private readonly IDevice device;
        private readonly IDialogService dialogService;
        private readonly IApiService apiService;
        private readonly IBrightnessService brightnessService;
        /// <summary>
        /// Brightness level from before tab 7 raised it to 1. It is null until then and is saved
        /// only when the level was not already 1. Example: at 0.4 it becomes 0.4; at 1 the earlier
        /// saved value stays.
        /// </summary>
        private float? prevBrightness = null;

        private int selectedTab;
        public int SelectedTab
        {
            get => selectedTab;

            set
            {
                SetProperty(ref selectedTab, value);

                // Яркость на 100% при открытии вкладки с карточкой в кошельке, в противном случае возвращаем прежнюю яркость
                if (value == 7)
                {
                    var curBr = brightnessService.GetBrightness();

                    if (curBr != 1)
                    {
                        prevBrightness = curBr;
                    }

                    brightnessService.SetBrightness(1);
                }
                else
                {
                    // prevBrightness is not cleared after restoring, so each later non-7 selection
                    // restores the same saved level again.
                    if (prevBrightness.HasValue)
                    {
                        brightnessService.SetBrightness(prevBrightness.Value);
                    }
                }
            }
        }

        DelegateCommand<object> showTabCommand;
        public DelegateCommand<object> ShowTabCommand => showTabCommand ?? (showTabCommand =
            new DelegateCommand<object>(ExecuteShowTabCommand));

        private IEventAggregator eventAggregator;
        private INavigationService navigationService;
        public TabbedViewModel(
            IEnvironment environment,
            IDevice device,
            IDialogService dialogService,
            IEventAggregator eventAggregator,
            INavigationService navigationService,
            IApiService apiService,
            IBrightnessService brightnessService) : base(navigationService, apiService)
        {
            this.device = device;
            this.apiService = apiService;
            this.brightnessService = brightnessService;

            this.dialogService = dialogService;

            this.eventAggregator = eventAggregator;
            this.navigationService = navigationService;

            environment.SetStatusBarColor(Color.White, true);

            // The handler is tied to the current App instance as sender, and a false argument is
            // ignored.
            MessagingCenter.Subscribe<App, Boolean>(Application.Current as App, "InvokePush", (sender, arg) =>
            {
                if (arg)
                {
                    GetNotification();
                }
            });

            // Every IBrightnessEvent publish calls SetMaxBrightness, which acts only while tab 7
            // is selected.
            eventAggregator.GetEvent<IBrightnessEvent>().Subscribe(SetMaxBrightness);
        }

        public override async void Initialize(INavigationParameters parameters)
        {
            GetNotification();
        }

        public async void GetNotification()
        {
            // Returns at once while another run is in progress. IsBusy is reset in finally, so a
            // failed run does not block later ones.
            if (IsBusy) return;
            try
            {
                IsBusy = true;

                // Payload cached by Barrel under 'PayloadData'. When nothing is cached, the method
                // ends without showing anything.
                var payloadData = Barrel.Current.Get<PayloadData>("PayloadData");
                if (payloadData != null)
                {
                    if (!payloadData.RevokeToken.IsNullOrEmptyOrWhiteSpace())
                    {
                        // Each dialog waits 2 seconds and is then shown only if no modal page
                        // already hosts the same view, so repeated pushes do not stack copies.
                        await Task.Delay(2000);
                        // A dialog's modal page has an AbsoluteLayout first child whose second
                        // child is a ContentView; any other modal page is skipped by the check.
                        if (!Prism.PrismApplicationBase.Current.MainPage.Navigation.ModalStack.Any(q => ((q.InternalChildren[0] as AbsoluteLayout)?.Children[1] as ContentView)?.Content is PushCloseSessionView))
                        {
                            dialogService.ShowDialog("PushCloseSessionView");
                        }
                    }

                    // The image dialog also needs Settings.IsImageSOpen to be true.
                    if (!payloadData.Image.IsNullOrEmptyOrWhiteSpace() && CaltaNia.Helpers.Settings.IsImageSOpen)
                    {
                        await Task.Delay(2000);
                        if (!Prism.PrismApplicationBase.Current.MainPage.Navigation.ModalStack.Any(q => ((q.InternalChildren[0] as AbsoluteLayout)?.Children[1] as ContentView)?.Content is PushImageView))
                        {
                            dialogService.ShowDialog("PushImageView");
                        }
                    }

                    // A link is opened only when the payload has no image and the text is a
                    // well-formed URI. Launcher.OpenAsync is not awaited.
                    if (!payloadData.OpenUrl.IsNullOrEmptyOrWhiteSpace()
                        && payloadData.Image.IsNullOrEmptyOrWhiteSpace()
                        && Uri.IsWellFormedUriString(payloadData.OpenUrl, UriKind.RelativeOrAbsolute))
                    {
                        Launcher.OpenAsync(new Uri(payloadData.OpenUrl));
                        // The link is cleared and the payload re-cached for one day, so later runs
                        // keep the other fields but do not open the same link again.
                        payloadData.OpenUrl = null;

                        Barrel.Current.Add<PayloadData>("PayloadData", payloadData, TimeSpan.FromDays(1));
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

        /// <summary>
        /// The event argument is ignored; only the currently selected tab decides whether
        /// brightness changes.
        /// </summary>
        public void SetMaxBrightness(int outResult)
        {
            try
            {
                if (SelectedTab == 7)
                {
                    // меняю яркость, если пользователь зашел в карту
                    // чтобы яркость влияла на отображении карты
                    // если чуть не изменить яркость, то карта не реагирует
                    // с 0,99 на  1 ставить подряд, чтобы в Замере Светла не появлялся на 1 секунду

                    brightnessService.SetBrightness(0.99F);
                    brightnessService.SetBrightness(1);
                }
            }
            catch (Exception e)
            {
                e.RecordException();
            }
        }
        /// <summary>
        /// The parameter is converted with Convert.ToInt32, so null becomes 0 and text that does
        /// not parse throws and is recorded. Negative values are ignored. Example: "3" sets
        /// SelectedTab to 3 and publishes 3.
        /// </summary>
        private void ExecuteShowTabCommand(object tabIndex)
        {
            try
            {
                if (Convert.ToInt32(tabIndex) >= 0)
                {
                    SelectedTab = Convert.ToInt32(tabIndex);
                    eventAggregator.GetEvent<IContentViewPresenter>().Publish(Convert.ToInt32(tabIndex));
                }
            }
            catch (Exception e)
            {
                e.RecordException();
            }
        }
    }
}
