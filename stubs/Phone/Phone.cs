// Stand-in for the phone that hosts the app: sets up the Forms platform, starts App as the launcher does and carries out the user's commands.
using System;
using System.Threading;
using CaltaNia.Helpers;
using CaltaNia.Models;
using MonkeyCache.FileStore;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CaltaNia.Phone
{
    public sealed class Phone
    {
        public MainThread Main { get; }
        public Screen Screen { get; } = new Screen();
        public App App { get; private set; }

        /// <summary>
        /// Makes the calling thread the phone's main thread and points the app at the backend.
        /// </summary>
        public Phone(string apiUrl)
        {
            Main = new MainThread();
            SynchronizationContext.SetSynchronizationContext(Main);
            Device.PlatformServices = new PlatformServices(Main);
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            RequestWatcher.Main = Main;
            RequestWatcher.Start();
            if (!string.IsNullOrEmpty(apiUrl))
                Constants.WebServiceUrl = apiUrl;
        }

        public string Start()
        {
            App = new App(new PlatformInitializer(Screen));
            App.SendStart();
            return Settle();
        }

        /// <summary>
        /// Carries out one command line and returns the screen after it.
        /// </summary>
        public string Run(string line)
        {
            line = line.Trim();
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            string note = null;
            switch (verb)
            {
                case "tap":
                    if (!Screen.Tap(rest))
                        note = "(nothing to tap called \"" + rest + "\")";
                    break;
                case "type":
                    var nameEnd = rest.IndexOf(' ');
                    var name = nameEnd < 0 ? rest : rest.Substring(0, nameEnd);
                    if (!Screen.Type(name, nameEnd < 0 ? "" : rest.Substring(nameEnd + 1)))
                        note = "(no entry called \"" + name + "\")";
                    break;
                case "back":
                    note = Screen.Back();
                    break;
                case "push":
                    Push(rest);
                    break;
                case "go":
                    var navigation = Prism.Ioc.IContainerProviderExtensions.Resolve<Prism.Navigation.INavigationService>(App.Container);
                    var result = navigation.NavigateAsync(rest);
                    if (result.IsCompleted && !result.Result.Success)
                        note = "(cannot open " + rest + ": " + result.Result.Exception?.Message + ")";
                    break;
                case "wait":
                    double.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var seconds);
                    Main.PumpFor(TimeSpan.FromSeconds(seconds));
                    break;
                case "show":
                case "":
                    break;
                default:
                    note = "(commands: tap, type, back, push, go, wait, show, quit)";
                    break;
            }
            var screen = Settle();
            return note == null ? screen : note + Environment.NewLine + screen;
        }

        /// <summary>
        /// The platform's push receiver: keeps the payload where the app reads it and tells the app.
        /// </summary>
        void Push(string json)
        {
            var payload = JsonConvert.DeserializeObject<PayloadData>(json);
            if (!string.IsNullOrEmpty(payload.Image))
                Settings.IsImageSOpen = true;
            Barrel.Current.Add("PayloadData", payload, TimeSpan.FromDays(1));
            MessagingCenter.Send(App, "InvokePush", true);
        }

        /// <summary>
        /// Lets the app run until it is quiet, then shows the screen.
        /// </summary>
        public string Settle()
        {
            do
                Main.Pump(TimeSpan.FromSeconds(20), TimeSpan.FromMilliseconds(400));
            while (Screen.Update());
            return Screen.Render();
        }
    }
}
