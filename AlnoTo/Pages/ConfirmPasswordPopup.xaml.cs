/*
 * Collects a password in a popup, sends it as the "RetretsSubjecs" message and closes itself; the
 * cancel button closes it without sending anything. The hardware back button cannot dismiss it,
 * while background taps keep the popup library's default handling.
 */
using System;
using System.Threading.Tasks;
using AlnoTo.Services;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlnoTo.Pages
{
    public partial class ConfirmPasswordPopup
    {
        #region Variables

        private bool isInCall;

        #endregion

        #region Containers

        private ApiServices apiServices = new ApiServices();
        #endregion


        #region Constructor
        public ConfirmPasswordPopup()
        {
            InitializeComponent();
        }
        #endregion

        #region Events for Popup

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
        protected override Task OnDisappearingAnimationBegin()
        {
            return Content.FadeTo(1, 250);
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press, so only the two buttons close this popup.
            return true;
        }
        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }
        private async void Button_OnClicked(object sender, EventArgs e)
        {
            // Subscribers must register with ConfirmPasswordPopup as the sender type to get the
            // entered text, which is sent before the popup is removed.
            MessagingCenter.Send(this, "RetretsSubjecs", EntryPass.Text);
            await Application.Current.MainPage.Navigation.PopPopupAsync();
        }
        private async void Button_OnClickedCancel(object sender, EventArgs e)
        {
            // The flag is tested and set inside one lock, so a second tap arriving while the pop
            // is still awaited returns at once.
            lock (sender)
            {
                if (isInCall)
                {
                    return;
                }

                isInCall = true;
            }
            try
            {
                await Application.Current.MainPage.Navigation.PopPopupAsync();
            }
            finally
            {
                // Cleared in finally so a failed pop still leaves the cancel button usable.
                lock (sender)
                {
                    isInCall = false;
                }
            }
        } 
        #endregion
    }
}
