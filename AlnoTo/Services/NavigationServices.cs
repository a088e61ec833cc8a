/*
 * Moves the app between pages. Most methods follow one sequence: set a new toolbar view model on
 * the MainViewModel singleton with a title, white colour and size 16, then create a fresh view
 * model for the target page, then push the new page onto the stack of the page currently on top.
 * Each navigation therefore discards whatever state the previous view model for that page held.
 * ExitSession clears cached and secure data and replaces the whole navigation root with the login
 * page.
 */
using System;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Akavache;
using AlnoTo.Model;
using AlnoTo.ViewModel;
using Xamarin.Forms;
using System.Reactive.Linq;
using System.Reactive.Concurrency;

namespace AlnoTo.Services
{
    public class NavigationServices
    {
        /// <summary>
        /// Pushes onto the main page's navigation directly instead of looking up the current page
        /// first.
        /// </summary>
        public async Task NavigateToHomePage()
        {
            MainViewModel.GetInstance().CustonToolBarViewModel = new CustonToolBarViewModel("Menú", "#FFFFFF", 16);
            MainViewModel.GetInstance().HomeViewModel = new ViewModel.HomeViewModel();
            await Application.Current.MainPage.Navigation.PushAsync(new Pages.HomePage());
            
        }

      
        public async Task NavigateToMainTabPageSubjects() { 
            // Any failure is swallowed, including a null current page, so a failed call leaves
            // navigation as it was.
            try
            {
            
                var currentPage = GetCurrentPage();
                MainViewModel.GetInstance().CustonToolBarViewModel = new CustonToolBarViewModel("Asignaturas", "#FFFFFF", 16);
                MainViewModel.GetInstance().SubjectsViewModel = new ViewModel.SubjectsViewModel();
                MainViewModel.GetInstance().RetreatsPageViewModel = new ViewModel.RetreatsPageViewModel();
                await currentPage.Navigation.PushAsync(new Pages.SubjectPage());
            }
            catch (Exception)
            { 
            }
        }

        /// <summary>
        /// Only the profile-edit view model is replaced; the toolbar view model keeps whatever
        /// title it had.
        /// </summary>
        public async Task GoToProfileEditPage()
        {
            var currentPage = GetCurrentPage();
            MainViewModel.GetInstance().ProfileEditViewModel = new ViewModel.ProfileEditViewModel();
            await currentPage.Navigation.PushAsync(new Pages.EditProfilePage());
        }


        public async Task NavigateToProfilePage(bool showNaviteBar = false)
        {
            var currentPage = GetCurrentPage();
            MainViewModel.GetInstance().CustonToolBarViewModel = new CustonToolBarViewModel(
                "Mi perfil", "#FFFFFF", 16);
            MainViewModel.GetInstance().ProfilePageViewMdel = new ViewModel.ProfilePageViewMdel(showNaviteBar);
            // Passing false disables the push animation. showNaviteBar is handed only to the view
            // model.
            await currentPage.Navigation.PushAsync(new Pages.ProfilePage(), false);
        }

        public async Task NavigateTobibliotecaPage()
        {
            var currentPage = GetCurrentPage();
            MainViewModel.GetInstance().CustonToolBarViewModel = new CustonToolBarViewModel(
                "Reserva de cubículo", "#FFFFFF", 16);

            MainViewModel.GetInstance().BookSpaceViewModel = new ViewModel.BookSpaceViewModel();
            await currentPage.Navigation.PushAsync(new Pages.BookSpacePage());
        }

        /// <summary>
        /// Rebuilds the root instead of pushing. The new NavigationPage holds only DashBoardPage,
        /// and HomePage is then inserted beneath it. This gives a stack of [HomePage,
        /// DashBoardPage], so going back from the dashboard reaches home.
        /// </summary>
        public void SetMainPageDashBoardPage()
        {
            Application.Current.MainPage = new NavigationPage(new Pages.DashBoardPage());
            MainViewModel.GetInstance().CustonToolBarViewModel = new CustonToolBarViewModel(
                "Menú", "#FFFFFF", 16);

            MainViewModel.GetInstance().HomeViewModel = new ViewModel.HomeViewModel();
            // GetCurrentPage returns DashBoardPage here, because it is the only page on the
            // freshly created stack. This call must therefore run after MainPage is replaced.
            Application.Current.MainPage.Navigation.InsertPageBefore(new Pages.HomePage() , GetCurrentPage());

        }

        public async Task NavigateToPageDashBoardPage()
        {
            var currentPage = GetCurrentPage();
            MainViewModel.GetInstance().DashBoardViewModel = new ViewModel.DashBoardViewModel();
            MainViewModel.GetInstance().CustonToolBarViewModel = new CustonToolBarViewModel(
                "Inicio", "#FFFFFF", 16);
            await currentPage.Navigation.PushAsync(new Pages.DashBoardPage());
        }



        public async Task NavigateToForgotPage()
        {
            await Application.Current.MainPage.Navigation.PushAsync(new Pages.ForgotPasswordPage());
        }
        
       

        /// <summary>
        /// Pops the top page of the main page's stack, with animation.
        /// </summary>
        public async Task GoBack()
        {
            await Application.Current.MainPage.Navigation.PopAsync();
        }

        private Page GetCurrentPage()
        {
            // LastOrDefault returns the top of the main page's stack, or null when the stack is
            // empty.
            return Application.Current.MainPage.Navigation.NavigationStack
                .LastOrDefault(); 

        }

        public async Task NavigateToPensumPage()
        {

            var currentPage = GetCurrentPage();
            MainViewModel.GetInstance().CustonToolBarViewModel = new CustonToolBarViewModel(
                "Pensum", "#FFFFFF", 16);

            MainViewModel.GetInstance().RecordPageViewModel = new ViewModel.RecordPageViewModel();

            await currentPage.Navigation.PushAsync(new Pages.PensumPage());
        }
        


        public async Task NavigateToQualificationPage()
        {
            var currentPage = GetCurrentPage();
            MainViewModel.GetInstance().CustonToolBarViewModel = new CustonToolBarViewModel(
                "Calificaciones", "#FFFFFF", 16);

            MainViewModel.GetInstance().QualificationPageViewModel = new ViewModel.QualificationPageViewModel();
            MainViewModel.GetInstance().QualificationMedioPageViewModel = new ViewModel.QualificationMedioPageViewModel();

            await currentPage.Navigation.PushAsync(new Pages.QualificationPage());
        }

        public async Task NavigateToBillingPage()
        {
            var currentPage = GetCurrentPage();
            MainViewModel.GetInstance().CustonToolBarViewModel = new CustonToolBarViewModel(
                "Balance y pagos", "#FFFFFF", 16);

    
            MainViewModel.GetInstance().BillingMainViewModel = new ViewModel.BillingMainViewModel();


            await currentPage.Navigation.PushAsync(new Pages.BillingPage());

        }

        public async Task NavigateToNotificationPage(bool showNaviteBar = false)
        {
            var curertPage = GetCurrentPage();
            MainViewModel.GetInstance().CustonToolBarViewModel = new CustonToolBarViewModel(
               "Notificaciones", "#FFFFFF", 16);
            MainViewModel.GetInstance().NotificationPageViewModel = new ViewModel.NotificationPageViewModel(showNaviteBar);

            // If the top page is already a NotificationPage, it is popped first, so repeated calls
            // replace it instead of stacking copies. A new NotificationPage is built here only to
            // obtain its type for the comparison.
            if (curertPage.Navigation.NavigationStack[curertPage.Navigation.NavigationStack.Count - 1].GetType() == new Pages.NotificationPage().GetType())
            {
                await curertPage.Navigation.PopAsync();
            }
                
            await curertPage.Navigation.PushAsync(new Pages.NotificationPage(), false);
        }


        /// <summary>
        /// Because this is async void, callers cannot await it. The switch to the login page may
        /// finish after the caller has moved on, and exceptions are not returned to the caller.
        /// </summary>
        public async void ExitSession()
        {
            // Cached dashboard, course, notification and billing entries are invalidated by key
            // before the secure login and token are erased.
            await BlobCache.LocalMachine.InvalidateObject<UserDetailsModel>("GetDetailDashboardData");
            await BlobCache.LocalMachine.Invalidate("CurrentCoursesStudent");
            await BlobCache.LocalMachine.Invalidate("NotificationListLocal");
            await BlobCache.LocalMachine.Invalidate("IdNotification");
            await BlobCache.LocalMachine.InvalidateObject<BillsModel>("billingsDataCache");
            
            
            await BlobCache.Secure.EraseLogin();
            await BlobCache.Secure.Invalidate("TokenUser");
            

            // Global login state is reset, and a new LoginViewModel replaces the old one so the
            // login page does not reuse the previous instance.
            AppCommonData.IsStudentLogin = false;
            AppCommonData.StudenIdLoggin = "";
            MainViewModel.GetInstance().LoginViewModel = null;
            MainViewModel.GetInstance().LoginViewModel = new ViewModel.LoginViewModel();
            // Replacing MainPage discards the entire previous navigation stack, so the user cannot
            // navigate back into the ended session.
            Application.Current.MainPage = new NavigationPage(new Pages.LoginPage());

        }



        public async Task  GotoReportPage()
        {
            var currentPage = GetCurrentPage();
            MainViewModel.GetInstance().ReportPageViewModel = new ViewModel.ReportPageViewModel();
            await currentPage.Navigation.PushAsync(new Pages.ReportPage());
        }

        public async Task GotoChagePasswordPage()
        {
            var currentPage = GetCurrentPage();
            MainViewModel.GetInstance().ChagePasswordPageViewModel = new ViewModel.ChagePasswordPageViewModel(false);
            await currentPage.Navigation.PushAsync(new Pages.ChagePasswordPage());
        }

   
        public async Task GotoNotificationPageDetail(string idNotification = "")
        {
           
            var currentPage = GetCurrentPage();
            // Unlike most other methods, no view model is created before the detail page is
            // pushed, and it opens without animation.
            await currentPage.Navigation.PushAsync(new Pages.NotificationDetailPage(),false);
 
        }

    }
}
