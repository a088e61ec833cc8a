/*
 * Drives the home menu. It builds a fixed list of eight menu entries, exposes the entry selected
 * in that list, and maps entries and dedicated buttons to navigation calls.
 * ManageNavigationCommand dispatches on the PageToNavigate string of SelectItemHome. Several GoTo
 * commands first write a fresh toolbar view model, and some also a fresh page view model, into
 * MainViewModel.GetInstance(), so the destination page reads state set here. The navigation
 * service is created once in the constructor and shared by every command.
 */
using System;
using AlnoTo.Services;
using Xamarin.Forms;
using System.Threading.Tasks;

using AlnoTo.Model;
using System.Collections.Generic;
using Plugin.Connectivity.Abstractions;

namespace AlnoTo.ViewModel
{
    public class HomeViewModel : BaseViewModel
    {

        #region [ Attributes ]
        private readonly NavigationServices navigationServices;
        
        #endregion


        #region [ Construtor ]

        /// <summary>
        /// LoandData is started but not awaited, so the constructor can return before HomeData is
        /// assigned. Bindings see the list only once the setter runs.
        /// </summary>
        public HomeViewModel()
        {

            this.navigationServices = new NavigationServices();
            LoandData();
          
        }

        /// <summary>
        /// The list is built inside Task.Run and assigned to HomeData from that task. Each
        /// PageToNavigate value must match a case label in ExecuteManageNavigationCommand to reach
        /// a page. "Logout" has no case, so it reaches the default branch, which ends the session.
        /// </summary>
        private async void LoandData()
        {
            await Task.Run(() => {
                HomeData = new List<HomeModel>() {
            new HomeModel(){ PathImage="ic_home.png", TitleImage="Inicio", PageToNavigate="DashBoardPage"},
            new HomeModel(){ PathImage="ic_perfil.png", TitleImage="Mi perfil ", PageToNavigate="ProfilePage"},
            new HomeModel(){ PathImage="ic_course.png", TitleImage="Asignaturas", PageToNavigate="SubjectPage"},
            new HomeModel(){ PathImage="ic_historial.png", TitleImage="Pensum", PageToNavigate="PensumPage"},
            new HomeModel(){ PathImage="ic_grade.png", TitleImage="Calificaciones", PageToNavigate="QualificationPage"},
             new HomeModel(){ PathImage="ic_balance.png", TitleImage="Balance y pagos", PageToNavigate="BillPage"},
             new HomeModel(){ PathImage="ic_notification.png", TitleImage="Notificaciones", PageToNavigate="NotificationPage"},
              new HomeModel(){ PathImage="ic_logoff.png", TitleImage="Cerrar sesión", PageToNavigate="Logout"}
            };
                });
            
        }
        #endregion


        #region [ Properties ]

        private IList<HomeModel> homeData;

        public IList<HomeModel> HomeData
        {
            set
            {
                SetProperty(ref homeData, value);
            }
            get
            {
                return homeData;
            }
        }

        #endregion


        #region [ Command ]

        private Command manageNavigationCommand;

        public Command ManageNavigationCommand
        {
            get
            {
                // Uses the generic Command<object> with no can-execute predicate, so unlike the
                // other commands it is not gated on IsBusy. The parameter is the bound command
                // argument.
                return manageNavigationCommand ?? (manageNavigationCommand = new Command
                    <object>(ExecuteManageNavigationCommand));
            }
        }
        /// <summary>
        /// Casts the parameter to HomeModel but switches on SelectItemHome.PageToNavigate, so
        /// SelectItemHome must be set before the command runs. A null SelectItemHome throws inside
        /// try and is caught, leaving the current page in place.
        /// </summary>
        private async void ExecuteManageNavigationCommand(object sender)
        {
            IsBusy = true;

            var homeModel = (HomeModel)sender;

            try
            {
                // Example: selecting the "Calificaciones" entry, whose value is
                // "QualificationPage", calls NavigateToQualificationPage. Any value with no
                // matching case falls to default and calls ExitSession.
                switch (SelectItemHome.PageToNavigate)
                {

                    case "DashBoardPage":
                        await navigationServices.NavigateToPageDashBoardPage();
                        break;

                    case "ProfilePage":
                        await navigationServices.NavigateToProfilePage(false);
                        break;
                    case "SubjectPage":
                        await navigationServices.NavigateToMainTabPageSubjects();
                        break;

                    case "MenuPage":
                        await navigationServices.NavigateToPageDashBoardPage();
                        break;

                    case "QualificationPage":
                        await navigationServices.NavigateToQualificationPage();
                        break;
                    
                    case "BillPage":
                        await navigationServices.NavigateToBillingPage();
                        break;

                    case "NotificationPage":
                        await navigationServices.NavigateToNotificationPage(false);
                        break;
                    case "PensumPage":
                        await navigationServices.NavigateToPensumPage();
                        break;

                    case "DetailsPage":
                        await navigationServices.NavigateToProfilePage(false);
                        break;
                    case "BookSpacePage":
                        await navigationServices.NavigateTobibliotecaPage();
                        break;
                    default:
                        navigationServices.ExitSession();
                        break;



                }


            }
            catch (Exception)
            {
             
                // Navigation failures end here without a message; finally still clears IsBusy.
                return;
               
            }
            finally
            {
                IsBusy = false;
               
            }
        }




        private Command goToDashBoardPageCommand;

        public Command GoToDashBoardPageCommand
        {
            get
            {
                return goToDashBoardPageCommand ?? (goToDashBoardPageCommand = new Command
                (async () => await ExecuteGoToDashBoardPageCommand(), () => { return !IsBusy; }));
            }
        }


        /// <summary>
        /// Navigates to the dashboard without replacing the toolbar view model, unlike the other
        /// GoTo commands.
        /// </summary>
        private async Task ExecuteGoToDashBoardPageCommand()
        {

            await navigationServices.NavigateToPageDashBoardPage();


        }


        /// <summary>
        ///  Propiedad para obtener el elemento seleccionado
        ///  de la lista de Home
        /// </summary>
        private HomeModel selectItemHome;

        /// <summary>
        /// ManageNavigationCommand reads this value to choose its destination.
        /// </summary>
        public HomeModel SelectItemHome
        {
            get{ return this.selectItemHome; }
            set { SetProperty(ref this.selectItemHome, value); }
        }

        private Command goToAsignaturasPageCommand;


        public Command GoToAsignaturasPageCommand
        {
            get
            {
                return goToAsignaturasPageCommand ?? (goToAsignaturasPageCommand = new Command
                 (async () => await ExecuteGoToAsignaturasPageCommand(), () => { return !IsBusy; }));
            }
        }

        /// <summary>
        /// Replaces the toolbar and both the subjects and retreats view models on MainViewModel
        /// before navigating. The tabbed subjects page therefore starts from new instances each
        /// time this command runs.
        /// </summary>
        private async Task ExecuteGoToAsignaturasPageCommand()
        {
                MainViewModel.GetInstance().CustonToolBarViewModel = new CustonToolBarViewModel
                        ("Asignaturas", "#FFFFFF", 16);
                MainViewModel.GetInstance().SubjectsViewModel = new SubjectsViewModel();
                MainViewModel.GetInstance().RetreatsPageViewModel = new RetreatsPageViewModel();
                await navigationServices.NavigateToMainTabPageSubjects();
        }

        private Command goToProfilePageCommand;

        public Command GoToProfilePageCommand
        {
            get
            {
                return goToProfilePageCommand ?? (goToProfilePageCommand = new Command
                    (async () => await ExecuteGoToProfilePage(), () => { return !IsBusy; }));
            }
        }

        private async Task ExecuteGoToProfilePage()
        {
        }



        private Command goToPensumPageCommand;

        public Command GoToPensumPageCommand
        {
            get
            {
                return goToPensumPageCommand ?? (goToPensumPageCommand = new Command
                    (async () => await ExecuteGoToPensumPageCommand(),() => !IsBusy ));
            }
        }

        /// <summary>
        /// Gives the page a new toolbar titled "Pensum" and a new PensumPageViewModel before
        /// navigating. The toolbar arguments are the title, a hex colour string and 16.
        /// </summary>
        private async Task ExecuteGoToPensumPageCommand()
        {
            MainViewModel.GetInstance().CustonToolBarViewModel = new CustonToolBarViewModel ("Pensum", "#FFFFFF", 16);
            MainViewModel.GetInstance().PensumPageViewModel = new PensumPageViewModel();
            await navigationServices.NavigateToPensumPage();
        }



        private Command goToQualificationPageCommad;

        public Command GoToQualificationPageCommad
        {
            get
            {
                return goToQualificationPageCommad ?? (goToQualificationPageCommad = new Command
                      (async () => await ExecuteGoToQualificationPageCommad(), () => { return !IsBusy; }));
            }
        }

        /// <summary>
        /// Follows the same pattern for grades: a toolbar titled "Calificaciones", a fresh
        /// QualificationPageViewModel, then navigation.
        /// </summary>
        private async Task ExecuteGoToQualificationPageCommad()
        {
            MainViewModel.GetInstance().CustonToolBarViewModel = new CustonToolBarViewModel
                        ("Calificaciones", "#FFFFFF", 16);
            MainViewModel.GetInstance().QualificationPageViewModel = new QualificationPageViewModel();
            await navigationServices.NavigateToQualificationPage();
        }




        private Command goToBillingPageCommand;

        public Command GoToBillingPageCommand
        {
            get
            {
                return goToBillingPageCommand ?? (goToBillingPageCommand = new Command
                    (async () => await ExecuteGoToBillingPageCommand(), () => { return !IsBusy;}));
            }
        }

        /// <summary>
        /// Only the toolbar is replaced here; no billing view model is created before
        /// NavigateToBillingPage.
        /// </summary>
        private async Task ExecuteGoToBillingPageCommand()
        {
                MainViewModel.GetInstance().CustonToolBarViewModel = new CustonToolBarViewModel
                                   ("Balance y pagos", "#FFFFFF", 16);
                await navigationServices.NavigateToBillingPage();
        }

        private Command goToNotificationPageCommand;

        public Command GoToNotificationPageCommand
        {
            get
            {
                return goToNotificationPageCommand ?? (goToNotificationPageCommand = new Command
                     (async () => await ExecuteGoToNotificationPageCommand(), () => { return !IsBusy; }));
            }
        }

        private async Task ExecuteGoToNotificationPageCommand()
        {
            MainViewModel.GetInstance().CustonToolBarViewModel = new CustonToolBarViewModel
                              ("Notificaciones", "#FFFFFF", 16);
            // Constructs NotificationPageViewModel with false and navigates with false. This is
            // the same argument the menu dispatch passes for "NotificationPage".
            MainViewModel.GetInstance().NotificationPageViewModel = new NotificationPageViewModel(false);
            await navigationServices.NavigateToNotificationPage(false);
        }


        #endregion
    }
}
