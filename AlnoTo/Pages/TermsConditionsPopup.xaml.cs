/*
 * Shows the terms and conditions in a popup that moves on to ConfirmPasswordPopup only when the
 * accept switch is on. Otherwise a dialog explains that the terms must be accepted first. Both
 * buttons share one in-call flag, so taps are ignored while either handler is running, and the
 * back button cannot close the popup.
 */
using System;
using System.Threading.Tasks;
using AlnoTo.Services;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlnoTo.Pages
{
    public partial class TermsConditionsPopup
    {
        #region Variables

        /// <summary>
        /// Shared by the accept and cancel handlers, so a tap on either is dropped while the other
        /// is still running.
        /// </summary>
        private bool isInCall;

        #endregion

        #region Containers

        private DialogServices dialogServices;
        #endregion

        #region Constructor
        public TermsConditionsPopup()
        {
            InitializeComponent();
            dialogServices = new DialogServices();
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
            // Fades the content out over 250 ms while the popup is removed.
            return Content.FadeTo(0, 250);
        }
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }
        private async void Button_OnClicked(object sender, EventArgs e)
        {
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
                var confirPopup = new ConfirmPasswordPopup();
                if (SwitchAcept.IsToggled)
                {
                    // This popup's pop is started without awaiting, and the confirmation popup is
                    // pushed right after it.
                    Application.Current.MainPage.Navigation.PopPopupAsync();
                    await Application.Current.MainPage.Navigation.PushPopupAsync(confirPopup);
                }
                else
                {
                    // The guard stays set until this message call completes.
                    await dialogServices.ShowMessage("Acepta los términos", "Tienes que aceptar los términos y condiciones antes de poder retirar asignaturas.");
                }

            }
            finally
            {
                lock (sender)
                {
                    isInCall = false;
                }
            }
        }

        private async void Button_OnClickedTermCancel(object sender, EventArgs e)
        {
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
                // The pop is not awaited, so the guard is released as soon as the call returns;
                // the empty catch discards exceptions the call throws synchronously.
                Application.Current.MainPage.Navigation.PopPopupAsync();
            }
            catch (Exception)
            {
            }
            finally
            {
                lock (sender)
                {
                    isInCall = false;
                }
            }
        } 
        #endregion

        private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {

        }
    }
}
