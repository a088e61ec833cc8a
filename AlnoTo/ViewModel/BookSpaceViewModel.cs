/*
 * Holds the book-space form's state: two hour switches that cannot both be on, a stepper count,
 * and a command that opens the add-students page with that count.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using AlnoTo.Pages;
using Xamarin.Forms;

namespace AlnoTo.ViewModel
{
	public class BookSpaceViewModel :BaseViewModel
	{
        bool isSwitchOneHour;
        bool isSwitchTwoHour;
        int stepperValue;
        ICommand goToRegisterStudentCommand;

        public BookSpaceViewModel()
		{
        
            
		}

        public bool IsSwitchOneHour {
            get { return isSwitchOneHour; }
            set
            {
                SetProperty(ref isSwitchOneHour, value);
                // If the other switch is already on, this one is switched back off through its own
                // setter; the nested set finds the pair no longer both true and stops. So turning
                // on one hour while two hours is on leaves one hour off.
                if (isSwitchOneHour && isSwitchTwoHour)
                {
                    IsSwitchOneHour = false;
                }
            }
        }

        public int StepperValue
        {
            get { return stepperValue; }
            set
            {
                SetProperty(ref stepperValue, value);
            }
        }

        public bool IsSwitchTwoHour
        {
            get { return isSwitchTwoHour; }
            set {
                SetProperty(ref isSwitchTwoHour, value);
                if (isSwitchTwoHour && isSwitchOneHour)
                {
                    IsSwitchTwoHour = false;
                }
            }
        }

        public ICommand GoToRegisterStudentCommand
        {
            get
            {
                // CanExecute reads IsBusy; BaseViewModel asks the command to check again each
                // time IsBusy changes, so the button follows it.
                return goToRegisterStudentCommand ?? (goToRegisterStudentCommand = new Command(async () => await ExucuteGoToRegisterStudentCommand(), () => !IsBusy));
            }
        }

        async Task ExucuteGoToRegisterStudentCommand()
        {
            IsBusy = true;
            // The page receives the stepper value as it stands when the command runs.
            await App.Current.MainPage.Navigation.PushModalAsync(new BookSpaceAddStudentsPage(stepperValue));
            IsBusy = false;

        }

	}
}
