/*
 * Routes the app at startup. Initialize switches on Crashlytics reporting and tags Crashlytics and
 * Analytics with the device identifier. It then picks the next route. When the device is online,
 * the route depends on a chain of client and device-info saves. When offline, it depends on the
 * stored auth flag. Navigation to the chosen route starts and the keyboard is hidden, even after
 * an exception. CheckRootCommand separately runs a root check.
 */
using YandexMetricaPCL;
using System;
using Prism.Commands;
using Prism.Navigation;
using CaltaNia.Extensions;
using CaltaNia.Helpers;
using CaltaNia.Interfaces;
using CaltaNia.Models;
using CaltaNia.Services.Interfaces;
using CaltaNia.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace CaltaNia.ViewModels
{
    public class LoadingPageViewModel : ViewModelBase
    {
        private readonly IDevice device;
        private readonly IToast toast;
        private readonly IEnvironment environment;
        public int ClicksCount = 1;

        public LoadingPageViewModel(INavigationService navigationService,
                                    IEnvironment environment,
                                    IDevice device,
                                    IToast toast,
                                    IApiService apiService) : base(navigationService, apiService)
        {
            this.device = device;
            this.toast = toast;
            this.environment = environment;
        }

        DelegateCommand checkRootCommand;
        public DelegateCommand CheckRootCommand => checkRootCommand ?? (checkRootCommand = new DelegateCommand(OnCheckRootCommand));

        /// <summary>
        /// Runs RootHelper.CheckRoot with the environment and toast services. The result only ends
        /// the method early, and exceptions are recorded so they stay inside this async void
        /// handler.
        /// </summary>
        private async void OnCheckRootCommand()
        {
            try
            {
                var isRooted = await RootHelper.CheckRoot(environment, toast);
                if (isRooted)
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
        }

        public override async void Initialize(INavigationParameters parameters)
        {
            // Default route. It stays /LoginPage unless a later step replaces it, including when
            // an exception ends the try block early.
            var navigationRow = "/LoginPage";
            try
            {
                // Each Firebase call is skipped when the matching App instance is null.
                App.FirebaseCrashlytics?.HandleUncaughtException(true);
                App.FirebaseCrashlytics?.SetCrashlyticsCollectionEnabled(true);
                App.FirebaseCrashlytics?.SendUnsentReports();

                string devId = device.GetIdentifier();

                App.FirebaseAnalytics?.LogEvent("Initialize App LoadingPage");
                App.FirebaseCrashlytics?.SetLaunchSettings(devId);
                App.FirebaseAnalytics?.SetLaunchSettings(devId);

                // Sent with the device info. It is 'password' when the navigation parameters
                // contain a 'password' key, otherwise 'token'.
                var loginMethod = "token";
                if (parameters.ContainsKey("password"))
                {
                    loginMethod = "password";
                }

                // Проверяем подключение к server
                // Боремся с ошибками приложения
                // При попытке сделать вход при выключены server
                if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    // An empty ClientInfo is sent first. The route becomes /Tabbed only if this
                    // call and the device-info save both succeed. Any other outcome, Unauthorized
                    // or not, leaves /LoginPage.
                    var data = await ApiService.ClientService().SaveClientInfo(new ClientInfo());

                    if (data.Success)
                    {
                        var restResult = await ApiService.LogService().SaveDeviceInfo(Settings.GetDeviceInfo(Settings.Login, Settings.UserId, device.GetIdentifier(), loginMethod));
                        if (restResult.Success)
                        {
                            // The result of this second client save is not checked; the route
                            // switches to /Tabbed regardless.
                            await ApiService.ClientService().SaveClientInfo(new ClientInfo { PushDeviceId = (Settings.PushUserId), DeviceOS = Xamarin.Forms.Device.RuntimePlatform });
                            navigationRow = "/Tabbed";
                        }
                    }
                    else
                    {
                        if (data.Code == System.Net.HttpStatusCode.Unauthorized)
                        {
                            navigationRow = "/LoginPage";
                        }
                    }
                }
                else
                {
                    // Offline, only the stored IsAuth flag picks the route, and the server is not
                    // contacted.
                    if (Settings.IsAuth)
                    {
                        navigationRow = "/Tabbed";
                    }
                    else
                    {
                        navigationRow = "/LoginPage";
                    }
                }
            }
            catch (Exception e)
            {
                e.RecordException();
            }

            // NavigateAsync is not awaited, so HideKeyboard runs as soon as navigation starts, not
            // after it completes.
            NavigationService.NavigateAsync(navigationRow);
            environment.HideKeyboard();
        }

        public class tt : IYandexMetricaUserProfileUpdate
        {
            public object Native { get; }
        }
    }
}
