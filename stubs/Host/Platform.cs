// Part of the stand-in for the phone platform head (Android's MainActivity, iOS's AppDelegate):
// the services Xamarin.Forms takes from a platform. All page code runs on one UI thread, the
// terminal's; timers and animation frames run on a clock that the terminal moves on.
using System.Collections.Concurrent;
using System.IO.IsolatedStorage;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using BillApp;
using BillApp.Data;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    /// <summary>The UI thread's queue, its clock and the server calls it waits for.</summary>
    public sealed class UiLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly List<(long Due, TimeSpan Interval, Func<bool> Callback)> timers = new();
        readonly int threadId = Environment.CurrentManagedThreadId;
        public readonly FrameTicker Ticker = new FrameTicker();
        public long Now;
        public int ServerCalls;

        public bool IsUiThread => Environment.CurrentManagedThreadId == threadId;

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsUiThread)
                d(state);
            else
            {
                using var done = new ManualResetEventSlim();
                Post(_ => { d(state); done.Set(); }, null);
                done.Wait();
            }
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback) => timers.Add((Now + (long)interval.TotalMilliseconds, interval, callback));

        /// <summary>Runs the queued work until nothing is queued and no server reply is awaited.</summary>
        public void Settle()
        {
            while (queue.TryTake(out var action) || (ServerCalls > 0 && queue.TryTake(out action, Timeout.Infinite)))
                action();
        }

        /// <summary>Lets time pass in animation frames, firing the timers that fall due.</summary>
        public void Pass(int milliseconds)
        {
            const int frame = 20;
            for (int t = 0; t < milliseconds; t += frame)
            {
                Now += frame;
                Ticker.Frame(frame);
                foreach (var timer in timers.Where(x => x.Due <= Now).ToList())
                {
                    timers.Remove(timer);
                    if (timer.Callback())
                        timers.Add((Now + (long)timer.Interval.TotalMilliseconds, timer.Interval, timer.Callback));
                }
                Settle();
            }
        }
    }

    public sealed class FrameTicker : Ticker
    {
        /// <summary>
        /// These are empty, unlike a real platform ticker, which starts and stops native frame
        /// callbacks here; frames come only when UiLoop.Pass calls Frame.
        /// </summary>
        protected override void EnableTimer() { }
        protected override void DisableTimer() { }
        public void Frame(int milliseconds) => SendSignals(milliseconds);
    }

    sealed class PlatformServices : IPlatformServices
    {
        readonly UiLoop loop;
        public PlatformServices(UiLoop loop) => this.loop = loop;

        public bool IsInvokeRequired => !loop.IsUiThread;
        /// <summary>
        /// This value is fixed at Light, where a real platform reports the device's current light
        /// or dark setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        /// <summary>
        /// This value is fixed at Android, so any Device.RuntimePlatform checks in the app always
        /// take their Android branch.
        /// </summary>
        public string RuntimePlatform => Device.Android;
        public void BeginInvokeOnMainThread(Action action) => loop.Post(_ => action(), null);
        public Ticker CreateTicker() => loop.Ticker;
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        public Color GetNamedColor(string name) => Color.Default;
        /// <summary>
        /// This only prints the URI; a real platform hands it to the system to open, for example in
        /// a browser.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("Open " + uri.OriginalString);
        public void StartTimer(TimeSpan interval, Func<bool> callback) => loop.StartTimer(interval, callback);
        public void QuitApplication() => throw new NotSupportedException();
        /// <summary>
        /// This always returns zero, whereas a real platform measures the native view of the
        /// element.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small or NamedSize.Caption => 12,
            NamedSize.Large or NamedSize.Subtitle => 18,
            NamedSize.Title => 20,
            NamedSize.Header => 22,
            _ => 14
        };
    }

    sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    sealed class NetworkConnection : INetworkConnection
    {
        public bool IsConnected { get; private set; }

        public void CheckNetworkConnection()
        {
            // Loopback counts: the billing server runs on this machine. Linux reports lo as Unknown.
            IsConnected = NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up
                || (n.NetworkInterfaceType == NetworkInterfaceType.Loopback && n.OperationalStatus != OperationalStatus.Down));
        }
    }

    sealed class AppVersion : IVersion
    {
        public string Version => typeof(App).Assembly.GetName().Version.ToString();
    }

    /// <summary>Counts the server calls in flight, so the terminal waits for their replies.</summary>
    sealed class AwaitedSoapService : ISoapService
    {
        readonly ISoapService service;
        readonly UiLoop loop;

        public AwaitedSoapService(ISoapService service, UiLoop loop)
        {
            this.service = service;
            this.loop = loop;
        }

        async Task<string> Awaited(Task<string> call)
        {
            loop.ServerCalls++;
            try { return await call; }
            finally { loop.ServerCalls--; }
        }

        public Task<string> SayHelloAsync(string userName) => Awaited(service.SayHelloAsync(userName));
        public Task<string> ProcessAsync(string ProcessType, string UserID, string UserPass, string MobileNo, string EmailID, string OldUserPass) => Awaited(service.ProcessAsync(ProcessType, UserID, UserPass, MobileNo, EmailID, OldUserPass));
        public Task<string> ProcessAccountAsync(string ProcessType, string UserID, string AccountName, string AccountNumber) => Awaited(service.ProcessAccountAsync(ProcessType, UserID, AccountName, AccountNumber));
        public Task<string> GetUserDetailsAsync(string ProcessType, string UserID, string BillingMonth, string AccountName, string AccountNumber, string IsDeleted) => Awaited(service.GetUserDetailsAsync(ProcessType, UserID, BillingMonth, AccountName, AccountNumber, IsDeleted));
        public Task<string> SendSMSAsync(string ProcessType, string UserID, string UserPass, string MobileNo) => Awaited(service.SendSMSAsync(ProcessType, UserID, UserPass, MobileNo));
        public Task<string> ProcessComplaintAsync(string ComplaintCd, string UserID, string AccountName, string AccountNumber, string MobileNo, string Complaint) => Awaited(service.ProcessComplaintAsync(ComplaintCd, UserID, AccountName, AccountNumber, MobileNo, Complaint));
        public Task<string> ProcessComplaintWithTypesAsync(string ComplaintDesc, string UserID, string AccountName, string AccountNumber, string MobileNo, string Complaint) => Awaited(service.ProcessComplaintWithTypesAsync(ComplaintDesc, UserID, AccountName, AccountNumber, MobileNo, Complaint));
        public Task<string> ProcessFeedBackAsync(string ProcessType, string UserID, string ModuleName, string FeedBack) => Awaited(service.ProcessFeedBackAsync(ProcessType, UserID, ModuleName, FeedBack));
        public Task<string> FetchHolidayMsgAsync(string Msg) => Awaited(service.FetchHolidayMsgAsync(Msg));
        public Task<string> GetAppVersionAsync(string Version, string Platform) => Awaited(service.GetAppVersionAsync(Version, Platform));
    }
}
