/*
 * Shows a student's enrolled programs in a picker. Constructing the view replaces the shared
 * academic-history view model on the MainViewModel singleton. It then starts an unawaited load, so
 * the constructor returns before the program list arrives.
 */
using System;
using System.Collections.Generic;
using AlnoTo.Model;
using AlnoTo.Services;
using AlnoTo.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlnoTo.Pages
{
    public partial class AcademicHistorialPage : ContentView
    {
        ApiServices apiServices;
        readonly DialogServices dialogServices;
        public List<ProgramStudentModel> ProgramStudent { get; set; }

        public AcademicHistorialPage()
        {
            InitializeComponent();
            apiServices = new ApiServices();
            dialogServices = new DialogServices();

            MainViewModel.GetInstance().AcademicHistoryViewModel = new ViewModel.AcademicHistoryViewModel(); 


            // This is an async void call, so the picker stays empty until the request finishes,
            // and failures are handled only by the method's own catch.
            LoandProgramsStudent();
        }

        private async void LoandProgramsStudent()
        {
           
            try
            {
                // The student id and bearer token are read from AppCommonData, so a user must
                // already be logged in. A non-success response leaves both the picker and the
                // stored program code unchanged.
                var response = await apiServices.Get<List<ProgramStudentModel>>($"api/Report/GetPrograms?studentId={AppCommonData.StudenIdLoggin}",
                    "Bearer ", AppCommonData.TokenUserLoggin);

                if (response.IsSuccess)
                {
                    List<ProgramStudentModel> result = (List<ProgramStudentModel>)response.Result;

                    // Only the first program's code is stored. With an empty list the loop never
                    // runs and the previous code stays in place.
                    foreach (var item in result)
                    {
                        AppCommonData.StudenProgramCode = item.ProgramCode;
                        break;
                    }

                    

                    Mypicker.ItemsSource = result;
                    Mypicker.ItemDisplayBinding = new Binding("ProgramDesc");
                    // The first program is chosen: the one whose code is stored above.
                    Mypicker.SelectedIndex = 0;
                }

            }
            catch (Exception e)
            {
                // Errors are shown only when debug mode is on; otherwise they are swallowed
                // without any message.
                if (AppCommonData.DebugMode)
                {
                    await dialogServices.ShowMessage("Mensaje", $"Inconveneinte en debug MODE On Void LoandProgramsStudent: {e.Message}");
                }

               
            }

        }
    }
}
