/*
 * Drives the notification list and the study-room booking through the running app that AppHost
 * sets up, and checks what the screens and view models show. The notification tests go through
 * OpenNotifications. It signs in, opens the menu row and waits for the view model's list to load
 * before anything is tapped. The booking tests go through OpenBooking, which pops back to the menu
 * and runs its navigation command directly. Several tests also check state kept outside the page,
 * such as AppCommonData.CountNotification and the navigation stack.
 */
using System.Linq;
using AlnoTo.Model;
using AlnoTo.Pages;
using AlnoTo.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace AlnoTo.Tests
{
    /// <summary>Notifications and the study-room booking.</summary>
    public class NotificationsAndBookingTests
    {
        /// <summary>
        /// Row of the menu list that opens the notifications; the menu test in SessionTests lists
        /// Notificaciones at index 6.
        /// </summary>
        const int NotificationsEntry = 6;

        /// <summary>
        /// Returns both the page and its view model, so tests can tap cells on one and read the
        /// list off the other. The null-conditional covers the time before the first load, and
        /// waiting for at least one item keeps a later tap from landing on an empty list.
        /// </summary>
        static (Page Page, NotificationPageViewModel Vm) OpenNotifications(AppHost host, string id = AppHost.Student, string password = AppHost.Password)
        {
            var page = host.OpenFromMenu(NotificationsEntry, id, password);
            var vm = (NotificationPageViewModel)page.BindingContext;
            AppHost.WaitFor(() => vm.AllNotifications?.Count, n => n > 0, "notifications");
            return (page, vm);
        }

        /// <summary>
        /// Flattens each item to subject and read flag, e.g. "Pago pendiente:False", so one
        /// sequence comparison checks order, content and read state together.
        /// </summary>
        static string[] Subjects(NotificationPageViewModel vm) => vm.AllNotifications.Select(n => $"{n.Template.Subject}:{n.Readed}").ToArray();

        [Fact]
        public void OpeningANotificationShowsItMarksItReadAndReloadsTheList()
        {
            using var host = new AppHost();
            var (page, vm) = OpenNotifications(host);
            // Before any tap, only the first of the three notifications is read.
            AppHost.WaitFor(() => Subjects(vm), s => s.SequenceEqual(new[] { "Inscripción abierta:True", "Pago pendiente:False", "Calificaciones publicadas:False" }), "read first");

            // Row 1 is the unread payment notice; opening it must show its detail and mark it
            // read.
            AppHost.TapRow(AppHost.Find<ListView>(page, "ListViewNotifications"), 1);
            var detail = AppHost.WaitForPage<NotificationDetailPage>();
            AppHost.WaitFor(() => AppHost.Find<Label>(detail, "LabelTitle").Text, t => t == "Pago pendiente", "subject");
            Assert.Equal("Recuerde saldar su balance antes del viernes.", AppHost.Find<Label>(detail, "LabelContent").Text);

            // The list behind the detail page has to be reloaded for this flag to turn True.
            AppHost.WaitFor(() => Subjects(vm), s => s.Contains("Pago pendiente:True"), "list reloaded with it read");
            // One unread notification is left, the third.
            Assert.Equal(1, AppCommonData.CountNotification);
        }

        [Fact]
        public void DeletingANotificationRemovesItHereAndOnTheServer()
        {
            using var host = new AppHost();
            var (page, vm) = OpenNotifications(host);
            AppHost.WaitFor(() => vm.AllNotifications.Count, n => n == 3, "three notifications");

            // The button inside the third cell deletes that notification.
            AppHost.Tap(AppHost.CellView<Button>(AppHost.Find<ListView>(page, "ListViewNotifications"), 2));

            AppHost.WaitFor(() => Subjects(vm), s => s.SequenceEqual(new[] { "Inscripción abierta:True", "Pago pendiente:False" }), "deleted here");
            Assert.Equal(1, AppCommonData.CountNotification);
            // The menu is at the bottom of the navigation stack, so its label shows whether the
            // new count reached it.
            var menu = (HomePage)Application.Current.MainPage.Navigation.NavigationStack[0];
            AppHost.WaitFor(() => AppHost.Find<Label>(menu, "LabelCountNotification").Text, t => t.EndsWith(": 1"), "menu's count");
            // Loading again from the server returns two items, which proves the deletion was not
            // only local.
            AppHost.Ui(() => vm.Loadata());
            AppHost.WaitFor(() => vm.AllNotifications.Count, n => n == 2, "deleted on the server");
        }

        [Fact]
        public void NoNotificationsShowsThePlaceholder()
        {
            using var host = new AppHost();
            // This student has no notifications, yet the wait in OpenNotifications still passes,
            // because the list then holds one placeholder item.
            var (page, vm) = OpenNotifications(host, AppHost.OtherStudent, AppHost.OtherPassword);

            Assert.Equal("No hay notificaciones para mostrar.", vm.AllNotifications.Single().Template.Subject);
            // The placeholder's delete button is hidden.
            Assert.False(AppHost.CellView<Button>(AppHost.Find<ListView>(page, "ListViewNotifications"), 0).IsVisible);
        }

        [Fact]
        public void DeletingWithAnExpiredTokenSignsOut()
        {
            using var host = new AppHost();
            var (page, vm) = OpenNotifications(host);
            // The test relies on the restart leaving the app with a token the API refuses, so the
            // delete that follows fails.
            host.RestartApi();

            AppHost.Tap(AppHost.CellView<Button>(AppHost.Find<ListView>(page, "ListViewNotifications"), 0));

            host.WaitForAlert("Su sesión ha expirado");
            AppHost.WaitForPage<LoginPage>();
        }

        /// <summary>
        /// Signs in, then pops the dashboard to reach the menu. It sets the selected item and runs
        /// the navigation command inside the same UI call, so the command sees that selection.
        /// </summary>
        static BookSpacePage OpenBooking(AppHost host)
        {
            host.Start();
            host.SignIn();
            AppHost.Ui(() => Application.Current.MainPage.Navigation.PopAsync());
            var menu = (HomeViewModel)AppHost.WaitForPage<HomePage>().BindingContext;
            AppHost.Ui(() =>
            {
                menu.SelectItemHome = new HomeModel { PageToNavigate = "BookSpacePage" };
                menu.ManageNavigationCommand.Execute(menu.SelectItemHome);
            });
            return AppHost.WaitForPage<BookSpacePage>();
        }

        [Fact]
        public void BookingARoomForTwoClassmates()
        {
            using var host = new AppHost();
            var page = OpenBooking(host);
            AppHost.Ui(() =>
            {
                // Books two hours for two classmates; the label beside the stepper must follow its
                // value.
                AppHost.Find<Switch>(page, "SwitchTwoHour").IsToggled = true;
                AppHost.Find<Stepper>(page, "StepperStudents").Value = 2;
            });
            Assert.Equal("2", AppHost.Find<Label>(page, "LabelStepper").Text);
            AppHost.Tap(AppHost.Find<Button>(page, "ButtonRegister"));

            var students = AppHost.WaitForPage<BookSpaceAddStudentsPage>();
            var fields = AppHost.Find<StackLayout>(students, "StackLayoutContainer").Children;
            // Each classmate gets an ID entry followed by a Nombre entry, so two classmates give
            // four entries.
            Assert.Equal(new[] { "ID", "Nombre", "ID", "Nombre" }, fields.OfType<Entry>().Select(e => e.Placeholder));
            AppHost.Tap(AppHost.Find<Button>(students, "ButtonConfirm"));

            host.WaitForAlert("Cubiculo reservado correctamente.");
            AppHost.WaitForPage<HomePage>();
            // After confirming, the app is back on the menu with no page above it.
            Assert.Single(Application.Current.MainPage.Navigation.NavigationStack);
        }

        [Fact]
        public void BookingSwitchesExcludeEachOtherAndNoClassmatesStillAsksForAnId()
        {
            using var host = new AppHost();
            var page = OpenBooking(host);
            var one = AppHost.Find<Switch>(page, "SwitchOneHour");
            var two = AppHost.Find<Switch>(page, "SwitchTwoHour");
            // Turning on one hour and then two hours: the view model keeps the one-hour choice and
            // switches the two-hour one back off.
            AppHost.Ui(() => one.IsToggled = true);
            AppHost.Ui(() => two.IsToggled = true);

            var vm = (BookSpaceViewModel)page.BindingContext;
            Assert.Equal((true, false), (vm.IsSwitchOneHour, vm.IsSwitchTwoHour));
            Assert.False(two.IsToggled);

            AppHost.Tap(AppHost.Find<Button>(page, "ButtonRegister"));
            var students = AppHost.WaitForPage<BookSpaceAddStudentsPage>();
            // With the stepper left untouched, the classmates page still shows exactly one entry,
            // an ID.
            Assert.Equal("ID", ((Entry)AppHost.Find<StackLayout>(students, "StackLayoutContainer").Children.Single()).Placeholder);
            // Cancel returns to the booking page.
            AppHost.Tap(AppHost.Find<Button>(students, "ButtonCancel"));
            AppHost.WaitForPage<BookSpacePage>();
        }
    }
}
