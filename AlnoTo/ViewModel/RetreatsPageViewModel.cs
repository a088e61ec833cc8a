/*
 * Shows the student's enrolled courses, lets them mark courses for withdrawal, and submits the
 * withdrawal. Loadata or RefreshCommand fetch the courses and turn each one into a
 * RetreatsDataModel row; the row's selected state, enabled state and color come from its grade.
 * GetWithdrawStatus is started without being awaited and updates IsWithdrawOpen when it completes.
 * RetreatSubjectCommand checks the marked rows and opens TermsConditionsPopup, but the submission
 * itself happens in the constructor's MessagingCenter handler. That handler runs when a
 * ConfirmPasswordPopup sends "RetretsSubjecs", and on success it reloads the list. RetreatsData is
 * the state shared by the loaders, the command and the handler.
 */
using System;
using System.Collections.Generic;
using AlnoTo.Model;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Linq;
using Acr.UserDialogs;
using AlnoTo.Services;
using AlnoTo.Pages;
using Plugin.Connectivity;
using Akavache;
using AlnoTo.Interfaces;
using Rg.Plugins.Popup.Extensions;

namespace AlnoTo.ViewModel
{
    public class RetreatsPageViewModel : BaseViewModel
    {
        NavigationServices navigationServices;
        private Command refreshCommand;
        ApiServices apiServices;
        DialogServices dialogServices;
        private Command retreatSubjectCommand;
        /// <summary>
        /// Set to true in the constructor and later overwritten by GetWithdrawStatus once the
        /// IsOpen call completes.
        /// </summary>
        private  bool isWithdrawOpen;

        public RetreatsPageViewModel()
        {
            apiServices = new ApiServices();
            dialogServices = new DialogServices();
            navigationServices = new NavigationServices();
            IsWithdrawOpen = true;
            // Subscribed with this instance as subscriber. The string argument from the popup is
            // sent together with the course codes, and a null argument is replaced by an empty
            // string.
            MessagingCenter.Subscribe<ConfirmPasswordPopup, string>(this, "RetretsSubjecs", async (sender, arg) => {
                UserDialogs.Instance.ShowLoading("Cargando");
                // The IP address comes from the platform's IIPAddressManager implementation. The
                // machine name is the device model and OS version joined by "|". Both are placed
                // in the query string without escaping.
                string ipAddress = DependencyService.Get<IIPAddressManager>().GetIPAddress();
                var devideInformatio = Plugin.DeviceInfo.CrossDeviceInfo.Current;
                var machineName = devideInformatio.Model + "|" + devideInformatio.Version;
                var connection = Plugin.Connectivity.CrossConnectivity.Current;
                List<string> codesForRetreats = new List<string>();
                // Only rows that are marked and still have no grade are submitted. Rows graded "R"
                // start with IsRetreat true but are skipped because their Calification is not
                // null. Example: rows graded null (marked), "R" and null (unmarked) yield exactly
                // one code.
                foreach (var item in RetreatsData)
                {
                    if (item.IsRetreat == true)
                        if (item.Calification == null)
                            codesForRetreats.Add(item.ADV_REQ_CDE);
                }
                if (connection.IsConnected == true)
                {
                        Response response = await apiServices.PostRetreat<WithdrawResponseApi>(codesForRetreats, arg ?? "", "api/Retiro/Retirar?" + "studentId=" + AppCommonData.StudenIdLoggin + "&machineName=" + machineName + "&ipAddress=" + ipAddress, "Bearer ", AppCommonData.TokenUserLoggin);
                        // Result is cast before IsSuccess is checked, so the failure branches
                        // below read fields of this same object.
                        var withdrawResponse = (WithdrawResponseApi)response.Result;
                        if (response.IsSuccess == true)
                        {
                            UserDialogs.Instance.HideLoading();
                            // The confirmation page is pushed modally first and the list is
                            // reloaded afterwards, so the rows pick up the server's updated
                            // grades.
                            await Application.Current.MainPage.Navigation.PushModalAsync(new RetreatsDonePage());
                            await ExecuteRefreshCommand();
                        }
                        else

                            if (response.Message.Contains("Unauthorized") && withdrawResponse.Correquisitos == null)
                        {
                            UserDialogs.Instance.HideLoading();
                            await dialogServices.ShowMessage("Mensaje", "Contraseña incorrecta.");

                        }
                        else
                        if (withdrawResponse.Message != "")
                        {
                            UserDialogs.Instance.HideLoading();
                            await dialogServices.ShowMessage("Mensaje", withdrawResponse.Message);

                        }
                        else

                    if (withdrawResponse.Correquisitos != null)
                        {
                            // Builds one line per correquisite entry under a heading. Two entries
                            // give the heading plus two lines, each naming the course being
                            // withdrawn and the course that must be selected with it.
                            string AllCorrequisitos = "Favor revisar los siguientes correquisitos:";
                            foreach (var item in withdrawResponse.Correquisitos)
                            {
                                AllCorrequisitos += "\n Para retirar " + item.Descripcion + " (" + item.Clave + "), debe también seleccionar " + item.DescripcionCO + " (" + item.ClaveCO + ")";
                            }
                            UserDialogs.Instance.HideLoading();
                            await dialogServices.ShowMessage("Mensaje", AllCorrequisitos);

                        }
                        else
                        {
                            // Reached when the reply failed, its Message was empty, and no
                            // correquisite list came back.
                            UserDialogs.Instance.HideLoading();
                            await dialogServices.ShowMessage("Mensaje", "Ha ocurrido un inconveniente, favor intentarlo mas tarde.");

                        }
                }
                else {
                    // When there is no connection, the codes have already been collected but
                    // nothing is sent.
                    UserDialogs.Instance.HideLoading();
                    await dialogServices.ShowMessage("Mensaje", CommonMessageUI.NotInternetAccess);
                }
            });

        }
        /// <summary>
        /// A grade of "r" or "R" means the course is already withdrawn. Null or any other grade
        /// returns false.
        /// </summary>
        bool CheckIfRetreat(string CALIFICACION)
        {
            if (CALIFICACION == null)
            {
                return false;
            }
              
           
            if (CALIFICACION.ToUpper() == "R")
            {
                return true;
            }
            else
            {
                return false;
            }
           
        }
        /// <summary>
        /// The inverse of CheckIfRetreat: a row stays enabled unless its grade is "R" in either
        /// case, and a null grade counts as enabled.
        /// </summary>
        bool CheckIfEnable(string CALIFICACION)
        {
            if (CALIFICACION == null)
                return true;
            else
            if (CALIFICACION.ToUpper() == "R")
                return false;
            return true;
        }
        /// <summary>
        /// Withdrawn rows get #bfbfbf. Every other grade, including null, gets #eeeeee.
        /// </summary>
        Color CheckTheColorForCell(string CALIFICACION)
        {
            if (CALIFICACION == null)
                return Color.FromHex("#eeeeee");
            else
            if (CALIFICACION.ToUpper() == "R")
                return Color.FromHex("#bfbfbf");
            return Color.FromHex("#eeeeee");
        }

        /// <summary>
        /// RetreatsData is replaced before the connectivity check, so the list is emptied even when
        /// offline. Because the method is async void, callers continue without waiting. Exceptions
        /// are shown only in debug mode.
        /// </summary>
        public async void Loadata()
        {
                IsBusy = true;
                RetreatsData = new ObservableCollection<RetreatsDataModel>();
                var connection = CrossConnectivity.Current;
            try
            {
                if (connection.IsConnected == true)
                {

                    await LoandOnlineStudentRetreats();
                }

                else
                {
                    await dialogServices.ShowMessage("Mensaje", CommonMessageUI.NotInternetAccess);
                }


            }
            catch (Exception ex) {
                if (AppCommonData.DebugMode == true)
                {
                    await dialogServices.ShowConfirm("InconvenienteDebugMode", "En Mantenimiento."+ex.Message);
                }
                
            }
            finally
            {
                IsBusy = false;
            }
                
           
        }

        async Task LoandOnlineStudentRetreats()
        {
            Response response = await apiServices.Get<ObservableCollection<RetreatsModel>>("api/Retiro/GetCourses?" + "studentId=" + AppCommonData.StudenIdLoggin, "Bearer ", AppCommonData.TokenUserLoggin);
            if (response.IsSuccess == true)
            {
                    ObservableCollection<RetreatsModel> retreats = (ObservableCollection<RetreatsModel>)response.Result;
                    // A null grade counts as still active, and only the exact uppercase "R" counts
                    // as withdrawn, while the row helpers also accept "r". Example: grades null,
                    // "R" and "A" give RetreatSubjectsActive "1" and AllRetreatSubjects 1.
                    var fretreatsCourses = retreats.Where(course => course.CALIFICACION == null);
                    RetreatSubjectsActive = fretreatsCourses.Count().ToString();
                    var fretreatsCourses2 = retreats.Where(course => course.CALIFICACION == "R");
                    AllRetreatSubjects = fretreatsCourses2.Count();
                    // Started without awaiting, so IsWithdrawOpen may change after the rows have
                    // been filled.
                    GetWithdrawStatus(AppCommonData.StudenIdLoggin, "Bearer ", AppCommonData.TokenUserLoggin);
                    // An empty reply adds a single placeholder row with only SubjectName set, so
                    // the list never shows blank.
                    if (retreats.Count == 0)
                    {
                        RetreatsData.Add(new RetreatsDataModel()
                        { SubjectName = "No hay asignaturas disponibles para retirar." });
                    }
                    else

                    {

                        foreach (RetreatsModel items in retreats)
                        {

                            // Each row copies the course fields and derives IsRetreat,
                            // IsNotIRetreat and the cell color from the grade. Calification and
                            // ADV_REQ_CDE are kept because the submission filter reads them.
                            RetreatsData.Add(new RetreatsDataModel()
                            {
                                TeacherName = items.NOMBRE_PROFESOR,
                                SubjectName = items.CRS_TITLE,
                                ClassRoom = items.AULA,
                                Course_CDE = items.CodigoMateria,
                                CreditsSubject = items.CREDITOS,
                                IsRetreat = CheckIfRetreat(items.CALIFICACION),
                                ColorRetreatsCell = CheckTheColorForCell(items.CALIFICACION),
                                IsNotIRetreat = CheckIfEnable(items.CALIFICACION),
                                Calification = items.CALIFICACION,
                                ADV_REQ_CDE=items.ADV_REQ_CDE

                            });



                        }

                        
                    }
                }
            else
            {
                // Only Unauthorized gets a response: a session-expired message followed by
                // ExitSession. Any other failure leaves the list empty without a message.
                if (response.Message.Contains("Unauthorized"))
                {
                    UserDialogs.Instance.HideLoading();
                    await dialogServices.ShowMessage("Mensaje", "Su sesión ha expirado, inicie sesión nuevamente.");
                    navigationServices.ExitSession();
                }


            }
        }

    
    /// <summary>
    /// Rechecks whether withdrawals are open without reloading the courses.
    /// </summary>
    public void SetStatus()
        {
            
            GetWithdrawStatus(AppCommonData.StudenIdLoggin, "Bearer ", AppCommonData.TokenUserLoggin);
        }

        /// <summary>
        /// Any unsuccessful reply closes withdrawals by setting IsWithdrawOpen to false. A
        /// successful reply copies the server's IsOpen flag.
        /// </summary>
        async void GetWithdrawStatus(string studenIdLoggin, string bearer, string tokenUserLoggin)
        {

            
                Response response = await apiServices.Get<WithdrawStatus>("api/Retiro/IsOpen?" + "studentId=" + studenIdLoggin, bearer, tokenUserLoggin);
                if (response.IsSuccess == true)
                {
                    WithdrawStatus withdrawStatus = (WithdrawStatus)response.Result;
                    IsWithdrawOpen = withdrawStatus.IsOpen;

                }
                else
                {
                    IsWithdrawOpen = false;
                }
            

        }

        bool isRefreShin;
        public bool IsRefreShin { get => isRefreShin; set { SetProperty(ref this.isRefreShin, value); } }

        /// <summary>
        /// Number of courses graded exactly "R" in the last load.
        /// </summary>
        int allRetreatSubjects;

        public int AllRetreatSubjects
        {
            get
            {
                return allRetreatSubjects;
            }
            set
            {
                SetProperty(ref this.allRetreatSubjects, value);
            }
        }

        public bool IsWithdrawOpen
        {
            get
            {
                return isWithdrawOpen;
            }
            set
            {
                SetProperty(ref this.isWithdrawOpen, value);
                // Raised again after SetProperty, so a change notification for IsWithdrawOpen goes
                // out on every assignment.
                OnPropertyChanged("IsWithdrawOpen");
            }
        }



        /// <summary>
        /// Count of courses with a null grade, stored as text.
        /// </summary>
        string retreatSubjectsActive;
        public string RetreatSubjectsActive { get => retreatSubjectsActive; set => SetProperty(ref this.retreatSubjectsActive, value); }

        #region COMMAND
        public Command RetreatSubjectCommand
        {
            get
            {
                return retreatSubjectCommand ?? (retreatSubjectCommand = new Command(ExecuteRetreatSubjectCommand));
            }
        }

        public Command RefreshCommand
        {
            get
            {
                // Wraps the Task-returning refresh in an async lambda, so the message handler can
                // also await the same method directly.
                return refreshCommand ?? (refreshCommand = new Command(async () => await ExecuteRefreshCommand()));
            }
        }
        #endregion

        ObservableCollection<RetreatsDataModel> retreatsData;

        public ObservableCollection<RetreatsDataModel> RetreatsData
        {
            get => retreatsData;
            set => SetProperty(ref this.retreatsData, value);
        }

        #region COMMAND
        private async Task ExecuteRefreshCommand()
        {
            IsBusy = true;
            IsRefreShin = true;
            // A new collection is assigned so that bindings switch to a fresh, empty list before
            // loading.
            RetreatsData = new ObservableCollection<RetreatsDataModel>();
            RetreatsData.Clear();

            try
            {
                // Same request and row mapping as LoandOnlineStudentRetreats, with two
                // differences: an empty reply adds no placeholder row, and every failure,
                // including Unauthorized, gets the generic message.
                Response response = await apiServices.Get<ObservableCollection<RetreatsModel>>("api/Retiro/GetCourses?" + "studentId=" + AppCommonData.StudenIdLoggin, "Bearer ", AppCommonData.TokenUserLoggin);
                if (response.IsSuccess == true)
                {
                    
                        ObservableCollection<RetreatsModel> retreats = (ObservableCollection<RetreatsModel>)response.Result;
                        var fretreatsCourses = retreats.Where(course => course.CALIFICACION == null);
                        RetreatSubjectsActive = fretreatsCourses.Count().ToString();
                        var fretreatsCourses2 = retreats.Where(course => course.CALIFICACION == "R");
                        AllRetreatSubjects = fretreatsCourses2.Count();
                        GetWithdrawStatus(AppCommonData.StudenIdLoggin, "Bearer ", AppCommonData.TokenUserLoggin);
                        foreach (RetreatsModel items in retreats)
                        {
                            RetreatsData.Add(new RetreatsDataModel()
                            {
                                TeacherName = items.NOMBRE_PROFESOR,
                                SubjectName = items.CRS_TITLE,
                                ClassRoom = items.AULA,
                                Course_CDE = items.CodigoMateria,
                                CreditsSubject = items.CREDITOS,
                                IsRetreat = CheckIfRetreat(items.CALIFICACION),
                                ColorRetreatsCell = CheckTheColorForCell(items.CALIFICACION),
                                IsNotIRetreat = CheckIfEnable(items.CALIFICACION),
                                Calification = items.CALIFICACION,
                                ADV_REQ_CDE=items.ADV_REQ_CDE

                            });

                        }
                    }
                
                
                else
                {
                    await dialogServices.ShowMessage("Mensaje", "Ha ocurrido un inconveniente, favor intentarlo mas tarde.");
                }

            }
            catch (Exception ex)
            {
                if (AppCommonData.DebugMode == true)
                {
                    await dialogServices.ShowMessage("Title", "Eroor retreat: " + ex.Message);
                }
              
               
            }
            finally

            {
                // Both flags are reset even after an exception, so the busy and refreshing states
                // always end.
                IsBusy = false;
                IsRefreShin = false;
            }




        }

        /// <summary>
        /// Re-entry guard for ExecuteRetreatSubjectCommand. It is set under a lock on the command
        /// parameter and cleared in the finally block.
        /// </summary>
        bool isInCall;
        private async void ExecuteRetreatSubjectCommand(object sender)
        {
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
                // numRetreat counts rows not marked, and codesForRetreats holds marked rows that
                // have no grade. Example: three ungraded rows with two marked give two codes and
                // numRetreat 1, so the popup opens. If every row is marked, numRetreat is 0 and
                // the "no courses available" message is shown instead.
                var aloneRetreats = RetreatsData.Where(x => x.IsRetreat == false);
                int numRetreat = aloneRetreats.Count();
                List<string> codesForRetreats = new List<string>();
                foreach (var item in RetreatsData)
                {
                    if (item.IsRetreat == true)
                        if (item.Calification == null)
                            codesForRetreats.Add(item.ADV_REQ_CDE);
                }
                if (codesForRetreats.Count == 0)
                {
                    await dialogServices.ShowMessage("Mensaje", "Tiene que selecionar al menos una asignatura.");
                }
                else
                {
                    if (numRetreat > 0)     //go to page disclamer!
                    {
                        TermsConditionsPopup termsConditionsPopup = new TermsConditionsPopup();
                        await Application.Current.MainPage.Navigation.PushPopupAsync(termsConditionsPopup);
                    }
                    else
                    {
                        await dialogServices.ShowMessage("Mensaje", "No tiene asignaturas disponibles para retirar");
                    }
                }
            }
            catch(Exception ex)
            {
                // Exceptions produce a message only in debug mode. The guard and IsBusy are still
                // reset in finally.
                if (AppCommonData.DebugMode == true)
                    await dialogServices.ShowMessage("Mensaje", "Inconveniente en RetirosViewModel+ " + ex.Message);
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
