// Stand-in for Xamarin.Forms' Android platform start: headless platform services (the main
// thread is the main looper's, a timer drives animations), the registrar filled from the export
// attributes, shown pages made platform-enabled and given their renderers, and alerts written to
// stdout and answered with their accept button.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>The size of the stand-in device's screen.</summary>
        public static readonly Rectangle Screen = new Rectangle(0, 0, 360, 640);

        static readonly object gate = new object();
        static global::Android.Content.Context context;
        static Page shownPage;

        public static bool IsInitialized { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            context = activity;
            Device.PlatformServices = new HeadlessPlatformServices();
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            if (!IsInitialized)
            {
                MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Forms), Page.AlertSignalName, (page, args) =>
                {
                    Console.WriteLine($"[alert] {args.Title}: {args.Message}");
                    args.SetResult(true);
                });
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(typeof(Forms), Page.ActionSheetSignalName, (page, args) =>
                {
                    Console.WriteLine($"[action sheet] {args.Title}: {string.Join(", ", args.Buttons)}");
                    // An action sheet is answered with its first button, or its cancel text when
                    // it has none, without anyone choosing, whereas on a device the user picks.
                    args.SetResult(args.Buttons.FirstOrDefault() ?? args.Cancel);
                });
            }
            IsInitialized = true;
        }

        internal static void Load(global::Android.App.Activity activity, Application application)
        {
            shownPage = null;
            application.DescendantAdded += (sender, e) => Attach(e.Element);
            application.ModalPushing += (sender, e) => Attach(e.Modal);
            application.ModalPushed += (sender, e) => ShowTopPage(application);
            application.ModalPopped += (sender, e) => ShowTopPage(application);
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    Attach(application.MainPage);
                    ShowTopPage(application);
                }
            };
            Attach(application.MainPage);
            ShowTopPage(application);
            application.SendStart();
        }

        /// <summary>The page the user sees: the last modal page, else the current page of the main page.</summary>
        public static Page TopPage(Application application)
        {
            var page = application.MainPage?.Navigation.ModalStack.LastOrDefault() ?? application.MainPage;
            while (page is IPageContainer<Page> container && container.CurrentPage != null)
                page = container.CurrentPage;
            return page;
        }

        static void ShowTopPage(Application application)
        {
            lock (gate)
            {
                var page = TopPage(application);
                if (page == shownPage)
                    return;
                shownPage?.SendDisappearing();
                shownPage = page;
                if (page == null)
                    return;
                page.Layout(Screen);
                page.SendAppearing();
            }
        }

        /// <summary>
        /// Makes the element and all under it platform-enabled, each with its renderer. An element
        /// already enabled was attached with what is under it; what is added later comes on its own.
        /// </summary>
        static void Attach(Element element)
        {
            if (element is VisualElement visualElement)
            {
                if (visualElement.IsPlatformEnabled)
                    return;
                visualElement.IsPlatformEnabled = true;
                if (element is NavigationPage navigationPage)
                    navigationPage.PropertyChanged += NavigationPagePropertyChanged;
                if (Platform.Android.Platform.GetRenderer(visualElement) == null)
                    Platform.Android.Platform.CreateRendererWithContext(visualElement, context);
            }
            if (element != null)
                foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                    Attach(child);
        }

        static void NavigationPagePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(NavigationPage.CurrentPage) && Application.Current != null)
                ShowTopPage(Application.Current);
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class HeadlessDeviceInfo : DeviceInfo
        {
            public override Size PixelScreenSize => Screen.Size;
            public override Size ScaledScreenSize => Screen.Size;
            public override double ScalingFactor => 1;
        }

        class HeadlessTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer() => timer = new Timer(_ => Device.BeginInvokeOnMainThread(() => SendSignals()), null, 0, 16);

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }

        class HeadlessPlatformServices : IPlatformServices
        {
            static readonly HttpClient client = new HttpClient();

            public bool IsInvokeRequired => !global::Android.OS.Looper.MainLooper.IsCurrentThread;
            /// <summary>
            /// The theme is always Light here, whereas Xamarin.Forms on Android reads it from the
            /// device's night-mode setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => global::Android.OS.Looper.MainLooper.Post(action);
            public Ticker CreateTicker() => new HeadlessTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
            /// <summary>
            /// Every name gives Color.Default in this stub, whereas Android returns the platform's
            /// colour for the names it knows.
            /// </summary>
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => client.GetStreamAsync(uri, cancellationToken);
            /// <summary>
            /// This throws in this stub, whereas Xamarin.Forms on Android returns the application's
            /// isolated storage.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) => Console.WriteLine($"[open] {uri}");
            public void QuitApplication() => Console.WriteLine("[quit]");

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: case NamedSize.Caption: return 12;
                    case NamedSize.Medium: case NamedSize.Subtitle: return 16;
                    case NamedSize.Large: return 20;
                    case NamedSize.Header: case NamedSize.Title: return 24;
                    default: return 14;
                }
            }

            /// <summary>A text line's size: eight units a character, twenty high.</summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text;
                // Text under five characters, or no text, measures 40 wide, and eleven characters
                // give 88, each cut to the width constraint.
                var width = Math.Min(widthConstraint, Math.Max(40, (text?.Length ?? 5) * 8));
                return new SizeRequest(new Size(width, Math.Min(heightConstraint, 20)));
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => BeginInvokeOnMainThread(() =>
                {
                    if (!callback())
                        timer.Dispose();
                }), null, interval, interval);
            }
        }
    }
}
