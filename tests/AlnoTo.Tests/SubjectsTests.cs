/*
 * Drives the subjects page opened from menu entry index 2 through its course list, its totals
 * labels and its timetable. The first test checks the courses and their sums, and that a group
 * opens and closes. The second switches to the hours list and moves between days with the
 * stepper's arrows and a pan gesture. StepTo keeps tapping an arrow until the wanted day shows,
 * and checks that the view model and the day label agree.
 */
using System.Linq;
using AlnoTo.Model;
using AlnoTo.Pages;
using AlnoTo.ViewModel;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace AlnoTo.Tests
{
    /// <summary>Subjects, the timetable by day and withdrawing subjects.</summary>
    public class SubjectsTests
    {
        const int SubjectsEntry = 2;

        /// <summary>
        /// Every helper reads state through this cast, so the page's BindingContext must be a
        /// SubjectsViewModel.
        /// </summary>
        static SubjectsViewModel Subjects(Page page) => (SubjectsViewModel)page.BindingContext;

        /// <summary>
        /// Each entry is the subject name and its hours joined by a space, e.g. "Física II
        /// 14:00-16:00", so whole days can be compared with SequenceEqual.
        /// </summary>
        static string[] Schedule(Page page) => Subjects(page).SchedulesData.Select(s => $"{s.SubjectName} {s.Hora}").ToArray();

        static void StepTo(Page page, string day, string arrow)
        {
            var stepper = AppHost.Find<Grid>(page, "AwesomeStepperSub");
            // "<" picks the child in grid column 0 and any other arrow picks column 2; Single
            // throws unless exactly one child sits in that column.
            var tap = stepper.Children.Single(c => Grid.GetColumn(c) == (arrow == "<" ? 0 : 2));
            // Seven taps are enough to go round the week once, so a day the stepper never reaches
            // ends the loop and fails at the assertions below.
            for (int i = 0; i < 7 && Subjects(page).StepperSelectText != day; i++)
            {
                var before = Subjects(page).StepperSelectText;
                AppHost.Tap((View)tap);
                // Waiting until the text changes and IsBusy is false keeps the next tap from
                // landing while the day's schedule is still loading.
                AppHost.WaitFor(() => Subjects(page).StepperSelectText, t => t != before && !Subjects(page).IsBusy, "next day");
            }
            Assert.Equal(day, Subjects(page).StepperSelectText);
            Assert.Equal(day, AppHost.Find<Label>(page, "LabelDay").Text);
        }

        [Fact]
        public void SubjectsListsTheCoursesWithTotalsAndAGroupExpands()
        {
            using var host = new AppHost();
            var page = host.OpenFromMenu(SubjectsEntry);
            var vm = Subjects(page);

            // The four groups are awaited before the list's visibility and the totals are checked.
            AppHost.WaitFor(() => vm.ExpandedGroups.Count, n => n == 4, "four courses");
            AppHost.WaitFor(() => vm.IsVisible, visible => visible, "the course list shown");
            Assert.Equal("Ingeniería de Requisitos", vm.ExpandedGroups[0].SubjectName);
            Assert.Equal("Pedro Antonio Almonte Reyes", vm.ExpandedGroups[0].TeacherName);
            Assert.Equal("Asignaturas: 4", AppHost.Find<Label>(page, "LabelCountSubjects").Text);
            Assert.Equal("Créditos: 11", AppHost.Find<Label>(page, "LabelCredits").Text);
            Assert.Equal("Teoría: 9", AppHost.Find<Label>(page, "LabelTheory").Text);
            Assert.Equal("Laboratorio: 3", AppHost.Find<Label>(page, "LabelLab").Text);

            // The same command on the same group toggles it: the first call fills it with its one
            // class in B-105 and the second empties it again.
            AppHost.Ui(() => vm.TapExpandItemCommand.Execute(vm.ExpandedGroups[1]));
            Assert.Equal("B-105", vm.ExpandedGroups[1].Single().Classroom);
            AppHost.Ui(() => vm.TapExpandItemCommand.Execute(vm.ExpandedGroups[1]));
            Assert.Empty(vm.ExpandedGroups[1]);
        }

        [Fact]
        public void TimetableShowsTheDayAndTheStepperAndAPanChangeIt()
        {
            using var host = new AppHost();
            var page = host.OpenFromMenu(SubjectsEntry);
            AppHost.WaitFor(() => Subjects(page).ExpandedGroups.Count, n => n == 4, "courses");

            // Segment 1 shows ListViewHours in place of the grouped course list.
            AppHost.Ui(() => AppHost.Find<SegmentedControl.FormsPlugin.Abstractions.SegmentedControl>(page, "SegmentedControl").SelectedSegment = 1);
            Assert.True(AppHost.Find<ListView>(page, "ListViewHours").IsVisible);
            Assert.False(AppHost.Find<ListView>(page, "GroupedView").IsVisible);

            StepTo(page, "Lunes", ">");
            AppHost.WaitFor(() => Schedule(page), s => s.SequenceEqual(new[] { "Ingeniería de Requisitos 08:00-10:00" }), "Monday");
            StepTo(page, "Sábado", "<");
            AppHost.WaitFor(() => Schedule(page), s => s.SequenceEqual(new[] { "Ética Profesional 09:00-11:00" }), "Saturday");
            StepTo(page, "Lunes", ">");
            // Setting the day straight on the view model checks that the arrows still step on from
            // a value they did not set.
            AppHost.Ui(() => Subjects(page).StepperSelectText = "Domingo");
            StepTo(page, "Sábado", "<");
            StepTo(page, "Lunes", ">");

            var hours = AppHost.Find<ListView>(page, "ListViewHours");
            var pan = hours.GestureRecognizers.OfType<PanGestureRecognizer>().Single();
            AppHost.Ui(() =>
            {
                // All three events carry gesture id 1, and the negative x offset pans left, which
                // moves Monday on to Tuesday.
                pan.SendPanStarted(hours, 1);
                pan.SendPan(hours, -120, 0, 1);
                pan.SendPanCompleted(hours, 1);
            });
            AppHost.WaitFor(() => Schedule(page), s => s.SequenceEqual(new[] { "Física II 14:00-16:00" }), "Tuesday after a pan to the left");
            Assert.Equal("Martes", Subjects(page).StepperSelectText);
        }
    }
}
