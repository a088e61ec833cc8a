/*
 * Lets the logged-in student save a name, phone and e-mail. The save command first checks that all
 * three fields are filled and that the device is online. It then posts them to the EditProfile
 * endpoint with the cached student id and bearer token, and shows the answer in a dialog. A
 * success shows the server's messages one per line. A message naming Unauthorized shows the
 * expired-token text and ends the session, and any other failure shows the generic server-error
 * text. IsBusy is set for the whole run, the command's can-execute check returns false while it is
 * set, and exceptions are shown only in debug mode.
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
    /// Edits the student's name, phone and e-mail; the server answers with its messages.
    /// </summary>
    public class ProfileEditViewModel : BaseViewModel
    {
        #region Attributes
        private NavigationServices navigationServices;
        private DialogServices dialogServices;
        private ApiServices apiServices;
        private Command saveProfileCommand;
        private string studentName;
        private string studentPhone;
        private string studentEmail;
        #endregion

        public ProfileEditViewModel()
        {
            navigationServices = new NavigationServices();
            dialogServices = new DialogServices();
            apiServices = new ApiServices();
            // Only the name is prefilled from the cache, so phone and e-mail start null and
            // validation fails until the user types both.
            StudentName = AppCommonData.StudenNameCache;
        }

        #region Properties
        public string StudentName { get => studentName; set => SetProperty(ref studentName, value); }
        public string StudentPhone { get => studentPhone; set => SetProperty(ref studentPhone, value); }
        public string StudentEmail { get => studentEmail; set => SetProperty(ref studentEmail, value); }

        public Command SaveProfileCommand
        {
            get { return saveProfileCommand ?? (saveProfileCommand = new Command(async () => await ExecuteSaveProfileCommand(), () => !IsBusy)); }
        }
        #endregion

        private bool ValidateFields()
        {
            return !string.IsNullOrWhiteSpace(StudentName) && !string.IsNullOrWhiteSpace(StudentPhone) && !string.IsNullOrWhiteSpace(StudentEmail);
        }

        private async Task ExecuteSaveProfileCommand()
        {
            IsBusy = true;
            try
            {
                if (!ValidateFields())
                {
                    await dialogServices.ShowMessage("Mensaje", "Todos los datos son obligatorios.");
                    return;
                }

                if (!CrossConnectivity.Current.IsConnected)
                {
                    await dialogServices.ShowMessage("Mensaje", CommonMessageUI.NotInternetAccess);
                    return;
                }

                var profile = new ProfileEditModel { StudentName = StudentName, StudentPhone = StudentPhone, StudentEmail = StudentEmail };
                // The student id travels in the query string, while the token is passed apart from
                // its "Bearer " prefix for the authorization header.
                var response = await apiServices.Post<ProfileEditResponseModel>(profile, "api/Student/EditProfile?studentId=" + AppCommonData.StudenIdLoggin, "Bearer ", AppCommonData.TokenUserLoggin);
                if (response.IsSuccess)
                {
                    var result = (ProfileEditResponseModel)response.Result;
                    await dialogServices.ShowMessage("Mensaje", string.Join("\n", result.Message));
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
                if (AppCommonData.DebugMode)
                    await dialogServices.ShowMessage("DebugMode On", ex.Message);
            }
            finally
            {
                // This runs on every exit, including the early returns after a failed check or
                // missing connection, so IsBusy never stays set.
                IsBusy = false;
            }
        }
    }
}
