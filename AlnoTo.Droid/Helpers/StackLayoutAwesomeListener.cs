/*
 * Turns Android fling gestures into four swipe events for whoever subscribes. The listener is
 * handed to a GestureDetector. OnDown accepts the touch so the fling can be reported. OnFling
 * compares the horizontal and vertical distance and fires only when the larger axis passes both
 * thresholds.
 */
namespace AlnoTo.Droid.Helpers
{
    using System;
    using Android.Views;

    /// <summary>
    /// Turns a fling into the swipe of its larger direction, once it has gone far and fast enough.
    /// </summary>
    public class StackLayoutAwesomeListener : GestureDetector.SimpleOnGestureListener
    {
        /// <summary>
        /// Distance is compared with MotionEvent coordinates in pixels, and speed with the fling
        /// velocity in pixels per second.
        /// </summary>
        private const int SwipeThreshold = 100;
        private const int SwipeVelocityThreshold = 100;

        public event EventHandler OnSwipeLeft;
        public event EventHandler OnSwipeRight;
        public event EventHandler OnSwipeTop;
        public event EventHandler OnSwipeDown;

        /// <inheritdoc />
        public override bool OnDown(MotionEvent e)
        {
            // Returning true marks the down event as handled, so the rest of the touch sequence
            // keeps arriving and a fling can be detected.
            return true;
        }

        /// <inheritdoc />
        public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            float diffX = e2.GetX() - e1.GetX();
            float diffY = e2.GetY() - e1.GetY();

            // Ties go to the vertical branch: a fling of 120 across and 120 down is tested as up
            // or down.
            if (Math.Abs(diffX) > Math.Abs(diffY))
            {
                // Example: 150 px right at 300 px/s raises OnSwipeRight, since diffX is positive.
                // A move of 80 px fails the distance test, and the vertical branch is not tried.
                if (Math.Abs(diffX) > SwipeThreshold && Math.Abs(velocityX) > SwipeVelocityThreshold)
                {
                    (diffX > 0 ? this.OnSwipeRight : this.OnSwipeLeft)?.Invoke(this, EventArgs.Empty);
                    // True is returned even when no handler is subscribed, because the invoke is
                    // null-conditional.
                    return true;
                }
            }
            else if (Math.Abs(diffY) > SwipeThreshold && Math.Abs(velocityY) > SwipeVelocityThreshold)
            {
                (diffY > 0 ? this.OnSwipeDown : this.OnSwipeTop)?.Invoke(this, EventArgs.Empty);
                return true;
            }

            // False leaves the fling unhandled for the detector's caller.
            return false;
        }
    }
}
