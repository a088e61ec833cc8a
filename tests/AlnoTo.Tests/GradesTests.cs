using System.Linq;
using AlnoTo.Model;
using AlnoTo.Pages;
using AlnoTo.ViewModel;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace AlnoTo.Tests
{
    /// <summary>Final and mid-term grades, asking for a grade review and the reviews' status.</summary>
    public class GradesTests
    {
        /// <summary>
        /// Row 4 of the home menu opens the grades page.
        /// </summary>
        const int GradesEntry = 4;

        static (Page Page, QualificationPageViewModel Vm) OpenGrades(AppHost host)
        {
            var page = host.OpenFromMenu(GradesEntry);
            var vm = (QualificationPageViewModel)page.BindingContext;
            // ExpandedGroups is null until the grades load, so the null-safe count keeps the poll
            // waiting until the three subjects are there.
            AppHost.WaitFor(() => vm.ExpandedGroups?.Count, n => n == 3, "three graded subjects");
            return (page, vm);
        }

        /// <summary>Expands the subject and asks for the review of its grade.</summary>
        static QuealificationPoppup AskForReview(QualificationPageViewModel vm, int subject)
        {
            // The command runs only when the group has no rows yet. This lets the helper be called
            // again for a subject already open, as ReviewRequestRefusals does for subject 2.
            if (!vm.ExpandedGroups[subject].Any())
                AppHost.Ui(() => vm.TapExpandItemCommand.Execute(vm.ExpandedGroups[subject]));
            // An expanded subject holds exactly one row here, and Single fails the test otherwise.
            var row = vm.ExpandedGroups[subject].Single();
            AppHost.Ui(() => vm.ShowComfirmPoppupCommand.Execute(row));
            return (QuealificationPoppup)AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault(), p => p is QuealificationPoppup, "review popup");
        }

        static void Request(QuealificationPoppup popup, int element, string comment)
        {
            // The element is an index into the picker. An index of -1 leaves the picker with
            // nothing selected.
            AppHost.Ui(() => AppHost.Find<Picker>(popup, "PickerQualification").SelectedIndex = element);
            AppHost.Type(popup, "EditorRequest", comment);
            AppHost.Tap(AppHost.Find<Button>(popup, "ButtonRequest"));
        }

        [Fact]
        public void FinalGradesAndAReviewRequest()
        {
            using var host = new AppHost();
            var (page, vm) = OpenGrades(host);
            Assert.Equal(new[] { "Estructuras de Datos", "Cálculo II", "Redacción" }, vm.ExpandedGroups.Select(g => g.SubjectName));
            Assert.Equal("Ramón Antonio Castillo", vm.ExpandedGroups[0].TeacherName);
            Assert.Equal("Créditos: 10", AppHost.Find<Label>(page, "LabelTotalCredits").Text);
            Assert.Equal("Puntos: 42", AppHost.Find<Label>(page, "LabelTotalPoints").Text);
            Assert.Equal("Índice: 3.20", AppHost.Find<Label>(page, "LabelTotalIndex").Text);
            Assert.StartsWith("Actualizado ", AppHost.Find<Label>(page, "LabelTime").Text);

            // Subject 0 is "Estructuras de Datos", whose row and popup are checked against each
            // other.
            var popup = AskForReview(vm, 0);
            var row = vm.ExpandedGroups[0].Single();
            Assert.Equal(("4", "42", "B"), (row.Credits, row.Points, row.Qualification));
            Assert.Equal("ISW201 Estructuras de Datos", AppHost.Find<Label>(popup, "LabelSubject").Text);
            Assert.Equal("Ramón Antonio Castillo", AppHost.Find<Label>(popup, "LabelTeacherName").Text);
            Assert.Equal("B", AppHost.Find<Label>(popup, "LabelQualification").Text);
            // Element 1 with a non-empty comment is a complete request, so it succeeds and the
            // popup closes.
            Request(popup, 1, "La nota del proyecto no coincide.");

            host.WaitForAlert("Solicitud realizada correctamente.");
            AppHost.WaitFor(() => PopupNavigation.Instance.PopupStack.Count, n => n == 0, "popup closed");
        }

        [Fact]
        public void ASubjectWithoutATeacherIsListed()
        {
            using var host = new AppHost();
            var vm = (QualificationPageViewModel)host.OpenFromMenu(GradesEntry, AppHost.OtherStudent, AppHost.OtherPassword).BindingContext;
            AppHost.WaitFor(() => vm.ExpandedGroups?.Count, n => n == 1, "the graded subject");
            // A subject whose teacher is null is still listed.
            Assert.Equal(("Introducción a la Administración", null), (vm.ExpandedGroups[0].SubjectName, vm.ExpandedGroups[0].TeacherName));
        }

        [Fact]
        public void ReviewRequestRefusals()
        {
            using var host = new AppHost();
            var (page, vm) = OpenGrades(host);

            // Subject 1 is expanded and its row asked for review directly, because the expected
            // outcome is an alert, not a review popup.
            AppHost.Ui(() => vm.TapExpandItemCommand.Execute(vm.ExpandedGroups[1]));
            AppHost.Ui(() => vm.ShowComfirmPoppupCommand.Execute(vm.ExpandedGroups[1].Single()));
            host.WaitForAlert("Esta revisión no esta disponible.");

            var popup = AskForReview(vm, 2);
            // An empty comment and a missing selection are both refused with the same alert, and
            // the popup stays open each time.
            Request(popup, 0, "");
            host.WaitForAlert("Todos los datos son obligatorios.");
            Assert.Contains(popup, PopupNavigation.Instance.PopupStack);
            // WaitForAlert matches the first alert containing the text. Without clearing, the
            // earlier identical alert would satisfy the second wait at once.
            host.Alerts.Clear();
            Request(popup, -1, "Pido revisión del examen.");
            host.WaitForAlert("Todos los datos son obligatorios.");
            Assert.Contains(popup, PopupNavigation.Instance.PopupStack);
            AppHost.Tap(AppHost.Find<Button>(popup, "ButtonCancel"));

            popup = AskForReview(vm, 2);
            // A complete request for subject 2, "Redacción", is refused because a review of it
            // already exists. That is the one the status page lists as "Solicitada".
            Request(popup, 0, "Pido revisión del examen.");
            host.WaitForAlert("Ya existe una solicitud de revisión para esta asignatura.");
        }

        [Fact]
        public void ReviewStatusListsTheReviewsAndACancelReloadsIt()
        {
            using var host = new AppHost();
            var (page, _) = OpenGrades(host);
            AppHost.Tap(AppHost.Find<Button>(page, "ButtonReviewStatus"));
            var status = AppHost.WaitForPage<QualificationReviewStatusPage>();
            var vm = (QualificationReviewStatusPageViewModel)status.BindingContext;
            AppHost.WaitFor(() => vm.QualificationReviewData.Count, n => n == 1, "one review");
            Assert.Equal(("Redacción", "Solicitada"), (vm.QualificationReviewData[0].CourseDescription, vm.QualificationReviewData[0].Status.Descripcion));

            // The button in the first row cancels that review, and the list then reloads.
            AppHost.Tap(AppHost.CellView<Button>(AppHost.Find<ListView>(status, "ListViewReviews"), 0));

            // After the reload, the list holds a single placeholder entry whose CourseDescription
            // is the no-reviews message, rather than being left empty.
            AppHost.WaitFor(() => vm.QualificationReviewData.FirstOrDefault()?.CourseDescription, d => d == "No hay revisiones pendientes.", "reloaded without it");
        }

        [Fact]
        public async System.Threading.Tasks.Task CancellingAnUnknownReviewEndsTheSession()
        {
            using var host = new AppHost();
            // The grades page is opened first so there is a signed-in session. Cancelling review
            // "999" then returns false, shows the token-expired alert, and returns the app to the
            // login page.
            OpenGrades(host);
            var vm = new QualificationReviewStatusPageViewModel();

            Assert.False(await vm.CancelRevision("999"));
            host.WaitForAlert(AppCommonData.MessageTokenExpire);
            AppHost.WaitForPage<LoginPage>();
        }

        [Fact]
        public void MidTermGradesLoadWhenTheirTabIsShown()
        {
            using var host = new AppHost();
            var (page, _) = OpenGrades(host);
            AppHost.Tap(AppHost.Find<Button>(page, "ButtonMidTab"));
            // The mid-term tab's StackLayout has its own view model, which starts loading only
            // once its tab button is tapped.
            var mid = (QualificationMedioPageViewModel)AppHost.Find<StackLayout>(page, "MidTab").BindingContext;

            AppHost.WaitFor(() => mid.ExpandedGroups?.Count, n => n == 2, "two mid-term grades");
            Assert.Equal("Asignaturas: 2", AppHost.Find<Label>(page, "LabelMidSubjects").Text);
            Assert.Equal("Créditos: 8", AppHost.Find<Label>(page, "LabelMidCredits").Text);
            Assert.Equal("Teoría: 7", AppHost.Find<Label>(page, "LabelMidTheories").Text);
            Assert.Equal("Laboratorio: 1", AppHost.Find<Label>(page, "LabelMidLabs").Text);
            // Expanding the first mid-term subject gives one row, with a grade of 86.
            AppHost.Ui(() => mid.TapExpandItemCommand.Execute(mid.ExpandedGroups[0]));
            Assert.Equal("86", mid.ExpandedGroups[0].Single().Qualification);
        }
    }
}
