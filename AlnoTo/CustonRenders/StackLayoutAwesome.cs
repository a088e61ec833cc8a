/*
 * Lets a Grid pass a swipe to a bound view model. The direction string is stored before the
 * command runs, so the command can read which way the user swiped.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace AlnoTo.CustonRenders
{
    /// <summary>
    /// A Grid that reports swipes: the platform renderer calls OnSwipe*, which sets SwipeDirection
    /// to "Left", "Right", "Top" or "Down" and then runs SwipeCommand.
    /// </summary>
    public class StackLayoutAwesome : Grid
    {
        /// <summary>
        /// Two-way by default, so setting the direction from the control updates a bound view-model
        /// property without a Mode in XAML.
        /// </summary>
        public static readonly BindableProperty SwipeDirectionProperty =
            BindableProperty.Create(nameof(SwipeDirection), typeof(string), typeof(StackLayoutAwesome), null, BindingMode.TwoWay);

        public static readonly BindableProperty SwipeCommandProperty =
            BindableProperty.Create(nameof(SwipeCommand), typeof(ICommand), typeof(StackLayoutAwesome));

        public string SwipeDirection
        {
            get => (string)GetValue(SwipeDirectionProperty);
            set => SetValue(SwipeDirectionProperty, value);
        }

        public ICommand SwipeCommand
        {
            get => (ICommand)GetValue(SwipeCommandProperty);
            set => SetValue(SwipeCommandProperty, value);
        }

        public void OnSwipeLeft() => Swipe("Left");

        public void OnSwipeRight() => Swipe("Right");

        public void OnSwipeTop() => Swipe("Top");

        public void OnSwipeDown() => Swipe("Down");

        void Swipe(string direction)
        {
            SwipeDirection = direction;
            // The command runs only when it is bound and CanExecute(null) is true. Otherwise the
            // direction is still stored.
            if (SwipeCommand?.CanExecute(null) == true)
                SwipeCommand.Execute(null);
        }
    }
}
