using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Akavache;
using AlnoTo.Api;
using AlnoTo.Droid;
using AlnoTo.Services;
using Microsoft.AspNetCore.Builder;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlnoTo.Tests
{
    /// <summary>
    /// The API stand-in on a free loopback port, a private cache folder, and the app started the
    /// way the launcher starts it. Alerts are recorded as "title: message".
    /// </summary>
    public sealed class AppHost : IDisposable
    {
        public const string Student = "20190001", Password = "clave123";
        public const string OtherStudent = "20180002", OtherPassword = "segura456";

        WebApplication api;
        readonly string cacheFolder = Path.Combine(Path.GetTempPath(), "alnoto-tests", Guid.NewGuid().ToString("N"));
        public readonly ConcurrentQueue<string> Alerts = new ConcurrentQueue<string>();
        /// <summary>The path and query of every request the API was sent.</summary>
        public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();

        public AppHost(string cache = null)
        {
            // view models of earlier runs still subscribed to messages are let go
            GC.Collect();
            GC.WaitForPendingFinalizers();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            ApiUrl = $"http://127.0.0.1:{port}/";
            StartApi();
            ApiServices.UrlBase = ApiUrl;
            BlobCache.StorageFolder = cache ?? cacheFolder;
            while (PopupNavigation.Instance.PopupStack.Count > 0)
                PopupNavigation.Instance.PopAsync().Wait();
        }

        public string ApiUrl { get; }

        /// <summary>The server starts again on its address: the tokens it gave are gone.</summary>
        public void RestartApi()
        {
            api.StopAsync().GetAwaiter().GetResult();
            StartApi();
        }

        void StartApi()
        {
            api = ApiServer.Build(new[] { "--urls", ApiUrl });
            api.Use((context, next) => { Requests.Enqueue(context.Request.Path + context.Request.QueryString); return next(context); });
            api.StartAsync().GetAwaiter().GetResult();
        }
        public string CacheFolder => BlobCache.StorageFolder;

        /// <summary>Starts the app as Android does: MainActivity.OnCreate.</summary>
        public void Start()
        {
            new MainActivity().PerformCreate(null);
            MessagingCenter.Unsubscribe<Page, AlertArguments>(typeof(AppHost), Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(AppHost), Page.AlertSignalName, (page, args) => Alerts.Enqueue($"{args.Title}: {args.Message}"));
        }

        public static Page Top => PopupNavigation.Instance.PopupStack.LastOrDefault() ?? Forms.TopPage(Application.Current);

        public static T WaitFor<T>(Func<T> value, Func<T, bool> done, string what, int seconds = 10)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (true)
            {
                T current = default;
                try
                {
                    // read on the main thread, between two pieces of its work, as a screen shows it
                    Ui(() => current = value());
                    if (done(current))
                        return current;
                }
                catch (Exception) when (DateTime.UtcNow < until)
                {
                }
                if (DateTime.UtcNow > until)
                    throw new TimeoutException($"waited for {what}; last: {current}");
                Thread.Sleep(25);
            }
        }

        public static T WaitForPage<T>() where T : Page => (T)WaitFor(() => Top, p => p is T, typeof(T).Name);

        public string WaitForAlert(string text)
            => WaitFor(() => Alerts.FirstOrDefault(a => a.Contains(text)), a => a != null, "alert " + text);

        /// <summary>Runs the action on the app's main thread, as a user's touch does.</summary>
        public static void Ui(Action action) => Android.OS.Looper.MainLooper.Run(action);

        /// <summary>Taps the button once it is enabled, as a user waits for it to be.</summary>
        public static void Tap(Button button)
        {
            WaitFor(() => button.IsEnabled, enabled => enabled, button.Text + " enabled");
            Ui(() => ((IButtonController)button).SendClicked());
        }

        public static void Tap(View view) => Ui(() => view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view));

        public static void Type(Element page, string entry, string text) => Ui(() => Find<InputView>(page, entry).Text = text);

        public static T Find<T>(Element page, string name) where T : Element => page.FindByName<T>(name);

        /// <summary>Taps a row of the list once the list shows it.</summary>
        public static void TapRow(ListView list, int row)
            => WaitFor(() => { Ui(() => list.NotifyRowTapped(row, cell: null)); return true; }, done => done, "row " + row);

        /// <summary>The cell the list shows for its row, as the list makes it on screen.</summary>
        public static T CellView<T>(ListView list, int row) where T : View
        {
            var cell = (ViewCell)((ITemplatedItemsView<Cell>)list).TemplatedItems[row];
            return Descendants(cell.View).OfType<T>().First();
        }

        static System.Collections.Generic.IEnumerable<Element> Descendants(Element element)
            => new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Descendants));

        /// <summary>Opens an entry of the menu, as a user signed in does from the dashboard.</summary>
        public Page OpenFromMenu(int entry, string id = Student, string password = Password)
        {
            Start();
            SignIn(id, password);
            Ui(() => Application.Current.MainPage.Navigation.PopAsync());
            var list = Find<ListView>(WaitForPage<Pages.HomePage>(), "ListViewHome");
            TapRow(list, entry);
            return WaitFor(() => Top, p => !(p is Pages.HomePage), "page of menu entry " + entry);
        }

        /// <summary>Signs in through the login page as a user does and waits for the dashboard.</summary>
        public Pages.DashBoardPage SignIn(string id = Student, string password = Password)
        {
            var login = WaitForPage<Pages.LoginPage>();
            Type(login, "EntryIdStudent", id);
            Type(login, "EntryPasswordStudent", password);
            Tap(Find<Button>(login, "ButtonLogin"));
            var dashboard = WaitForPage<Pages.DashBoardPage>();
            WaitFor(() => BlobCache.Secure.GetAllKeys().Wait().Count(), n => n == 2, "login saved");
            return dashboard;
        }

        public void Dispose()
        {
            api.StopAsync().GetAwaiter().GetResult();
            api.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
    }
}
