// Stand-in for the phone's Xamarin.Forms platform: the main thread and its queue, timers, ticker, named sizes and screen.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CaltaNia.Phone
{
    /// <summary>
    /// The main thread's queue. Actions posted from any thread run when the main thread pumps.
    /// </summary>
    public sealed class MainThread : SynchronizationContext
    {
        readonly Queue<Action> queue = new Queue<Action>();
        public Thread Thread { get; } = Thread.CurrentThread;
        /// <summary>
        /// Requests on the wire and first timer ticks still to come.
        /// </summary>
        public int Pending;

        /// <summary>
        /// When the last request's answer came; the app may still be reading it.
        /// </summary>
        public DateTime LastAnswer;

        public bool IsCurrent => Thread.CurrentThread == Thread;

        public void Enqueue(Action action)
        {
            lock (queue)
                queue.Enqueue(action);
        }

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
                d(state);
            else
                Enqueue(() => d(state));
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Runs queued actions until nothing is queued, no request is on the wire and the queue
        /// has been still for a moment, or until the limit.
        /// </summary>
        public void Pump(TimeSpan limit, TimeSpan still)
        {
            var end = DateTime.UtcNow + limit;
            var quietSince = DateTime.UtcNow;
            while (DateTime.UtcNow < end)
            {
                // Work the app handed to the thread pool (a Task.Run) is not over while it waits there.
                if (RunOne() || Pending > 0 || ThreadPool.PendingWorkItemCount > 0)
                    quietSince = DateTime.UtcNow;
                else if (DateTime.UtcNow - quietSince >= (DateTime.UtcNow - LastAnswer < TimeSpan.FromSeconds(1) ? still + still + still : still))
                    return;
                else
                    Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Runs queued actions for the whole time given.
        /// </summary>
        public void PumpFor(TimeSpan time)
        {
            var end = DateTime.UtcNow + time;
            while (DateTime.UtcNow < end)
                if (!RunOne())
                    Thread.Sleep(5);
        }

        bool RunOne()
        {
            Action action = null;
            lock (queue)
                if (queue.Count > 0)
                    action = queue.Dequeue();
            if (action == null)
                return false;
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.WriteLine("[phone] unhandled: " + e);
            }
            return true;
        }
    }

    sealed class PlatformServices : IPlatformServices
    {
        readonly MainThread main;
        static readonly HttpClient http = new HttpClient();

        public PlatformServices(MainThread main) => this.main = main;

        public bool IsInvokeRequired => !main.IsCurrent;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => main.Enqueue(action);

        public Ticker CreateTicker() => new PhoneTicker(main);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "").ToLowerInvariant();
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                case NamedSize.Caption: return 12;
                case NamedSize.Subtitle: return 18;
                case NamedSize.Title: return 22;
                case NamedSize.Header: return 20;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri);

        public IIsolatedStorageFile GetUserStoreForApplication() => new PhoneStorage();

        public void OpenUriAction(Uri uri) => Console.WriteLine("[device] open: " + uri);

        public void QuitApplication() => Console.WriteLine("[phone] quit");

        /// <summary>
        /// A timer's first tick, if it comes within two seconds, counts as pending work, so the
        /// screen waits for delayed content.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            var first = interval <= TimeSpan.FromSeconds(2);
            if (first)
                Interlocked.Increment(ref main.Pending);
            timer = new Timer(_ => main.Enqueue(() =>
            {
                if (first)
                {
                    first = false;
                    Interlocked.Decrement(ref main.Pending);
                }
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }
    }

    /// <summary>
    /// The app's file store (Forms keeps downloaded images in it), a folder under the data folder.
    /// </summary>
    sealed class PhoneStorage : IIsolatedStorageFile
    {
        static string Root => Path.Combine(Environment.GetEnvironmentVariable("CALTANIA_HOME")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".caltania"), "store");

        static string Full(string path) => Path.Combine(Root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    /// <summary>
    /// Drives Forms animations from the main queue about sixty times a second.
    /// </summary>
    sealed class PhoneTicker : Ticker
    {
        readonly MainThread main;
        Timer timer;

        public PhoneTicker(MainThread main) => this.main = main;

        protected override void EnableTimer() =>
            timer = new Timer(_ => main.Enqueue(() => SendSignals()), null, 16, 16);

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    sealed class PhoneDeviceInfo : Xamarin.Forms.Internals.DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 2340);
        public override Size ScaledScreenSize => new Size(360, 780);
        public override double ScalingFactor => 3;
    }

    sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// Counts the app's HTTP requests on the wire, so a pump waits for their answers.
    /// </summary>
    sealed class RequestWatcher : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        public static MainThread Main;
        static bool started;

        public static void Start()
        {
            if (started)
                return;
            started = true;
            DiagnosticListener.AllListeners.Subscribe(new RequestWatcher());
        }

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this, (name, a, b) => true);
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (Main == null)
                return;
            if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                Interlocked.Increment(ref Main.Pending);
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
            {
                Main.LastAnswer = DateTime.UtcNow;
                Interlocked.Decrement(ref Main.Pending);
            }
        }

        public void OnCompleted() { }
        public void OnError(Exception error) { }
    }
}
