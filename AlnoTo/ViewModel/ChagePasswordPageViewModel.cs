/*
 * Validates and submits a password change. The command checks, in order, that all three fields are
 * filled, that the new password matches its confirmation and that the device is online. Each
 * failed check shows a message and stops. Only then does it post the current and new password with
 * the bearer token. On success the server's message is shown. An Unauthorized reply calls
 * ExitSession, and other failures show the generic error.
 */
using System;
using System.Threading.Tasks;
using AlnoTo.Model;
using AlnoTo.Services;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace AlnoTo.ViewModel
{
    /// <summary>
    /// Changes the student's password: the current one, the new one and its confirmation.
    /// </summary>
    public class ChagePasswordPageViewModel : BaseViewModel
    {
        #region Attributes
        private NavigationServices navigationServices;
        private DialogServices dialogServices;
        private ApiServices apiServices;
        private Command changePasswordCommand;
        private string currentPassword;
        private string newPassword;
        private string confirmPassword;
        private bool showNaviteBar;
        private bool showOwnBar;
        #endregion

        /// <summary>
        /// showNativeBar picks the toolbar. True gives ShowNaviteBar true and ShowOwnBar false, and
        /// false gives the reverse.
        /// </summary>
        public ChagePasswordPageViewModel(bool showNativeBar)
        {
            navigationServices = new NavigationServices();
            dialogServices = new DialogServices();
            apiServices = new ApiServices();
            ShowNaviteBar = showNativeBar;
            ShowOwnBar = !showNativeBar;
        }

        #region Properties
        public string CurrentPassword { get => currentPassword; set => SetProperty(ref currentPassword, value); }
        public string NewPassword { get => newPassword; set => SetProperty(ref newPassword, value); }
        public string ConfirmPassword { get => confirmPassword; set => SetProperty(ref confirmPassword, value); }
        public bool ShowNaviteBar { get => showNaviteBar; set => SetProperty(ref showNaviteBar, value); }
        public bool ShowOwnBar { get => showOwnBar; set => SetProperty(ref showOwnBar, value); }

        public Command ChangePasswordCommand
        {
            // The command is created once, on first read. Its CanExecute is !IsBusy, and the
            // IsBusy setter calls ChangeCanExecute on it. The button is therefore disabled during
            // a request, and a second tap cannot start a second post.
            get { return changePasswordCommand ?? (changePasswordCommand = new Command(async () => await ExecuteChangePasswordCommand(), () => !IsBusy)); }
        }
        #endregion

        private async Task ExecuteChangePasswordCommand()
        {
            IsBusy = true;
            try
            {
                // Whitespace-only input counts as empty, so a field holding "  " fails here.
                if (string.IsNullOrWhiteSpace(CurrentPassword) || string.IsNullOrWhiteSpace(NewPassword) || string.IsNullOrWhiteSpace(ConfirmPassword))
                {
                    await dialogServices.ShowMessage("Mensaje", "Todos los datos son obligatorios.");
                    return;
                }

                // The comparison is ordinal and case-sensitive, so "Abc" and "abc" do not match.
                if (NewPassword != ConfirmPassword)
                {
                    await dialogServices.ShowMessage("Mensaje", "La nueva contraseña y su confirmación no coinciden.");
                    return;
                }

                // Connectivity is checked after validation, so input errors are reported even
                // while offline.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await dialogServices.ShowMessage("Mensaje", CommonMessageUI.NotInternetAccess);
                    return;
                }

                // The body serializes to an object with password and newPassword fields, and the
                // student id travels in the query string.
                var response = await apiServices.Post<GenericResponseApi>(new { password = CurrentPassword, newPassword = NewPassword },
                    "api/Security/ChangePassword?studentId=" + AppCommonData.StudenIdLoggin, "Bearer ", AppCommonData.TokenUserLoggin);
                if (response.IsSuccess)
                {
                    var result = (GenericResponseApi)response.Result;
                    await dialogServices.ShowMessage("Mensaje", result.Message);
                    // Type is matched as a substring, so any type containing "Success" navigates
                    // back. Other types leave the user on the page with the server's message.
                    if (result.Type.Contains("Success"))
                        await navigationServices.GoBack();
                }
                else if (response.Message.Contains("Unauthorized"))
                {
                    await dialogServices.ShowMessage("Mensaje", CommonMessageUI.ExpiredTokenMessage);
                    navigationServices.ExitSession();
                }
                else
                {
                    await dialogServices.ShowMessage("Mensaje", CommonMessageUI.Error500Message);
                }
            }
            catch (Exception ex)
            {
                // Exception details are shown only in DebugMode; otherwise the error is swallowed
                // and IsBusy still resets.
                if (AppCommonData.DebugMode)
                    await dialogServices.ShowMessage("DebugMode On", ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
