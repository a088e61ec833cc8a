/*
 * Backs two pages of a student's grades: one lists final grades per subject and opens a revision
 * form, and the other lists revision requests and can cancel one. Both view models start loading
 * from their constructors without awaiting. Each load checks connectivity, calls the API with the
 * logged-in student id and bearer token, and ends the session when the server reports the token as
 * unauthorized. In the grades model, Groups holds each subject with its single detail row.
 * ExpandedGroups is the bound list of header copies at the same positions, and each copy carries
 * its detail row only while expanded; a tap toggles a subject by replacing its copy.
 */
using Akavache;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Xamarin.Forms;
using AlnoTo.Model;
using AlnoTo.Services;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using AlnoTo.Pages;

namespace AlnoTo.ViewModel
{
    /// <summary>
    /// Index i of ExpandedGroups is kept matching index i of Groups: the loaders add entries in the
    /// same order, and toggles replace an entry in place rather than adding or removing one.
    /// </summary>
    public class QualificationPageViewModel : BaseViewModel
    {

        NavigationServices navigationServices;
        Command tapExpandItemCommand;
        ICommand showComfirmPoppupCommand;
        DialogServices dialogServices;
        ApiServices apiServices;
        /// <summary>
        /// The list the view binds to; its entries are new copies of Groups entries, rebuilt by
        /// UpdateList whenever a subject is toggled.
        /// </summary>
        ObservableCollection<QualificationFinalViewModel> _expandedGroups;
        /// <summary>
        /// Holds the full grade groups, each with its subject header and one detail row; the
        /// Expanded flag of each group records which subjects are open.
        /// </summary>
        ObservableCollection<QualificationFinalViewModel> Groups;
        string totalCreditsTrimester;
        string totalPointsTrimester;
        string totalIndexTrimester;
        string codSubject;
        double progressQualificationRevision;
        string progressText;
        string qualificationTime;
        bool isVisibleLimitQulificationPercent;
        object tapData;
        /// <summary>
        /// Set while a revision-form request is running, so further taps on the review button
        /// return at once.
        /// </summary>
        bool isInCall;

        /// <summary>
        /// Loadata is async void, so the constructor returns before the data arrives; bindings
        /// first see IsBusy true and the new empty collections, which are assigned before the first
        /// await.
        /// </summary>
        public QualificationPageViewModel()
        {
            dialogServices = new DialogServices();
            apiServices = new ApiServices();
            navigationServices = new NavigationServices();
            Loadata();
        }

        /// <summary>
        /// Swaps the entry at index in ExpandedGroups for a new copy built from the header values
        /// of itm. When exp is true, the copy also gets the first detail row of Groups[index], so
        /// the expanded view shows it. Removing and then inserting at the same index keeps the two
        /// lists aligned and raises collection-change events for the view. An index outside the
        /// list throws.
        /// </summary>
        void UpdateList(int index, QualificationFinalViewModel itm, bool exp)
        {

            var qualif = new QualificationFinalViewModel(itm.SubjectName, itm.ImageProfesor, itm.TeacherName, itm.TeacherEmail, itm.Cod_Subject, itm.RevisionRemainingTimes, exp);

            if (exp)
            {
                qualif.Add(Groups[index].FirstOrDefault());
                ExpandedGroups.RemoveAt(index);
                ExpandedGroups.Insert(index, qualif);
            }
            else
            {
                ExpandedGroups.RemoveAt(index);
                ExpandedGroups.Insert(index, qualif);
            }
        }
        /// <summary>
        /// Loads the final grades once. It resets both lists, stops with a message when offline,
        /// and otherwise hands the rows to the non-empty or the empty loader. IsBusy is reset in
        /// finally on every path, including the early offline return.
        /// </summary>
        private async void Loadata()
        {


            IsBusy = true;

            // New instances replace any earlier lists, and the ExpandedGroups setter notifies the
            // view of the swap.
            ExpandedGroups = new ObservableCollection<QualificationFinalViewModel>();
            Groups = new ObservableCollection<QualificationFinalViewModel>();

            var crossConnectivity = CrossConnectivity.Current;


            try
            {
                if (!crossConnectivity.IsConnected)
                {
                    await dialogServices.ShowMessage("Mensaje", CommonMessageUI.NotInternetAccess);
                    return;
                }

                var response = await apiServices
                     .Get<ObservableCollection<QualificationFinalModel>>(
                     $"api/Report/FinalGrade?studentId={AppCommonData.StudenIdLoggin}", "Bearer ", AppCommonData.TokenUserLoggin);

                if (response.IsSuccess)
                {
                    var finalGrades = (ObservableCollection<QualificationFinalModel>)response.Result;
                    if (finalGrades.Count > 0)
                    {
                        LoandQualifications(finalGrades);
                    }
                    else
                    {
                        LoandQualificationsEqualToZero();
                    }
                }
                else
                {
                    // Failures other than an expired session show nothing here, and the page keeps
                    // its empty lists.
                    if (response.Message.Contains("Unauthorized"))
                    {
                        // Closes any loading indicator shown through Acr.UserDialogs before
                        // showing the expiry message and leaving the session.
                        Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                        await dialogServices.ShowMessage("Mensaje", "Su sesión ha expirado, inicie sesión nuevamente.");
                        navigationServices.ExitSession();
                    }

                }


            }
            catch (Exception ex)
            {
                // Exceptions are shown only in debug mode; otherwise they are swallowed and the
                // lists stay as they were.
                if (AppCommonData.DebugMode)
                {
                    await dialogServices.ShowConfirm("InconvenienteDebugMode", $"En Mantenimiento.{ex.Message}");
                }
            }
            finally
            {
                IsBusy = false;
            }

        }

        /// <summary>
        /// Precondition: the list has at least one row, because the index and points totals are
        /// read from element 0; Loadata calls this only when Count &gt; 0.
        /// </summary>
        void LoandQualifications(ObservableCollection<QualificationFinalModel> finalGradesStudent)
        {
            // Sums each row's credits after rounding them one by one, skipping null credits; for
            // credits 3.4 and 2.6 this gives 3 + 3 = "6". Math.Round uses banker's rounding by
            // default, so 2.5 rounds to 2.
            TotalCreditsTrimester = finalGradesStudent.Where(ffinalGradesStudent => ffinalGradesStudent.CREDITOS != null).Sum(ffinalGradesStudent => Math.Round((double)ffinalGradesStudent.CREDITOS)).ToString();

            // The trimester index and points come from the first row alone, not from a sum over
            // the rows.
            TotalIndexTrimester = finalGradesStudent[0].INDICE_TRIM;

            TotalPointsTrimester = finalGradesStudent[0].PUNTOS_APROB;

            foreach (var itemFinalStudent in finalGradesStudent)
            {
                // Only rows with both credits and a remaining revision time become groups; a row
                // with credits but no remaining time still counts in TotalCreditsTrimester yet
                // gets no group.
                if (itemFinalStudent.CREDITOS != null)
                {
                    if (itemFinalStudent.RevisionRemainingTime != null)
                    {
                        // A row without a teacher name is listed with none.
                        Groups.Add(new QualificationFinalViewModel(itemFinalStudent.DESC_ASIGNATURA, "", itemFinalStudent.NOMBRE_PROFESOR?.Trim(), itemFinalStudent.ProfesorEmail, itemFinalStudent.CRS_CDE, (double)itemFinalStudent.RevisionRemainingTime, false)
                    {
                        new QualificationFinalExpandModel { Credits = Math.Round((double)itemFinalStudent.CREDITOS).ToString(), Points = itemFinalStudent.PUNTOS_APROB, Qualification = itemFinalStudent.CALIFICACION, Cod_Subj = itemFinalStudent.CRS_CDE , RevisionRemainingTime = itemFinalStudent.RevisionRemainingTime, IsRevisionEnable = itemFinalStudent.Revisada}
                        
                    });

                    }


                }


            }

            // All is set to the same collection instance as Groups, not a copy, so changes to one
            // show in the other.
            All = Groups;
            // Builds the bound list with one header copy per group, in the same order, and adds
            // the detail rows only for groups already marked expanded.
            foreach (var itm in All)
            {
                var qualif = new QualificationFinalViewModel(itm.SubjectName, itm.ImageProfesor, itm.TeacherName, itm.TeacherEmail, itm.Cod_Subject, itm.RevisionRemainingTimes, itm.Expanded);

                if (itm.Expanded)
                {
                    foreach (var item in itm)
                    {
                        qualif.Add(item);
                    }
                }

                ExpandedGroups.Add(qualif);
            }
            // Stamps the load with the current date in the long-date pattern ("D") of the es-MX
            // culture.
            QualificationTime = "Actualizado " + DateTime.Now.ToString("D", new CultureInfo("es-MX"));
        }

        /// <summary>
        /// Used when the API returns no rows. It zeroes the totals and shows a single placeholder
        /// group whose subject text is the no-data message and whose detail row is blank.
        /// </summary>
        void LoandQualificationsEqualToZero()
        {
            TotalCreditsTrimester = "0";

            TotalIndexTrimester = "0";

            TotalPointsTrimester = "0";

            Groups.Add(new QualificationFinalViewModel(CommonMessageUI.DataEqualToZeroMessage, "", "", "", "", 0, false) { new QualificationFinalExpandModel { Credits = "", Points = "", Qualification = "", Cod_Subj = "", RevisionRemainingTime=0, IsRevisionEnable=false } });

            All = Groups;
            // Same copy step as in LoandQualifications, here applied to the one placeholder group.
            foreach (var itm in All)
            {
                var qualif = new QualificationFinalViewModel(itm.SubjectName, itm.ImageProfesor, itm.TeacherName, itm.TeacherEmail, itm.Cod_Subject, itm.RevisionRemainingTimes, itm.Expanded);

                if (itm.Expanded)
                {
                    foreach (var item in itm)
                    {
                        qualif.Add(item);
                    }
                }

                ExpandedGroups.Add(qualif);
            }
            QualificationTime = "Actualizado " + DateTime.Now.ToString("D", new CultureInfo("es-MX"));
        }

        /// <summary>
        /// Collapses every open subject. Inside the loop only the Expanded flags of Groups change,
        /// and UpdateList edits ExpandedGroups, so Groups itself is not modified while it is being
        /// enumerated. Errors are swallowed.
        /// </summary>
        public void RefreshListViewUI()
        {
            IsBusy = true;
            try
            {
                foreach (var itm in Groups)
                {
                    if (itm.Expanded == true)
                    {
                        var index = Groups.IndexOf(itm);
                        Groups[index].Expanded = false;

                        UpdateList(index, itm, false);
                    }
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                IsBusy = false;
            }
        }


        /// <summary>
        /// Set by ExecuteTapExpandItemCommand to the remaining revision time of the subject that
        /// was just expanded.
        /// </summary>
        public double ProgressQualificationRevision
        {
            get
            {
                return progressQualificationRevision;
            }
            set
            {
                SetProperty(ref progressQualificationRevision, value, nameof(ProgressQualificationRevision));
            }
        }

        /// <summary>
        /// True after a tap expands a subject and false after a tap collapses one;
        /// RefreshListViewUI collapses groups without changing it.
        /// </summary>
        public bool IsVisibleLimitQulificationPercent
        {
            get
            {
                return isVisibleLimitQulificationPercent;
            }
            set
            {
                SetProperty(ref isVisibleLimitQulificationPercent, value, nameof(IsVisibleLimitQulificationPercent));
            }
        }

        public string QualificationTime
        {
            get
            {
                return qualificationTime;
            }
            set
            {
                SetProperty(ref qualificationTime, value, nameof(QualificationTime));
            }
        }

        public string ProgressText
        {
            get
            {
                return progressText;
            }
            set
            {
                SetProperty(ref progressText, value, nameof(ProgressText));
            }
        }

        /// <summary>
        /// Holds the course code of the last subject expanded by a tap; it is not cleared on
        /// collapse.
        /// </summary>
        public string CodSubject
        {
            get
            {
                return codSubject;
            }
            set
            {
                SetProperty(ref codSubject, value, nameof(CodSubject));
            }
        }


        public object TapData
        {
            get
            {
                return tapData;
            }
            set
            {
                SetProperty(ref tapData, value, nameof(TapData));
            }
        }


        /// <summary>
        /// Created on first read and reused afterwards.
        /// </summary>
        public Command TapExpandItemCommand => tapExpandItemCommand ?? (tapExpandItemCommand = new Command(ExecuteTapExpandItemCommand));
        /// <summary>
        /// The parameter is the tapped header from ExpandedGroups, and its position there is used
        /// to read and flip the matching Groups entry, which relies on the two lists staying
        /// aligned. If the item is not found, IndexOf gives -1, Groups[-1] throws, and the catch
        /// ignores the tap.
        /// </summary>
        void ExecuteTapExpandItemCommand(object s)
        {
            var itm = (QualificationFinalViewModel)s;

            var index = ExpandedGroups.IndexOf(itm);



            try
            {
                if (Groups[index].Expanded)
                {
                    IsVisibleLimitQulificationPercent = false;

                    Groups[index].Expanded = false;
                    UpdateList(index, itm, false);
                }
                else
                {
                    IsVisibleLimitQulificationPercent = true;

                    ProgressQualificationRevision = itm.RevisionRemainingTimes;


                    Groups[index].Expanded = true;
                    CodSubject = Groups[index].Cod_Subject;
                    UpdateList(index, itm, true);
                }
            }
            catch (Exception ex)
            {

            }
        }


        public string TotalPointsTrimester
        {
            get
            {
                return totalPointsTrimester;
            }
            set
            {
                SetProperty(ref totalPointsTrimester, value, nameof(TotalPointsTrimester));
            }
        }


        public string TotalIndexTrimester
        {
            get
            {
                return totalIndexTrimester;
            }
            set
            {
                SetProperty(ref totalIndexTrimester, value, nameof(TotalIndexTrimester));
            }
        }

        /// <summary>
        /// Set only by the two loaders, as text.
        /// </summary>
        public string TotalCreditsTrimester
        {
            get
            {
                return totalCreditsTrimester;
            }
            set
            {
                SetProperty(ref totalCreditsTrimester, value, nameof(TotalCreditsTrimester));
            }
        }

        /// <summary>
        /// Refers to the same instance as Groups once a load has filled it; it stays null before
        /// that.
        /// </summary>
        public ObservableCollection<QualificationFinalViewModel> All { get; set; }

        public ObservableCollection<QualificationFinalViewModel> ExpandedGroups
        {
            get { return _expandedGroups; }
            set { SetProperty(ref _expandedGroups, value, nameof(ExpandedGroups)); }
        }


        /// <summary>
        /// The command parameter is the QualificationFinalExpandModel detail row whose review
        /// button was tapped.
        /// </summary>
        public ICommand ShowComfirmPoppupCommand => showComfirmPoppupCommand ?? (showComfirmPoppupCommand = new Command<QualificationFinalExpandModel>(async (QualificationFinalExpandModel qualificationFinalExpandModel) => await ExecuteShowComfirmPoppupCommand(qualificationFinalExpandModel)));
        /// <summary>
        /// Opens the revision request form for one subject. It checks that the row allows revision,
        /// checks connectivity, fetches the form for the student and course code, and pushes the
        /// form as a popup. Every path that enters the try clears isInCall and IsBusy in finally.
        /// </summary>
        async Task ExecuteShowComfirmPoppupCommand(QualificationFinalExpandModel qualificationFinalForReview)
        {
            // Checks and sets isInCall under a lock on the tapped row. A repeat tap returns before
            // the try, so its finally never clears the flag that the running call still needs.
            lock (qualificationFinalForReview)
            {
                if (isInCall)
                {
                    return;
                }
                isInCall = true;
            }
            IsBusy = true;

            var crossConnectivity = CrossConnectivity.Current;
            try
            {
                // A null IsRevisionEnable is treated as allowed; only an explicit false blocks the
                // request.
                if (qualificationFinalForReview.IsRevisionEnable !=null)
                {
                    if (qualificationFinalForReview.IsRevisionEnable == false)
                    {
                        await dialogServices.ShowMessage("Mensaje","Esta revisión no esta disponible.");
                        return;
                    }
                }


                if (!crossConnectivity.IsConnected)
                {
                    await dialogServices.ShowMessage("Mensaje", CommonMessageUI.NotInternetAccess);
                    return;
                }

                var response = await apiServices
                  .Get<QualificationFinalReviewSubjectModel>(
                  $"api/Revision/GetFormulario?studentId={AppCommonData.StudenIdLoggin}&asignatura={qualificationFinalForReview.Cod_Subj}", "Bearer ", AppCommonData.TokenUserLoggin);
                if (response.IsSuccess)
                {
                    // response.Result goes to the popup exactly as Get returned it, without a cast
                    // here.
                    var popup = new QuealificationPoppup(response.Result);

                    await Application.Current.MainPage.Navigation.PushPopupAsync(popup);

                    return;
                }
                else
                {
                    // Any failure whose message contains "Unauthorized" ends the session; every
                    // other failure shows a generic retry message.
                    if (response.Message.Contains("Unauthorized"))
                    {
                        Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                        await dialogServices.ShowMessage("Mensaje", "Su sesión ha expirado, inicie sesión nuevamente.");
                        navigationServices.ExitSession();
                        return;
                    }
                    else
                    {
                        await dialogServices.ShowMessage("Mensaje", "Inconveniente intentelo de nuevo mas tarde.");
                        return;
                    }
                    
                }
            

               
            }
            catch (Exception ex)
            {
                // Exceptions end the call without a message; finally still clears the flag and the
                // busy state.
                return;
            }
            finally
            {
                lock (qualificationFinalForReview)
                {
                    isInCall = false;
                }

                IsBusy = false;
            }
        }

    }


   

    /// <summary>
    /// Lists the student's revision requests and cancels one on demand, reloading the list after a
    /// successful cancel.
    /// </summary>
    public  class QualificationReviewStatusPageViewModel : BaseViewModel
    {
        NavigationServices navigationServices;
        ApiServices apiServices;
        DialogServices dialogServices;

        /// <summary>
        /// Replaced with a new collection on each load, so a reload after a cancel starts from an
        /// empty list.
        /// </summary>
        ObservableCollection<QualificationFinalReviewModel> qualificationReviewData;
        /// <summary>
        /// LoandData is async void, so loading continues after the constructor returns.
        /// </summary>
        public QualificationReviewStatusPageViewModel()
        {
            dialogServices = new DialogServices();
            apiServices = new ApiServices();
            navigationServices = new NavigationServices();
            LoandData();
        }
        /// <summary>
        /// Creates the list before setting IsBusy and checking connectivity, so the view has an
        /// empty collection even when offline. Errors are shown only in debug mode.
        /// </summary>
        async void LoandData()
        {
            QualificationReviewData = new ObservableCollection<QualificationFinalReviewModel>();

            var crossConnectivity = CrossConnectivity.Current;

            IsBusy = true;
            try
            {

                if (!crossConnectivity.IsConnected)
                {
                    await dialogServices.ShowMessage("Mensaje",CommonMessageUI.NotInternetAccess);
                    return;
                }
                else
                {
                    await LoandOnlineQualificatiosReviews();
                }

               
            }
            catch (Exception ex)
            {
                if (AppCommonData.DebugMode)
                {
                    await dialogServices.ShowMessage("Mensaje", "Error : Debug Mode On:LoandData QualificationReviewStatusPageViewModel: " + ex.Message);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Fetches the revisions and fills QualificationReviewData; it relies on LoandData having
        /// created that collection first.
        /// </summary>
        async Task LoandOnlineQualificatiosReviews()
        {

            var response = await apiServices
                  .Get<ObservableCollection<QualificationFinalReviewModel>>(
                  $"api/Revision/GetRevisions?studentId={AppCommonData.StudenIdLoggin}", "Bearer ", AppCommonData.TokenUserLoggin);

            if (response.IsSuccess)
            {
                // The as-cast gives null when Result is not that collection type, which sends
                // control to the final else branch.
                var res = response.Result as ObservableCollection<QualificationFinalReviewModel>;
                if (res != null && res.Count > 0)
                {

                    foreach (var itemReview in res)
                    {

                        // Each entry is copied property by property so that ProfesorName can pass
                        // through setLenghtMessage; properties not set here keep their defaults.
                        QualificationReviewData.Add(new QualificationFinalReviewModel
                        {
                            CourseCode = itemReview.CourseCode,
                            CourseDescription = itemReview.CourseDescription,
                            Grade = itemReview.Grade,
                            ProfesorEmail = itemReview.ProfesorEmail,
                            RevisionId = itemReview.RevisionId,
                            Status = itemReview.Status,
                            ProfesorName = setLenghtMessage(itemReview.ProfesorName)
                        });

                    }


                }
                else if (res != null && res.Count == 0)
                {
                    // An empty result shows one placeholder row whose only text is a fixed
                    // description.
                    QualificationReviewData.Add(new QualificationFinalReviewModel
                    {
                        CourseDescription = "No hay revisiones pendientes.",
                    });

                }
                else
                {
                    // Matches "Failure" exactly, in either of two casings; any other message shows
                    // nothing.
                    if (response.Message.Equals("Failure") || response.Message.Equals("failure"))
                    {
                        var genericResponse = response.Result as GenericResponseApi;
                        if (genericResponse != null)
                        {
                            await dialogServices.ShowMessage("Mesanje", genericResponse.Message);
                        }

                    }
                }
            }
            else
            {
                if (response.Message.Equals("Failure") || response.Message.Equals("failure"))
                {
                    var genericResponse = response.Result as GenericResponseApi;
                    if (genericResponse != null)
                    {
                        await dialogServices.ShowMessage("Mesanje", genericResponse.Message);
                    }

                }
                else
                {

                    // Unlike the other handlers, this one requires the message to equal
                    // "Unauthorized" exactly, not just contain it.
                    if (response.Message.Equals("Unauthorized"))
                    {
                        await dialogServices.ShowMessage("Mesanje", AppCommonData.MessageTokenExpire);
                        navigationServices.ExitSession();
                    }
                }
            }
        }


        /// <summary>
        /// Returns true only when the cancel POST succeeds; being offline, an empty id, any failure
        /// response or an exception all give false. On success the list reload starts but is not
        /// awaited, so it may still be running when true is returned.
        /// </summary>
        public async Task<bool> CancelRevision(string reviewId)
        {
            IsBusy = true;

            var crossConnectivity = CrossConnectivity.Current;
            try
            {
                if (!crossConnectivity.IsConnected)
                {
                    await dialogServices.ShowMessage("Mensaje", CommonMessageUI.NotInternetAccess);
                    return false;
                }


                if(String.IsNullOrEmpty(reviewId))
                {
                    await dialogServices.ShowMessage("Mensaje", "Esta revisión no puede ser cancelada.");
                    return false;
                }


                // Posts a null body; the revision id travels in the query string.
                var response = await apiServices
                      .Post<object>(
                     null, $"api/Revision/Cancel?revisionId={reviewId}", "Bearer ", AppCommonData.TokenUserLoggin);

                if (response.IsSuccess)
                {
                    LoandData();

                    return true;
                }
                else
                {
                    // A BadRequest is handled like an expired token, and the session ends.
                    if (response.Message.Contains("BadRequest"))
                    {
                        Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                        await dialogServices.ShowMessage("Mensaje", AppCommonData.MessageTokenExpire);
                        navigationServices.ExitSession();
                    }

                    else if (response.Message.Contains("Unauthorized"))
                    {
                        Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                        await dialogServices.ShowMessage("Mensaje", AppCommonData.MessageTokenExpire);
                        navigationServices.ExitSession();
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                IsBusy = false;
            }

        }

        public ObservableCollection<QualificationFinalReviewModel> QualificationReviewData
        {
            get
            {
                return qualificationReviewData;
            }
            set
            {
                SetProperty(ref qualificationReviewData, value, nameof(QualificationReviewData));
            }
        }

    }
}
