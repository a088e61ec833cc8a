using System.Collections.Generic;
using System.Reactive.Linq;
using Akavache;
using AlnoTo.Pages;
using AlnoTo.Services;
using AlnoTo.ViewModel;
using Xamarin.Forms;

namespace AlnoTo
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            MainPage = new NavigationPage(new LoginPage());
        }

        /// <summary>
        /// A login saved by an earlier sign-in restores the student and the token and opens the
        /// dashboard; otherwise the login page stays.
        /// </summary>
        protected override async void OnStart()
        {
            try
            {
                var login = await BlobCache.Secure.GetLoginAsync();
                AppCommonData.TokenUserLoggin = await BlobCache.Secure.GetObject<string>("TokenUser");
                AppCommonData.StudenIdLoggin = login.UserName;
                AppCommonData.IsStudentLogin = true;
                MainViewModel.GetInstance().CustonToolBarViewModel = new CustonToolBarViewModel("Inicio", "#FFFFFF", 16);
                MainViewModel.GetInstance().DashBoardViewModel = new DashBoardViewModel();
                new NavigationServices().SetMainPageDashBoardPage();
            }
            catch (KeyNotFoundException)
            {
            }
        }
    }
}
