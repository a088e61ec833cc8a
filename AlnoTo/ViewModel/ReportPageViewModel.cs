/*
 * Lets a logged-in student send a titled error report to the server and reacts to the reply. The
 * view binds TitleReport and ContentReport and runs SendReportCommand. The command checks that
 * both fields are filled, then posts them as query parameters with the stored student id and
 * bearer token. It then shows the server's message, returns to the previous page on success, or
 * ends the session when the reply says Unauthorized. An isInCall flag and IsBusy bracket each
 * send, so a repeated tap while one send is running is ignored.
 */
using System;
using Xamarin.Forms;
using AlnoTo.Services;
using AlnoTo.Model;
using AlnoTo.Interfaces;

namespace AlnoTo.ViewModel
{
    public class ReportPageViewModel:BaseViewModel
    {
        NavigationServices navigationServices;
        DialogServices dialogServices;
        ApiServices apiServices;
        private string contentReport;
        private string titleReport;
        private Command sendReportCommand;
        bool isInCall;
        public ReportPageViewModel()
        {
            navigationServices = new NavigationServices();
            dialogServices = new DialogServices();
            apiServices = new ApiServices();
        }

        /// <summary>
        /// True only when both fields hold at least one character. Whitespace-only text passes,
        /// because IsNullOrEmpty does not trim.
        /// </summary>
        bool validateFilds()
        {
            if (!String.IsNullOrEmpty(this.TitleReport)&&!String.IsNullOrEmpty(this.ContentReport))
                return true;
            return false;
        }

        public string TitleReport { get => titleReport; set => SetProperty(ref this.titleReport, value); }
        public string ContentReport { get => contentReport; set => SetProperty(ref this.contentReport, value); }

        #region COMMAND
        public Command SendReportCommand
        {
            get
            {
                // Created lazily on first access and cached, so every binding gets the same
                // Command instance.
                return sendReportCommand ?? (sendReportCommand = new Command(ExecuteSendReportCommand));
            }
        }

        async void ExecuteSendReportCommand(object sender)
        {
            // isInCall is checked and set under a lock on the command parameter, so a second run
            // started before the first finishes returns at once. The finally block clears the flag
            // again.
            lock (sender)
            {
                if (isInCall)
                    return;
                else
                    isInCall = true;
            }
            IsBusy = true;
            try
            {
                     if (validateFilds() == true)
                        {
                            // Title and content go through Uri.EscapeDataString so spaces or & in
                            // free text cannot break the query string. The body is null, so all
                            // data travels in the URL.
                            AlnoTo.Model.Response response = await apiServices.Post<GenericResponseApi>(null, "api/Informes/PostAppErrors?" + "studentId=" + AppCommonData.StudenIdLoggin + "&titulo=" + Uri.EscapeDataString(TitleReport) + "&contenido=" + Uri.EscapeDataString(ContentReport), "Bearer ", AppCommonData.TokenUserLoggin);
                        if (response.IsSuccess == true)
                        {
                        GenericResponseApi generalResponse = (GenericResponseApi)response.Result;
                        // Only a Type containing "Success" closes the page. A Type matching
                        // neither "Success" nor "Failure" leaves the page open with no message.
                        if (generalResponse.Type.Contains("Success") == true)
                        {
                            await dialogServices.ShowMessage("Mensaje", generalResponse.Message);
                            await navigationServices.GoBack();
                        }
                        else
                        {
                            if (generalResponse.Type.Contains("Failure") == true)
                            {
                                await dialogServices.ShowMessage("Mensaje", generalResponse.Message);
                            }
                        }
                        }
                        else
                        {
                                if (response.Message.Contains("Unauthorized"))
                                {
                                    // The loading overlay is hidden before the dialog so the
                                    // message is visible, and ExitSession runs only after the user
                                    // dismisses it.
                                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                                    await dialogServices.ShowMessage("Mensaje", "Su sesión ha expirado, inicie sesión nuevamente.");
                                    navigationServices.ExitSession();
                                }
                                else
                                {
                                    await dialogServices.ShowMessage("Mensaje", "Inconveneinte intentelo mas tarde.");
                                }
                        }
                    }
                    else
                    {
                        await dialogServices.ShowMessage("Mensaje", "Todos los datos son obligatorios.");
                    }
            }
            catch (Exception ex)
            {
                // Outside debug mode an exception produces no message at all; the finally block
                // still resets the guard and IsBusy.
                if (AppCommonData.DebugMode == true)
                    await dialogServices.ShowMessage("Error debug Reportview mode. commad send:Debug mode ON: ", ex.Message);
            }
            finally
            {
                lock (sender)
                {
                    isInCall = false;
                }
                IsBusy = false;
            }

        }
        #endregion
    }
}
