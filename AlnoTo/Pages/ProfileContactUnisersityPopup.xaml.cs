/*
 * A popup page from Rg.Plugins.Popup that closes itself when its tap gesture fires.
 */
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace AlnoTo.Pages
{
    public partial class ProfileContactUnisersityPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public ProfileContactUnisersityPopup()
        {
            InitializeComponent();
        }

        async void TapGestureRecognizer_OnTapped(object sender, System.EventArgs e)
        {
            // Removes the topmost popup from the popup stack.
            await Application.Current.MainPage.Navigation.PopPopupAsync();
        }
    }
}
