// Stand-in for the phone's platform project: the app's platform interfaces, doing what the phone would and printing it.
using System;
using CaltaNia.Interfaces;
using Prism;
using Prism.Ioc;
using Xamarin.Forms;

namespace CaltaNia.Phone
{
    sealed class PlatformInitializer : IPlatformInitializer
    {
        readonly Screen screen;

        public PlatformInitializer(Screen screen) => this.screen = screen;

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            var environment = new PhoneEnvironment(screen);
            DependencyService.RegisterSingleton<IEnvironment>(environment);
            containerRegistry.RegisterInstance<IEnvironment>(environment);
            containerRegistry.RegisterInstance<IToast>(new PhoneToast(screen));
            containerRegistry.RegisterInstance<IDevice>(new PhoneDevice());
            containerRegistry.RegisterInstance<IBrightnessService>(new PhoneBrightness());
            containerRegistry.RegisterInstance<IFirebaseAnalytics>(new PhoneAnalytics());
            containerRegistry.RegisterInstance<IFirebaseCrashlytics>(new PhoneCrashlytics());
            containerRegistry.RegisterInstance<IPayAuthorizer>(new PhonePayAuthorizer());
        }
    }

    sealed class PhoneEnvironment : IEnvironment
    {
        readonly Screen screen;

        public PhoneEnvironment(Screen screen) => this.screen = screen;

        public void SetStatusBarColor(Color color, bool darkStatusBarTint) { }

        public void HideKeyboard() { }

        public void CloseApplication()
        {
            Console.WriteLine("[phone] the app closed itself");
            screen.Closed = true;
        }
    }

    sealed class PhoneToast : IToast
    {
        readonly Screen screen;

        public PhoneToast(Screen screen) => this.screen = screen;

        public void ShowToast(string message) => screen.Toast(message);
    }

    sealed class PhoneDevice : IDevice
    {
        public string GetIdentifier() => "phone-stand-in-0001";
    }

    sealed class PhoneBrightness : IBrightnessService
    {
        float brightness = 0.5f;

        public float GetBrightness() => brightness;

        public void SetBrightness(float value)
        {
            brightness = value;
            Console.WriteLine("[phone] brightness: " + value);
        }
    }

    /// <summary>
    /// Events are only printed, and the user id and properties are dropped, whereas Firebase
    /// Analytics records them and sends them to its service.
    /// </summary>
    sealed class PhoneAnalytics : IFirebaseAnalytics
    {
        public void LogEvent(string name) => Console.WriteLine("[analytics] event: " + name);

        public void SetUserId(string id) { }

        public void SetUserProperty(string name, string value) { }
    }

    sealed class PhoneCrashlytics : IFirebaseCrashlytics
    {
        /// <summary>
        /// Every Crashlytics call here except RecordException has an empty body, and
        /// RecordException only prints; Firebase Crashlytics would collect, keep and upload these
        /// reports.
        /// </summary>
        public void HandleUncaughtException(bool shouldThrowFormattedException) { }

        public void SetCrashlyticsCollectionEnabled(bool enabled) { }

        public void SendUnsentReports() { }

        public void SetUserId(string identifier) { }

        public void SetCustomKey(string key, string value) { }

        public void RecordException(Exception exception) => Console.WriteLine("[crashlytics] " + exception.GetType().Name + ": " + exception.Message);
    }

    /// <summary>
    /// Billing: no payment is ever authorized on the stand-in.
    /// </summary>
    sealed class PhonePayAuthorizer : IPayAuthorizer
    {
        public bool AuthorizePayment(string nameProduct, string amount) => false;
    }
}
