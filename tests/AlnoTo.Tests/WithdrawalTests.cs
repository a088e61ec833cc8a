/*
 * Withdraws courses from the withdrawal tab of the subjects page. OpenWithdrawal logs in, opens
 * the tab, takes its RetreatsPageViewModel and waits for the courses to load. Choose toggles row
 * switches, and Confirm goes through the terms popup and then the password popup. The tests cover
 * a withdrawal that succeeds, the refusals along the way, and an account whose withdrawal period
 * is closed.
 */
using System.Linq;
using AlnoTo.Pages;
using AlnoTo.ViewModel;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace AlnoTo.Tests
{
    /// <summary>Withdrawing subjects from the withdrawal tab of the subjects page.</summary>
    public class WithdrawalTests
    {
        const int SubjectsEntry = 2;

        /// <summary>
        /// The default credentials are AppHost.Student and AppHost.Password; the ?. on the count
        /// makes the wait keep polling while RetreatsData is still null.
        /// </summary>
        static (Page Page, RetreatsPageViewModel Vm) OpenWithdrawal(AppHost host, string id = AppHost.Student, string password = AppHost.Password)
        {
            var page = host.OpenFromMenu(SubjectsEntry, id, password);
            AppHost.Tap(AppHost.Find<Label>(page, "LabelTabRetreats"));
            var vm = (RetreatsPageViewModel)AppHost.Find<StackLayout>(page, "RetreatsPageMain").BindingContext;
            AppHost.WaitFor(() => vm.RetreatsData?.Count, n => n > 0, "courses to withdraw");
            return (page, vm);
        }

        /// <summary>
        /// Rows are zero-based positions in ListViewRetreats; each switch is turned on through
        /// AppHost.Ui.
        /// </summary>
        static void Choose(Page page, params int[] rows)
        {
            var list = AppHost.Find<ListView>(page, "ListViewRetreats");
            foreach (var row in rows)
                AppHost.Ui(() => AppHost.CellView<Switch>(list, row).IsToggled = true);
        }

        /// <summary>
        /// Polls the top of PopupStack until it is a T and returns it cast to T; the type's name
        /// labels the wait.
        /// </summary>
        static T WaitForPopup<T>() where T : PopupPage
            => (T)AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault(), p => p is T, typeof(T).Name);

        /// <summary>Accepts the terms and confirms with the password.</summary>
        static void Confirm(Page page, string password)
        {
            // Both popups must come up in this order, terms first and then the password, or the
            // waits for them do not succeed.
            AppHost.Tap(AppHost.Find<Button>(page, "ButtonRetreat"));
            var terms = WaitForPopup<TermsConditionsPopup>();
            AppHost.Ui(() => AppHost.Find<Switch>(terms, "SwitchAcept").IsToggled = true);
            AppHost.Tap(AppHost.Find<Button>(terms, "ButtonContinue"));
            var confirm = WaitForPopup<ConfirmPasswordPopup>();
            AppHost.Type(confirm, "EntryPass", password);
            AppHost.Tap(AppHost.Find<Button>(confirm, "ButtonConfirm"));
        }

        [Fact]
        public void ChosenCoursesAreWithdrawnAfterTheTermsAndThePassword()
        {
            using var host = new AppHost();
            var (page, vm) = OpenWithdrawal(host);
            Assert.Equal("Asignaturas activas: 4", AppHost.Find<Label>(page, "LabelRetreatsActive").Text);
            Assert.Equal("Asignaturas retiradas: 0", AppHost.Find<Label>(page, "LabelRetreatsDone").Text);
            // Rows 0 and 3 are the courses that end up withdrawn as ISW301 and HUM110.
            Choose(page, 0, 3);

            Confirm(page, AppHost.Password);

            var done = AppHost.WaitForPage<RetreatsDonePage>();
            AppHost.Tap(AppHost.Find<Button>(done, "ButtonClose"));
            // The withdrawn count is only checked after the done page is closed and SubjectPage is
            // back.
            AppHost.WaitForPage<SubjectPage>();
            AppHost.WaitFor(() => vm.AllRetreatSubjects, n => n == 2, "two withdrawn");
            var withdrawn = vm.RetreatsData.Where(r => r.IsRetreat).Select(r => r.ADV_REQ_CDE);
            Assert.Equal(new[] { "ISW301", "HUM110" }, withdrawn);
            Assert.All(vm.RetreatsData.Where(r => r.IsRetreat), r => Assert.False(r.IsNotIRetreat));
            // No request recorded by the host may contain the password text.
            Assert.DoesNotContain(host.Requests, r => r.Contains(AppHost.Password));
        }

        [Fact]
        public void WithdrawalRefusals()
        {
            using var host = new AppHost();
            var (page, vm) = OpenWithdrawal(host);

            // Pressing the button with no row chosen gives an alert and no popup.
            AppHost.Tap(AppHost.Find<Button>(page, "ButtonRetreat"));
            host.WaitForAlert("Tiene que selecionar al menos una asignatura.");

            Choose(page, 1);
            AppHost.Tap(AppHost.Find<Button>(page, "ButtonRetreat"));
            var terms = WaitForPopup<TermsConditionsPopup>();
            // Continuing before SwitchAcept is on raises an alert; cancelling then empties the
            // whole popup stack.
            AppHost.Tap(AppHost.Find<Button>(terms, "ButtonContinue"));
            host.WaitForAlert("Acepta los términos");
            AppHost.Tap(AppHost.Find<Button>(terms, "ButtonCancel"));
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.Count, n => n == 0, "terms closed");

            Confirm(page, "equivocada");
            host.WaitForAlert("Contraseña incorrecta.");

            // The right password still fails for row 1 alone, because its lab course has to be
            // chosen with it, so nothing is withdrawn.
            Confirm(page, AppHost.Password);
            host.WaitForAlert("Para retirar Física II (FIS201), debe también seleccionar Laboratorio de Física II (FIS201L)");
            Assert.Equal(0, vm.AllRetreatSubjects);
        }

        [Fact]
        public void AClosedPeriodDisablesTheButton()
        {
            using var host = new AppHost();
            // The second account's withdrawal period is closed, so the flag goes false and the
            // button is disabled.
            var (page, vm) = OpenWithdrawal(host, AppHost.OtherStudent, AppHost.OtherPassword);

            AppHost.WaitFor(() => vm.IsWithdrawOpen, open => !open, "period closed");
            Assert.False(AppHost.Find<Button>(page, "ButtonRetreat").IsEnabled);
        }
    }
}
