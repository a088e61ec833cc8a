/*
 * Backs a page that shows a student's study plan one trimester at a time. On construction it
 * checks connectivity, fetches the student's first program code and downloads that program's
 * records. It caches those records in Akavache's local-machine store under "GetPensumRecords",
 * builds a sorted list of trimester labels and shows the first one. Tap and swipe commands step
 * the selected label forward or back with wrap-around. Each step rebuilds the visible subjects and
 * credit totals from the cached records, not from the network, while IsBusy and
 * IsRunningActivityRecordIndicator are raised and then cleared in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Akavache;
using AlnoTo.Model;
using AlnoTo.Services;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace AlnoTo.ViewModel
{
    public class RecordPageViewModel : BaseViewModel
    {
        private NavigationServices navigationServices;

        private ProgramStudentModel _selectedProgramText;
        private DataTestApi dataTestApi;
        /// <summary>
        /// Starts at trimester 0 and keeps that value when the loaded records yield no trimester
        /// labels; ExtractNumberSpecialMethod reads its trailing number.
        /// </summary>
        string stepper_select_text = "Trimestre número: 0";
        private readonly ApiServices apiServices;
        DialogServices dialogServices;
        private Command
            _onTappedLeftCommand,
            _onTappedRightCommand
             ;
        /// <summary>
        /// Filled by LoandTrimesters with labels in ascending trimester order; the step commands
        /// move through it by index and wrap at both ends.
        /// </summary>
        List<String> list_trimesters;
        private string _creditsAccumulated,
            _creditsAccumulatedTaken,
            _swapeDirection
            ;
        private bool _isRunningActivityRecordIndicator;
        private ObservableCollection<RecordDataModel> _allSubjectsBytrimester;
        private ObservableCollection<TestModel> _allSubjects;



        public RecordPageViewModel()
        {
            apiServices = new ApiServices();
            dialogServices = new DialogServices();
            list_trimesters = new List<String>();
            dataTestApi = new DataTestApi();
            navigationServices = new NavigationServices();
            // LoandData is async void, so the constructor returns at its first await; it assigns
            // AllSubjectsBytrimester before that await, so the collection exists once construction
            // ends.
            LoandData();//carga de datos de la api
        }
        
      





        //obtiene el codigo del primer programa que cursa el estudiante
        async Task<string> LoandProgramsStudent()
        {
            IsBusy = true;
            try
            {
                Response response = await this.apiServices.Get<List<ProgramStudentModel>>($"api/Report/GetPrograms?studentId={AppCommonData.StudenIdLoggin}", "Bearer ", AppCommonData.TokenUserLoggin);
                if (response.IsSuccess == true)
                {
                    List<ProgramStudentModel> Data_fromDb = (List<ProgramStudentModel>)response.Result;

                    // Only the first program in the response is used; an empty list makes this
                    // index throw, and the catch turns that into an empty code like any other
                    // failure.
                    return Data_fromDb[0].ProgramCode;
                }
                else
                {

                    // LoandData still passes an empty code on into the pensum request.
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                if (AppCommonData.DebugMode) await dialogServices.ShowMessage("Mensaje", "Inconveneinte en debug MODE On Void LoandProgramsStudent: " + ex.Message);
                return string.Empty;
            }
            finally { IsBusy = false; }

        }
        /// <summary>
        /// Takes the last two characters and trims them, so "Trimestre número: 3" gives " 3" and
        /// then 3, and "Trimestre número: 12" gives 12; only numbers of up to two digits are read
        /// whole.
        /// </summary>
        int ExtractNumberSpecialMethod(string selectText)
        {

            //el selectText viene de la siguiente forma
            //Trimestre número: 3
            //El metodo Extraera el digito 3 de el selectText y lo retornar como un int
            return Convert.ToInt32(selectText.Substring(selectText.Length - 2).Trim());
        }

        /// <summary>
        /// en base de la seleccion del Z-SEMESTER en pantalla mostrara la informacion correspondiente acualizada el limice de cada fila
        /// </summary>
        private async void UpdateDataByTrimesterSelect(string programCode = "")
        {

            IsBusy = true;
            // Works only from the records LoandData cached under "GetPensumRecords"; if that read
            // fails, the catch leaves the list empty.
            var blopCahe = BlobCache.LocalMachine;
            // Clears the collection instance the view is bound to instead of replacing it, so the
            // page updates through collection change notifications.
            AllSubjectsBytrimester.Clear();
            IsRunningActivityRecordIndicator = true;
            try
            {

                var GetRecord = await blopCahe.GetObject<ObservableCollection<RecordModel>>("GetPensumRecords");

                // StepperSelectText is set by the step commands before they call this method.
                int numTrimesterSelect = ExtractNumberSpecialMethod(StepperSelectText);

                IEnumerable<RecordModel> listofSubjectsByTrimester = GetRecord
                                .OrderBy(fpensumsRecords => fpensumsRecords.TRM_PENSUM_INT)
                               .Where(fpensumsRecords => fpensumsRecords.TRM_PENSUM_INT == numTrimesterSelect);

                // Materialized once so both sums and the loop below reuse one filtered result
                // instead of re-running the query.
                IEnumerable<RecordModel> Clonelist = listofSubjectsByTrimester.ToList();
                // Each value is rounded before summing, using Math.Round's default
                // round-half-to-even rule: credit hours 3.0, 4.0 and 2.5 give 3 + 4 + 2 = 9.
                double total_creditHrs = Clonelist.Sum(flistofSubjectsByTrimester => Math.Round(flistofSubjectsByTrimester.CREDIT_HRS));
                // Only subjects with a taken value count; with taken values 3.0 and null, the
                // taken total is 3.
                double total_credittaken = Clonelist
                    .Where(flistofSubjectsByTrimester => flistofSubjectsByTrimester.CREDIT_HRS_TAKEN.HasValue)
                    .Sum(flistofSubjectsByTrimester => Math.Round(flistofSubjectsByTrimester.CREDIT_HRS_TAKEN.Value));
                CreditsAccumulatedTaken = total_credittaken.ToString();
                CreditsAccumulated = total_creditHrs.ToString();
                // CreditsAccumulatedTaken first holds the taken total alone and is then
                // overwritten with "taken/total", for example "3/9", while CreditsAccumulated
                // keeps just the total.
                CreditsAccumulatedTaken = $"{CreditsAccumulatedTaken}/{CreditsAccumulated}";
                foreach (var item in Clonelist)
                {
                    // Each record becomes one display row; CreditsSubject keeps the unrounded
                    // credit value as text.
                    AllSubjectsBytrimester.Add(new RecordDataModel()
                    {
                        SubjectName = item.CRS_TITTLE,
                        ClassRoom = item.ADV_REQ_CODE,
                        CreditsSubject = $"{item.CREDIT_HRS}",
                        Prerrq = item.PREREQ,
                        Qualification = item.GRADE_CDE,
                        BeforeQualification = item.PREV_GRADE_CDE,
                        COREQ = item.COREQ

                    });
                }

            }
            catch (Exception ex)
            {
                // Outside debug mode the error is swallowed, so the page simply shows an empty
                // list for that trimester.
                if (AppCommonData.DebugMode)
                    await dialogServices.ShowConfirm("InconvenienteDebugMode", $"En Mantenimiento.{ex.Message}");





            }
            finally
            {
                IsBusy = false; IsRunningActivityRecordIndicator = false;
            }

        }
        /// <summary>
        /// Obtiene todo los programas(currencula) que cursa el estudiante 
        /// </summary>
        private async void LoandData()
        {

            IsBusy = true;
            AllSubjectsBytrimester = new ObservableCollection<RecordDataModel>();
            var blopCahe = BlobCache.LocalMachine;
            IsRunningActivityRecordIndicator = true;
            var connectivity = CrossConnectivity.Current;
            try
            {
                // When offline it shows a message and returns before any request; the finally
                // block still clears both busy flags.
                if (!connectivity.IsConnected)
                {
                    await dialogServices.ShowMessage("Mensaje", CommonMessageUI.NotInternetAccess);
                    return;
                }
                string chossenProgram = await LoandProgramsStudent();

                //Consumo del API de la currencula( pensum)que estudia
                Response recordResponse = await apiServices.Get<ObservableCollection<RecordModel>>($"api/Student/GetPensum?studentId={AppCommonData.StudenIdLoggin}&programCode={chossenProgram}", "Bearer ", AppCommonData.TokenUserLoggin);
                if (recordResponse.IsSuccess == true)
                {
                    ObservableCollection<RecordModel> Collection_cachemodelo_complete_Careers = (ObservableCollection<RecordModel>)recordResponse.Result;

                    //Guardar en el cache si el api esta bien 
                    await blopCahe.InsertObject<ObservableCollection<RecordModel>>("GetPensumRecords", Collection_cachemodelo_complete_Careers);

                    //Se obtiene el L-ROP(Lista de Trimestres que se Cursa)
                    var listofTrimestersWillStudy = Collection_cachemodelo_complete_Careers.Select(fpensumsRecords => fpensumsRecords.TRM_PENSUM_INT).Distinct().OrderBy(x => x); ;
                    // Distinct and ascending, so each trimester gets one label and the step
                    // commands' index arithmetic follows trimester order.
                    LoandTrimesters(listofTrimestersWillStudy);

                    // The first screen shows the first trimester of the list.
                    StepperSelectText = list_trimesters.FirstOrDefault() ?? StepperSelectText;
                    // Applies the same filtering, rounding and row building as
                    // UpdateDataByTrimesterSelect, but to the freshly downloaded collection
                    // instead of the cache.
                    int numTrimesterSelect = ExtractNumberSpecialMethod(StepperSelectText);

                    IEnumerable<RecordModel> listofSubjectsByTrimester = Collection_cachemodelo_complete_Careers
                                .OrderBy(fpensumsRecords => fpensumsRecords.TRM_PENSUM_INT)
                               .Where(fpensumsRecords => fpensumsRecords.TRM_PENSUM_INT == numTrimesterSelect);
                    var subjectsByTrimester = listofSubjectsByTrimester.ToArray();
                    double total_creditHrs = subjectsByTrimester.Select(flistofSubjectsByTrimester => Math.Round(flistofSubjectsByTrimester.CREDIT_HRS)).Sum();
                    double total_credittaken = subjectsByTrimester
                        .Where(flistofSubjectsByTrimester => flistofSubjectsByTrimester.CREDIT_HRS_TAKEN.HasValue)
                        .Select(flistofSubjectsByTrimester => Math.Round(flistofSubjectsByTrimester.CREDIT_HRS_TAKEN.Value)).Sum();
                    CreditsAccumulatedTaken = total_credittaken.ToString();
                    CreditsAccumulated = total_creditHrs.ToString();
                    CreditsAccumulatedTaken = $"{CreditsAccumulatedTaken}/{CreditsAccumulated}";
                    foreach (var item in subjectsByTrimester)
                    {
                        AllSubjectsBytrimester.Add(new RecordDataModel()
                        {
                            SubjectName = item.CRS_TITTLE,
                            ClassRoom = item.ADV_REQ_CODE,
                            CreditsSubject = $"{item.CREDIT_HRS}",
                            Prerrq = item.PREREQ,
                            Qualification = item.GRADE_CDE,
                            BeforeQualification = item.PREV_GRADE_CDE,
                            COREQ = item.COREQ

                        });
                    }

                }
                else
                {

                    // Only a failure message containing "Unauthorized" is handled: it hides any
                    // loading dialog, tells the user the session expired and calls ExitSession;
                    // other failures leave the page empty without a message.
                    if (recordResponse.Message.Contains("Unauthorized"))
                    {
                        UserDialogs.Instance.HideLoading();
                        await dialogServices.ShowMessage("Mensaje", "Su sesión ha expirado, inicie sesión nuevamente.");

                        navigationServices.ExitSession();


                    }


                }



            }


            catch (Exception ex)
            {
                if (AppCommonData.DebugMode)
                    await dialogServices.ShowConfirm("InconvenienteDebugMode", $"En Mantenimiento.{ex.Message}");
            }
            finally
            {
                IsBusy = false; IsRunningActivityRecordIndicator = false;
            }
        }





        #region COMMANDS

        //comandos para vinculacion en xaml

        private Command
           _OnManagedGestureSwape
           ;

        /// <summary>
        /// Comando que, segun la direccion del gesto de desplazamiento en pantalla,
        /// avanza o retrocede el trimestre seleccionado.
        /// </summary>
        /// <value>The on managed gesture swape.</value>
        public Command OnManagedGestureSwape
        {
            get
            {
                // Created on first access and reused afterwards, like the other two command
                // properties.
                return _OnManagedGestureSwape ?? (_OnManagedGestureSwape = new Command(ExecuteOnManagedGestureSwape));
            }
        }

        /// <summary>
        /// Setting a non-null program also stores its code in the shared
        /// AppCommonData.StudenProgramCode; setting null changes only this property.
        /// </summary>
        public ProgramStudentModel SelectedProgramText
        { get => _selectedProgramText; set { SetProperty(ref _selectedProgramText, value); if (_selectedProgramText != null) AppCommonData.StudenProgramCode = _selectedProgramText.ProgramCode; } }//Programas que cursa

        /// <summary>
        /// The swipe command acts only on "Right" or "Left"; any other value makes a swipe do
        /// nothing.
        /// </summary>
        public string SwapeDirection
        { get => _swapeDirection; set => SetProperty(ref _swapeDirection, value); }






        public ObservableCollection<TestModel> AllSubjects
        {
            get => _allSubjects;
            set => SetProperty(ref _allSubjects, value);
        }

        public ObservableCollection<RecordDataModel> AllSubjectsBytrimester
        {
            get => _allSubjectsBytrimester;
            set => SetProperty(ref _allSubjectsBytrimester, value);
        }

        public string CreditsAccumulated
        {
            get => _creditsAccumulated;
            set => SetProperty(ref _creditsAccumulated, value);
        }







        public string StepperSelectText
        {
            get => stepper_select_text;
            set => SetProperty(ref stepper_select_text, value);
        }

        public bool IsRunningActivityRecordIndicator
        {
            get => _isRunningActivityRecordIndicator;

            set => SetProperty(ref _isRunningActivityRecordIndicator, value);
        }

        /// <summary>
        /// Only this command gets a CanExecute predicate, based on IsBusy; the left command has
        /// none.
        /// </summary>
        public Command OnTappedRightCommand { get { return _onTappedRightCommand ?? (_onTappedRightCommand = new Command(ExecuteOnTappedRightCommand, () => !IsBusy)); } }

        public Command OnTappedLeftCommand { get { return _onTappedLeftCommand ?? (_onTappedLeftCommand = new Command(ExecuteOnTappedLeftCommand)); } }

        /// <summary>
        /// Runs the same code as the matching tap command, so a swipe and a tap move the selection
        /// identically.
        /// </summary>
        private void ExecuteOnManagedGestureSwape()
        {
            IsBusy = true;
            try
            {

                switch (SwapeDirection)
                {
                    case "Right":
                        ExecuteOnTappedRightCommand();
                        break;

                    case "Left":
                        ExecuteOnTappedLeftCommand();
                        break;

                }
            }
            catch (Exception)
            {
            }
            finally
            {

                IsBusy = false;
            }
        }

        private void ExecuteOnTappedRightCommand()
        {
            IsBusy = true;
            try
            {
                // On the last label it wraps to the first; with no labels, Last() throws and the
                // empty catch leaves the selection unchanged.
                if (StepperSelectText == list_trimesters.Last())
                {
                    StepperSelectText = list_trimesters[0];
                }
                else
                {
                    // Contains also matches a longer number that begins with the same digits, as
                    // "Trimestre número: 12" contains "Trimestre número: 1", but with ascending
                    // non-negative numbers the shorter one comes first, so the exact label is
                    // found.
                    int indexCurrent = list_trimesters
    .FindIndex(c => c.Contains(StepperSelectText)); //increse value
                    StepperSelectText = list_trimesters[indexCurrent + 1];
                }

                // Called without await, so the rebuild keeps running after this method's finally
                // has already cleared IsBusy.
                UpdateDataByTrimesterSelect();


            }
            catch (Exception)
            {
            }
            finally
            {

                IsBusy = false;
            }

        }

        private void ExecuteOnTappedLeftCommand()
        {
            // With an empty trimester list, the first-label comparison throws
            // ArgumentOutOfRangeException and the empty catch leaves the selection as it was.
            IsBusy = true;
            try
            {

                //decrese value: stepping left from the first trimester wraps to the last one
                if (StepperSelectText == list_trimesters[0])
                {
                    StepperSelectText = list_trimesters[list_trimesters.Count - 1];
                }
                else
                {
                    // Uses the same prefix-tolerant lookup as the right command, then steps one
                    // index back.
                    int indexCurrent = list_trimesters
    .FindIndex(c => c.Contains(StepperSelectText));
                    StepperSelectText = list_trimesters[indexCurrent - 1];
                }
                // As in the right command, the rebuild is started without waiting for it to
                // finish.
                UpdateDataByTrimesterSelect();


            }
            catch (Exception)
            {
            }
            finally
            {

                IsBusy = false;
            }
        }

        #endregion



        /// <summary>
        /// Appends to list_trimesters without clearing it, turning each number into the format
        /// ExtractNumberSpecialMethod parses, so 3 becomes "Trimestre número: 3".
        /// </summary>
        private void LoandTrimesters(IEnumerable<int> listofTrimestersWillStudy)
        {
            foreach (int item in listofTrimestersWillStudy)
            {
                list_trimesters.Add($"Trimestre número: {item}");
            }
        }


        /// <summary>
        /// After each load this holds the "taken/total" text, for example "3/9".
        /// </summary>
        public string CreditsAccumulatedTaken
        {
            get => _creditsAccumulatedTaken;
            set => SetProperty(ref _creditsAccumulatedTaken, value);
        }
    }
}
