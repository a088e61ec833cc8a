/*
 * Shows a popup for asking that a subject's grade be reviewed. The constructor fills its labels
 * and a picker of review elements from the object it is passed. The request button validates the
 * input, posts it with the stored bearer token and reports the outcome. It closes the popup, and
 * it also ends the session when the server answers Unauthorized. The back button never closes the
 * popup, and the cancel button does.
 */
using AlnoTo.Model;
using AlnoTo.Services;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace AlnoTo.Pages
{
    public partial class QuealificationPoppup : PopupPage
    {
        /// <summary>
        /// This holds the subject's CRS_CDE and is sent as the asignatura query parameter.
        /// </summary>
        private string ElementeIdReview { get; set; }
        private string SubjectCodeReview { get; set; }
        #region Attributes
        private ApiServices apiServices;
        private DialogServices dialogServices;
        private NavigationServices navigationServices;
        /// <summary>
        /// Set while a request is in flight so that repeated taps are ignored.
        /// </summary>
        private bool isInCall = false;
        #endregion
        public QuealificationPoppup(object responseResult)
        {
            InitializeComponent();

            this.apiServices = new ApiServices();
            this.dialogServices = new DialogServices();
            this.navigationServices = new NavigationServices();

            Loanddata(responseResult);
        }

        private void Loanddata(object responseResult)
        {
            // This is a direct cast, so an argument of another type throws from the constructor.
            var Result = (QualificationFinalReviewSubjectModel)responseResult;

            LabelSubject.Text = Result.Asignatura.CodigoCompleto + " " + Result.Asignatura.Nombre;
            LabelTeacherName.Text = Result.Asignatura.NombreProfesor;
            LabelQualification.Text = Result.Asignatura.Calificacion;
            PickerQualification.ItemsSource = Result.ElementosRevision;
            PickerQualification.ItemDisplayBinding = new Binding("Descripcion");
            ElementeIdReview = Result.Asignatura.CRS_CDE;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Called when page is apearin or showing
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Called when page is dissapearing or hiding
        }

        // Animations APPEARING DISAPPEARING
        protected override Task OnDisappearingAnimationBegin()
        {
            // Fades the content to full opacity over 250 ms when the closing animation starts.
            return Content.FadeTo(1, 250);
        }

        // Ovveriden from PopupPage
        protected override bool OnBackButtonPressed()
        {
            // Return true if you don't want to close this popup page when a back button is pressed
            return true;
        }

        // Invoked when background is clicked
        protected override bool OnBackgroundClicked()
        {
            // Background taps keep the PopupPage default behaviour.
            return base.OnBackgroundClicked();
        }

        /// <summary>
        /// Tap handlers run on the UI thread, so the flag, checked under a lock on the button,
        /// stops a quick double tap from posting twice. The finally block clears the flag after
        /// every path, early returns included.
        /// </summary>
        async void Button_OnClickedRequest(object sender, System.EventArgs e)
        {
            //If we're already in the middle of a call, bail!!
            lock (sender)
            {
                if (isInCall)
                    return;

                //Put this code inside the lock so we can never execute it twice at the same time
                isInCall = true;
            }
            try
            {
                // This needs both a non-empty comment and a picked element. Otherwise the message
                // at the end appears and the popup stays open.
                if (!string.IsNullOrEmpty(EditorRequest.Text) && PickerQualification.SelectedIndex > -1)
                {
                    Elementosrevision elementosrevision = (Elementosrevision)PickerQualification.SelectedItem;
                    // Every value travels in the query string and the body is null. Only the
                    // free-text comment is URL-escaped, and TrimEnd strips trailing whitespace
                    // from the subject code.
                    var urlRequestReview = "api/Revision/Solicitar?studentId=" + AppCommonData.StudenIdLoggin + "&asignatura=" + ElementeIdReview.TrimEnd() + "&elementoRevisionId=" + elementosrevision.Codigo + "&ComentarioAcedemico=" + Uri.EscapeDataString(EditorRequest.Text);

                    var response = await apiServices.Post<GenericResponseApi>(null, urlRequestReview, "Bearer ", AppCommonData.TokenUserLoggin);

                    if (response.IsSuccess)
                    {
                        var GenericResponse = (GenericResponseApi)response.Result;
                        // A successful HTTP response can still be a rejection: a Type containing
                        // "Failure" shows the server's message and closes the popup.
                        if (GenericResponse.Type.Contains("Failure"))
                        {
                            await dialogServices.ShowMessage("Mensaje", GenericResponse.Message);
                            await Application.Current.MainPage.Navigation.PopPopupAsync();
                            return;
                        }
                        await dialogServices.ShowMessage("Mensaje", "Solicitud realizada correctamente.");
                        await Application.Current.MainPage.Navigation.PopPopupAsync();
                        return;
                    }
                    // An exact "Unauthorized" message closes the popup before ExitSession runs.
                    if (response.Message.Equals("Unauthorized"))
                    {
                        await dialogServices.ShowMessage("Mensaje", "Su sesión ha expirado, inicie sesión nuevamente.");
                        await Application.Current.MainPage.Navigation.PopPopupAsync();
                        navigationServices.ExitSession();
                        return;
                    }
                    // Any other failure shows a generic message and closes the popup.
                    await dialogServices.ShowMessage("Mensaje", "Inconveniente al realizar la solicitud inténtelo mas tarde.");
                    await Application.Current.MainPage.Navigation.PopPopupAsync();
                    return;
                }
                await dialogServices.ShowMessage("Mensaje", "Todos los datos son obligatorios.");
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed, leaving the popup open. Details appear only in debug
                // mode.
                if (AppCommonData.DebugMode)
                {
                    await dialogServices.ShowMessage("Mensaje", "Error debug MODE:Button_OnClicked CODE:QuealificationPoppup " + ex.Message);
                }
            }
            finally
            {
                //Free the lock once the code has ran
                lock (sender)
                    isInCall = false;
            }
        }

        /// <summary>
        /// Closes the popup without sending anything. Errors are reported only in debug mode.
        /// </summary>
        async void Button_OnClickedCancel(object sender, System.EventArgs e)
        {
            try
            {
                await Application.Current.MainPage.Navigation.PopPopupAsync();
            }
            catch (Exception ex)
            {
                if (AppCommonData.DebugMode)
                {
                    await dialogServices.ShowMessage("Mensaje", "Error debug MODE:Button_OnClickedCancel CODE:QuealificationPoppup " + ex.Message);
                }
            }
        }
    }
}
