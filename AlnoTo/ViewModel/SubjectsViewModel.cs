/*
 * Loads a student's current courses from the API and shows them two ways: as a collapsible course
 * list with totals, and as a one-day schedule that the user steps through by tap or swipe. The
 * parameterless constructor starts Initialization, which fetches the courses online, caches them
 * under "CurrentCoursesStudent" for ten minutes and hands them to Loandata. The schedule side
 * reads that cache entry if it survives a vacuum, otherwise fetches again, and filters by the
 * weekday held in StepperSelectText. Groups holds the full course data and ExpandedGroups is the
 * displayed copy; the two are kept in the same order so a tap on one can be mirrored in the other.
 */
using Acr.UserDialogs;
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
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AlnoTo.ViewModel
{
    /// <summary>
    /// Every settable property except All goes through the base class's SetProperty. IsBusy, also
    /// from the base, is raised and cleared around each load and command.
    /// </summary>
    public class SubjectsViewModel : BaseViewModel
    {
        #region Services_Instances
        DialogServices dialogServices;
        ApiServices apiServices;
        NavigationServices navigationServices;
        #endregion

        #region Fields

        bool isVisible = true;
        bool showSegmentControl = true;
        /// <summary>
        /// Starts as today's weekday name in Spanish. The switch in LoandSchedule and the lookups
        /// in Days compare against capitalized names such as "Lunes", so this value only matches
        /// them if the helper returns it in that form.
        /// </summary>
        string stepperSelectText = FirstLetterToUpperCaseOrConvertNullToEmptyString(
            DateTime.Now.ToString("dddd",
            new CultureInfo("es-ES")
            ));
        /// <summary>
        /// Rows for the one day named by StepperSelectText; LoandScheduleFast replaces the whole
        /// collection on each call.
        /// </summary>
        ObservableCollection<SchedulesModel> schedulesData;
        /// <summary>
        /// 0 selects the course list and any other value selects the schedule; see the
        /// SubjectSegmentSelect setter.
        /// </summary>
        int subjectsegmentselect;
        Command onManagedGestureSwape;
        /// <summary>
        /// Read by ExecuteOnManagedGestureSwape, which only acts on "Right" or "Left".
        /// </summary>
        string swapeDirection;
        bool showHourSegm;
        bool activityIndicatorSubjects;
        bool showRetreatsPage;
        /// <summary>
        /// The list the view shows. Its entries carry children only while their group is expanded.
        /// </summary>
        private ObservableCollection<SubjectViewModel> _expandedGroups;
        /// <summary>
        /// Master copy of the course groups. Each group keeps its detail child and its Expanded
        /// flag, whatever is currently displayed.
        /// </summary>
        ObservableCollection<SubjectViewModel> Groups;
        Command retreatSubjectCommand;
        Command tapExpandItemCommand;
        Command onTappedLeftCommand;
        Command onTappedRightCommand;
        /// <summary>
        /// These four totals are kept as strings and filled by Loandata.
        /// </summary>
        string allCredictsBySubjects;
        string allCountSubjects;
        string allTheorySubjects;
        string allLaboratorieSubjects;

        #endregion


        #region Getters_Setters
        public string SwapeDirection { get => swapeDirection; set => SetProperty(ref swapeDirection, value); }
        public bool ActivityIndicatorSubjects { get => activityIndicatorSubjects; set => SetProperty(ref activityIndicatorSubjects, value); }
        public string StepperSelectText { get => stepperSelectText; set => SetProperty(ref stepperSelectText, value); }
        /// <summary>
        /// Each command is created on first read and cached in its field, so bindings always
        /// receive the same instance.
        /// </summary>
        public Command OnManagedGestureSwape { get => onManagedGestureSwape ?? (onManagedGestureSwape = new Command(async () => await ExecuteOnManagedGestureSwape())); }
        public Command OnTappedRightCommand => onTappedRightCommand ?? (onTappedRightCommand = new Command(async () => await ExecuteOnTappedRightCommand()));
        public Command OnTappedLeftCommand => onTappedLeftCommand ?? (onTappedLeftCommand = new Command(async () => await ExecuteOnTappedLeftCommand()));
        public ObservableCollection<SubjectViewModel> All { get; set; }
        public ObservableCollection<SubjectViewModel> ExpandedGroups { get => _expandedGroups; set => SetProperty(ref _expandedGroups, value); }
        public Command TapExpandItemCommand => tapExpandItemCommand ?? (tapExpandItemCommand = new Command(ExecuteTapExpandItemCommand));
        public string AllCredictsBySubjects { get => allCredictsBySubjects; set => SetProperty(ref allCredictsBySubjects, value); }
        public string AllCountSubjects { get => allCountSubjects; set => SetProperty(ref allCountSubjects, value); }
        public string AllTheorySubjects { get => allTheorySubjects; set => SetProperty(ref allTheorySubjects, value); }
        public string AllLaboratorieSubjects { get => allLaboratorieSubjects; set => SetProperty(ref allLaboratorieSubjects, value); }
        public Command RetreatSubjectCommand => retreatSubjectCommand ?? (retreatSubjectCommand = new Command(async () => await ExecuteRetreatSubjectCommand()));
        /// <summary>
        /// Monday to Saturday in stepping order. Sunday is absent, so the stepping methods treat it
        /// as outside the week.
        /// </summary>
        List<string> Days;
        public int SubjectSegmentSelect
        {
            get => subjectsegmentselect;
            set
            {
                SetProperty(ref subjectsegmentselect, value);

                // Toggles the two panels together: 0 shows the course list and hides the hour
                // view, and any other value does the reverse. The check runs even when the value
                // did not change.
                if (SubjectSegmentSelect == 0)
                {
                    IsVisible = true;
                    ShowHourSegm = false;
                }
                else
                {
                    IsVisible = false;
                    ShowHourSegm = true;
                }
            }
        }
        public bool IsVisible { get => isVisible; set => SetProperty(ref isVisible, value); }
        public bool ShowRetreatsPage { get => showRetreatsPage; set => SetProperty(ref showRetreatsPage, value); }
        public bool ShowSegmentControl { get => showSegmentControl; set => SetProperty(ref showSegmentControl, value); }
        public bool ShowHourSegm { get => showHourSegm; set => SetProperty(ref showHourSegm, value); }
        public ObservableCollection<SchedulesModel> SchedulesData { get => schedulesData; set => SetProperty(ref schedulesData, value); }


        #endregion

        #region Constructors

        /// <summary>
        /// Builds the services and the day list before Initialization, because the load and the
        /// stepping methods use all of them.
        /// </summary>
        public SubjectsViewModel()
        {
            dialogServices = new DialogServices();
            apiServices = new ApiServices();
            navigationServices = new NavigationServices();
            Days = new List<string> { "Lunes", "Martes", "Miércoles", "Jueves", "Viernes", "Sábado" };
            // Initialization is async void, so the constructor returns while the courses are still
            // loading. Its own try/catch keeps load errors from escaping.
            Initialization();
        }

        /// <summary>
        /// Nothing else is set up here. Services, Days and the collections stay null, and
        /// Initialization is not called, so loading and day stepping depend on the parameterless
        /// constructor.
        /// </summary>
        public SubjectsViewModel(bool activeRetreat, bool showsegment)
        {
            ShowRetreatsPage = activeRetreat;
            ShowSegmentControl = showsegment;
        }
        #endregion

        #region Methods_MVVM
        /// <summary>
        /// Creates both group collections first, so Loandata can add to them. It then shows the
        /// busy indicator while the course list is hidden.
        /// </summary>
        async void Initialization()
        {
            ExpandedGroups = new ObservableCollection<SubjectViewModel>();
            Groups = new ObservableCollection<SubjectViewModel>();
            IsBusy = true;
            IsVisible = false;
            ActivityIndicatorSubjects = true;
            var connectivityCrossPlugin = CrossConnectivity.Current;

            try
            {
                // When offline it warns and returns early. The finally block still clears the busy
                // state and the indicator, leaving an empty list.
                if (!connectivityCrossPlugin.IsConnected)
                {
                    await dialogServices.ShowMessage("Mensaje", CommonMessageUI.NotInternetAccess);
                    return;
                }

                // Fetches, caches and fills the course list; see LoandOnlineStudentSubjects.
                await LoandOnlineStudentSubjects();
            }
            catch (Exception e)
            {
                // Any failure, including a parse error in Loandata, is dropped silently. The
                // finally block still runs.
                return;
            }
            finally
            {
                IsBusy = false;
                // After loading, the course list shows when its segment is the selected one.
                IsVisible = SubjectSegmentSelect == 0;
                ActivityIndicatorSubjects = false;
            }
        }
        /// <summary>
        /// Carga y llena las clases en el listview
        /// </summary>
        void Loandata(ObservableCollection<SubjectsModel> resultsCache)
        {
            // Totals are decimal sums of the per-course strings, so "3" and "4.5" give "7.5".
            // Convert.ToDecimal reads the API's dot as the decimal point on any device, turns a
            // null string into 0 and throws FormatException on non-numeric text; Initialization
            // catches that and leaves the screen empty.
            AllCredictsBySubjects = resultsCache.Select(currentCourses => Convert.ToDecimal(currentCourses.CREDITOS, CultureInfo.InvariantCulture)).Sum().ToString();
            AllLaboratorieSubjects = resultsCache.Select(currentCourses => Convert.ToDecimal(currentCourses.LAB, CultureInfo.InvariantCulture)).Sum().ToString();
            AllTheorySubjects = resultsCache.Select(currentCourses => Convert.ToDecimal(currentCourses.TEO, CultureInfo.InvariantCulture)).Sum().ToString();
            AllCountSubjects = resultsCache.Count.ToString();

            // No courses gives one placeholder group, whose single child has every field set to
            // "0". The view therefore still has a row to show, and the count reads "0".
            if (resultsCache.Count == 0)
                Groups.Add(new SubjectViewModel("No tiene asignaturas selecionadas", "", "", "", false) { new SubjectTestModel { Classroom = "0", Credits = "0", Section = "0" } });
            else
            {
                foreach (var item in resultsCache)
                {
                    // Each course becomes one collapsed group holding exactly one child with its
                    // classroom, credits and section. UpdateList relies on that single child.
                    Groups.Add(new SubjectViewModel(item.CRS_TITLE, "", setLenghtMessage(item.NOMBRE_PROFESOR), item.ProfesorEmail, false) { new SubjectTestModel { Classroom = item.AULA, Credits = item.CREDITOS, Section = item.SECCION } });
                }
            }

            // Copies Groups into ExpandedGroups in the same order, so an index in one list points
            // to the same course in the other. Children are copied only for expanded groups, and
            // Loandata builds every group collapsed.
            foreach (var item in Groups)
            {
                var grpVM = new SubjectViewModel(item.SubjectName, item.ImageProfesor, item.TeacherName, item.TeacheEmail, item.Expanded);
                if (item.Expanded)
                {
                    foreach (var itm in item)
                        grpVM.Add(itm);
                }
                ExpandedGroups.Add(grpVM);
            }

        }
        /// <summary>
        /// Replaces the displayed entry at index with a fresh header in the requested state. When
        /// expanding, it pulls the detail child from Groups, because the displayed entry may have
        /// none.
        /// </summary>
        void UpdateList(int index, SubjectViewModel itm, bool exp)
        {
            var grpVM = new SubjectViewModel(itm.SubjectName, itm.ImageProfesor, itm.TeacherName, itm.TeacheEmail, exp);
            if (exp)
            {
                // Takes the single child Loandata gave this course. With an empty group,
                // FirstOrDefault yields null and null is what gets added.
                grpVM.Add(Groups[index].FirstOrDefault());
                // Removing and re-inserting at the same position keeps the list order, and the
                // collection raises change events for the replaced row.
                ExpandedGroups.RemoveAt(index);
                ExpandedGroups.Insert(index, grpVM);
            }
            else
            {
                ExpandedGroups.RemoveAt(index);
                ExpandedGroups.Insert(index, grpVM);
            }
        }
        /// <summary>
        /// Carga y llena los horario de las clases
        /// </summary>
        public async Task LoandScheduleFast()
        {
            // This local cache is the same one LoandOnlineStudentSubjects writes with a ten-minute
            // expiry.
            var cache = BlobCache.LocalMachine;
            // Vacuum purges expired entries, so the key check below only finds course data that is
            // still within its ten minutes.
            await cache.Vacuum();

            SchedulesData = new ObservableCollection<SchedulesModel>();



            this.IsBusy = true;
            var connectivityCrossPlugin = CrossConnectivity.Current;

            try
            {

                // With a live cache entry the schedule loads without a network call. Otherwise it
                // needs a connection, and without one it only shows a warning.
                var status = await cache.GetAllKeys();

                if (status.Contains("CurrentCoursesStudent"))
                {
                    var studetSubject = await cache.GetObject<ObservableCollection<SubjectsModel>>("CurrentCoursesStudent");
                    SchedulesData.Clear();
                    LoandSchedule(studetSubject);
                }
                else if (!connectivityCrossPlugin.IsConnected)
                {
                    // Create Alert
                    await dialogServices.ShowMessage("Mensaje", CommonMessageUI.NotInternetAccess);

                }
                else
                {

                    // Same request as LoandOnlineStudentSubjects, but this path does not write the
                    // result back to the cache.
                    var response = await this.apiServices.Get<ObservableCollection<SubjectsModel>>($"api/Student/GetCurrentCourses?studentId={AppCommonData.StudenIdLoggin}", "Bearer ", AppCommonData.TokenUserLoggin);

                    if (response.IsSuccess)
                    {
                        var currentCourses = (ObservableCollection<SubjectsModel>)response.Result;
                        SchedulesData.Clear();
                        LoandSchedule(currentCourses);

                    }
                    else
                    {
                        await this.dialogServices.ShowMessage("Mensaje", "Ha ocurrido un inconveniente, favor intentarlo mas tarde.");
                    }

                }
            }
            catch (Exception ex)
            {
                // Exceptions are shown only in debug mode. Otherwise the schedule is left as it
                // stood, possibly empty.
                if (AppCommonData.DebugMode)
                    await dialogServices.ShowConfirm("InconvenienteDebugMode", $"En Mantenimiento.{ex.Message}");
            }
            finally
            {
                this.IsBusy = false;
                this.ActivityIndicatorSubjects = false;
            }
        }

        /// <summary>
        /// Carda y llena las clases en el horario
        /// </summary>
        /// <param name="currentCoursesStudents"></param>
        void LoandSchedule(ObservableCollection<SubjectsModel> currentCoursesStudents)
        {
            // Each case lists the courses that have a time on that day. It sorts them by the first
            // two characters of that time, so "08:00-10:00" comes before "14:00-16:00".
            switch (StepperSelectText)
            {
                case "Lunes":
                    ActivityIndicatorSubjects = true;
                    // Where and OrderBy are deferred, so the query runs once for Any and again for
                    // the foreach. A non-blank time shorter than two characters makes Substring
                    // throw, and the caller's catch handles that.
                    var orderableMonday = currentCoursesStudents.Where(fCurrentCoursesStudents => !string.IsNullOrWhiteSpace(fCurrentCoursesStudents.LUNES)).OrderBy(x => x.LUNES.Substring(0, 2));

                    if (!orderableMonday.Any())
                    {
                        SchedulesData.Add(new SchedulesModel { SubjectName = "No tiene asignaturas en este día." });

                        ActivityIndicatorSubjects = false;
                        // Return here has the same effect as break, since nothing follows the
                        // switch.
                        return;
                    }

                    foreach (var itemOrderableMonday in orderableMonday)
                    {
                        SchedulesData.Add(new SchedulesModel
                        {
                            TeacherName = itemOrderableMonday.NOMBRE_PROFESOR,
                            ClassRoom = itemOrderableMonday.AULA,
                            Course_REQ_CDE = itemOrderableMonday.ADV_REQ_CDE,
                            SubjectName = itemOrderableMonday.CRS_TITLE,
                            Hora = itemOrderableMonday.LUNES,
                            Seccion = itemOrderableMonday.SECCION
                        });
                    }
                    ActivityIndicatorSubjects = false;
                    break;

                case "Martes":
                    ActivityIndicatorSubjects = true;
                    var orderableTuesday = currentCoursesStudents.Where(FCurrentCoursesStudents => !string.IsNullOrWhiteSpace(FCurrentCoursesStudents.MARTES)).OrderBy(x => x.MARTES.Substring(0, 2));

                    if (!orderableTuesday.Any())
                    {
                        SchedulesData.Add(new SchedulesModel { SubjectName = "No tiene asignaturas en este día." });
                        ActivityIndicatorSubjects = false;
                        break;
                    }

                    foreach (var itemOrderableTuesday in orderableTuesday)
                    {
                        SchedulesData.Add(new SchedulesModel
                        {
                            TeacherName = itemOrderableTuesday.NOMBRE_PROFESOR,
                            ClassRoom = itemOrderableTuesday.AULA,
                            Course_REQ_CDE = itemOrderableTuesday.ADV_REQ_CDE,
                            SubjectName = itemOrderableTuesday.CRS_TITLE,
                            Hora = itemOrderableTuesday.MARTES,
                            Seccion = itemOrderableTuesday.SECCION
                        });
                    }
                    ActivityIndicatorSubjects = false;
                    break;

                case "Miércoles":
                    ActivityIndicatorSubjects = true;
                    var orderableWednesday = currentCoursesStudents.Where(FCurrentCoursesStudents => !string.IsNullOrWhiteSpace(FCurrentCoursesStudents.MIERCOLES)).OrderBy(x => x.MIERCOLES.Substring(0, 2));

                    if (!orderableWednesday.Any())
                    {
                        SchedulesData.Add(new SchedulesModel { SubjectName = "No tiene asignaturas en este día." });
                        ActivityIndicatorSubjects = false; break;
                    }

                    foreach (var itemOrderableWednesday in orderableWednesday)
                    {
                        SchedulesData.Add(new SchedulesModel
                        {
                            TeacherName = itemOrderableWednesday.NOMBRE_PROFESOR,
                            ClassRoom = itemOrderableWednesday.AULA,
                            Course_REQ_CDE = itemOrderableWednesday.ADV_REQ_CDE,
                            SubjectName = itemOrderableWednesday.CRS_TITLE,
                            Hora = itemOrderableWednesday.MIERCOLES,
                            Seccion = itemOrderableWednesday.SECCION
                        });
                    }
                    ActivityIndicatorSubjects = false;
                    break;

                // Covers the unaccented spelling with the same filter as "Miércoles".
                // StepperSelectText only takes that spelling if it is set elsewhere, because Days
                // uses the accented form.
                case "Miercoles":
                    ActivityIndicatorSubjects = true;
                    var orderableWednesday2 = currentCoursesStudents.Where(FCurrentCoursesStudents => !string.IsNullOrWhiteSpace(FCurrentCoursesStudents.MIERCOLES)).OrderBy(x => x.MIERCOLES.Substring(0, 2));

                    if (!orderableWednesday2.Any())
                    {
                        SchedulesData.Add(new SchedulesModel { SubjectName = "No tiene asignaturas en este día." });
                        ActivityIndicatorSubjects = false; break;
                    }

                    foreach (var itemOrderableWednesday in orderableWednesday2)
                    {
                        SchedulesData.Add(new SchedulesModel
                        {
                            TeacherName = itemOrderableWednesday.NOMBRE_PROFESOR,
                            ClassRoom = itemOrderableWednesday.AULA,
                            Course_REQ_CDE = itemOrderableWednesday.ADV_REQ_CDE,
                            SubjectName = itemOrderableWednesday.CRS_TITLE,
                            Hora = itemOrderableWednesday.MIERCOLES,
                            Seccion = itemOrderableWednesday.SECCION
                        });
                    }
                    ActivityIndicatorSubjects = false;
                    break;

                case "Jueves":
                    ActivityIndicatorSubjects = true;
                    var orderableThursday = currentCoursesStudents.Where(FCurrentCoursesStudents => !string.IsNullOrWhiteSpace(FCurrentCoursesStudents.JUEVES)).OrderBy(x => x.JUEVES.Substring(0, 2));

                    if (!orderableThursday.Any())
                    {
                        SchedulesData.Add(new SchedulesModel { SubjectName = "No tiene asignaturas en este día." });
                        ActivityIndicatorSubjects = false;
                        break;
                    }

                    foreach (var itemOrderableThursday in orderableThursday)
                    {
                        SchedulesData.Add(new SchedulesModel
                        {
                            TeacherName = itemOrderableThursday.NOMBRE_PROFESOR,
                            ClassRoom = itemOrderableThursday.AULA,
                            Course_REQ_CDE = itemOrderableThursday.ADV_REQ_CDE,
                            SubjectName = itemOrderableThursday.CRS_TITLE,
                            Hora = itemOrderableThursday.JUEVES,
                            Seccion = itemOrderableThursday.SECCION
                        });
                    }
                    ActivityIndicatorSubjects = false;
                    break;

                case "Viernes":
                    ActivityIndicatorSubjects = true;
                    var orderableFriday = currentCoursesStudents.Where(FCurrentCoursesStudents => !string.IsNullOrWhiteSpace(FCurrentCoursesStudents.VIERNES)).OrderBy(x => x.VIERNES.Substring(0, 2));

                    if (!orderableFriday.Any())
                    {
                        SchedulesData.Add(new SchedulesModel { SubjectName = "No tiene asignaturas en este día." });
                        ActivityIndicatorSubjects = false;
                        break;
                    }

                    foreach (var itemOrderableFriday in orderableFriday)
                    {
                        SchedulesData.Add(new SchedulesModel
                        {
                            TeacherName = itemOrderableFriday.NOMBRE_PROFESOR,
                            ClassRoom = itemOrderableFriday.AULA,
                            Course_REQ_CDE = itemOrderableFriday.ADV_REQ_CDE,
                            SubjectName = itemOrderableFriday.CRS_TITLE,
                            Hora = itemOrderableFriday.VIERNES,
                            Seccion = itemOrderableFriday.SECCION
                        });
                    }
                    ActivityIndicatorSubjects = false;
                    break;

                case "Sábado":
                    ActivityIndicatorSubjects = true;
                    // This case materializes the sorted list once, so Any and the foreach share
                    // it.
                    var orderableSaturday = currentCoursesStudents.Where(FCurrentCoursesStudents => !string.IsNullOrWhiteSpace(FCurrentCoursesStudents.SABADO)).OrderBy(x => x.SABADO.Substring(0, 2)).ToList();

                    if (!orderableSaturday.Any())
                    {
                        SchedulesData.Add(new SchedulesModel { SubjectName = "No tiene asignaturas en este día" });
                        ActivityIndicatorSubjects = false;
                        break;
                    }

                    foreach (var itemOrderableSaturday in orderableSaturday)
                    {
                        SchedulesData.Add(new SchedulesModel
                        {
                            TeacherName = itemOrderableSaturday.NOMBRE_PROFESOR,
                            ClassRoom = itemOrderableSaturday.AULA,
                            Course_REQ_CDE = itemOrderableSaturday.ADV_REQ_CDE,
                            SubjectName = itemOrderableSaturday.CRS_TITLE,
                            Hora = itemOrderableSaturday.SABADO,
                            Seccion = itemOrderableSaturday.SECCION
                        });
                    }
                    ActivityIndicatorSubjects = false;
                    break;

                // Any other text, such as Sunday's name, lands here and shows a generic error row.
                // This branch does not touch the activity indicator.
                default:
                    SchedulesData.Add(new SchedulesModel { SubjectName = "Hay inconvenientes, favor intentarlo mas tarte" });
                    break;
            }
        }
        /// <summary>
        /// Carga online las clases del porte student 
        /// </summary>
        public async Task LoandOnlineStudentSubjects()
        {

            // The ten-minute entry written below is what LoandScheduleFast reuses to skip the
            // network.
            var cache = BlobCache.LocalMachine;

            var response = await this.apiServices.Get<ObservableCollection<SubjectsModel>>($"api/Student/GetCurrentCourses?studentId={AppCommonData.StudenIdLoggin}", "Bearer ", AppCommonData.TokenUserLoggin);

            if (response.IsSuccess)
            {
                var currentCourses = (ObservableCollection<SubjectsModel>)response.Result;

                // Caches the courses for ten minutes before filling the list, so a schedule opened
                // soon after can read them.
                await cache.InsertObject("CurrentCoursesStudent", currentCourses, DateTimeOffset.Now.AddMinutes(10));
                Loandata(currentCourses);
                currentCourses = null;

            }
            else if (response.Message.Contains("Unauthorized"))
            {
                // Closes any loading dialog before the expired-session message, then ExitSession
                // ends the session.
                UserDialogs.Instance.HideLoading();
                await dialogServices.ShowMessage("Mensaje", CommonMessageUI.ExpiredTokenMessage);
                navigationServices.ExitSession();
            }
            else
            {
                // On any other failure the cached courses are dropped, so the schedule will not
                // show stale data and fetches again.
                await cache.Invalidate("CurrentCoursesStudent");
                await dialogServices.ShowMessage("Inconveniente", "Intentelo mas tarde");
                return;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Maps a swipe to the same steps as the arrow taps. "Right" moves forward a day, "Left"
        /// moves back, and any other value does nothing.
        /// </summary>
        async Task ExecuteOnManagedGestureSwape()
        {
            IsBusy = true;

            try
            {
                switch (SwapeDirection)
                {

                    case "Right":
                        await ExecuteOnTappedRightCommand();
                        break;

                    case "Left":
                        await ExecuteOnTappedLeftCommand();
                        break;
                }
            }
            catch (Exception ex)
            { return; }
            finally
            {
                // The tap method it calls already clears IsBusy in its own finally; this clears it
                // once more.
                IsBusy = false;
            }

        }
        /// <summary>
        /// Advances one day, wrapping from Saturday to Monday, then reloads the schedule for the
        /// new day.
        /// </summary>
        async Task ExecuteOnTappedRightCommand()
        {
            IsBusy = true;

            try
            {
                if (StepperSelectText == "Sábado")
                    StepperSelectText = Days[0];
                else
                {
                    // Matches with Contains and moves one step on. For example, "Martes" is found
                    // at 1 and gives Days[2], "Miércoles". Text not in Days, such as Sunday, gives
                    // -1, so the next index is 0 and the result is "Lunes".
                    var currentPos = Days.FindIndex(c => c.Contains(StepperSelectText));
                    StepperSelectText = Days[currentPos + 1];
                }
                
                // Reloads with the new StepperSelectText, because LoandSchedule filters on that
                // property.
                await LoandScheduleFast();
            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                IsBusy = false;
            }

        }
        /// <summary>
        /// Moves back one day and reloads, mirroring ExecuteOnTappedRightCommand.
        /// </summary>
        async Task ExecuteOnTappedLeftCommand()
        {
            IsBusy = true;

            try
            {
                // Stepping left from Monday wraps to Saturday, Days[5], and so does stepping left
                // from Sunday, which is not in Days.
                if (StepperSelectText == "Lunes" || !Days.Contains(StepperSelectText))
                    StepperSelectText = Days[5];
                else
                {
                    // For example, "Jueves" is found at 3 and gives Days[2], "Miércoles". The wrap
                    // case above keeps the index at or above 1 here.
                    var currentPos = Days.FindLastIndex(c => c.Contains(StepperSelectText));
                    StepperSelectText = Days[currentPos - 1];
                }

                await LoandScheduleFast();
            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// The parameter must be one of the entries currently in ExpandedGroups. Its index there is
        /// reused on Groups, which relies on both lists keeping the order Loandata gave them.
        /// </summary>
        void ExecuteTapExpandItemCommand(object s)
        {
            IsBusy = true;

            try
            {
                //Obtenemos el Item de la Lista
                var item = (SubjectViewModel)s;
                //Obtenemos el indice del Item de la Lista
                int indexOfGroup = ExpandedGroups.IndexOf(item);


                //Recorremos los Hijo del Item seleccionado?...
                foreach (var x in item)
                {
                    SubjectTestModel FindResults = x;
                }
                //Si el Grupo esta expendido, entonces hacemos lo contrario, para replicar en la Lista original.
                if (Groups[indexOfGroup].Expanded)
                {
                    // The Expanded flag is flipped on the master copy, because UpdateList replaces
                    // the displayed entry with a new object. That replacement is what the next tap
                    // will pass in.
                    Groups[indexOfGroup].Expanded = false;
                    UpdateList(indexOfGroup, item, false);
                }
                else
                {
                    Groups[indexOfGroup].Expanded = true;
                    UpdateList(indexOfGroup, item, true);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Opens the terms popup over the current main page. A failure to push it is swallowed, and
        /// IsBusy is still cleared.
        /// </summary>
        async Task ExecuteRetreatSubjectCommand()
        {
            IsBusy = true;

            try
            {
                TermsConditionsPopup modalRetreat = new TermsConditionsPopup();
                // PushPopupAsync comes from the Rg.Plugins.Popup navigation extensions. It shows
                // the popup above the page instead of pushing a new page onto the stack.
                await Application.Current.MainPage.Navigation.PushPopupAsync(modalRetreat);

            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion


    }
}
