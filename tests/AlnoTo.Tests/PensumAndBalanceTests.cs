/*
 * Checks the pensum screen and the balance screen by opening each from the menu and reading its
 * view model and labels. The pensum screen shows the record of subjects per trimester and has an
 * academic history tab. The record's trimester is changed in two ways. Step taps the arrows in row
 * 1 of GridRecord, and Fling sends raw Android touch events to the swipe area. Step waits for the
 * new text and for loading to end, so each step starts from a settled page. The balance test also
 * reads the cache file the app writes, to check how long billing data stays cached.
 */
using System.IO;
using System.Linq;
using AlnoTo.CustonRenders;
using AlnoTo.Model;
using AlnoTo.Pages;
using AlnoTo.ViewModel;
using MotionEvent = Android.Views.MotionEvent;
using MotionEventActions = Android.Views.MotionEventActions;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace AlnoTo.Tests
{
    /// <summary>The pensum by trimester, the academic history and the account balance.</summary>
    public class PensumAndBalanceTests
    {
        /// <summary>
        /// Menu rows: in the menu test's list, Pensum is index 3 and Balance y pagos index 5.
        /// </summary>
        const int PensumEntry = 3, BalanceEntry = 5;

        /// <summary>
        /// Subject names of the trimester on show, in list order.
        /// </summary>
        static string[] Record(RecordPageViewModel vm) => vm.AllSubjectsBytrimester.Select(s => s.SubjectName).ToArray();

        /// <summary>
        /// Taps the cell in row 1 of GridRecord at the given column; the sequence in the test shows
        /// column 0 stepping back and column 2 stepping forward. Single throws if that cell holds
        /// no view or more than one.
        /// </summary>
        static void Step(Page page, RecordPageViewModel vm, int column, string expected)
        {
            var tap = AppHost.Find<Grid>(page, "GridRecord").Children.Single(c => Grid.GetRow(c) == 1 && Grid.GetColumn(c) == column);
            AppHost.Tap((View)tap);
            // Waiting on the activity indicator as well keeps the next tap from landing while the
            // previous trimester is still loading.
            AppHost.WaitFor(() => vm.StepperSelectText, t => t == expected && !vm.IsRunningActivityRecordIndicator, expected);
        }

        /// <summary>A finger flinging across the record list, from one x to another.</summary>
        static void Fling(View list, float fromX, float toX)
        {
            // The events go to the native Android view behind the Forms view, so the custom
            // renderer handles them as it would a finger.
            var renderer = (Android.Views.View)Platform.GetRenderer(list);
            AppHost.Ui(() =>
            {
                // A down at fromX and an up at toX 120 ms later; y moves only from 300 to 310, so
                // the motion reads as horizontal.
                renderer.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, fromX, 300, 0));
                renderer.DispatchTouchEvent(MotionEvent.Obtain(0, 120, MotionEventActions.Up, toX, 310, 0));
            });
        }

        [Fact]
        public void PensumShowsTheTrimesterAndTheStepperAndASwipeChangeIt()
        {
            using var host = new AppHost();
            var page = host.OpenFromMenu(PensumEntry);
            var vm = (RecordPageViewModel)page.BindingContext;
            AppHost.WaitFor(() => Record(vm), r => r.SequenceEqual(new[] { "Cálculo I", "Introducción a la Programación" }), "trimester 1");
            // Trimester 1 opens with 7 of 7 credits.
            Assert.Equal(("Trimestre número: 1", "Créditos: 7/7"), (vm.StepperSelectText, AppHost.Find<Label>(page, "LabelCredits").Text));
            var picker = AppHost.Find<Picker>(page, "Mypicker");
            AppHost.WaitFor(() => (picker.SelectedItem as ProgramStudentModel)?.ProgramCode, c => c == "ISW", "the programme of the record preselected");

            Step(page, vm, 2, "Trimestre número: 2");
            AppHost.WaitFor(() => vm.CreditsAccumulatedTaken, c => c == "4/8", "credits of trimester 2");
            // Stepping back from 1 wraps round to 4, the last trimester, and stepping forward from
            // 4 wraps round to 1.
            Step(page, vm, 0, "Trimestre número: 1");
            Step(page, vm, 0, "Trimestre número: 4");
            AppHost.WaitFor(() => Record(vm), r => r.SequenceEqual(new[] { "Ingeniería de Requisitos" }), "trimester 4");
            Step(page, vm, 2, "Trimestre número: 1");

            var swipe = AppHost.Find<StackLayoutAwesome>(page, "SwipeRecord");
            // A fling from x 300 to x 40 is a left swipe and steps back from 1 to 4; the reverse
            // fling steps forward to 1 again.
            Fling(swipe, 300, 40);
            AppHost.WaitFor(() => vm.StepperSelectText, t => t == "Trimestre número: 4", "a swipe to the left");
            Fling(swipe, 40, 300);
            AppHost.WaitFor(() => vm.StepperSelectText, t => t == "Trimestre número: 1", "a swipe to the right");
        }

        [Fact]
        public void HistoryListsTheSubjectsOfTheChosenProgramme()
        {
            using var host = new AppHost();
            var page = host.OpenFromMenu(PensumEntry);
            var picker = AppHost.Find<Picker>(page, "Mypicker");
            // The history is a view inside the pensum page with its own picker, and both pickers
            // load the same two programmes.
            var history = AppHost.Find<AcademicHistorialPage>(page, "AcademicHistory");
            AppHost.WaitFor(() => AppHost.Find<Picker>(history, "Mypicker").ItemsSource?.Count, n => n == 2, "history's programmes");
            AppHost.WaitFor(() => picker.ItemsSource?.Count, n => n == 2, "pensum's programmes");
            var shown = (ProgramStudentModel)AppHost.Find<Picker>(history, "Mypicker").SelectedItem;
            // The history picker starts on the programme stored in AppCommonData.
            Assert.Equal(AppCommonData.StudenProgramCode, shown.ProgramCode);

            // Picking index 0 and then opening the history tab shows that programme's subjects,
            // three for ISW.
            AppHost.Ui(() => picker.SelectedIndex = 0);
            AppHost.Tap(AppHost.Find<Label>(page, "LabelTabHistory"));
            Assert.True(history.IsVisible);
            var vm = (AcademicHistoryViewModel)history.BindingContext;
            AppHost.WaitFor(() => vm.AcademicHistoryData.Select(h => h.SubjectName).ToArray(),
                h => h.SequenceEqual(new[] { "Cálculo I", "Introducción a la Programación", "Cálculo II" }), "history of ISW");
            // The third subject failed: grade F, 0 points, 4 credits, Reprobada.
            Assert.Equal(("F", "0", "4", "Reprobada"), (vm.AcademicHistoryData[2].Qualification, vm.AcademicHistoryData[2].PointsSubject, vm.AcademicHistoryData[2].CreditsSubject, vm.AcademicHistoryData[2].Observation));

            // The test goes back to the record tab to pick index 1, and the history then shows
            // MAT, so the history follows the pensum picker.
            AppHost.Tap(AppHost.Find<Label>(page, "LabelTabRecord"));
            AppHost.Ui(() => picker.SelectedIndex = 1);
            AppHost.Tap(AppHost.Find<Label>(page, "LabelTabHistory"));
            AppHost.WaitFor(() => vm.AcademicHistoryData.Select(h => h.SubjectName).ToArray(), h => h.SequenceEqual(new[] { "Álgebra Lineal" }), "history of MAT");
        }

        [Fact]
        public void AStudentWithOneProgrammeHasItChosen()
        {
            using var host = new AppHost();
            var page = host.OpenFromMenu(PensumEntry, AppHost.OtherStudent, AppHost.OtherPassword);
            var vm = (RecordPageViewModel)page.BindingContext;

            // With a single programme, the view model selects it without a pick.
            AppHost.WaitFor(() => vm.SelectedProgramText?.ProgramCode, c => c == "ADM", "the only programme");
            AppHost.WaitFor(() => Record(vm), r => r.SequenceEqual(new[] { "Introducción a la Administración" }), "its trimester 1");
        }

        [Fact]
        public void BalanceShowsChargesPaymentsAndWhatIsOwed()
        {
            using var host = new AppHost();
            var page = host.OpenFromMenu(BalanceEntry);
            var vm = (BillingMainViewModel)page.BindingContext;
            AppHost.WaitFor(() => vm.ExpandedGroups?.Count, n => n == 2, "charges and payments");

            // Each group header carries its total in the BalanceAnterior field.
            Assert.Equal(new[] { ("Cargos facturados", "RD$45,000.00"), ("Pagos realizados", "RD$30,000.00") }, vm.ExpandedGroups.Select(g => (g.SubjectName, g.BalanceAnterior)));
            // The previous balance, the balance and the total to pay are shown as signed amounts;
            // the last two agree here.
            Assert.Equal("Balance anterior: RD$-5,000.00", AppHost.Find<Label>(page, "LabelBalanceAnterior").Text);
            Assert.Equal("Balance: RD$-20,000.00", AppHost.Find<Label>(page, "LabelBalanceTotal").Text);
            Assert.Equal("Total a pagar: RD$-20,000.00", AppHost.Find<Label>(page, "LabelPaymentTotal").Text);

            // Running the tap command on a group fills it with its detail lines, and running it
            // again empties it, so the command toggles.
            AppHost.Ui(() => vm.TapExpandItemCommand.Execute(vm.ExpandedGroups[0]));
            Assert.Equal(new[] { ("Inscripción", "RD$5,000.00"), ("Créditos del trimestre", "RD$40,000.00") }, vm.ExpandedGroups[0].Select(d => (d.Description, d.Amount)));
            AppHost.Ui(() => vm.TapExpandItemCommand.Execute(vm.ExpandedGroups[0]));
            Assert.Empty(vm.ExpandedGroups[0]);

            // Reads the Expires entry of billingsDataCache in localmachine.json under the host's
            // cache folder. It must fall 4 to 5 minutes ahead of now.
            var expires = (System.DateTimeOffset)JObject.Parse(File.ReadAllText(Path.Combine(host.CacheFolder, "localmachine.json")))["billingsDataCache"]["Expires"];
            Assert.InRange((expires - System.DateTimeOffset.Now).TotalMinutes, 4, 5);
            // A refresh inside that window reloads the groups from the cache and must leave
            // IsRefreshing off.
            AppHost.Ui(() => vm.RefreshCommand.Execute(null));
            AppHost.WaitFor(() => vm.ExpandedGroups?.Count, n => n == 2, "refreshed from the cache");
            Assert.False(vm.IsRefreshing);
        }

        [Fact]
        public void ACreditBalanceShowsNothingOwedAndAStatementWithoutPayments()
        {
            using var host = new AppHost();
            var page = host.OpenFromMenu(BalanceEntry, AppHost.OtherStudent, AppHost.OtherPassword);
            var vm = (BillingMainViewModel)page.BindingContext;
            AppHost.WaitFor(() => vm.ExpandedGroups?.Count, n => n == 2, "charges and payments");

            // For a student in credit, the three amounts are empty strings rather than zero.
            Assert.Equal(("", "", ""), (vm.BalanceAnterior, vm.BalanceTotal, vm.PaymentTotal));
            AppHost.Ui(() => vm.TapExpandItemCommand.Execute(vm.ExpandedGroups[1]));
            // An empty payments group expands to a single placeholder line.
            Assert.Equal("No hay información para mostrar.", vm.ExpandedGroups[1].Single().Description);
        }
    }
}
