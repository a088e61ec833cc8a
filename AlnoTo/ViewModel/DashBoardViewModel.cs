/*
 * Backs the student dashboard. On construction it loads the student's detail record from the
 * Akavache LocalMachine cache under the key "GetDetailDashboardData". When that key is absent, it
 * first fetches the record from the Student/GetDetail API and stores it with a 15-minute
 * expiration. LoandOfflineStudentsInformation turns the record's string fields into bindable
 * counts, "x/y" labels and rounded percentages, and copies name, program, status and photo into
 * the shared AppCommonData statics. LondHolds builds the holds list from six fixed slots, and the
 * commands refresh the data, open the profile page or show a popup for one hold. A retry counter
 * shared by LoadData, its exception handler and the refresh command limits reloads while the cache
 * entry stays missing.
 */
using Akavache;
using AlnoTo.Model;
using AlnoTo.Pages;
using AlnoTo.Services;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http.Headers;
using System.Reactive.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using System.IO;
using System.Diagnostics;
using System.Globalization;

using Xamarin.Forms;
using Newtonsoft.Json.Linq;

namespace AlnoTo.ViewModel
{
    /// <summary>
    /// Each bindable property below reads its private field and writes it through SetProperty, so
    /// the view is told of every change the load methods make.
    /// </summary>
    public class DashBoardViewModel : BaseViewModel
    {
        #region Atributes    .

        private Command refreshCommand;
        private ObservableCollection<DashBoardHoldsModel> allHolds;
        private string studentLastCondition;
        /// <summary>
        /// Counts the reloads LoadData has started after a KeyNotFoundException; it is set back to
        /// 0 after a successful load and by the refresh command.
        /// </summary>
        private int tried = 0;
        #endregion

        #region Constructor
        public DashBoardViewModel()
        {
            this.navigationServices = new NavigationServices();

            // LoadData is async void, so the constructor returns before any data arrives; the
            // bound properties fill in later through their change notifications.
            LoadData();
        }
        #endregion

        #region Properties

        public Command RefreshCommand
        {
            get
            {
                // Created on first access and then reused; the can-execute predicate returns false
                // while IsBusy is set, which LoadData and the profile command set during their
                // work.
                return refreshCommand ?? (refreshCommand = new Command(async () => await ExecuteRefreshCommand(), () => {
                    return !IsBusy;
                }));
            }
        }
        private Command showPopupDash;


        /// <summary>
        /// Gets a boolean value indicating whether or not the desired item list is visible on the dashboard.
        /// </summary>
        public bool IsHoldsIndictorVisible
        {
            get { return isHoldsIndictorVisible; }
            set { SetProperty(ref isHoldsIndictorVisible, value); }
        }


        /// <summary>
        /// Gets the height of the Alert list
        /// </summary>
        public int HeightAlertList
        {
            get { return heightAlertList; }
            set { SetProperty(ref heightAlertList, value); }
        }

        /// <summary>
        /// Gets a list of student holds.
        /// </summary>
        public ObservableCollection<DashBoardHoldsModel> AllHolds
        {
            get { return allHolds; }
            set { SetProperty(ref allHolds, value); }
        }

        public string AdviserPhone
        {
            get { return adviserPhone; }
            set { SetProperty(ref adviserPhone, value); }
        }

        public string AdviserName
        {
            get { return adviserName; }
            set { SetProperty(ref adviserName, value); }
        }
        public string AdviserEmail
        {
            get { return adviserEmail; }
            set { SetProperty(ref adviserEmail, value); }
        }
        public int StudentApprovedCourses
        {
            get { return studentApprovedCourses; }
            set { SetProperty(ref studentApprovedCourses, value); }
        }

        public int StudentApprovedCredits
        {
            get { return studentApprovedCredits; }
            set { SetProperty(ref studentApprovedCredits, value); }
        }

        public int StudentTrimestreStudied
        {
            get { return studentTrimestreStudied; }
            set { SetProperty(ref studentTrimestreStudied, value); }
        }

        public decimal StudentTrimestreIndex
        {
            get { return studentTrimestreIndex; }
            set { SetProperty(ref studentTrimestreIndex, value); }
        }

        public string StudentStatus
        {
            get { return studentStatus; }
            set { SetProperty(ref studentStatus, value); }
        }

        public float StudentGeneralIndex
        {
            get { return studentGeneralIndex; }
            set { SetProperty(ref studentGeneralIndex, value); }
        }

        public string StudentCondition
        {
            get { return studentCondition; }
            set { SetProperty(ref studentCondition, value); }
        }

        public string StudentLastCondition
        {
            get { return studentLastCondition; }
            set { SetProperty(ref studentLastCondition, value); }
        }

        public string StudentCourse
        {
            get { return studentCourse; }
            set { SetProperty(ref studentCourse, value); }
        }

        public string TrimestreCursados
        {
            get { return trimestreCursados; }
            set { SetProperty(ref trimestreCursados, value); }
        }
        public string CreditosAprobados
        {
            get { return creditosAprobados; }
            set { SetProperty(ref creditosAprobados, value); }
        }
        public string AsignaturasAprobadas
        {
            get { return asignaturasAprobadas; }
            set { SetProperty(ref asignaturasAprobadas, value); }
        }

        public string TrimestreCursadosPorcentaje
        {
            get { return trimestreCursadosPorcentaje; }
            set { SetProperty(ref trimestreCursadosPorcentaje, value); }
        }
        public string CreditosAprobadosPorcentaje
        {
            get { return creditosAprobadosPorcentaje; }
            set { SetProperty(ref creditosAprobadosPorcentaje, value); }
        }
        public string AsignaturasAprobadasPorcentaje
        {
            get { return asignaturasAprobadasPorcentaje; }
            set { SetProperty(ref asignaturasAprobadasPorcentaje, value); }
        }

        public string StudentId
        {
            get { return studentId; }
            set { SetProperty(ref studentId, value); }
        }

        public string NameStudent
        {
            get { return nameStudent; }
            set { SetProperty(ref nameStudent, value); }
        }
        public ImageSource ImageStudent
        {
            get { return imageStudent; }
            set { SetProperty(ref imageStudent, value); }
        }

        private NavigationServices navigationServices;
        /// <summary>
        /// Both service fields are created anew on each GetData call, unlike navigationServices,
        /// which the constructor creates once.
        /// </summary>
        private ApiServices apiServices;
        private DialogServices dialogServices;

        string adviserEmail;
        string adviserPhone;
        string adviserName;

        public ObservableCollection<TestModel> AllSubjects
        {
            get { return allSubjects; }
            set { SetProperty(ref allSubjects, value); }
        }


        int studentApprovedCourses;
        int studentApprovedCredits;
        int studentTrimestreStudied;
        decimal studentTrimestreIndex;
        string studentStatus;
        float studentGeneralIndex;

        ObservableCollection<TestModel> allSubjects;

        ImageSource imageStudent;
        string nameStudent;
        string studentId;
        string studentCourse;
        string studentCondition;
        bool isHoldsIndictorVisible;
        int heightAlertList;

        string trimestreCursados;
        string creditosAprobados;
        string asignaturasAprobadas;

        /// <summary>
        /// Rounded totals that serve as denominators for the three percentage strings; only
        /// LoandOfflineStudentsInformation sets them.
        /// </summary>
        decimal totalTrimestresCursados;
        decimal totalCreditosAprobados;
        decimal totalAsignaturasAprobadas;


        string trimestreCursadosPorcentaje;
        string asignaturasAprobadasPorcentaje;
        string creditosAprobadosPorcentaje;

        private Command gotoProfilePageCommand;
        public Command GotoProfilePageCommand
        {
            get
            {
                return gotoProfilePageCommand ?? (gotoProfilePageCommand = new Command(async () => await ExecuteGotoProfilePageCommand(), () =>
                {
                    return !IsBusy;
                }));
            }
        }

        public Command ShowPopupDash
        {
            get
            {
                // No can-execute predicate is given, so this command stays enabled while IsBusy is
                // set.
                return showPopupDash ?? (showPopupDash = new Command(ExecuteShowPopupDash));
            }

        }

        #endregion

        #region Methods

        /// <summary>
        /// Description: Get the data of the dashboard and save it for offline access.
        /// </summary>
        /// <returns></returns>
        private async Task GetData()
        {
            var blobCache = BlobCache.LocalMachine;
            var connectivty = CrossConnectivity.Current;
            apiServices = new ApiServices();
            dialogServices = new DialogServices();
            try
            {
                // Vacuum removes expired entries from the cache store before the key check below.
                await blobCache.Vacuum();
                // Offline, nothing is stored, so LoadData's GetObject then throws
                // KeyNotFoundException and its handler does not retry because the device is still
                // offline.
                if (!connectivty.IsConnected)
                {
                    await this.dialogServices.ShowMessage("Mensaje", CommonMessageUI.NotInternetAccess);
                    return;
                }
                var listGetData = await blobCache.GetAllKeys();
                if (!listGetData.Contains("GetDetailDashboardData"))
                {
                    // The student id and bearer token come from AppCommonData and must already
                    // hold the logged-in student's values; a failed response stores nothing and
                    // leads to the same missing-key path in LoadData.
                    var response = await apiServices.Get<UserDetailsModel>("api/Student/GetDetail?studentId=" + AppCommonData.StudenIdLoggin, "Bearer ", AppCommonData.TokenUserLoggin);
                    if (response.IsSuccess)
                    {
                        var model = (UserDetailsModel)response.Result;
                        // The entry carries an expiration 15 minutes after insertion.
                        blobCache.InsertObject("GetDetailDashboardData", model, DateTimeOffset.Now.AddMinutes(15));
                    }
                }
            }
            catch (System.FormatException ex)
            {
                Debug.WriteLine("Format exception : " + ex.Message);
            }
            catch (System.Exception ex)
            {
                Debug.WriteLine("Unknown exception : " + ex.Message);
            }
        }

        /// <summary>
        /// Description: Load the data from the cache, requesting it first if it is not cached.
        /// </summary>
        private async void LoadData()
        {
            try
            {
                // IsBusy stays set until the finally block, which disables the commands whose
                // predicates check it.
                IsBusy = true;
                var blobCache = BlobCache.LocalMachine;
                var cacheKeys = await blobCache.GetAllKeys();
                if (!cacheKeys.Contains("GetDetailDashboardData"))
                {
                    await GetData();
                }

                // Throws KeyNotFoundException when the entry is still absent after GetData, which
                // the handler below turns into a bounded reload.
                var item = await blobCache.GetObject<UserDetailsModel>("GetDetailDashboardData");

                LoandOfflineStudentsInformation(item);
                tried = 0;
            }
            catch (KeyNotFoundException ex)
            {
                // A missing cache entry after a failed request triggers a reload. Offline, the
                // user has been told once and nothing is retried. The counter allows tried values
                // 0 through 5, so there are at most six extra attempts.
                if (tried <= 5 && CrossConnectivity.Current.IsConnected)
                {
                    tried++;
                    LoadData();

                }
            }
            catch (System.FormatException ex)
            {
                Debug.WriteLine("Format exception : " + ex.Message);
            }
            catch (System.Exception ex)
            {
                Debug.WriteLine("Unknown exception : " + ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Description: Load local storage information in the presentation interface.
        /// </summary>
        /// <param name="studentDetailsLocal">object UserDetailsModel</param>
        void LoandOfflineStudentsInformation(UserDetailsModel studentDetailsLocal)
        {
            NameStudent = studentDetailsLocal.Name;
            StudentId = studentDetailsLocal.Id;
            StudentCourse = studentDetailsLocal.Program;
            StudentCondition = studentDetailsLocal.Condition;
            // Only the exact value "Y" counts as active; any other value, including null, gives
            // INACTIVO in both the property and the shared cache.
            if (studentDetailsLocal.Active == "Y")
            {
                StudentStatus = "ACTIVO";
                AppCommonData.StudentStatusCache = "ACTIVO";
            }
            else
            {
                StudentStatus = "INACTIVO";
                AppCommonData.StudentStatusCache = "INACTIVO";
            }
            // A student without a photo gets no bitmap, and the fields below are still filled.
            using (var ms = new MemoryStream(studentDetailsLocal.Image ?? new byte[0]))
            using (var stream = new SKManagedStream(ms))
            {
                AppCommonData.tbitmap = SKBitmap.Decode(stream);
            }

            StudentLastCondition = studentDetailsLocal.LastCondictionDate;
            // Sent after the bitmap is stored in AppCommonData.tbitmap, so subscribers that read
            // it on this message see the new image.
            MessagingCenter.Send(this, "UpdateStudentImage");
            // All numeric fields arrive as strings and are parsed with the invariant culture, so
            // "3.75" uses a dot separator regardless of device locale; text that is not a number
            // throws FormatException, which LoadData catches and logs.
            StudentGeneralIndex = Convert.ToSingle(studentDetailsLocal.GeneralGPA, CultureInfo.InvariantCulture);
            StudentTrimestreIndex = Convert.ToDecimal(studentDetailsLocal.LocalGPA, CultureInfo.InvariantCulture);
            // The cast truncates toward zero, so "12.9" elapsed trimesters becomes 12.
            StudentTrimestreStudied = (int)Convert.ToDouble(studentDetailsLocal.ElapsedTrimesters, CultureInfo.InvariantCulture);
            StudentApprovedCredits = (int)Convert.ToDouble(studentDetailsLocal.ApprovedCredits, CultureInfo.InvariantCulture);
            StudentApprovedCourses = (int)Convert.ToDouble(studentDetailsLocal.ApprovedCourses, CultureInfo.InvariantCulture);
            var TotalCoursesDouble = Convert.ToDouble(studentDetailsLocal.TotalCourses, CultureInfo.InvariantCulture);

            // A credit total of four or more characters keeps only its first three, so "180.00"
            // becomes "180" before it is parsed below.
            if (studentDetailsLocal.TotalCredits.Length >= 4)
            {
                studentDetailsLocal.TotalCredits = studentDetailsLocal.TotalCredits.Remove(3);
            }
            // Math.Round on a decimal rounds halves to the even neighbour, so a total of "12.5"
            // shows as 12 and "13.5" as 14.
            TrimestreCursados = StudentTrimestreStudied + "/" + Math.Round(Convert.ToDecimal(studentDetailsLocal.TotalTrimesters, CultureInfo.InvariantCulture));
            CreditosAprobados = StudentApprovedCredits + "/" + Math.Round(Convert.ToDecimal(studentDetailsLocal.TotalCredits, CultureInfo.InvariantCulture));
            // Unlike the two labels above, the course total is shown exactly as received, without
            // parsing or rounding.
            AsignaturasAprobadas = StudentApprovedCourses + "/" + studentDetailsLocal.TotalCourses;

            totalTrimestresCursados = Math.Round(Convert.ToDecimal(studentDetailsLocal.TotalTrimesters, CultureInfo.InvariantCulture));
            totalCreditosAprobados = Math.Round(Convert.ToDecimal(studentDetailsLocal.TotalCredits, CultureInfo.InvariantCulture));
            // Decimal.Parse throws ArgumentNullException for a null string, whereas the Convert
            // calls above return 0 for null.
            totalAsignaturasAprobadas = Decimal.Parse(studentDetailsLocal.TotalCourses, CultureInfo.InvariantCulture);

            // A zero total is replaced by 1 to avoid DivideByZeroException, so with a zero total
            // the percentage becomes the raw count times 100.
            TrimestreCursadosPorcentaje = ((Math.Round(((decimal)StudentTrimestreStudied / (totalTrimestresCursados == 0 ? 1 : totalTrimestresCursados)) * 100))).ToString();
            // Example: 45 approved credits of 180 gives 45 / 180 = 0.25, times 100 is 25, stored
            // as "25" with no percent sign.
            CreditosAprobadosPorcentaje = ((Math.Round(((decimal)StudentApprovedCredits / (totalCreditosAprobados == 0 ? 1 : totalCreditosAprobados)) * 100))).ToString();
            AsignaturasAprobadasPorcentaje = ((Math.Round(((decimal)StudentApprovedCourses / (totalAsignaturasAprobadas == 0 ? 1 : totalAsignaturasAprobadas)) * 100))).ToString();

            // Without an adviser the three adviser properties are not cleared and keep whatever
            // values they held before.
            if (studentDetailsLocal.Adviser != null)
            {
                AdviserName = studentDetailsLocal.Adviser.Nombre;
                AdviserPhone = studentDetailsLocal.Adviser.Telefono;
                AdviserEmail = studentDetailsLocal.Adviser.Email;
            }

            // These shared statics are written on every load, so other pages read the most
            // recently loaded student.
            AppCommonData.StudenNameCache = studentDetailsLocal.Name;
            AppCommonData.StudentCarrer = studentDetailsLocal.Program;
            // LondHolds reads the fields of holds directly, so the record must carry a Holds
            // object.
            LondHolds(studentDetailsLocal.Holds);
        }

        /// <summary>
        /// This method receives a Holds object and adds the desired holds for the student to the "AllHolds" list.
        /// </summary>
        /// <param name="holds">The model that represents the student holds.</param>
        void LondHolds(Holds holds)
        {
            // A fresh collection is assigned before items are added, so each reload replaces the
            // bound list instead of appending to the old one.
            AllHolds = new ObservableCollection<DashBoardHoldsModel>();
            IsHoldsIndictorVisible = true;

            // Each of the six slots is shown only when its code is non-empty; its description,
            // resolution text and long text are copied as they are, even when empty.
            if (!string.IsNullOrEmpty(holds.HoldCode1))
            {
                AllHolds.Add(new DashBoardHoldsModel
                {
                    TitleDescription = holds.HoldDesc1,
                    HowToResolveText = holds.HoldResolve1,
                    LongDescription = holds.HoldText1
                });
            }

            if (!string.IsNullOrEmpty(holds.HoldCode2))
            {
                AllHolds.Add(new DashBoardHoldsModel
                {
                    TitleDescription = holds.HoldDesc2,
                    HowToResolveText = holds.HoldResolve2,
                    LongDescription = holds.HoldText2
                });
            }

            if (!string.IsNullOrEmpty(holds.HoldCode3))
            {
                AllHolds.Add(new DashBoardHoldsModel
                {
                    TitleDescription = holds.HoldDesc3,
                    HowToResolveText = holds.HoldResolve3,
                    LongDescription = holds.HoldText3
                });
            }

            if (!string.IsNullOrEmpty(holds.HoldCode4))
            {
                AllHolds.Add(new DashBoardHoldsModel
                {
                    TitleDescription = holds.HoldDesc4,
                    HowToResolveText = holds.HoldResolve4,
                    LongDescription = holds.HoldText4
                });
            }

            if (!string.IsNullOrEmpty(holds.HoldCode5))
            {
                AllHolds.Add(new DashBoardHoldsModel
                {
                    TitleDescription = holds.HoldDesc5,
                    HowToResolveText = holds.HoldResolve5,
                    LongDescription = holds.HoldText5
                });
            }

            if (!string.IsNullOrEmpty(holds.HoldCode6))
            {
                AllHolds.Add(new DashBoardHoldsModel
                {
                    TitleDescription = holds.HoldDesc6,
                    HowToResolveText = holds.HoldResolve6,
                    LongDescription = holds.HoldText6
                });
            }

            if (AllHolds.Any())
            {
                IsHoldsIndictorVisible = true;
                // Each hold adds 20 to a base of 20: three holds give 20 + 3 * 20 = 80. With no
                // holds this line is skipped and the height keeps its previous value.
                HeightAlertList = 20 + 20 * allHolds.Count();
                return;
            }
            else
            {
                IsHoldsIndictorVisible = false;
            }
        }

        /// <summary>
        /// Resets the retry counter and reloads the information of the current student.
        /// </summary>
        /// <returns>The task associated with the operation.</returns>
        async Task ExecuteRefreshCommand()
        {
            // Resetting the counter gives a manual refresh the full set of reload attempts again.
            tried = 0;
            LoadData();
        }

        /// <summary>
        /// Allow to navigate between the pages to open the profile page.
        /// </summary>
        /// <returns>The task associated with the operation.</returns>
        async Task ExecuteGotoProfilePageCommand()
        {
            // While navigation runs, the can-execute predicates of this command and RefreshCommand
            // return false; the finally block clears IsBusy even when navigation throws.
            IsBusy = true;

            try
            {
                await navigationServices.NavigateToProfilePage(true);
            }
            catch (Exception ex)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        async void ExecuteShowPopupDash(object e)
        {
            // The command parameter is cast directly, so anything other than a DashBoardHoldsModel
            // throws InvalidCastException here.
            var popUp = new DashBoardPopupPage((DashBoardHoldsModel)e);
            // The popup is pushed onto the navigation of the application's current main page
            // through the Rg.Plugins.Popup extension.
            await Application.Current.MainPage.Navigation.PushPopupAsync(popUp);
        }

        #endregion
    }

}
