/*
 * Loads the signed-in student's academic history into AcademicHistoryData for binding. LoandData
 * checks connectivity, then sends a bearer-token GET with the student id and programme code from
 * AppCommonData. It maps each returned row to a display model. An Unauthorized reply shows the
 * expired-session message and ends the session. IsBusy stays true for the whole call and is
 * cleared in finally, which also refreshes each command's CanExecute through BaseViewModel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Acr.UserDialogs;
using AlnoTo.Model;
using AlnoTo.Services;
using Plugin.Connectivity;

namespace AlnoTo.ViewModel
{
    /// <summary>
    /// The academic history of the programme in AppCommonData.StudenProgramCode.
    /// </summary>
    public class AcademicHistoryViewModel : BaseViewModel
    {
        private NavigationServices navigationServices;
        private DialogServices dialogServices;
        private ApiServices apiServices;
        private ObservableCollection<AcademicHistoryDataModel> academicHistoryData;

        public AcademicHistoryViewModel()
        {
            navigationServices = new NavigationServices();
            dialogServices = new DialogServices();
            apiServices = new ApiServices();
            AcademicHistoryData = new ObservableCollection<AcademicHistoryDataModel>();
        }

        public ObservableCollection<AcademicHistoryDataModel> AcademicHistoryData
        {
            get => academicHistoryData;
            set => SetProperty(ref academicHistoryData, value);
        }

        /// <summary>
        /// Being async void, callers cannot await it, so its exceptions are handled inside. Failure
        /// statuses other than Unauthorized, such as BadRequest, keep the previous rows and show
        /// nothing.
        /// </summary>
        public async void LoandData()
        {
            IsBusy = true;
            try
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await dialogServices.ShowMessage("Mensaje", CommonMessageUI.NotInternetAccess);
                    return;
                }

                // The token type carries a trailing space; ApiServices trims it before building
                // the Authorization header.
                var response = await apiServices.Get<List<AcademicHistoryModel>>($"api/Report/GetAcademicHistory?studentId={AppCommonData.StudenIdLoggin}&programCode={AppCommonData.StudenProgramCode}",
                    "Bearer ", AppCommonData.TokenUserLoggin);
                if (response.IsSuccess)
                {
                    // Rows are built in a new collection and assigned once, so the view gets one
                    // property change instead of a collection change for each row. An empty JSON
                    // array clears the list.
                    var rows = new ObservableCollection<AcademicHistoryDataModel>();
                    foreach (var item in (List<AcademicHistoryModel>)response.Result)
                    {
                        // PUNTOS is formatted with the invariant culture, so 3.5 shows as "3.5"
                        // whatever the device's locale.
                        rows.Add(new AcademicHistoryDataModel
                        {
                            SubjectName = item.DESCRIPCION,
                            ClassRoom = item.ASIGNATURA,
                            Qualification = item.CALIFICACION,
                            PointsSubject = item.PUNTOS.ToString(CultureInfo.InvariantCulture),
                            CreditsSubject = item.CREDITOS,
                            Observation = item.DESC_OBSERVACION
                        });
                    }
                    AcademicHistoryData = rows;
                }
                else if (response.Message.Contains("Unauthorized"))
                {
                    // Closes any Acr.UserDialogs loading indicator before the alert is shown.
                    UserDialogs.Instance.HideLoading();
                    await dialogServices.ShowMessage("Mensaje", CommonMessageUI.ExpiredTokenMessage);
                    navigationServices.ExitSession();
                }
            }
            catch (Exception ex)
            {
                // Exception details appear only in DebugMode; otherwise the failure passes
                // silently.
                if (AppCommonData.DebugMode)
                    await dialogServices.ShowConfirm("InconvenienteDebugMode", $"En Mantenimiento.{ex.Message}");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
