/*
 * Start the app through AppHost, check that the registrar pairs the app's controls with their
 * Android renderers, then drive those renderers and the stand-alone controls and read back what
 * they show. Each test builds its own AppHost, which its using disposes. Changes to views go
 * through AppHost.Ui on the main thread, and values that settle later are polled with
 * AppHost.WaitFor. The last test needs no app and checks the Darken colour helper on its own.
 */
using System.Linq;
using AlnoTo.CustomControls;
using AlnoTo.CustonRenders;
using AlnoTo.Droid.Renderes;
using AlnoTo.Helpers;
using AlnoTo.Pages;
using AlnoTo.Pages.CustonStepper;
using AlnoTo.Pages.CustonTabbedPage;
using AlnoTo.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;
using MotionEvent = Android.Views.MotionEvent;
using MotionEventActions = Android.Views.MotionEventActions;

namespace AlnoTo.Tests
{
    /// <summary>The Android renderers as the app's pages get them, and the stand-alone controls.</summary>
    public class ControlsAndRenderersTests
    {
        [Fact]
        public void TheRegistrarHandsEachControlItsRenderer()
        {
            // Start runs the launcher first, so the registrar and DependencyService are read only
            // after the app has made its registrations.
            using var host = new AppHost();
            host.Start();

            Assert.Equal(typeof(ExtendedProgressBarRenderer), Registrar.Registered.GetHandlerType(typeof(ExtendedProgressBar)));
            Assert.Equal(typeof(StackLayoutAwesomeRenderer), Registrar.Registered.GetHandlerType(typeof(StackLayoutAwesome)));
            // The renderer is registered for Button itself, not for a subclass, so every Button in
            // the app gets it.
            Assert.Equal(typeof(TextAlignLeftButtonRenderer), Registrar.Registered.GetHandlerType(typeof(Button)));
            Assert.IsType<Droid.IPAddressManager>(DependencyService.Get<Interfaces.IIPAddressManager>());
        }

        [Fact]
        public void ProgressBarShowsItsPercentageTintedAndTheButtonsAreLeftAligned()
        {
            using var host = new AppHost();
            host.Start();
            var dashboard = host.SignIn();
            var bar = AppHost.Find<ExtendedProgressBar>(dashboard, "IndiceTrimestral");
            var renderer = (ExtendedProgressBarRenderer)Platform.GetRenderer(bar);
            // Progress is polled because the dashboard fills the bar only after its data arrives.
            // A value of 3.20 on a scale of 4 is 80 out of a Max of 100.
            AppHost.WaitFor(() => renderer.Control.Progress, p => p == 80, "3.20 of 4");

            // Setting BarColor must tint both the determinate and the indeterminate drawable. The
            // progress drawable must also use SrcIn.
            AppHost.Ui(() => bar.BarColor = Color.Orange);
            var orange = Color.Orange.ToAndroid();
            Assert.Equal((orange, Android.Graphics.PorterDuff.Mode.SrcIn), (renderer.Control.ProgressDrawable.FilterColor.Value, renderer.Control.ProgressDrawable.FilterMode.Value));
            Assert.Equal(orange, renderer.Control.IndeterminateDrawable.FilterColor);
            // A ProgressValue of 1 is 1 of 4, so Progress is 25 of a Max of 100, on the same scale
            // as the 80 above.
            AppHost.Ui(() => bar.ProgressValue = 1);
            Assert.Equal((100, 25), (renderer.Control.Max, renderer.Control.Progress));
            // This step has no assertion. Detaching the element only has to complete without
            // throwing.
            AppHost.Ui(() => renderer.SetElement(null));

            // Buttons are left-aligned and get no background of their own.
            var button = (TextAlignLeftButtonRenderer)Platform.GetRenderer(AppHost.Find<Button>(dashboard, "ButtonRefresh"));
            Assert.Equal(Android.Views.GravityFlags.Left, button.Control.Gravity);
            Assert.Equal(Android.Graphics.Color.Transparent, button.Control.BackgroundColor);
        }

        [Fact]
        public void AFlingRaisesTheSwipeOfItsDirection()
        {
            using var host = new AppHost();
            // Menu row 3 opens the page whose swipe area is the StackLayoutAwesome named
            // SwipeRecord.
            var page = host.OpenFromMenu(3);
            var vm = (RecordPageViewModel)page.BindingContext;
            var renderer = (Android.Views.View)Platform.GetRenderer(AppHost.Find<StackLayoutAwesome>(page, "SwipeRecord"));

            // Each fling goes from (300, 300), moves 250 pixels along one axis, and takes 100 ms
            // between down and up. Negative y is upward, so it gives "Top".
            foreach (var (dx, dy, direction) in new[] { (-250, 0, "Left"), (250, 0, "Right"), (0, -250, "Top"), (0, 250, "Down") })
            {
                AppHost.Ui(() =>
                {
                    renderer.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 300, 300, 0));
                    renderer.DispatchTouchEvent(MotionEvent.Obtain(0, 100, MotionEventActions.Up, 300 + dx, 300 + dy, 0));
                });
                Assert.Equal(direction, vm.SwapeDirection);
            }

            // A 40-pixel move to the left does not count as a swipe, so the direction stays "Down"
            // from the last fling.
            AppHost.Ui(() =>
            {
                renderer.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 300, 300, 0));
                renderer.DispatchTouchEvent(MotionEvent.Obtain(0, 100, MotionEventActions.Up, 260, 300, 0));
            });
            Assert.Equal("Down", vm.SwapeDirection);
        }

        [Fact]
        public void SteppersWrapAroundAndTheTabIndicatorSlides()
        {
            using var host = new AppHost();
            host.Start();
            // Both steppers are built and tapped inside one Ui call, so the whole sequence runs on
            // the main thread.
            AppHost.Ui(() =>
            {
                var days = new AwesomeStepper();
                var day = AppHost.Find<Label>(days, "LabelChange");
                // The day stepper steps through Monday to Friday only. From Miércoles, two right
                // taps reach Viernes. A third wraps to Lunes, and a left tap from Lunes wraps back
                // to Viernes.
                Assert.Equal("Miércoles", day.Text);
                AppHost.Tap(AppHost.Find<View>(days, "ImagerRight"));
                AppHost.Tap(AppHost.Find<View>(days, "ImagerRight"));
                Assert.Equal("Viernes", day.Text);
                AppHost.Tap(AppHost.Find<View>(days, "ImagerRight"));
                Assert.Equal("Lunes", day.Text);
                AppHost.Tap(AppHost.Find<View>(days, "ImageLeft"));
                Assert.Equal("Viernes", day.Text);

                var trimesters = new AwesomeStepperByTrimester();
                var trimester = AppHost.Find<Label>(trimesters, "LabelChange");
                // One left tap gives Trimestre 5. Two right taps from there give Trimestre 2, so
                // Trimestre 5 is followed by Trimestre 1.
                AppHost.Tap(AppHost.Find<View>(trimesters, "LabelLeft"));
                Assert.Equal("Trimestre 5", trimester.Text);
                AppHost.Tap(AppHost.Find<View>(trimesters, "LabelRight"));
                AppHost.Tap(AppHost.Find<View>(trimesters, "LabelRight"));
                Assert.Equal("Trimestre 2", trimester.Text);
            });

            var tabs = new AwesomeTabbedPage();
            var indicator = AppHost.Find<BoxView>(tabs, "BoxViewEffect");
            // The tab page is given a 400-wide bounds so the indicator has a width to slide
            // across. Half of 400 is 200, the start of the second tab.
            AppHost.Ui(() => tabs.Layout(new Rectangle(0, 0, 400, 60)));
            AppHost.Tap(AppHost.Find<View>(tabs, "LabelSecondTab"));
            AppHost.WaitFor(() => indicator.TranslationX, x => x == 200, "indicator under the second tab");
            AppHost.Tap(AppHost.Find<View>(tabs, "LabelFirstTab"));
            AppHost.WaitFor(() => indicator.TranslationX, x => x == 0, "indicator back under the first tab");
        }

        [Fact]
        public void DarkenKeepsSeventyPercentOfTheLuminosity()
        {
            // 70 percent of a luminosity of 0.5 is 0.35. The comparison uses three decimal places.
            Assert.Equal(0.35, Color.FromHsla(0.5, 0.5, 0.5).Darken().Luminosity, 3);
        }
    }
}
