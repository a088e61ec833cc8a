/*
 * Switches a subjects screen between two sections by tapping or panning. One section shows the
 * subjects, where a segmented control chooses between the grouped subjects with totals and an
 * hours list with a trimester stepper; the other shows the retreats view. A sliding indicator box
 * marks the active section. Horizontal pans are reduced to a direction string that the shared
 * SubjectsViewModel acts on through its swipe command, and data loading is left to view models
 * from MainViewModel.GetInstance().
 */
using System;
using System.Collections.ObjectModel;
using AlnoTo.Model;
using AlnoTo.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlnoTo.Pages
{
    public partial class SubjectPage : ContentPage
    {
        #region Variables

        /// <summary>
        /// Source groups for UpdateListContent; it must be set before that method runs, or its
        /// foreach throws.
        /// </summary>
        private ObservableCollection<SubjectViewModel> _allGroups;
        /// <summary>
        /// Copy of the groups in which only expanded ones carry their items.
        /// </summary>
        private ObservableCollection<SubjectViewModel> _expandedGroups;
        const float BackCardScale = 0.8f;

        #endregion

        #region Constructor
        public SubjectPage()
        {
          
            InitializeComponent();
            SegmentedControl.ValueChanged += SegControl_ValueChanged;
        }
        #endregion

        #region Events

        /// <summary>
        /// Segment 0 shows the grouped subjects with totals; segment 1 shows the hours list and
        /// stepper, then awaits the fast schedule load. Any other value changes nothing.
        /// </summary>
        private async void SegControl_ValueChanged(object sender, EventArgs e)
        {
            switch (SegmentedControl.SelectedSegment)
            {
                case 0:
                    RetreatsPageMain.IsVisible = false;
                    GroupedView.IsVisible = true;
                    ListViewHours.IsVisible = false;
                    GridTotal.IsVisible = true;
                    AwesomeStepperSub.IsVisible = false;
                    break;
                case 1:
                    ListViewHours.IsVisible = true;
                    RetreatsPageMain.IsVisible = false;
                    GroupedView.IsVisible = false;
                    GridTotal.IsVisible = false;
                    AwesomeStepperSub.IsVisible = true;
                    await MainViewModel.GetInstance().SubjectsViewModel.LoandScheduleFast();
                    break;
            }
        }
        private void UpdateListContent()
        {
            _expandedGroups = new ObservableCollection<SubjectViewModel>();
            foreach (SubjectViewModel group in _allGroups)
            {
                // A new group is built from the header values so that collapsed groups keep their
                // header but show no items.
                SubjectViewModel item = new SubjectViewModel(group.SubjectName, group.ImageProfesor, group.TeacherName, group.TeacheEmail, group.Expanded);
                if (group.Expanded)
                {
                    foreach (SubjectTestModel subject in group)
                    {
                        item.Add(subject);
                    }
                }
                _expandedGroups.Add(item);
            }
        }
        private void TapGestureOnTappedRight(object sender, EventArgs e)
        {
            var nextObject = Width / 2;
            // Slides the box from half the width back to 0 only when it sits exactly at half; the
            // visibility changes below apply either way.
            if (BoxViewEffect.TranslationX == nextObject)
            {
                new Animation((v => BoxViewEffect.TranslationX = v), nextObject, 0).Commit(this, "SimpleAnimation", 10, 100, Easing.Linear, (v, c) => BoxViewEffect.TranslationX = 0, () => false);
            }
            
            RetreatsPageMain.IsVisible = false;
            GroupedView.IsVisible = true;
            ContainerSegmentedControl.IsVisible = true;
            ListViewHours.IsVisible = false;
            GridTotal.IsVisible = true;
            // Resets the segmented control to the first segment to match the grouped view just
            // shown.
            SegmentedControl.SelectedSegment = 0;
            AwesomeStepperSub.IsVisible = false;
        }

        private void TapGestureOnTappedLeft(object sender, EventArgs e)
        {

            var nextObject = Width;
            var OneSeccionWidth = nextObject/2;
            // Example: with Width 400 the box moves from 0 to 200 over 100 ms, and the finish
            // callback fixes it at 200.
            if (BoxViewEffect.TranslationX == 0)
            {
                new Animation((v => BoxViewEffect.TranslationX = v), 0, OneSeccionWidth).Commit(this, "SimpleAnimation", 10, 100, Easing.Linear, (v, c) => BoxViewEffect.TranslationX = OneSeccionWidth, () => false);
            }


            RetreatsPageMain.IsVisible = true;
            GroupedView.IsVisible = false;
            ContainerSegmentedControl.IsVisible = false;
            ListViewHours.IsVisible = false;
            GridTotal.IsVisible = false;
            AwesomeStepperSub.IsVisible = false;

            // Retreat data is reloaded on every tap of this section.
            MainViewModel.GetInstance().RetreatsPageViewModel.Loadata();
        }
        private void PanGestureRecognizer_OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // Canceled pans have no case here; the stored distance stays until the next Started
            // resets it.
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    HandleTouchStart();
                    break;

                case GestureStatus.Running:
                    HandleTouch((float)e.TotalX);
                    break;

                case GestureStatus.Completed:
                    HandleTouchEnd();
                    break;
            }
        }

        /// <summary>
        /// Horizontal distance of the pan in progress.
        /// </summary>
        private float panTotalX;

        private void HandleTouchStart()
        {
            panTotalX = 0;
        }

        private void HandleTouch(float totalX)
        {
            panTotalX = totalX;
        }

        /// <summary>
        /// A pan to the left shows the next day ("Right"), a pan to the right the previous one
        /// ("Left").
        /// </summary>
        private void HandleTouchEnd()
        {
            // A pan with no horizontal movement does nothing. Example: TotalX -60 sets "Right",
            // and 60 sets "Left".
            if (panTotalX == 0)
                return;
            var subjectsViewModel = MainViewModel.GetInstance().SubjectsViewModel;
            subjectsViewModel.SwapeDirection = panTotalX < 0 ? "Right" : "Left";
            subjectsViewModel.OnManagedGestureSwape.Execute(null);
        }
        #endregion


    }
}
