/*
 * A billing list group: an ObservableCollection of BillingtModel rows that also carries header
 * text and an Expanded flag, so a grouped list view can show it as one header with its rows.
 * Property setters go through SetProperty, which raises a change only when the value is new.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using AlnoTo.Model;

namespace AlnoTo.ViewModel
{
    public class BillingPageViewModel : ObservableCollection<BillingtModel>, INotifyPropertyChanged
    {
        bool isBusyBill;
        string subjectname;
        string balanceAnterior;
        string realAmout;
        string imageProfesor;
        string amount;
        bool expanded;

        public bool IsBusyBill
        {
            get { return isBusyBill; }
            set
            {
                SetProperty(ref isBusyBill, value);

            }
        }
        public string SubjectName
        {
            get { return subjectname; }
            set
            {
                SetProperty(ref subjectname, value);

            }
        }
        public string BalanceAnterior
        {
            get { return balanceAnterior; }
            set
            {
                SetProperty(ref balanceAnterior, value);

            }
        }

        public string RealAmout
        {
            get { return realAmout; }
            set
            {
                SetProperty(ref realAmout, value);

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
        public string Amount
        {
            get { return amount; }
            set
            {
                SetProperty(ref amount, value);

            }
        }


        /// <summary>
        /// A change announces Expanded and then ImageChaged, the icon that follows it.
        /// </summary>
        public bool Expanded
        {
            get { return expanded; }
            set
            {
                if (expanded != value)
                {
                    SetProperty(ref expanded, value);
                    OnPropertyChanged("ImageChaged");
                }
            }
        }
        /// <summary>
        /// Header icon: show-more while collapsed, show-less while expanded; it has no field and is
        /// recomputed on each read.
        /// </summary>
        public string ImageChaged { get { return !Expanded ? "ic_subject_state_show_more.png" : "ic_subject_show_less.png"; } }
        public static ObservableCollection<BillingPageViewModel> All { get; private set; }

        public BillingPageViewModel(string subjectname, string imageprofesor, string balanceAnterio ,string trueAmout , string amount, bool expanded = false)
        {
            SubjectName = subjectname;
            ImageProfesor = imageprofesor;
            // Expanded goes through its setter, so passing true raises Expanded and ImageChaged,
            // while passing false onto a false field raises nothing.
            Expanded = expanded;
            BalanceAnterior = balanceAnterio;
            RealAmout = trueAmout;
            Amount = amount;
        }

        /// <summary>
        /// Returns false and raises nothing when the value equals the current one by the type's
        /// default equality. Otherwise it stores the value, runs onChanged if given, then raises
        /// the change under the caller's property name.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value,
            [CallerMemberName] string propertyName = "",
            Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;

            if (onChanged != null)
                onChanged();

            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Change notifications go through the collection's own PropertyChanged, which bindings
        /// listen to, and through this event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChangedCustom;
        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            // The handler is copied to a local before the null check, so it cannot become null
            // between the check and the call.
            var changed = PropertyChangedCustom;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
