/*
 * Keeps the notification list current by calling Loadata each time the page appears. It also
 * reloads when NotificationDetailViewModel sends its update message. A tapped entry goes to the
 * detail command.
 */
using AlnoTo.ViewModel;
using Xamarin.Forms;

namespace AlnoTo.Pages
{
    public partial class NotificationPage : ContentPage
    {
        public NotificationPage()
        {
            InitializeComponent();
            // The as-cast with ?. skips the reload when BindingContext is not a
            // NotificationPageViewModel.
            MessagingCenter.Subscribe<NotificationDetailViewModel>(this, "UpdateNotificationFromDetailViewModelNotification",
                sender => (BindingContext as NotificationPageViewModel)?.Loadata());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as NotificationPageViewModel)?.Loadata();
        }

        void ListViewNotifications_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((NotificationPageViewModel)BindingContext).GoToNotificationDetailsCommand.Execute(e.Item);
        }
    }
}
