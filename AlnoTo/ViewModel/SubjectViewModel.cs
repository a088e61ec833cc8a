/*
 * Keeps one subject as a collection of SubjectTestModel items that also carries display fields:
 * subject name, teacher details and credit counts. Each instance setter goes through SetProperty,
 * which stores a value only when it differs and then raises a notification through
 * OnPropertyChanged. Expanded also notifies ImageChaged, so a bound icon switches between the
 * show-more and show-less image. AllCountSubjects is shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using AlnoTo.Model;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AlnoTo.ViewModel
{
    /// <summary>
    /// Adding or removing test items raises collection notifications, while the properties below
    /// raise PropertyChanged under their own names.
    /// </summary>
    public class SubjectViewModel : ObservableCollection<SubjectTestModel>, INotifyPropertyChanged
    {
        #region properties

        private string subjectname;
        public string SubjectName
        {
            get => subjectname;
            set => SetProperty(ref subjectname, value);
        }

        private string imageProfesor;
        public string ImageProfesor
        {
            get => imageProfesor;
            set => SetProperty(ref imageProfesor, value);
        }

        private bool expanded;
        public bool Expanded
        {
            get => expanded;
            set
            {
                // Without this check, ImageChaged would be raised even for an unchanged value,
                // because SetProperty skips only its own notification.
                if (expanded != value)
                {
                    SetProperty(ref expanded, value);
                    // ImageChaged has no setter or field, so bindings learn of its change only
                    // through this call.
                    OnPropertyChanged("ImageChaged");
                }
            }
        }

        public string ImageChaged
        {
            get
            {
                if (Expanded == false)
                {
                    return "ic_subject_state_show_more.png";
                }
                return "ic_subject_show_less.png";
            }
        }
        

        public static ObservableCollection<SubjectViewModel> All { get; private set; }

        private string teacheEmail;
        public string TeacheEmail
        {
            get { return teacheEmail; }
            set { SetProperty(ref teacheEmail, value); }
        }

        private string teacherName;
        public string TeacherName
        {
            get { return teacherName; }
            set { SetProperty(ref teacherName, value); }
        }
        private string allCredictsBySubjects;
        public string AllCredictsBySubjects
        {
            get { return allCredictsBySubjects; }
            set { SetProperty(ref allCredictsBySubjects, value); }
        }

        private static string allCountSubjects;
        /// <summary>
        /// The setter is static and bypasses SetProperty, so a change here notifies no binding.
        /// </summary>
        public static string AllCountSubjects
        {
            get { return allCountSubjects; }
            set { allCountSubjects = value; }
        }

        private string allTheorySubjects;
        public string AllTheorySubjects
        {
            get { return allTheorySubjects; }
            set { SetProperty(ref allTheorySubjects, value); }
        }

        private string allLaboratorieSubjects;
        public string AllLaboratorieSubjects
        {
            get { return allLaboratorieSubjects; }
            set { SetProperty(ref allLaboratorieSubjects, value); }
        }
        #endregion

        #region construct and static metode

        public SubjectViewModel(string subjectname, string imageprofesor, string teacherName, string teacherEmail, bool expanded = false)
        {
            this.SubjectName = subjectname;
            this.ImageProfesor = imageprofesor;
            // Passing the default false leaves the field unchanged and raises nothing, while true
            // raises both Expanded and ImageChaged.
            this.Expanded = expanded;
            this.TeacherName = teacherName;
            this.TeacheEmail = teacherEmail;
        }

        static SubjectViewModel() => loadData();

        private static async void loadData()
        {
        }

        #endregion

        #region methods
        /// <summary>
        /// CallerMemberName fills in the calling property's name, for example SubjectName, so
        /// setters need not pass it.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value,
            [CallerMemberName]string propertyName = "",
            Action onChanged = null)
        {

            // Equal values return false and raise nothing, so setting the same string again
            // triggers no refresh.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
            {
                return false;
            }

            backingStore = value;

            // onChanged runs after the new value is stored but before any subscriber is notified.
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }
        #endregion

        #region INotifacationPropeChanged 
        public event PropertyChangedEventHandler PropertyChangedCustom;

        /// <summary>
        /// Notifications go to the collection's standard PropertyChanged, which bindings listen to,
        /// and to PropertyChangedCustom subscribers.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            // The local copy means an unsubscribe between the null check and the call cannot leave
            // a null delegate.
            var handler = PropertyChangedCustom;

            if (handler == null)
            {
                return;
            }
            handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
