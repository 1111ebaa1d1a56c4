using System;
using System.IO;
using System.Linq;
using CaltaNia.Backend;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CaltaNia.Tests
{
    /// <summary>
    /// One phone with an empty data folder, against a fresh backend on a free loopback port.
    /// </summary>
    public sealed class Harness : IDisposable
    {
        readonly WebApplication backend;
        readonly TextWriter console = Console.Out;

        /// <summary>
        /// What the phone and the device printed, such as the numbers dialled and links opened.
        /// </summary>
        public StringWriter Printed { get; } = new StringWriter();
        public string Home { get; } = Path.Combine(Path.GetTempPath(), "caltania-test-" + Guid.NewGuid().ToString("N"));
        public BackendState State { get; }
        public Phone.Phone Phone { get; private set; }
        public string Screen { get; private set; }

        public Harness()
        {
            Environment.SetEnvironmentVariable("CALTANIA_HOME", Home);
            Console.SetOut(Printed);
            backend = BackendServer.Create(new[] { "--urls", "http://127.0.0.1:0" });
            backend.StartAsync().GetAwaiter().GetResult();
            State = backend.Services.GetRequiredService<BackendState>();
        }

        public string Url => backend.Urls.First();

        /// <summary>
        /// Starts the app as the phone's launcher does, on the data folder kept so far.
        /// </summary>
        public string Start()
        {
            Phone = new Phone.Phone(Url);
            return Screen = Phone.Start();
        }

        /// <summary>
        /// Starts the app and signs in with the code the backend sent to that phone by SMS.
        /// </summary>
        public string Login(string phone = "79990000001")
        {
            if (Start().Contains("=== OnBoardingPage"))
                Do("tap Пропустить");
            Do("type PhoneEntry " + phone, "tap Войти", "tap Код по SMS");
            // The code is sent by the backend; under load it may come a moment after the screen settles.
            for (int i = 0; i < 50 && !State.Codes.ContainsKey(phone); i++)
                Do("wait 0.1");
            return Do("type Entry " + State.Codes[phone]);
        }

        public string Do(params string[] commands)
        {
            foreach (var command in commands)
                Screen = Phone.Run(command);
            return Screen;
        }

        public void Dispose()
        {
            // The phone made this thread its main thread; the backend must not wait on that queue.
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            Console.SetOut(console);
            backend.StopAsync().GetAwaiter().GetResult();
            // Disposing releases the backend's settings file watcher; the machine allows few of them.
            backend.DisposeAsync().AsTask().GetAwaiter().GetResult();
            try { Directory.Delete(Home, true); } catch (IOException) { }
        }
    }
}
