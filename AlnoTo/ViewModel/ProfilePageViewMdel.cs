/*
 * Backs the student profile screen. On construction it checks connectivity, requests the logged-in
 * student's details from the API with the stored bearer token, and fills the bound photo and
 * identity fields. An unauthorized or other failed response shows a message and ends the session.
 * After any handled response a notification-count message goes out through MessagingCenter. All
 * seven commands are created lazily and are enabled only while IsBusy is false, and all but the
 * log-out command set IsBusy around their own work, so loading and navigation share one busy flag.
 */
using Acr.UserDialogs;
using AlnoTo.Model;
using AlnoTo.Pages;
using AlnoTo.Services;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AlnoTo.ViewModel
{
    public class ProfilePageViewMdel : BaseViewModel
    {
        private Command navigateToNotificationPageCommand;
        private ApiServices apiServices;
        private Command goToReportPageCommand;
        private DialogServices dialogServices;
        private ImageSource imageStundet;
        private NavigationServices navigationServices;
        private Command gotoChagePasswordPage;
        private Command gotoLoginPageCommand;
        private Command showContactUniversityPopupCommand;
        private Command gotoTermsConditionPageCommand;
        /// <summary>
        /// Starts white, the same value the contact popup command restores when it finishes, so the
        /// grey highlight shows only while that popup is being pushed.
        /// </summary>
        private Color backgroundColorClickEfect = Color.FromHex("#ffffff");
        private Command goToProfileEditPageCommand;
        private ObservableCollection<ProfileModelSections> sectionsGeneralItems;
        private bool showNaviteBar;
        private bool showOwnBar;
        private string studentFullName;
        private string studenId;
        private string studentCarrer;
        private string studentStatus;
        private string studentPhone;
        private string studentEmail;

        /// <summary>
        /// The two bar flags are always opposite: passing true shows the platform navigation bar
        /// and hides the page's own bar. Loading starts here without being awaited, so the
        /// constructor returns before the profile data arrives and the bound properties fill in
        /// later.
        /// </summary>
        public ProfilePageViewMdel(bool showNativeBar = false)
        {
            navigationServices = new NavigationServices();
            dialogServices = new DialogServices();
            apiServices = new ApiServices();
            ShowNaviteBar = showNativeBar;
            ShowOwnBar = !showNativeBar;
            LoandProfileSections();
        }
       
      

        /// <summary>
        /// Runs as async void from the constructor, so its exceptions cannot reach a caller; they
        /// are caught below, shown only when AppCommonData.DebugMode is set, and otherwise dropped.
        /// </summary>
        private async void LoandProfileSections()
        {
            // IsBusy disables every command on this page until the finally block clears it, and
            // that also happens on the early no-connection return.
            IsBusy = true;
            var conecction = CrossConnectivity.Current;

            try
            {
                if (!conecction.IsConnected)
                {
                    await dialogServices.ShowMessage("Mensaje", CommonMessageUI.NotInternetAccess);
                    return;
                }

                // The query uses the logged-in student id and token cached in AppCommonData; the
                // scheme and the token are passed to ApiServices as separate arguments.
                var response = await apiServices.Get<UserDetailsModel>($"api/Student/GetDetail?studentId={AppCommonData.StudenIdLoggin}","Bearer ", AppCommonData.TokenUserLoggin);
                if (response.IsSuccess)
                    {
                        var model = (UserDetailsModel)response.Result;

                        //Converting a Bytearraystring to ImageSource
                        // The factory hands back a new stream over the photo each time it runs, so
                        // every load of the image reads it whole; no photo gives an empty image.
                        ImageStundet = ImageSource.FromStream(() =>
                        {
                            return new MemoryStream(model.Image ?? new byte[0]);
                        });
                        // Only the photo comes from the response; name, id, career and status are
                        // copied from values already cached in AppCommonData.
                        StudentFullName = AppCommonData.StudenNameCache;
                        StudenId = AppCommonData.StudenIdLoggin;
                        StudentCarrer = AppCommonData.StudentCarrer;
                        StudentStatus = AppCommonData.StudentStatusCache;
            }
                    else if (response.Message.Contains("Unauthorized"))
                    {

                        // Any Acr.UserDialogs loading overlay is dismissed before the message is
                        // shown. The session is then ended, so the user must sign in again to get
                        // a fresh token.
                        UserDialogs.Instance.HideLoading();
                        await dialogServices.ShowMessage("Mensaje", CommonMessageUI.ExpiredTokenMessage);
                        navigationServices.ExitSession();
                    }
                    else
                    {
                        UserDialogs.Instance.HideLoading();
                        await dialogServices.ShowMessage("Mensaje", CommonMessageUI.Error500Message);
                        navigationServices.ExitSession();
                    }

                // Sent after every handled response, including the two that end the session, but
                // not after the no-connection return or an exception; subscribers listening for
                // this sender type and message name react to it.
                MessagingCenter.Send(this, "UpdateCountNotificationFromProfile");
            }
            catch (Exception ex)
            {
                if (AppCommonData.DebugMode)
                {
                    await dialogServices.ShowMessage("DegugMode On", ex.Message);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

         
        /// <summary>
        /// Each command is created on first access and cached in its field, so bindings always
        /// receive the same instance; its can-execute check reads IsBusy at the moment it is
        /// queried.
        /// </summary>
        public Command NavigateToNotificationPageCommand
        {
            get
            {
                return navigateToNotificationPageCommand ??
                    (navigateToNotificationPageCommand = new Command(async () => await ExecuteNavigateToNotificationPageCommand(),
                    () => { return !IsBusy; }));
            }
        }

        public Command GotoChagePasswordPage
        {
            get
            {
                return gotoChagePasswordPage ??
                    (gotoChagePasswordPage = new Command(async () => await ExecuteGotoChagePasswordPage(),
                    () => { return !IsBusy; }));
            }
        }

        /// <summary>
        /// Has no catch, unlike the other navigation handlers: a failure still clears IsBusy in
        /// finally, then propagates out of the command's async lambda.
        /// </summary>
        private async Task ExecuteGotoChagePasswordPage()
        {
            IsBusy = true;
            try
            {
                await navigationServices.GotoChagePasswordPage();
            }
            finally
            {
                IsBusy = false;
            }
        }

        public string StudentPhone
        {
            get { return studentPhone; }
            set { SetProperty(ref studentPhone, value); }
        }

        public string StudentEmail
        {
            get { return studentEmail; }
            set { SetProperty(ref studentEmail, value); }
        }

        public string StudentFullName
        {
            get { return studentFullName; }
            set { SetProperty(ref studentFullName, value); }
        }

        public string StudenId
        {
            get { return studenId; }
            set { SetProperty(ref studenId, value); }
        }

        public string StudentCarrer
        {
            get { return studentCarrer; }
            set { SetProperty(ref studentCarrer, value); }
        }

        public string StudentStatus
        {
            get { return studentStatus; }
            set { SetProperty(ref studentStatus, value); }
        }

        /// <summary>
        /// Set once per successful load with a stream factory; replacing it raises a change so the
        /// bound image reloads.
        /// </summary>
        public ImageSource ImageStundet
        {
            get { return imageStundet; }
            set { SetProperty(ref imageStundet, value); }
        }

        public bool ShowOwnBar
        {
            get { return showOwnBar; }
            set { SetProperty(ref showOwnBar, value); }
        }

        public bool ShowNaviteBar
        {
            get { return showNaviteBar; }
            set { SetProperty(ref showNaviteBar, value); }
        }

        public Command GoToReportPageCommand
        {
            get
            {
                return goToReportPageCommand ??
                    (goToReportPageCommand = new Command(async () => await ExecuteGoToReportPageCommand(),
                    () => { return !IsBusy; }));
            }
        }

        public Command GoToProfileEditPageCommand
        {
            get
            {
                return goToProfileEditPageCommand ??
                    (goToProfileEditPageCommand = new Command(async () => await ExecuteGoToProfileEditPageCommand(),
                    () => { return !IsBusy; }));
            }
        }

        public Command GotoTermsConditionPageCommand
        {

            get
            {
                return gotoTermsConditionPageCommand ??
                    (gotoTermsConditionPageCommand = new Command(async () => await ExecutegotoTermsConditionPageCommand(),
                    () => { return !IsBusy; }));
            }

        }

        public Color BackgroundColorClickEfect
        {
            get { return backgroundColorClickEfect; }
            set { SetProperty(ref backgroundColorClickEfect, value); }
        }

        public ObservableCollection<ProfileModelSections> SectionsGeneralItems
        {
            get { return sectionsGeneralItems; }
            set { SetProperty(ref sectionsGeneralItems, value); }
        }

        /// <summary>
        /// Unlike the other commands this one is synchronous and does not set IsBusy; it only ends
        /// the session.
        /// </summary>
        public Command GotoLoginPageCommand
        {
            get
            {
                return gotoLoginPageCommand ??
                    (gotoLoginPageCommand = new Command( ExecuteGotoLoginPageCommand,
                    () => { return !IsBusy; }));
            }
        }

        public Command ShowContactUniversityPopupCommand
        {
            get
            {
                return showContactUniversityPopupCommand ??
                    (showContactUniversityPopupCommand = new Command(async () => await ExecuteShowContactUniversityPopupCommand(),
                    () => { return !IsBusy; }));
            }
        }

        /// <summary>
        /// Navigation errors are shown only in debug mode, and IsBusy is reset in every case so the
        /// commands become available again.
        /// </summary>
        private async Task ExecuteNavigateToNotificationPageCommand()
        {
            IsBusy = true;
            try
            {
                await navigationServices.NavigateToNotificationPage(true);
            }
            catch (Exception ex)
            {
                if (AppCommonData.DebugMode)
                {
                    await dialogServices.ShowMessage("DebugMode on +: ", ex.Message);
                }
            }
            finally
            {
                IsBusy = false;
            }

        }

        private async Task ExecuteGoToProfileEditPageCommand()
        {
            IsBusy = true;
            try
            {
                await navigationServices.GoToProfileEditPage();
            }
            catch (Exception ex)
            {
                if (AppCommonData.DebugMode)
                {
                    await dialogServices.ShowMessage("DebugMode on +: ", ex.Message);
                }
            }
            finally
            {
                IsBusy = false;
            }

        }

        private async Task ExecuteGoToReportPageCommand()
        {
            IsBusy = true;
            try
            {
                await navigationServices.GotoReportPage();
            }
            catch (Exception ex)
            {
                if (AppCommonData.DebugMode)
                {
                    await dialogServices.ShowMessage("Mensaje:Error debug Mode: ", ex.Message);
                }
            }
            finally
            {
                IsBusy = false;
            }

        }

        /// <summary>
        /// The row colour turns light grey while the popup push is awaited and returns to white in
        /// finally, which gives tap feedback. An exception from the push is discarded without a
        /// message, and the colour and IsBusy are still restored.
        /// </summary>
        private async Task ExecuteShowContactUniversityPopupCommand()
        {
            IsBusy = true;
            BackgroundColorClickEfect = Color.FromHex("#FFD3D3D3");
            try
            {
                await Application.Current.MainPage.Navigation.PushPopupAsync(new ProfileContactUnisersityPopup());

            }
            catch (Exception)
            {
             
            }
            finally
            {
                BackgroundColorClickEfect = Color.FromHex("#ffffff");
                IsBusy = false;
            }
        }

        /// <summary>
        /// Pushes the terms page on the main page's navigation stack; a failure is discarded and
        /// only IsBusy is reset.
        /// </summary>
        private async Task ExecutegotoTermsConditionPageCommand()
        {
            IsBusy = true;
            try
            {
                await Application.Current.MainPage.Navigation.PushAsync(new TermsConditionsAppPage());

            }
            catch (Exception)
            {

            }
            finally
            {
                IsBusy = false;
            }
        }

        private void ExecuteGotoLoginPageCommand()
        {
            navigationServices.ExitSession();
        }


    }

    /// <summary>
    /// Holds only a section name; SectionsGeneralItems is typed as a collection of these.
    /// </summary>
    public class ProfileModelSections
    {
        public string SectionNames { get; set; }


    }
}
