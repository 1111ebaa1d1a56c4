/*
 * Sets up and launches the Prism application: it registers services, pages and dialogs in the
 * DryIoc container, then chooses a start page. The choice depends on version tracking and stored
 * settings. The Firebase analytics and crash reporting services are resolved lazily from the
 * container and cached in static fields. When the app resumes from the background, it publishes a
 * brightness event through the event aggregator, and any failure there is recorded rather than
 * thrown.
 */
namespace CaltaNia {
    using System;
    using System.ComponentModel;
    using System.Reflection;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Prism;
    using Prism.Ioc;
    using Prism.DryIoc;
    using Prism.Events;
    using Xamarin.Forms.Svg;
    using CaltaNia.Views;
    using CaltaNia.Views.HelperView;
    using CaltaNia.ViewModels;
    using CaltaNia.Helpers;
    using CaltaNia.Services;
    using CaltaNia.Services.Interfaces;
    using MonkeyCache.FileStore;
    using CaltaNia.Interfaces;
    using CaltaNia.Extensions;
    using YandexMetricaPCL;
    using System.CodeDom.Compiler;

    public partial class App : PrismApplication {
        
        public const string AppNameForBarrel = "CaltaNia";

        private static IFirebaseAnalytics _firebaseAnalytics;
        private static IFirebaseCrashlytics _firebaseCrashlytics;

        public static IFirebaseAnalytics FirebaseAnalytics
        {
            get {
                // Resolves the service from the container on first access and reuses it after
                // that; if the container returns null, the next access tries again.
                if (_firebaseAnalytics == null)
                    _firebaseAnalytics = Current.Container.Resolve<IFirebaseAnalytics>();
                return _firebaseAnalytics;
            }
        }

        public static IFirebaseCrashlytics FirebaseCrashlytics
        {
            get {
                if (_firebaseCrashlytics == null)
                    _firebaseCrashlytics = Current.Container.Resolve<IFirebaseCrashlytics>();
                return _firebaseCrashlytics;
            }
        }

        public App(IPlatformInitializer initializer) : base(initializer)
        {
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Register gives transient lifetime, so each resolve creates a new instance.
            containerRegistry.Register<IApiOptions, ApiOptions>();
            containerRegistry.Register<IRestQuery, RestService>();
            containerRegistry.Register<IApiService, ApiService>();

            // Each page is registered under its class name, which is the segment used in
            // navigation URIs such as "/OnBoardingPage" below.
            containerRegistry.RegisterForNavigation<OnBoardingPage>();
            containerRegistry.RegisterForNavigation<LoginPage>();
            containerRegistry.RegisterForNavigation<AccountPage>();
            // The view sits in Views.HelperView, outside the naming rule, so its view model is named.
            containerRegistry.RegisterForNavigation<LoadingPage, LoadingPageViewModel>();
            containerRegistry.RegisterForNavigation<Tabbed>();
            containerRegistry.RegisterForNavigation<SearchGasStationPage>();
            containerRegistry.RegisterForNavigation<FilterGasStationPage>();
            containerRegistry.RegisterForNavigation<DetailGasStation>();
            containerRegistry.RegisterForNavigation<SeasonTicketDetailPage>();
            containerRegistry.RegisterForNavigation<SeasonTicketDescriptionPage>();
            containerRegistry.RegisterForNavigation<ListItemForProductsSeasonTicketPage>();
            containerRegistry.RegisterForNavigation<ListItemForGasStationSeasonTicketPage>();
            containerRegistry.RegisterForNavigation<HistoryTransaction>();
            containerRegistry.RegisterForNavigation<ViewToPage>();
            containerRegistry.RegisterForNavigation<BenefitsDetailPage>();

            containerRegistry.RegisterForNavigation<GaragePage>();
            containerRegistry.RegisterForNavigation<CreateTransportPage>();
            containerRegistry.RegisterForNavigation<ContactInformationPage>();
            containerRegistry.RegisterForNavigation<ManagingPaymentPage>();
            containerRegistry.RegisterForNavigation<LoadDataPage>();
            containerRegistry.RegisterForNavigation<TestPage>();

            // Dialogs are registered for the dialog service rather than for page navigation.
            containerRegistry.RegisterDialog<PushCloseSessionView>();
            containerRegistry.RegisterDialog<PushImageView>();
            containerRegistry.RegisterDialog<OpenFullScreenImage>();
            containerRegistry.RegisterDialog<TransferBonusesPage>();
            containerRegistry.RegisterDialog<SelectBuyTypeView>();
            containerRegistry.RegisterDialog<BuyTicketPage>();
            containerRegistry.RegisterDialog<BuyTicketMoneyPage>();
        }

        protected override void OnInitialized() {
            // This must run before the Resources["Gray-White"] lookup below, because the indexer
            // throws when the key has not been loaded yet.
            this.InitializeComponent();
            
            // Track must be called before IsFirstLaunchForCurrentVersion is read further down, or
            // that flag is not available.
            Xamarin.Essentials.VersionTracking.Track();

            // Init Barrel
            Barrel.ApplicationId = App.AppNameForBarrel;

            // These flags must be set before any of the experimental controls are created.
            Device.SetFlags(new[] {
                "Shapes_Experimental", "CarouselView_Experimental", "IndicatorView_Experimental","Expander_Experimental"
            });

            global::Xamarin.Forms.Svg.SvgImageSource.RegisterAssembly(null);

            // The null-conditional call skips the status bar colour when no platform
            // implementation of IEnvironment is registered.
            DependencyService.Get<IEnvironment>()?.SetStatusBarColor((Color)Resources["Gray-White"], true);

            // Onboarding shows only when both checks pass. For example, with a stored version of
            // "1.0" and a constant of "1.1" on a first launch, onboarding shows and the stored
            // version becomes "1.1". On later launches the first check fails, so startup goes to
            // login or loading.
            if (Xamarin.Essentials.VersionTracking.IsFirstLaunchForCurrentVersion
                && Helpers.Settings.AppVersion != Helpers.Constants.AppVersion)
            {
                Helpers.Settings.AppVersion = Helpers.Constants.AppVersion;
                NavigationService.NavigateAsync("/OnBoardingPage");
            }
            else {
                string page = "/LoginPage";

                // An authenticated user goes to LoadingPage, and everyone else goes to LoginPage.
                if (Helpers.Settings.IsAuth) 
                    page = "/LoadingPage";

                // The code blocks on the navigation result, and if that navigation did not succeed
                // it falls back to LoginPage.
                if (!NavigationService.NavigateAsync(page).Result.Success) {
                    NavigationService.NavigateAsync("/LoginPage");
                }
                    
            }
        }

        // aplikáció a háttérből van aktívvá téve (elhomályosítjuk)
        protected override void OnResume() {
            base.OnResume();
            // Any exception from resolving or publishing is recorded and swallowed, so resume
            // itself never throws.
            try {
                var ea = Container.Resolve<IEventAggregator>();
                ea?.GetEvent<IBrightnessEvent>().Publish(-7);
            }
            catch (Exception e) {
                e.RecordException();
            }
        }

        /// <summary>
        /// Each read builds a new config object, with collection, crash reporting, location
        /// tracking, logs and statistics turned on, and the first activation not treated as an
        /// update.
        /// </summary>
        public static YandexMetricaConfig MetricaConfig {
            get =>
                    new YandexMetricaConfig("<YANDEX_METRICA_API_KEY>"){
                        InstalledAppCollecting = true,
                        CrashReporting = true,
                        LocationTracking = true,
                        Logs = true,
                        StatisticsSending = true,
                        HandleFirstActivationAsUpdate = false
                    };
        }
    }
}
