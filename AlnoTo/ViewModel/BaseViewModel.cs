using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace AlnoTo.ViewModel
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        /// <summary>Teacher names longer than this are cut for display.</summary>
        const int MaxNameLength = 30;

        bool isBusy;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The commands' CanExecute reads IsBusy, so each change asks them to check again.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                if (SetProperty(ref isBusy, value))
                {
                    foreach (var command in GetType().GetProperties().Where(p => typeof(ICommand).IsAssignableFrom(p.PropertyType)))
                        (command.GetValue(this) as Command)?.ChangeCanExecute();
                }
            }
        }

        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Shortens a name for display: a name longer than 30 characters keeps its first 27 and
        /// ends in "...". A null name gives an empty string.
        /// </summary>
        public string setLenghtMessage(string message)
        {
            if (string.IsNullOrEmpty(message))
                return string.Empty;
            message = message.Trim();
            return message.Length > MaxNameLength ? message.Substring(0, MaxNameLength - 3) + "..." : message;
        }

        public static string FirstLetterToUpperCaseOrConvertNullToEmptyString(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            return char.ToUpper(text[0]) + text.Substring(1);
        }
    }
}
