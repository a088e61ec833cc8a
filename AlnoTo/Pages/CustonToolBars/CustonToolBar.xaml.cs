/*
 * Toolbar grid whose tap navigates to the home page through NavigationServices and ignores further
 * taps until that navigation finishes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AlnoTo.Services;

namespace AlnoTo.Pages.CustonToolBars
{
    public partial class CustonToolBar : Grid
    {
        #region Variables
        private bool isInCall;
        #endregion

        #region Containers
        NavigationServices navigationServices;
        #endregion
        public CustonToolBar()
        {
            InitializeComponent();

            //Instances 
            navigationServices = new NavigationServices();
        }

        private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // Test-and-set under the lock; a tap while navigation is still awaited returns without
            // navigating again.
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
                await navigationServices.NavigateToHomePage();
            }
            finally
            {
                // Cleared in finally so a failed navigation does not leave the toolbar disabled.
                lock (sender)
                {
                    isInCall = false;
                }
            }
        }
    }
}
