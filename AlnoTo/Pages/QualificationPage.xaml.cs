/*
 * Switches between the final and mid-term grade tabs by toggling their visibility. It also pushes
 * the review status page onto this page's navigation stack.
 */
using System;
using AlnoTo.ViewModel;
using Xamarin.Forms;

namespace AlnoTo.Pages
{
    public partial class QualificationPage : ContentPage
    {
        public QualificationPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// After each click exactly one of the two tabs is visible.
        /// </summary>
        void ButtonFinalTab_OnClicked(object sender, EventArgs e)
        {
            FinalTab.IsVisible = true;
            MidTab.IsVisible = false;
        }

        /// <summary>The mid-term grades load each time their tab is shown.</summary>
        void ButtonMidTab_OnClicked(object sender, EventArgs e)
        {
            FinalTab.IsVisible = false;
            MidTab.IsVisible = true;
            // The view model is read from MainViewModel, so QualificationMedioPageViewModel must
            // be set there before this tab is shown.
            MainViewModel.GetInstance().QualificationMedioPageViewModel.LoandData();
        }

        async void ButtonReviewStatus_OnClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new QualificationReviewStatusPage());
        }
    }
}
