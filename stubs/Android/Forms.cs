// Part of the Android stand-in: the Xamarin.Forms Android platform, headless. Forms.Init installs
// platform services (main-thread dispatch, timers, named sizes, system resources), answers page
// dialogs from the console, and raises Appearing/Disappearing where a renderer would show a page.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Both arguments are ignored here; the Xamarin.Forms Init keeps the activity as the Forms
        /// context.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new Platform.Android.HeadlessPlatformServices();
            Device.Info = new Platform.Android.HeadlessDeviceInfo();
            DependencyService.Register<Platform.Android.HeadlessSystemResources>();
            if (!IsInitialized)
                Platform.Android.PageDialogs.Subscribe();
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        Application _application;
        bool _started;

        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            PageLifecycle.Attach(application);
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_application == null)
                return;
            if (_started)
                _application.SendResume();
            else
                _application.SendStart();
            _started = true;
        }

        protected override void OnPause()
        {
            base.OnPause();
            _application?.SendSleep();
        }

        /// <summary>
        /// Unlike Xamarin.Forms, no page is asked through OnBackButtonPressed and
        /// base.OnBackPressed is never called, so back only pops a navigation stack deeper than one
        /// page and on a root page does nothing.
        /// </summary>
        public override void OnBackPressed()
        {
            var navigation = PageLifecycle.CurrentNavigation(_application?.MainPage);
            if (navigation != null && navigation.Navigation.NavigationStack.Count > 1)
                navigation.PopAsync();
        }
    }

    /// <summary>What a renderer does when pages are shown and hidden.</summary>
    public static class PageLifecycle
    {
        public static void Attach(Application application)
        {
            application.DescendantAdded += (s, e) =>
            {
                if (e.Element is ItemsView itemsView)
                    itemsView.ScrollToRequested += (sender, args) => ScrollTo((ItemsView)sender, args);
            };
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Show(application.MainPage);
            };
            Show(application.MainPage);
        }

        static readonly HashSet<Page> _watched = new HashSet<Page>();

        /// <summary>A list scrolls at once to the asked item (a carousel makes it current) and reports the scroll.</summary>
        static void ScrollTo(ItemsView itemsView, ScrollToRequestEventArgs args)
        {
            var items = itemsView.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var index = args.Mode == ScrollToMode.Position ? args.Index : items.IndexOf(args.Item);
            if (index < 0 || index >= items.Count)
                return;
            if (itemsView is CarouselView carousel)
            {
                carousel.Position = index;
                carousel.CurrentItem = items[index];
            }
            itemsView.SendScrolled(new ItemsViewScrolledEventArgs { FirstVisibleItemIndex = index, CenterItemIndex = index, LastVisibleItemIndex = index });
        }

        static void Show(Page page)
        {
            if (page == null)
                return;
            Watch(page);
            page.SendAppearing();
            if (page is MasterDetailPage md && md.Detail != null)
            {
                Watch(md.Detail);
                md.Detail.SendAppearing();
            }
        }

        static void Watch(Page page)
        {
            lock (_watched)
                if (!_watched.Add(page))
                    return;
            if (page is MasterDetailPage md)
            {
                Page shown = md.Detail;
                md.PropertyChanging += (s, e) =>
                {
                    if (e.PropertyName == nameof(MasterDetailPage.Detail))
                        shown = md.Detail;
                };
                md.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName != nameof(MasterDetailPage.Detail) || md.Detail == shown)
                        return;
                    shown?.SendDisappearing();
                    if (md.Detail != null)
                    {
                        Watch(md.Detail);
                        md.Detail.SendAppearing();
                    }
                };
            }
            else if (page is NavigationPage navigation)
            {
                navigation.Pushed += (s, e) =>
                {
                    var stack = navigation.Navigation.NavigationStack;
                    if (stack.Count > 1)
                        stack[stack.Count - 2].SendDisappearing();
                    e.Page.SendAppearing();
                };
                navigation.Popped += (s, e) =>
                {
                    e.Page.SendDisappearing();
                    navigation.CurrentPage?.SendAppearing();
                };
            }
        }

        /// <summary>The navigation page that holds what is shown now.</summary>
        public static NavigationPage CurrentNavigation(Page page)
        {
            if (page is MasterDetailPage md)
                return CurrentNavigation(md.Detail);
            return page as NavigationPage;
        }
    }

    public class HeadlessDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Fixed sizes and scale; the Xamarin.Forms device info reads them from the display.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    public class HeadlessSystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// An empty dictionary, so Device.Styles keys resolve to nothing; Xamarin.Forms fills them
        /// with Android text styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    class HeadlessTicker : Ticker
    {
        Timer _timer;
        /// <summary>
        /// Signals come from a 16 ms timer on a thread-pool thread; the Xamarin.Forms ticker
        /// follows Android animation frames on the main thread.
        /// </summary>
        protected override void EnableTimer() => _timer = new Timer(_ => SendSignals(), null, 16, 16);
        protected override void DisableTimer() { _timer?.Dispose(); _timer = null; }
    }

    public class HeadlessPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;
        /// <summary>
        /// Always Light; Xamarin.Forms reads the night mode of the device configuration.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => new Handler(Looper.MainLooper).Post(action);

        public Ticker CreateTicker() => new HeadlessTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        /// <summary>Android's default text sizes in scaled pixels.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Large: return 22;
                case NamedSize.Header: return 14;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Body: return 16;
                default: return 18;
            }
        }

        /// <summary>
        /// Every name gives Color.Default; Xamarin.Forms looks up the Android system colour.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new System.Net.Http.HttpClient())
            {
                var response = await client.GetAsync(uri, cancellationToken).ConfigureAwait(false);
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
            }
        }

        /// <summary>
        /// Throws, where Xamarin.Forms gives the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        /// <summary>
        /// Writes the address to the console instead of starting an Android view intent.
        /// </summary>
        public void OpenUriAction(Uri uri) => ConsolePerson.Say($"[browser] {uri}");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication() { }

        /// <summary>
        /// Always 0 by 0; Xamarin.Forms measures the native view under the constraints.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
    }

    /// <summary>Page.DisplayAlert/DisplayActionSheet/DisplayPromptAsync, answered at the console.</summary>
    static class PageDialogs
    {
        public static void Subscribe()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(PageDialogs), Page.AlertSignalName, (page, args) =>
                args.SetResult(args.Cancel == null
                    ? AcceptOnly($"[alert] {args.Title}: {args.Message}", args.Accept)
                    : ConsolePerson.Confirm($"[confirm] {args.Title}: {args.Message} ({args.Accept}/{args.Cancel})", args.Accept)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(typeof(PageDialogs), Page.ActionSheetSignalName, (page, args) =>
            {
                var options = args.Buttons?.ToList() ?? new List<string>();
                if (args.Destruction != null)
                    options.Add(args.Destruction);
                var choice = ConsolePerson.Choose($"[action sheet] {args.Title} (empty: {args.Cancel})", options);
                args.SetResult(choice.HasValue ? options[choice.Value] : args.Cancel);
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(typeof(PageDialogs), Page.PromptSignalName, (page, args) =>
                args.SetResult(ConsolePerson.Ask($"[prompt] {args.Title}: {args.Message}")));
        }

        static bool AcceptOnly(string text, string accept)
        {
            ConsolePerson.Ask($"{text} [{accept}]");
            return true;
        }
    }
}
