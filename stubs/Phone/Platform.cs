// Stand-in for the phone's Xamarin.Forms platform (what Forms.Init does on Android): the UI thread with its message
// queue and timers, the platform services Forms asks for, the modal stack, and the system styles.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Headless
{
    /// <summary>The UI thread's queue. Device timers run on a clock that moves only when the phone is told to wait.</summary>
    public sealed class Dispatcher
    {
        readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        readonly SemaphoreSlim signal = new SemaphoreSlim(0);
        readonly List<(TimeSpan due, TimeSpan interval, Func<bool> callback, long order)> timers = new List<(TimeSpan, TimeSpan, Func<bool>, long)>();
        long timerOrder;

        public int MainThreadId { get; set; } = Environment.CurrentManagedThreadId;
        public TimeSpan Now { get; private set; }
        public bool IsInvokeRequired => Environment.CurrentManagedThreadId != MainThreadId;
        /// <summary>Async void methods started on the UI thread and not finished yet.</summary>
        public int Outstanding;
        /// <summary>Where an exception thrown by queued work goes (on a phone the app would close).</summary>
        public Action<Exception> Crashed;

        public void Post(Action action) { queue.Enqueue(action); signal.Release(); }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (timers) timers.Add((Now + interval, interval, callback, timerOrder++));
        }

        /// <summary>Runs what is queued, on the calling thread, until the queue is empty.</summary>
        public int RunPending()
        {
            int n = 0;
            while (queue.TryDequeue(out var action))
            {
                signal.Wait(0);
                try { action(); }
                catch (Exception e) when (Crashed != null) { Crashed(e); }
                n++;
            }
            return n;
        }

        /// <summary>Waits (real time) for something to be posted.</summary>
        public void WaitForWork(TimeSpan most) => signal.Wait(most);

        /// <summary>Moves the clock on to the next timer due by <paramref name="end"/> and fires it; false when none is due.</summary>
        public bool FireNextTimer(TimeSpan end)
        {
            (TimeSpan due, TimeSpan interval, Func<bool> callback, long order) next;
            lock (timers)
            {
                if (!timers.Any(t => t.due <= end)) { Now = end; return false; }
                next = timers.Where(t => t.due <= end).OrderBy(t => t.due).ThenBy(t => t.order).First();
                timers.Remove(next);
            }
            Now = next.due;
            if (next.callback())
                StartTimer(next.interval, next.callback);
            return true;
        }
    }

    /// <summary>Counts the HTTP requests in flight in this process: System.Net.Http reports each one's start and stop.</summary>
    public sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        public static int InFlight;
        static int started;

        public static void Start()
        {
            if (Interlocked.Exchange(ref started, 1) == 0)
                DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
        }

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this, name => name.StartsWith("System.Net.Http.HttpRequestOut"));
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key.EndsWith(".Start")) Interlocked.Increment(ref InFlight);
            else if (e.Key.EndsWith(".Stop")) Interlocked.Decrement(ref InFlight);
        }

        public void OnCompleted() { }
        public void OnError(Exception error) { }
    }

    /// <summary>Continuations of awaits made on the UI thread come back to it, as on a phone.</summary>
    public sealed class UiSynchronizationContext : SynchronizationContext
    {
        readonly Dispatcher dispatcher;
        public UiSynchronizationContext(Dispatcher dispatcher) { this.dispatcher = dispatcher; }
        public override void Post(SendOrPostCallback callback, object state) => dispatcher.Post(() => callback(state));
        public override void Send(SendOrPostCallback callback, object state)
        {
            if (!dispatcher.IsInvokeRequired) { callback(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                dispatcher.Post(() => { try { callback(state); } finally { done.Set(); } });
                done.Wait();
            }
        }
        public override void OperationStarted() => Interlocked.Increment(ref dispatcher.Outstanding);
        public override void OperationCompleted() => Interlocked.Decrement(ref dispatcher.Outstanding);
        public override SynchronizationContext CreateCopy() => this;
    }

    public sealed class PlatformServices : IPlatformServices
    {
        readonly Dispatcher dispatcher;
        readonly Action<Uri> openUri;
        public PlatformServices(Dispatcher dispatcher, Action<Uri> openUri) { this.dispatcher = dispatcher; this.openUri = openUri; }

        public string RuntimePlatform => Device.Android;
        public bool IsInvokeRequired => dispatcher.IsInvokeRequired;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => dispatcher.Post(action);
        public void StartTimer(TimeSpan interval, Func<bool> callback) => dispatcher.StartTimer(interval, callback);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public Ticker CreateTicker() => new InstantTicker();
        public void OpenUriAction(Uri uri) => openUri(uri);
        public void QuitApplication() => Environment.Exit(0);
        public Color GetNamedColor(string name) => Color.Default;
        public string GetHash(string input) => Hex(SHA256.HashData(Encoding.UTF8.GetBytes(input)));
        public string GetMD5Hash(string input) => Hex(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage(Path.Combine(Path.GetTempPath(), "zennelix-phone-store"));

        // Android's default text sizes, in sp.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22, NamedSize.Body => 16,
            NamedSize.Title => 24, NamedSize.Subtitle => 16, NamedSize.Caption => 12, _ => 14,
        };

        // Layout asks native controls for their size: text width and line height from the font size.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = view switch { Label l => l.Text ?? l.FormattedText?.ToString(), Button b => b.Text, Entry e => e.Text ?? e.Placeholder, _ => null };
            if (text == null) return new SizeRequest(new Size(100, 40));
            double fontSize = view is IFontElement f && f.FontSize > 0 ? f.FontSize : 14, width = Math.Max(1, text.Length) * fontSize * 0.55, lines = 1;
            if (width > widthConstraint) { lines = Math.Ceiling(width / widthConstraint); width = widthConstraint; }
            return new SizeRequest(new Size(width, lines * fontSize * 1.4 + (view is Label ? 0 : 20)));
        }

        static string Hex(byte[] bytes) => string.Concat(bytes.Select(b => b.ToString("x2")));
    }

    /// <summary>The platform's navigation, to which Application's navigation forwards: the modal pages shown above MainPage.
    /// As on Android, a new MainPage starts with none (the old page's modal pages are dropped), and there is no page stack
    /// outside a NavigationPage.</summary>
    public sealed class PlatformNavigation : INavigation
    {
        readonly List<Page> modals = new List<Page>();

        public PlatformNavigation(Application app)
        {
            app.NavigationProxy.Inner = this;
            app.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(Application.MainPage)) modals.Clear(); };
        }

        public IReadOnlyList<Page> ModalStack => modals.ToList();
        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);
        public Task PushModalAsync(Page page, bool animated) { modals.Add(page); return Task.CompletedTask; }
        public Task<Page> PopModalAsync() => PopModalAsync(true);

        /// <summary>Renderers send Disappearing while a popped page is still in the tree.</summary>
        public Task<Page> PopModalAsync(bool animated)
        {
            var page = modals[modals.Count - 1];
            modals.RemoveAt(modals.Count - 1);
            page.SendDisappearing();
            return Task.FromResult(page);
        }

        static Exception NoPageStack() => new InvalidOperationException("only a NavigationPage keeps a page stack");
        public Task PushAsync(Page page) => throw NoPageStack();
        public Task PushAsync(Page page, bool animated) => throw NoPageStack();
        public Task<Page> PopAsync() => throw NoPageStack();
        public Task<Page> PopAsync(bool animated) => throw NoPageStack();
        public Task PopToRootAsync() => throw NoPageStack();
        public Task PopToRootAsync(bool animated) => throw NoPageStack();
        public void InsertPageBefore(Page page, Page before) => throw NoPageStack();
        public void RemovePage(Page page) => throw NoPageStack();
    }

    /// <summary>No screen refresh to wait for: an animation runs to its end as soon as it starts.</summary>
    public sealed class InstantTicker : Ticker
    {
        bool enabled;
        protected override void EnableTimer() { enabled = true; while (enabled) SendSignals(16); }
        protected override void DisableTimer() => enabled = false;
    }

    public sealed class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    /// <summary>The system's text styles (Device.Styles), which Application's constructor asks for.</summary>
    public sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            Style Sized(double size) => new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
            return new ResourceDictionary
            {
                [Device.Styles.TitleStyleKey] = Sized(24), [Device.Styles.SubtitleStyleKey] = Sized(16), [Device.Styles.BodyStyleKey] = Sized(16),
                [Device.Styles.CaptionStyleKey] = Sized(12), [Device.Styles.ListItemTextStyleKey] = Sized(16), [Device.Styles.ListItemDetailTextStyleKey] = Sized(14),
            };
        }
    }

    /// <summary>Application.Properties, kept for the life of the process.</summary>
    public sealed class PropertiesStore : IDeserializer
    {
        static IDictionary<string, object> saved = new Dictionary<string, object>();
        public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(saved));
        public Task SerializePropertiesAsync(IDictionary<string, object> properties) { saved = new Dictionary<string, object>(properties); return Task.CompletedTask; }
    }

    /// <summary>The app's private storage (Forms' image cache), a folder.</summary>
    public sealed class FolderStorage : IIsolatedStorageFile
    {
        readonly string root;
        public FolderStorage(string root) { this.root = root; Directory.CreateDirectory(root); }
        string Full(string path) => Path.Combine(root, path);
        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Full(path), mode, access));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
    }
}
