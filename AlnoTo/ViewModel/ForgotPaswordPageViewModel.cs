/*
 * Backs the forgotten-password screen. It holds the student id the user types, checks that the id
 * is not blank, and on command asks the API to reset that student's password. The send command
 * runs the whole flow in one method. It shows a loading indicator and a dialog for each outcome,
 * and goes back one page after a successful request. IsBusy is raised at the start and cleared in
 * finally, and both commands' can-execute predicates read it.
 */
using AlnoTo.Model;
using AlnoTo.Services;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity.Abstractions;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AlnoTo.ViewModel
{
    public class ForgotPaswordPageViewModel :BaseViewModel
    {
        #region [ Attributes ]
        private NavigationServices navigationServices;
        private DialogServices dialogServices;
        private ApiServices apiServices;
        #endregion

        #region [ Contructor ]

        public ForgotPaswordPageViewModel()
        {
            navigationServices = new NavigationServices();
            dialogServices = new DialogServices();
            apiServices = new ApiServices();
        }
        #endregion


        #region [ Validation ]

        /// <summary>
        /// Returns true only when IdStudent has at least one non-whitespace character. Null, "" and
        /// "   " all fail, so the send flow shows the mandatory-fields message instead of calling
        /// the API.
        /// </summary>
        private bool ValidateFields()
        {
            if (!string.IsNullOrEmpty(this.IdStudent) &&
                     !string.IsNullOrWhiteSpace(this.IdStudent) 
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
 
        #endregion


        #region [ Command ]

        private Command goToBackPageCommand;


        public Command GoToBackPageCommand
        {
            get
            {
                // The command is created on first access and cached in the field, so bindings get
                // the same Command instance each time. Its predicate reports it executable only
                // while IsBusy is false.
                return goToBackPageCommand ?? (goToBackPageCommand = new Command
                     (async () => await ExecuteGoToBackPageCommand(), () => { return !IsBusy; }));
            }
        }



        private Command sendRequestForPasswordForgottenCommand;

        public Command SendRequestForPasswordForgottenCommand
        {
            get
            {
                return sendRequestForPasswordForgottenCommand ?? (sendRequestForPasswordForgottenCommand = new Command
                     (async () => await ExecuteSendRequestForPasswordForgottenCommand(), () => { return !IsBusy; }));
            }
            
        }

        /// <summary>
        /// Checks input first, then connectivity, then calls the reset endpoint. The loading
        /// indicator is shown only after both checks pass, so the early returns before it have
        /// nothing to hide. Every later branch hides the indicator itself, because finally does
        /// not.
        /// </summary>
        private async Task ExecuteSendRequestForPasswordForgottenCommand ()
        {
            IsBusy = true;
            var connectivity = Plugin.Connectivity.CrossConnectivity.Current;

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


                   // The id is escaped before it goes into the query string, so an id such as "A
                   // 12&x" is sent as "A%2012%26x" and cannot add extra parameters.
                   var response = await apiServices.GetLogin("/api/Security/ResetPassword?studentId=" + Uri.EscapeDataString(IdStudent));


                    if (response.IsSuccess)
                    {
                        JObject jsonRes = (JObject)response.Result;


                        // A successful call can still report a failure in the JSON body. A "type"
                        // value containing "fail" is treated as an unknown student.
                        if (jsonRes.Value<string>("type").Contains("fail") == true)
                        {
                            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                            string mess = jsonRes.Value<string>("Message");

                            await dialogServices.ShowMessage("Mensaje", "Usuario inválido");
                            return;
                        }
                        else
                        {
                            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                            await dialogServices.ShowMessage("Mensaje", "Se ha enviado un mensaje a su correo electrónico, favor seguir los pasos para recuperar su contraseña.");

                            // Navigation back happens only after the awaited confirmation message
                            // call completes.
                            await navigationServices.GoBack();

                            return;
                        }



                    }
                    else
                    {
                        // HTTP-level failures are sorted by the text of response.Message. An
                        // "Unauthorized" message ends the session through ExitSession. Any other
                        // message, including "The request is invalid", shows the invalid-user
                        // dialog.
                        if (response.Message.Contains("Unauthorized"))
                        {
                            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                            await dialogServices.ShowMessage("Mensaje", "Su sesión ha expirado, inicie sesión nuevamente.");
                            navigationServices.ExitSession();
                            return;
                        }
                        else
                        {
                            if (response.Message.Contains("The request is invalid"))
                            {
                                Acr.UserDialogs.UserDialogs.Instance.HideLoading();


                                await dialogServices.ShowMessage("Mensaje", "Usuario inválido");
                                return;
                            }
                            else
                            {
                                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                                await dialogServices.ShowMessage("Mensaje", "Usuario inválido");
                                return;
                            }

                        }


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
                // Any exception thrown in the flow ends up here. The indicator is hidden
                // explicitly because finally only resets IsBusy.
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                await dialogServices.ShowMessage("Mensaje", CommonMessageUI.Error500Message);
                return;
               
            }
            finally
            {
                // Runs on every exit, including the early returns, so the !IsBusy predicates
                // report true again.
                IsBusy = false;
               
            }

        }


        #endregion


        #region [ Method ]

        private async Task ExecuteGoToBackPageCommand()
        {
            await navigationServices.GoBack();
        }

        #endregion

    }
}
