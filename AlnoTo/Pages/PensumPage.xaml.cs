/*
 * Runs a two-tab page for the logged-in student. On construction it loads the student's programs
 * into a picker and stores the first program's code in AppCommonData. Tapping a side slides
 * BoxViewEffect under the chosen tab. The right tab shows the record grid, list and picker. The
 * left tab shows AcademicHistory and asks the shared view model to load its data.
 */
using AlnoTo.Model;
using System;
using System.Collections.Generic;
using Xamarin.Forms.Xaml;
namespace AlnoTo.Pages
{
    using Services;
    using ViewModel;
    using Xamarin.Forms;
    public partial class PensumPage : ContentPage
    {
        ApiServices apiServices;
        readonly DialogServices dialogServices;
        public PensumPage()
        {
            InitializeComponent();

            apiServices = new ApiServices();
            dialogServices = new DialogServices();

            LoandProgramsStudent();
        }

        private void TapGestureOnTappedRight(object sender, EventArgs e)
        {
            // The indicator slides back from half the page width to 0 (for example 200 to 0 on a
            // 400-wide page) only when it sits exactly at that half. The finish callback snaps it
            // to 0, and the final false stops the animation from repeating.
            double width = Width / 2;
            if (BoxViewEffect.TranslationX == width)
            {
                new Animation(
                                    v => BoxViewEffect.TranslationX = v, width, 0).Commit(
                                    this, "SimpleAnimation", 10, 100, Easing.Linear,
                                    (v, c) => BoxViewEffect.TranslationX = 0, () => false);
            }
            GridRecord.IsVisible = true;
            ListViewRecord.IsVisible = true;
            AcademicHistory.IsVisible = false;
            Mypicker.IsVisible = true;
        }

        private void TapGestureOnTappedLeft(object sender, EventArgs e)
        {
            var Windowswidth = Width;
            var OneSeccionWidth = Windowswidth / 2;
            // The finish callback sets TranslationX to exactly OneSeccionWidth, so the equality
            // test in the right-tap handler can match that value later.
            if (BoxViewEffect.TranslationX == 0)
            {
                new Animation(
                    v => BoxViewEffect.TranslationX = v, 0, OneSeccionWidth).Commit(
                    this, "SimpleAnimation", 10, 100, Easing.Linear,
                    (v, c) => BoxViewEffect.TranslationX = OneSeccionWidth, () => false);
            }
            GridRecord.IsVisible = false;
            ListViewRecord.IsVisible = false;
            AcademicHistory.IsVisible = true;
            Mypicker.IsVisible = false;
            // The visibility switch runs first, and then the data loads on every left tap, even
            // when the left tab is already shown.
            MainViewModel.GetInstance().AcademicHistoryViewModel.LoandData();
        }

        private async void LoandProgramsStudent()
        {
            string _Controller = "api/Report/GetPrograms?studentId=" + AppCommonData.StudenIdLoggin;
            try
            {
                // The result arrives as an object and is cast to the list type only after
                // IsSuccess is checked. A failed response leaves the picker empty and shows no
                // message.
                var response = await apiServices.Get<List<ProgramStudentModel>>(_Controller, "Bearer ", AppCommonData.TokenUserLoggin);
                if (response.IsSuccess)
                {
                    var list = (List<ProgramStudentModel>)response.Result;
                    // The loop breaks after the first item, so it takes the first program only. An
                    // empty list leaves the stored program code unchanged.
                    foreach (var item in list)
                    {
                        AppCommonData.StudenProgramCode = item.ProgramCode;
                        break;
                    }
                    Mypicker.ItemsSource = list;
                    Mypicker.ItemDisplayBinding = new Binding("ProgramDesc");
                    // This preselects the first program, the one whose code is stored above and
                    // whose pensum the view model loads.
                    Mypicker.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed, and a message appears only in debug mode.
                if (AppCommonData.DebugMode)
                {
                    await dialogServices.ShowMessage("Mensaje", "Inconveneinte en debug MODE On Void LoandProgramsStudent: " + ex.Message);
                }
            }
        }
    }
}
