/*
 * Models one expandable subject group on the mid-grade screen. The class is an
 * ObservableCollection of QualificationMedioExpandModel rows and also holds the header's subject,
 * teacher name, teacher email and photo. QualificationMedioPageViewModel builds one per subject,
 * copies its header into a second instance for display, and adds the child rows to that copy only
 * while it is expanded. Setters notify through the local SetProperty and OnPropertyChanged, and a
 * change of Expanded also announces ImageChaged for the arrow icon.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AlnoTo.ViewModel
{
    using Model.QualificationMedio;
    using Services;
    using Xamarin.Forms;

    public class QualificationMedioExpandViewModel : ObservableCollection<QualificationMedioExpandModel>, INotifyPropertyChanged
    {
        #region Atributos
        private string emailTeacher;
        private string subjectname;
        private string imageProfesor;
        private bool expanded = false;
        private string teacherName;
        private string allCredictsBySubjects;
        /// <summary>
        /// Static, so the value is shared across all groups and setting it notifies no one.
        /// </summary>
        private static string allCountSubjects;
        private string allTheorySubjects;
        private string allLaboratorieSubjects;

        public string EmailTeacher
        {
            get { return emailTeacher; }
            set { SetProperty(ref emailTeacher, value); }
        }

        public string SubjectName
        {
            get { return subjectname; }
            set
            {
                SetProperty(ref subjectname, value);
            }
        }

        public string ImageProfesor
        {
            get { return imageProfesor; }
            set
            {
                SetProperty(ref imageProfesor, value);
            }
        }

        public bool Expanded
        {
            get { return expanded; }
            set
            {
                // ImageChaged is announced only when Expanded really changes, after SetProperty
                // has announced Expanded itself.
                if (expanded != value)
                {
                    SetProperty(ref expanded, value);

                    OnPropertyChanged("ImageChaged");

                }
            }
        }

        public string ImageChaged
        {
            get
            {
                if (Expanded)
                    return "ic_subject_show_less.png";
                else
                    return "ic_subject_state_show_more.png";
            }
        }

        public static ObservableCollection<SubjectViewModel> All { get; private set; }
        #endregion

        /// <summary>
        /// Email comes before teacher name here; the page view model passes (subject, "", email,
        /// teacher). Since both are strings, swapping them would compile and put the email in the
        /// name slot.
        /// </summary>
        public QualificationMedioExpandViewModel(string subjectname, string imageprofesor,string emailTeach,string teacherName,bool expanded = false) 
        {
            SubjectName = subjectname;
            ImageProfesor = imageprofesor;
            Expanded = expanded;
            TeacherName = teacherName;
            EmailTeacher = emailTeach;
        }

        public string TeacherName
        {
            get { return teacherName; }
            set { SetProperty(ref teacherName, value); }
        }

        public string AllCredictsBySubjects
        {
            get { return allCredictsBySubjects; }
            set { SetProperty(ref allCredictsBySubjects, value); }
        }

        public static string AllCountSubjects
        {
            get { return allCountSubjects; }
            set { allCountSubjects = value; }
        }

        public string AllTheorySubjects
        {
            get { return allTheorySubjects; }
            set { SetProperty(ref allTheorySubjects, value); }
        }

        public string AllLaboratorieSubjects
        {
            get { return allLaboratorieSubjects; }
            set { SetProperty(ref allLaboratorieSubjects, value); }
        }

        /// <summary>
        /// A value equal under EqualityComparer&lt;T&gt;.Default leaves the field and all listeners
        /// untouched and returns false.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Raised with the base collection's PropertyChanged, which bindings listen to.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChangedCustom;

        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            // Copying the handler first means one that is removed between the check and the call
            // cannot cause a call on null.
            var changed = PropertyChangedCustom;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
