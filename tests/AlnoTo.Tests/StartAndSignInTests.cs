/*
 * Tests starting the app and signing in: which page start shows with and without a saved login,
 * what sign-in stores, and the refusals shown on the login page. The last test calls ApiServices
 * directly to check that the API returns a student's details only for that student's own token.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reactive.Linq;
using Akavache;
using AlnoTo.Pages;
using AlnoTo.Services;
using Xamarin.Forms;
using Xunit;

namespace AlnoTo.Tests
{
    public class StartAndSignInTests
    {
        [Fact]
        public void StartShowsLoginThenDashboardOnceALoginIsSaved()
        {
            using var host = new AppHost();
            host.Start();
            AppHost.WaitForPage<LoginPage>();
            host.SignIn();

            // A second Start after signing in skips the login, with HomePage at the bottom of the
            // stack and the dashboard above it.
            host.Start();
            var dashboard = AppHost.WaitForPage<DashBoardPage>();
            var stack = Application.Current.MainPage.Navigation.NavigationStack;
            Assert.IsType<HomePage>(stack[0]);
            Assert.Same(dashboard, stack[1]);
            Assert.Equal(AppHost.Student, AppCommonData.StudenIdLoggin);
            AppHost.WaitFor(() => AppHost.Find<Label>(dashboard, "LabelName").Text, t => t == "María Fernanda Pérez Gómez", "student name");
        }

        [Fact]
        public void SignInKeepsTheTokenAndSavesTheLogin()
        {
            using var host = new AppHost();
            host.Start();
            host.SignIn();

            Assert.True(AppCommonData.IsStudentLogin);
            // The in-memory token must match the one in the secure cache, and the saved login must
            // carry the student ID.
            Assert.Equal(AppCommonData.TokenUserLoggin, BlobCache.Secure.GetObject<string>("TokenUser").Wait());
            Assert.Equal(AppHost.Student, BlobCache.Secure.GetLoginAsync().Wait().UserName);
            // The password must not appear in any recorded request.
            Assert.DoesNotContain(host.Requests, r => r.Contains(AppHost.Password));
        }

        [Theory]
        [InlineData(AppHost.Student, "", "Todos los datos son obligatorios.")]
        [InlineData(AppHost.Student, "mala", "La contraseña no es correcta.")]
        [InlineData("99999999", "clave123", "Usuario o contraseña inválidos.")]
        public void SignInRefusals(string id, string password, string message)
        {
            using var host = new AppHost();
            host.Start();
            var login = AppHost.WaitForPage<LoginPage>();
            AppHost.Type(login, "EntryIdStudent", id);
            AppHost.Type(login, "EntryPasswordStudent", password);
            AppHost.Tap(AppHost.Find<Button>(login, "ButtonLogin"));

            host.WaitForAlert(message);
            Assert.IsType<LoginPage>(AppHost.Top);
        }

        [Fact]
        public async System.Threading.Tasks.Task ApiRefusesAMissingOrForeignToken()
        {
            using var host = new AppHost();
            var api = new ApiServices();
            // Signs in directly as the other student, with no token, and keeps the token returned.
            var login = await api.Post<Model.UserSecurityModel>(new { password = AppHost.OtherPassword }, $"api/Security/Login?studentId={AppHost.OtherStudent}", "", null);
            var token = ((Model.UserSecurityModel)login.Result).Token;

            // That token is refused for the first student's details, a request with no token is
            // refused too, and the other student's own details come back.
            var foreign = await api.Get<Model.UserDetailsModel>($"api/Student/GetDetail?studentId={AppHost.Student}", "Bearer ", token);
            var missing = await api.Get<Model.UserDetailsModel>($"api/Student/GetDetail?studentId={AppHost.Student}", null, null);
            var own = await api.Get<Model.UserDetailsModel>($"api/Student/GetDetail?studentId={AppHost.OtherStudent}", "Bearer ", token);

            Assert.Equal("Unauthorized", foreign.Message);
            Assert.Equal("Unauthorized", missing.Message);
            Assert.Equal("Juan Carlos Rodríguez", ((Model.UserDetailsModel)own.Result).Name);
        }
    }
}
