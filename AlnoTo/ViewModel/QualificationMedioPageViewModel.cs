/*
 * Drives the mid-grade report screen. The constructor only creates services, so a caller must
 * invoke LoandData. That method fetches the logged-in student's mid grades, sums the rounded
 * credits, labs and theories into bound totals, and builds one QualificationMedioExpandViewModel
 * per subject, or a single placeholder group when the list is empty. Two lists stay index-aligned:
 * All holds the source groups with their child rows, and ExpandedGroups holds display copies that
 * include children only while expanded. Tapping a header flips the source group's Expanded flag
 * and swaps the display copy at the same index.
 */
using Acr.UserDialogs;
using AlnoTo.Model;
using AlnoTo.Model.QualificationMedio;
using AlnoTo.Services;
using Plugin.Connectivity;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace AlnoTo.ViewModel
{
    public class QualificationMedioPageViewModel : BaseViewModel
    {

        private NavigationServices navigationServices;
        private Command tapExpandItemCommand;
        private ApiServices apiServices;
        private DialogServices dialogServices;
        /// <summary>
        /// After a load, Groups and All reference the same collection, so Groups[i] and All[i] are
        /// the same group.
        /// </summary>
        ObservableCollection<QualificationMedioExpandViewModel> Groups;
        private ObservableCollection<QualificationMedioExpandViewModel> _expandedGroups;
        private string totalCredits;
        private string totalSubjects;
        private string totalTheories;
        private string totalLabs;

        public QualificationMedioPageViewModel() 
        {
            apiServices = new ApiServices();
            dialogServices = new DialogServices();
            navigationServices = new NavigationServices();
        }

        /// <summary>
        /// Async void, so callers cannot await it. Both lists are recreated at the start, so
        /// calling it again replaces the previous results rather than appending to them.
        /// </summary>
        public async void LoandData()
        {
            ExpandedGroups = new ObservableCollection<QualificationMedioExpandViewModel>();
            Groups = new ObservableCollection<QualificationMedioExpandViewModel>();

            var coneccion = CrossConnectivity.Current;
            IsBusy = true;

            try
            {
                if (!coneccion.IsConnected)
                {
                    await dialogServices.ShowMessage("Mensaje", CommonMessageUI.NotInternetAccess);
                    return;
                }

                var response = await apiServices.Get<ObservableCollection<QualificationMedioModel>>($"api/Report/MidGrade?studentId={AppCommonData.StudenIdLoggin}",
                                                                              "Bearer ", AppCommonData.TokenUserLoggin);
                // A failed response that is not unauthorized matches neither branch and leaves the
                // new empty lists in place without a message.
                if (response.IsSuccess)
                {
                    var midGradeQualifications = (ObservableCollection<QualificationMedioModel>)response.Result;

                    if (midGradeQualifications.Count > 0)
                    {
                        LoandMidGradeQualifications(midGradeQualifications);
                    }
                    else
                    {
                        LoandMidGradeQualificationsNotData();
                    }

                }
                else if (response.Message.Contains("Unauthorized"))
                {
                    UserDialogs.Instance.HideLoading();
                    await dialogServices.ShowMessage("Mensaje", CommonMessageUI.ExpiredTokenMessage);
                    navigationServices.ExitSession();
                }
            }
            catch (Exception ex)
            {

                if (AppCommonData.DebugMode)
                {
                    await dialogServices.ShowConfirm("InconvenienteDebugMode", "En Mantenimiento." + ex.Message);

                }

            }
            finally
            {
                IsBusy = false;
            }
        }

        #region Private region
        private void LoandMidGradeQualifications(ObservableCollection<QualificationMedioModel> midGradeQualifications)
        {
            TotalSubjects = midGradeQualifications.Count.ToString();
            // Each value is rounded before summing, and Math.Round rounds halves to even by
            // default: credits 2.5 and 2.5 become 2 and 2 for a total of 4, whereas rounding their
            // sum of 5 would give 5.
            TotalCredits = midGradeQualifications.Select(fmidGradeQualifications => Math.Round(fmidGradeQualifications.Credito)).Sum().ToString();
            TotalLabs = midGradeQualifications.Select(fmidGradeQualifications => Math.Round(fmidGradeQualifications.Laboratorios)).Sum().ToString();
            TotalTheories = midGradeQualifications.Select(fmidGradeQualifications => Math.Round(fmidGradeQualifications.Teorias)).Sum().ToString();

            foreach (var mg in midGradeQualifications)
            {
                // Each subject becomes one group holding exactly one child row; the expanded
                // argument is omitted, so every group starts collapsed.
                Groups.Add(new QualificationMedioExpandViewModel(mg.AsignaturaDescripcion, "", mg.EmailProfesor, mg.Profesor)
                {

                    new QualificationMedioExpandModel()
                    {
                        Qualification = Math.Round(mg.Calificacion).ToString(),
                        Credits = Math.Round(mg.Credito).ToString(),
                        BaseQualification= Math.Round(mg.CalificacionBase).ToString(),
                    },

                }
                );
            }

            // All receives the same instance as Groups, not a copy.
            All = Groups;

            foreach (var item in All)
            {
                // Every group was just created collapsed, so each display copy starts with no
                // children and the screen first shows headers only.
                var group = new QualificationMedioExpandViewModel(item.SubjectName, item.ImageProfesor,item.EmailTeacher,item.TeacherName, item.Expanded);
                if (item.Expanded)
                {
                    foreach (var sub in item)
                        group.Add(sub);
                }
                ExpandedGroups.Add(group);
            }

        }


        private void LoandMidGradeQualificationsNotData()
        {
            TotalSubjects = "0";
            TotalCredits = "0";
            TotalLabs = "0";
            TotalTheories = "0";

            // The placeholder uses the empty-data message as its subject name and zero for every
            // total and row value.
            Groups.Add(new QualificationMedioExpandViewModel(CommonMessageUI.DataEqualToZeroMessage, "", "", "")
            {

                new QualificationMedioExpandModel()
                {
                    Qualification ="0",
                    Credits = "0",
                    BaseQualification= "0",
                },
            }
            );

            All = Groups;

            foreach (var item in All)
            {
                var group = new QualificationMedioExpandViewModel(item.SubjectName, item.ImageProfesor, item.EmailTeacher, item.TeacherName, item.Expanded);
                if (item.Expanded)
                {
                    foreach (var sub in item)
                        group.Add(sub);
                }
                ExpandedGroups.Add(group);
            }
        }

        private void ExecuteTapExpandItemCommand(object s)
        {
            // The parameter must be an element of ExpandedGroups: IndexOf gives its position,
            // which is then used on All and Groups. An item not in the list gives -1, and the
            // indexing throws.
            var termSelected = (QualificationMedioExpandViewModel)s;
            var pos = ExpandedGroups.IndexOf(termSelected);

            if (All[pos].Expanded)
            {
                All[pos].Expanded = false;
                UpdateList(pos, termSelected, false);
            }
            else
            {
                All[pos].Expanded = true;
                UpdateList(pos, termSelected, true);
            }
        }

        /// <summary>
        /// Replaces the display copy instead of editing it, so ExpandedGroups raises remove and
        /// insert notifications and the list redraws that group. Expanding copies the first child
        /// of Groups[index], which as built here is the single row; collapsing inserts a header
        /// with no children. For example, tapping a collapsed header at index 1 sets
        /// All[1].Expanded to true and puts a new header holding Groups[1]'s row at position 1.
        /// </summary>
        private void UpdateList(int index, QualificationMedioExpandViewModel itm, bool exp)
        {
            var group = new QualificationMedioExpandViewModel(itm.SubjectName, itm.ImageProfesor, itm.EmailTeacher, itm.TeacherName, exp);
            if (exp)
            {
                group.Add(Groups[index].FirstOrDefault());
              
                
                ExpandedGroups.RemoveAt(index);
                ExpandedGroups.Insert(index, group);
            }
            else
            {
                ExpandedGroups.RemoveAt(index);
                ExpandedGroups.Insert(index, group);
            }
        }
        #endregion

        #region Public Commands

        public Command TapExpandItemCommand
        {
            get
            {
                // Has no can-execute check; the tapped header arrives as the command parameter.
                return tapExpandItemCommand ??
                    (tapExpandItemCommand = new Command((item) => ExecuteTapExpandItemCommand(item)));
            }
        }

        public string TotalSubjects
        {
            get { return totalSubjects; }
            set { SetProperty(ref totalSubjects, value); }
        }

        public string TotalTheories
        {
            get { return totalTheories; }
            set { SetProperty(ref totalTheories , value); }
        }

        public string TotalLabs
        {
            get { return totalLabs; }
            set { SetProperty(ref totalLabs, value); }
        }

        public string TotalCredits
        {
            get { return totalCredits; }
            set { SetProperty(ref totalCredits, value); }
        }

        /// <summary>
        /// A plain auto-property that raises no change notification. ExpandedGroups, by contrast,
        /// notifies from its setter, so the bound list is swapped when LoandData assigns a new
        /// collection.
        /// </summary>
        public ObservableCollection<QualificationMedioExpandViewModel> All { get; set; }
        public ObservableCollection<QualificationMedioExpandViewModel> ExpandedGroups
        {
            get { return _expandedGroups; }
            set { SetProperty(ref _expandedGroups, value); }
        }

        #endregion
    }
}
