/*
 * Profile page that shows the unread notification count. It refreshes the count whenever
 * ProfilePageViewMdel sends its update message.
 */
using AlnoTo.ViewModel;
using Xamarin.Forms;

namespace AlnoTo.Pages
{
    public partial class ProfilePage : ContentPage
    {
        public ProfilePage()
        {
            InitializeComponent();
            UpdateCountNotification();
            MessagingCenter.Subscribe<ProfilePageViewMdel>(this, "UpdateCountNotificationFromProfile", sender => UpdateCountNotification());
        }

        void UpdateCountNotification()
        {
            // Runs on the main thread, whatever thread sends the message.
            Device.BeginInvokeOnMainThread(() => LabelCountNotification.Text = $"Notificaciones sin leer: {AppCommonData.CountNotification}");
        }
    }
}
