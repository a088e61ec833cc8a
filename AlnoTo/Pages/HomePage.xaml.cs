/*
 * Shows the unread notification count from AppCommonData. It refreshes the count whenever
 * NotificationPageViewModel sends its update message. A tapped list entry goes to HomeViewModel's
 * navigation command.
 */
using AlnoTo.ViewModel;
using Xamarin.Forms;

namespace AlnoTo.Pages
{
    public partial class HomePage : ContentPage
    {
        public HomePage()
        {
            InitializeComponent();
            UpdateCountNotification();
            MessagingCenter.Subscribe<NotificationPageViewModel>(this, "UpdateCountNotificationFromNotificationHome", sender => UpdateCountNotification());
        }

        void UpdateCountNotification()
        {
            // Set through the main thread, so the label is updated on the UI thread whatever
            // thread sends the message.
            Device.BeginInvokeOnMainThread(() => LabelCountNotification.Text = $"Notificaciones sin leer: {AppCommonData.CountNotification}");
        }

        /// <summary>The tapped entry is already SelectItemHome, which the command reads.</summary>
        void ListViewHome_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((HomeViewModel)BindingContext).ManageNavigationCommand.Execute(e.Item);
        }
    }
}
