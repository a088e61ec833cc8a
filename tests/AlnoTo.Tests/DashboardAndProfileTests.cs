using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using Akavache;
using AlnoTo.Droid.Renderes;
using AlnoTo.Pages;
using AlnoTo.Services;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace AlnoTo.Tests
{
    /// <summary>The dashboard, the profile and the pages the profile opens.</summary>
    public class DashboardAndProfileTests
    {
        static string Text(Element page, string label) => AppHost.Find<Label>(page, label).Text;

        static string WaitText(Element page, string label, string expected)
            => AppHost.WaitFor(() => Text(page, label), t => t == expected, label + " = " + expected);

        [Fact]
        public void DashboardShowsTheStudentTheIndexesAndTheHolds()
        {
            // a phone in Spanish reads a comma as the decimal point; the API's totals carry a dot
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("es-ES");
            try
            {
                // The test body is a separate method so that the finally block restores the
                // culture even when an assertion in it fails.
                ShowsTheStudentTheIndexesAndTheHolds();
            }
            finally
            {
                // A null value sends new threads back to the system culture, so later tests are
                // not left running in es-ES.
                CultureInfo.DefaultThreadCurrentCulture = null;
            }
        }

        static void ShowsTheStudentTheIndexesAndTheHolds()
        {
            using var host = new AppHost();
            host.Start();
            var dashboard = host.SignIn();

            // The name is waited for, and the other labels are then read directly, since they fill
            // in from the same data.
            WaitText(dashboard, "LabelName", "María Fernanda Pérez Gómez");
            Assert.Equal("20190001", Text(dashboard, "LabelId"));
            Assert.Equal("Ingeniería de Software", Text(dashboard, "LabelCourse"));
            Assert.Equal("ACTIVO", Text(dashboard, "LabelStatus"));
            // Each percentage is the first count over the second. 6 of 12 is 50%, 90 of 200 is
            // 45%, and 30 of 60 is 50%.
            Assert.Equal("Trimestres: 6/12", Text(dashboard, "LabelTrimesters"));
            Assert.Equal("50%", Text(dashboard, "LabelTrimestersPercent"));
            Assert.Equal("Créditos: 90/200", Text(dashboard, "LabelCredits"));
            Assert.Equal("45%", Text(dashboard, "LabelCreditsPercent"));
            Assert.Equal("Asignaturas: 30/60", Text(dashboard, "LabelSubjects"));
            Assert.Equal("50%", Text(dashboard, "LabelSubjectsPercent"));
            Assert.Equal("Ana Lucía Martínez", Text(dashboard, "LabelAdviserName"));

            var general = (ExtendedProgressBarRenderer)Platform.GetRenderer(AppHost.Find<CustomControls.ExtendedProgressBar>(dashboard, "IndiceGeneral"));
            // 3.45 of 4 is 86.25 percent, which the bar shows as 86 of 100. This holds under es-ES
            // only if the API's dotted total is parsed with a dot as the decimal point.
            AppHost.WaitFor(() => general.Control.Progress, p => p == 86, "general index 3.45 of 4");
            Assert.Equal(100, general.Control.Max);
            var trimester = (ExtendedProgressBarRenderer)Platform.GetRenderer(AppHost.Find<CustomControls.ExtendedProgressBar>(dashboard, "IndiceTrimestral"));
            Assert.Equal(80, trimester.Control.Progress);

            var holds = AppHost.Find<StackLayout>(dashboard, "AlertList");
            Assert.True(holds.IsVisible);
            // The holds are labels in AlertList, in the order the API lists them.
            var titles = holds.Children.Cast<Label>().Select(l => l.Text).ToList();
            Assert.Equal(new[] { "Retención financiera", "Documentos pendientes" }, titles);

            // Tapping the second hold opens a popup with that hold's two lines of detail. Tapping
            // the popup's content closes it, which empties the popup stack.
            AppHost.Tap(holds.Children[1]);
            var popup = (DashBoardPopupPage)AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault(), p => p is DashBoardPopupPage, "hold popup");
            Assert.Equal("Falta su acta de nacimiento legalizada.", Text(popup, "Label1"));
            Assert.Equal("Entregue el documento en Registro.", Text(popup, "Label2"));
            AppHost.Tap((View)popup.Content);
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.Count, n => n == 0, "popup closed");
        }

        [Fact]
        public void AnInactiveStudentWithoutHoldsShowsNoHoldList()
        {
            using var host = new AppHost();
            host.Start();
            var dashboard = host.SignIn(AppHost.OtherStudent, AppHost.OtherPassword);

            // This student has no holds, so AlertList is hidden rather than left empty.
            WaitText(dashboard, "LabelStatus", "INACTIVO");
            WaitText(dashboard, "LabelTrimesters", "Trimestres: 4/12");
            Assert.Equal("Rafael Peña", Text(dashboard, "LabelAdviserName"));
            Assert.False(AppHost.Find<StackLayout>(dashboard, "AlertList").IsVisible);
        }

        [Fact]
        public void ThePhotoIsPaintedInsideTheHexagon()
        {
            using var host = new AppHost();
            host.Start();
            var dashboard = host.SignIn();
            WaitText(dashboard, "LabelName", "María Fernanda Pérez Gómez");

            var canvas = AppHost.Find<SKCanvasView>(dashboard, "canvasView");
            SKBitmap painted = null;
            // InvalidateSurface raises PaintSurface before it returns. The handler takes a
            // snapshot while the surface still exists, because the surface is disposed right after
            // the event.
            canvas.PaintSurface += (sender, e) => painted = SKBitmap.FromImage(e.Surface.Snapshot());
            AppHost.Ui(() => canvas.InvalidateSurface());

            Assert.NotNull(painted);
            int w = painted.Width, h = painted.Height;
            // The canvas must have been laid out larger than 100 pixels each way. Otherwise
            // InvalidateSurface skips drawing and painted stays null.
            Assert.True(w > 100 && h > 100, $"canvas {w}x{h}");
            // The centre pixel lies inside the hexagon and must carry the photo's expected colour,
            // fully opaque.
            var photo = painted.GetPixel(w / 2, h / 2);
            Assert.Equal((200, 30, 40, 255), ((int)photo.Red, (int)photo.Green, (int)photo.Blue, (int)photo.Alpha));
            // A pixel near the top-left corner and one on the very left edge at mid-height lie
            // outside the hexagon, so they stay transparent.
            Assert.Equal(0, painted.GetPixel(2, 2).Alpha);
            Assert.Equal(0, painted.GetPixel(1, h / 2).Alpha);
        }

        [Fact]
        public async System.Threading.Tasks.Task DashboardDataIsCachedForFifteenMinutesAndRefreshReadsTheCache()
        {
            using var host = new AppHost();
            host.Start();
            var dashboard = host.SignIn();
            WaitText(dashboard, "LabelName", "María Fernanda Pérez Gómez");

            // The cached entry's expiry is read straight from the cache file. Just after sign-in
            // it must be 14 to 15 minutes ahead.
            var expires = (System.DateTimeOffset)JObject.Parse(File.ReadAllText(Path.Combine(host.CacheFolder, "localmachine.json")))["GetDetailDashboardData"]["Expires"];
            Assert.InRange((expires - System.DateTimeOffset.Now).TotalMinutes, 14, 15);

            // The name is changed on the server directly, with the signed-in token, so the app
            // itself knows nothing of the change.
            var api = new ApiServices();
            await api.Post<Model.ProfileEditResponseModel>(new Model.ProfileEditModel { StudentName = "María F. Pérez", StudentPhone = "809", StudentEmail = "m@u.edu" },
                "api/Student/EditProfile?studentId=" + AppHost.Student, "Bearer ", AppCommonData.TokenUserLoggin);
            // A refresh while the entry is still fresh is served from the cache. The 300 ms pause
            // gives a refresh that went to the API time to show, and the old name must still be
            // there.
            AppHost.Tap(AppHost.Find<Button>(dashboard, "ButtonRefresh"));
            System.Threading.Thread.Sleep(300);
            Assert.Equal("María Fernanda Pérez Gómez", Text(dashboard, "LabelName"));

            // Once the entry is invalidated, a refresh has to go to the API and shows the new
            // name.
            await BlobCache.LocalMachine.Invalidate("GetDetailDashboardData");
            AppHost.Tap(AppHost.Find<Button>(dashboard, "ButtonRefresh"));
            WaitText(dashboard, "LabelName", "María F. Pérez");
        }

        [Fact]
        public async System.Threading.Tasks.Task ProfileShowsTheStudentAndItsButtonsOpenTheirPages()
        {
            using var host = new AppHost();
            host.Start();
            var dashboard = host.SignIn();
            WaitText(dashboard, "LabelName", "María Fernanda Pérez Gómez");
            AppHost.Tap(AppHost.Find<Button>(dashboard, "ButtonProfile"));
            var profile = AppHost.WaitForPage<ProfilePage>();

            WaitText(profile, "LabelFullName", "María Fernanda Pérez Gómez");
            Assert.Equal("20190001", Text(profile, "LabelId"));
            Assert.Equal("Ingeniería de Software", Text(profile, "LabelCarrer"));
            Assert.Equal("ACTIVO", Text(profile, "LabelStatus"));
            var photo = (StreamImageSource)AppHost.Find<Image>(profile, "ImageStudent").Source;
            // The photo is read twice, and each read must give bytes. This means the source yields
            // a usable stream on every load, not one already read to its end.
            for (int load = 0; load < 2; load++)
            {
                using var read = new MemoryStream();
                (await photo.Stream(System.Threading.CancellationToken.None)).CopyTo(read);
                Assert.True(read.Length > 0, "the photo at load " + load);
            }

            var opens = new (string Button, System.Type Page)[]
            {
                ("ButtonNotifications", typeof(NotificationPage)), ("ButtonReport", typeof(ReportPage)), ("ButtonEditProfile", typeof(EditProfilePage)),
                ("ButtonChangePassword", typeof(ChagePasswordPage)), ("ButtonTerms", typeof(TermsConditionsAppPage)),
            };
            // For each button, the test waits for its page, goes back, and waits for the profile
            // before the next tap. This way each tap lands on the profile page.
            foreach (var (button, page) in opens)
            {
                AppHost.Tap(AppHost.Find<Button>(profile, button));
                AppHost.WaitFor(() => AppHost.Top, p => p.GetType() == page, page.Name);
                AppHost.Ui(() => Application.Current.MainPage.Navigation.PopAsync());
                AppHost.WaitForPage<ProfilePage>();
            }

            // The contact button opens a popup rather than a page. Tapping its content closes it.
            AppHost.Tap(AppHost.Find<Button>(profile, "ButtonContact"));
            var popup = AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault(), p => p is ProfileContactUnisersityPopup, "contact popup");
            AppHost.Tap((View)popup.Content);
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.Count, n => n == 0, "popup closed");
        }
    }
}
