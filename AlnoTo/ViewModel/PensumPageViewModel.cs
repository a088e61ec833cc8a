/*
 * Exposes an AllSubjects collection of TestModel items, assigned through BaseViewModel's
 * SetProperty, and holds a DataTestApi instance created together with the view model.
 */
using AlnoTo.Model;
using AlnoTo.Services;
using System.Collections.ObjectModel;

namespace AlnoTo.ViewModel
{
    public class PensumPageViewModel : BaseViewModel
    {
        #region Attributes
        private readonly DataTestApi _dataTestApi = new DataTestApi();
        private ObservableCollection<TestModel> allSubjects;

        #endregion

        #region Properties
        public ObservableCollection<TestModel> AllSubjects
        {
            get { return allSubjects; }
            set { SetProperty(ref allSubjects, value); }
        }
        #endregion


        public PensumPageViewModel()
        {

        }

        private async void Loadata()
        {

        }


    }
}
