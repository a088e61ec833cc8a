/*
 * Covers forgot-password, navigation from the menu with its custom toolbar, and signing out,
 * including the saved login and the caches. The menu test signs in and pops the dashboard to reach
 * HomePage at the bottom of the stack. AnExpiredSessionSignsOut uses two hosts in turn. The first
 * signs in and leaves its cache folder, and the second starts from that folder. The app then
 * resumes with a saved login that the test expects to be rejected.
 */
using System.Linq;
using System.Reactive.Linq;
using Akavache;
using AlnoTo.Pages;
using AlnoTo.Pages.CustonToolBars;
using Xamarin.Forms;
using Xunit;

namespace AlnoTo.Tests
{
    /// <summary>Forgot password, the menu with its toolbar, and signing out.</summary>
    public class SessionTests
    {
        /// <summary>
        /// A single space counts as no ID at all.
        /// </summary>
        [Theory]
        [InlineData(AppHost.Student, "Se ha enviado un mensaje a su correo electrónico")]
        [InlineData("99999999", "Usuario inválido")]
        [InlineData(" ", "Todos los datos son obligatorios.")]
        public void ForgotPassword(string id, string message)
        {
            using var host = new AppHost();
            host.Start();
            AppHost.Tap(AppHost.Find<Button>(AppHost.WaitForPage<LoginPage>(), "ButtonForgot"));
            var forgot = AppHost.WaitForPage<ForgotPasswordPage>();
            AppHost.Type(forgot, "EntryIdStudent", id);
            AppHost.Tap(AppHost.Find<Button>(forgot, "ButtonSend"));

            host.WaitForAlert(message);
            // Only a known ID goes back to the login; a blank or unknown ID leaves the forgot page
            // on top.
            if (id == AppHost.Student)
                AppHost.WaitForPage<LoginPage>();
            else
                Assert.IsType<ForgotPasswordPage>(AppHost.Top);
        }

        [Fact]
        public void MenuOpensEachPageWithItsToolbarTitleAndTheToolbarGoesBackToTheMenu()
        {
            using var host = new AppHost();
            host.Start();
            host.SignIn();
            AppHost.Ui(() => Application.Current.MainPage.Navigation.PopAsync());
            // Menu rows 0 to 6 in order, each with the toolbar title and the page it must open.
            var expected = new (string Title, System.Type Page)[]
            {
                ("Inicio", typeof(DashBoardPage)), ("Mi perfil", typeof(ProfilePage)), ("Asignaturas", typeof(SubjectPage)),
                ("Pensum", typeof(PensumPage)), ("Calificaciones", typeof(QualificationPage)), ("Balance y pagos", typeof(BillingPage)),
                ("Notificaciones", typeof(NotificationPage)),
            };

            for (int i = 0; i < expected.Length; i++)
            {
                var menu = AppHost.WaitForPage<HomePage>();
                var list = AppHost.Find<ListView>(menu, "ListViewHome");
                AppHost.TapRow(list, i);

                var page = AppHost.WaitFor(() => AppHost.Top, p => p.GetType() == expected[i].Page, expected[i].Title);
                // The toolbar is the page's title view; tapping it returns to the menu, which the
                // next pass waits for.
                var toolbar = (CustonToolBar)NavigationPage.GetTitleView(page);
                Assert.Equal(expected[i].Title, AppHost.Find<Label>(toolbar, "LabelTitle").Text);
                AppHost.Tap(toolbar);
            }

            var last = AppHost.WaitForPage<HomePage>();
            // Row 7, after the pages, signs out.
            AppHost.TapRow(AppHost.Find<ListView>(last, "ListViewHome"), 7);
            AppHost.WaitForPage<LoginPage>();
        }

        [Fact]
        public void SignOutFromTheProfileClearsTheSavedLogin()
        {
            using var host = new AppHost();
            host.Start();
            var dashboard = host.SignIn();
            AppHost.Tap(AppHost.Find<Button>(dashboard, "ButtonProfile"));
            AppHost.Tap(AppHost.Find<Button>(AppHost.WaitForPage<ProfilePage>(), "ButtonLogout"));

            AppHost.WaitForPage<LoginPage>();
            // Signing out must empty the secure cache, drop the dashboard's cached data and clear
            // the logged-in ID, so a fresh start lands on the login.
            AppHost.WaitFor(() => BlobCache.Secure.GetAllKeys().Wait().Count(), n => n == 0, "secure cache emptied");
            Assert.DoesNotContain("GetDetailDashboardData", BlobCache.LocalMachine.GetAllKeys().Wait());
            Assert.Equal("", AppCommonData.StudenIdLoggin);
            host.Start();
            AppHost.WaitForPage<LoginPage>();
        }

        [Fact]
        public void AnExpiredSessionSignsOut()
        {
            string cache;
            // The first host is disposed before the second one reuses its cache folder.
            using (var first = new AppHost())
            {
                first.Start();
                first.SignIn();
                cache = first.CacheFolder;
            }

            using var host = new AppHost(cache);
            host.Start();
            var dashboard = AppHost.WaitForPage<DashBoardPage>();
            AppHost.Tap(AppHost.Find<Button>(dashboard, "ButtonProfile"));

            host.WaitForAlert("Su sesión ha expirado");
            AppHost.WaitForPage<LoginPage>();
        }
    }
}
