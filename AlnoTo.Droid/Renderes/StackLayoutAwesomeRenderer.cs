/*
 * Android renderer that turns raw touch input on the native view into swipe calls on the
 * StackLayoutAwesome element. Each renderer owns one listener and one GestureDetector built around
 * it. Touch and generic-motion events feed the detector, the listener raises directional events,
 * and the renderer forwards each one to the matching element method.
 */
[assembly: Xamarin.Forms.ExportRenderer(typeof(AlnoTo.CustonRenders.StackLayoutAwesome), typeof(AlnoTo.Droid.Renderes.StackLayoutAwesomeRenderer))]
namespace AlnoTo.Droid.Renderes
{
    using Android.Views;
    using AlnoTo.CustonRenders;
    using AlnoTo.Droid.Helpers;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;

    /// <summary>
    /// Renderiza um stack layout awesome, para quem podemos trabalhar diferentes eventos, como swipe.
    /// </summary>
    public class StackLayoutAwesomeRenderer : VisualElementRenderer<Grid>
    {
        /// <summary>
        /// Source of the four swipe events. It lives as long as the renderer, so its events are
        /// subscribed and unsubscribed rather than the listener being replaced.
        /// </summary>
        private readonly StackLayoutAwesomeListener _listener;
        private readonly GestureDetector _detector;

        /// <summary>
        /// Initializes a new instance of the <see cref="StackLayoutAwesomeRenderer"/> class.
        /// </summary>
        public StackLayoutAwesomeRenderer()
            : base()
        {
            this._listener = new StackLayoutAwesomeListener();
            this._detector = new GestureDetector(this._listener);
        }

        /// <inheritdoc />
        protected override void OnElementChanged(ElementChangedEventArgs<Grid> e)
        {
            base.OnElementChanged(e);

            // On detach the handlers are removed. Removing a handler that was never added has no
            // effect in C#, so this runs without error on any teardown.
            if (e.NewElement == null)
            {
                base.GenericMotion -= HandleGenericMotion;
                base.Touch -= HandleTouch;

                this._listener.OnSwipeLeft -= this.HandleOnSwipeLeft;
                this._listener.OnSwipeRight -= this.HandleOnSwipeRight;
                this._listener.OnSwipeTop -= this.HandleOnSwipeTop;
                this._listener.OnSwipeDown -= this.HandleOnSwipeDown;
            }

            // Only the first attach subscribes. When one element replaces another, both branches
            // are skipped and the existing subscriptions stay, so no handler is added twice.
            if (e.OldElement == null)
            {
                base.GenericMotion += HandleGenericMotion;
                base.Touch += HandleTouch;

                this._listener.OnSwipeLeft += this.HandleOnSwipeLeft;
                this._listener.OnSwipeRight += this.HandleOnSwipeRight;
                this._listener.OnSwipeTop += this.HandleOnSwipeTop;
                this._listener.OnSwipeDown += this.HandleOnSwipeDown;
            }
        }

        private void HandleTouch(object sender, Android.Views.View.TouchEventArgs e)
        {
            this._detector.OnTouchEvent(e.Event);
        }

        private void HandleGenericMotion(object sender, Android.Views.View.GenericMotionEventArgs e)
        {
            // Generic-motion events go through the same detector, so swipes from those inputs are
            // recognised too.
            this._detector.OnTouchEvent(e.Event);
        }

        /// <summary>
        /// Each swipe handler casts Element to StackLayoutAwesome, the type this renderer is
        /// registered for, and hands the swipe to it.
        /// </summary>
        private void HandleOnSwipeLeft(object sender, System.EventArgs e)
        {
            ((StackLayoutAwesome)this.Element).OnSwipeLeft();
        }

        private void HandleOnSwipeRight(object sender, System.EventArgs e)
        {
            ((StackLayoutAwesome)this.Element).OnSwipeRight();
        }

        private void HandleOnSwipeTop(object sender, System.EventArgs e)
        {
            ((StackLayoutAwesome)this.Element).OnSwipeTop();
        }

        private void HandleOnSwipeDown(object sender, System.EventArgs e)
        {
            ((StackLayoutAwesome)this.Element).OnSwipeDown();
        }
    }
}
