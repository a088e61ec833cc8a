/*
 * Backs the login screen: it holds the student id and password, validates them and authenticates
 * against the API. A successful login stores the id and token in AppCommonData and persists the
 * token and credentials in Akavache's secure cache. It also registers the device notification
 * token if one exists, then replaces the main page with the dashboard. Other commands open the
 * forgot-password page with a fresh view model or go straight to the dashboard. IsBusy brackets
 * the login flow and gates every command's can-execute predicate.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Akavache;
using AlnoTo.Model;
using AlnoTo.Services;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity.Abstractions;
using Xamarin.Forms;


namespace AlnoTo.ViewModel
{
    public class LoginViewModel : BaseViewModel
    {
        #region [ Attributes ]
        private NavigationServices navigationServices;
        private DialogServices dialogServices;
        private ApiServices apiServices;
        #endregion

        #region [ Contructor ]

        public LoginViewModel()
        {
            navigationServices = new NavigationServices();
            dialogServices = new DialogServices();
            apiServices = new ApiServices();
        }
        #endregion

        #region [ Validation ]

        /// <summary>
        /// Both PasswordStudent and the backing idStudent field must contain a non-whitespace
        /// character. Otherwise the login flow shows the mandatory-fields message.
        /// </summary>
        private bool ValidateFields()
        {
            if (!string.IsNullOrEmpty(this.PasswordStudent) &&
                    !string.IsNullOrWhiteSpace(this.PasswordStudent) && !string.IsNullOrEmpty(this.idStudent) &&
                     !string.IsNullOrWhiteSpace(this.idStudent)
                     )
            {
                return true;
            }

            return false;
        }

        #endregion

        #region [ Properties ]
        private String idStudent;

        public String IdStudent
        {
            get { return this.idStudent; }
            set { SetProperty(ref this.idStudent, value); }
        }




        private String passwordStudent;

        public String PasswordStudent
        {
            get { return this.passwordStudent; }
            set { SetProperty(ref this.passwordStudent, value); }
        }
        #endregion


        #region [ Command ]


        private Command autenticateUserCommand;

        public Command AutenticateUserCommand
        {
            get
            {
                return autenticateUserCommand ?? (autenticateUserCommand = new Command
                     (async () => await ExecuteAutenticateUserCommand(), () => { return !IsBusy; }));
            }
        }


        private Command goToDashPageCommand;


        public Command GoToDashPageCommand
        {
            get
            {
                // The method is synchronous, so it is passed directly as the command's action.
                return goToDashPageCommand ?? (goToDashPageCommand = new Command
                (ExecuteGoToDashPageCommand, () => { return !IsBusy; }));
            }
        }

        private Command goToForgotPageCommand;

        public Command GoToForgotPageCommand
        {
            get
            {
                return goToForgotPageCommand ?? (goToForgotPageCommand = new Command(async () => await ExecuteGoToForgotPageCommand(), () => { return !IsBusy; }));
            }
        }


        #endregion

        #region [ Method ]

        /// <summary>
        /// Sets the "Inicio" toolbar, then replaces the root page with the dashboard without
        /// authenticating. Unlike the login path, no DashBoardViewModel is created here.
        /// </summary>
        private void ExecuteGoToDashPageCommand()
        {

            MainViewModel.GetInstance().CustonToolBarViewModel = new CustonToolBarViewModel
                                ("Inicio", "#FFFFFF", 16);

            navigationServices.SetMainPageDashBoardPage();

        }

        private async Task ExecuteGoToForgotPageCommand ()
        {
            // A new instance is assigned before navigation, so the page starts with a null
            // IdStudent.
            MainViewModel.GetInstance().ForgotPaswordPageViewModel = new ForgotPaswordPageViewModel();

            await navigationServices.NavigateToForgotPage();



            return;
        }
        #endregion





        /// <summary>
        /// Validation and connectivity are checked before the loading indicator appears. The
        /// finally block hides the indicator on every path, including the early returns.
        /// </summary>
        private async Task ExecuteAutenticateUserCommand()
        {
            IsBusy = true;
            var connectivity = Plugin.Connectivity.CrossConnectivity.Current;
            // BlobCache.Secure is Akavache's encrypted store; the login token is saved there under
            // the key "TokenUser".
            var security = BlobCache.Secure;

            try
            {
                if (ValidateFields())
                {
                    if (!connectivity.IsConnected)
                    {
                        await dialogServices.ShowMessage("Mensaje", CommonMessageUI.NotInternetAccess);
                        return;
                    }
                    Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Cargando");




                    // The password goes in the JSON body and the escaped id in the query string.
                    // An empty string and null are passed where the later call passes "Bearer "
                    // and the session token.
                    var response = await apiServices.Post<UserSecurityModel>(new { password = PasswordStudent }, "api/Security/Login?studentId=" + Uri.EscapeDataString(IdStudent), "", null);


                    if (response.IsSuccess)
                    {
                        var user = (UserSecurityModel)response.Result;

                        // A "Failure" Type means the server rejected the login even though the
                        // HTTP call succeeded. Its Message is shown to the user as is.
                        if (user.Type.Contains("Failure") == true)
                        {
                            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                            await dialogServices.ShowMessage("Mensaje", user.Message);
                            return;
                        }
                        else
                        {
                            AppCommonData.StudenIdLoggin = IdStudent;
                            AppCommonData.TokenUserLoggin = user.Token;
                            await security.InsertObject("TokenUser", user.Token);

                            //Send notification token to API services
                            if (!String.IsNullOrEmpty(AppCommonData.DeviceToken))
                            {
                                // The result replaces response but is not checked, so a failed
                                // registration does not stop the login.
                                response = await apiServices.Post<object>(null, "api/Security/SetNotficationToken?" +
                                            "token=" + AppCommonData.DeviceToken, "Bearer ", AppCommonData.TokenUserLoggin);
                            }

                            MainViewModel.GetInstance().CustonToolBarViewModel = new CustonToolBarViewModel
                                                               ("Inicio", "#FFFFFF", 16);
                            // The dashboard view model is assigned before the main page is
                            // replaced. After that, the credentials are saved and IsStudentLogin
                            // is set to true.
                            MainViewModel.GetInstance().DashBoardViewModel = new DashBoardViewModel();
                            navigationServices.SetMainPageDashBoardPage();
                            await security.SaveLogin(IdStudent, PasswordStudent);
                            AppCommonData.IsStudentLogin = true;
                            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                            return;
                        }



                    }
                    else
                    {
                        // HTTP failures are classified by message text. "Unauthorized" means wrong
                        // credentials; anything else asks the user to retry later.
                        if (response.Message.Contains("Unauthorized"))
                        {
                            await dialogServices.ShowMessage("Mensaje", "Usuario o contraseña inválidos.");
                        }
                        else
                        {
                            await dialogServices.ShowMessage("Mensaje", "Inténtelo de nuevo mas tarde.");
                        }

                        return;
                    }



                }
                else
                {
                    await dialogServices.ShowMessage("Mensaje", "Todos los datos son obligatorios.");
                    return;
                }

            }
            catch (Exception)
            {
                // Exceptions end the flow without a message; the finally block still hides the
                // indicator and clears IsBusy.
                return;
              
            }
            finally
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                IsBusy = false;
               
            }



        }

    }
}
