/*
 * Models one expandable group of final-grade rows. The class is itself an ObservableCollection of
 * QualificationFinalExpandModel children and also carries the group's header data: subject,
 * teacher, subject code and remaining revision time. Setters go through a local SetProperty that
 * raises a change only when the value differs. OnPropertyChanged sends each notification both to
 * the collection's own PropertyChanged and to PropertyChangedCustom. Toggling Expanded also
 * refreshes ImageChaged, the icon name a header binds to in order to show whether the rows are
 * open.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AlnoTo.ViewModel
{
    using Model;

    public class QualificationFinalViewModel : ObservableCollection<QualificationFinalExpandModel>, INotifyPropertyChanged
    {
        #region Atributos
        private string subjectname;
        private string teacherEmail;
        private string cod_Subject;
        private double revisionRemainingTimes;
        private string imageProfesor;
        private bool expanded = false;
        private string teacherName;
        private string allCredictsBySubjects;
        /// <summary>
        /// Static, so one value is shared by every group, and its property raises no change
        /// notification.
        /// </summary>
        private static string allCountSubjects;
        private string allTheorySubjects;
        private string allLaboratorieSubjects;

        public string SubjectName
        {
            get { return subjectname; }
            set
            {
                SetProperty(ref subjectname, value);
            }
        }

        public string TeacherEmail
        {
            get { return teacherEmail; }
            set { SetProperty(ref teacherEmail, value); }
        }

        public string Cod_Subject
        {
            get { return cod_Subject; }
            set { SetProperty(ref cod_Subject, value); }
        }

        public double RevisionRemainingTimes
        {
            get { return revisionRemainingTimes; }
            set { SetProperty(ref revisionRemainingTimes, value); }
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
                // The outer check makes the extra ImageChaged notification fire only on a real
                // change; SetProperty reports Expanded first, then ImageChaged is reported so the
                // bound icon is read again.
                if (expanded != value)
                {
                    SetProperty(ref expanded, value);

                    OnPropertyChanged("ImageChaged");

                }
            }
        }

        /// <summary>
        /// Computed from Expanded with no backing field, so bindings only see it change through the
        /// explicit notification in the Expanded setter.
        /// </summary>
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

        public static ObservableCollection<QualificationFinalViewModel> All { get; private set; }
        #endregion

        /// <summary>
        /// Expanded is assigned while its field already holds false, so passing false raises
        /// nothing, while passing true raises both Expanded and ImageChaged.
        /// </summary>
        public QualificationFinalViewModel(string subjectname, string imageprofesor,string teacherName,string emailteacher,string codeSuj,double timeRevisionRemaining, bool expanded = false ) 
        {
            SubjectName = subjectname;
            ImageProfesor = imageprofesor;
            Expanded = expanded;
            TeacherName = teacherName;
            Cod_Subject = codeSuj;
            TeacherEmail = emailteacher;
            RevisionRemainingTimes = timeRevisionRemaining;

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
        /// Returns false and notifies nothing when the default comparer finds the values equal;
        /// otherwise it stores the value, runs onChanged, then notifies under the caller's property
        /// name.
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
        /// Notifications go to the standard PropertyChanged event, which bindings listen to, and to
        /// this separate event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChangedCustom;

        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            // The handler is copied to a local before the null check, so a handler removed in
            // between cannot cause a call on null.
            var changed = PropertyChangedCustom;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
