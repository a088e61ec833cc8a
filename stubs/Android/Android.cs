// Stand-in for the parts of Mono.Android (the Android device) that the Android head uses: an
// activity, views with touch events, a gesture detector, widgets, colours and drawables.
using System;
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle
    {
    }

    /// <summary>
    /// The main thread's message loop: work posted to it runs one item at a time on that thread,
    /// and awaits made there come back to it, as on a device.
    /// </summary>
    public sealed class Looper
    {
        static readonly Lazy<Looper> mainLooper = new Lazy<Looper>(() => new Looper());
        readonly System.Collections.Concurrent.BlockingCollection<Action> queue = new System.Collections.Concurrent.BlockingCollection<Action>();
        readonly System.Threading.Thread thread;

        Looper()
        {
            thread = new System.Threading.Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public static Looper MainLooper => mainLooper.Value;

        public bool IsCurrentThread => System.Threading.Thread.CurrentThread == thread;

        public void Post(Action action) => queue.Add(action);

        void Loop()
        {
            System.Threading.SynchronizationContext.SetSynchronizationContext(new LooperContext(this));
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    // An exception thrown by posted work is only written to the console and the
                    // loop goes on, whereas on Android an uncaught exception on the main thread
                    // ends the app.
                    action();
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"[main thread] {ex}");
                }
            }
        }

        class LooperContext : System.Threading.SynchronizationContext
        {
            readonly Looper looper;

            public LooperContext(Looper looper) => this.looper = looper;

            public override void Post(System.Threading.SendOrPostCallback d, object state) => looper.Post(() => d(state));

            public override void Send(System.Threading.SendOrPostCallback d, object state)
            {
                if (looper.IsCurrentThread)
                    d(state);
                else
                    looper.Run(() => d(state));
            }
        }

        /// <summary>Runs the action on this loop and waits for it.</summary>
        public void Run(Action action)
        {
            if (IsCurrentThread)
            {
                action();
                return;
            }
            var done = new System.Threading.Tasks.TaskCompletionSource<bool>();
            Post(() =>
            {
                try
                {
                    action();
                    done.SetResult(true);
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            done.Task.GetAwaiter().GetResult();
        }
    }
}

namespace Android.Content
{
    public class Context
    {
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Activity : Android.Content.Context
    {
        /// <summary>What the system calls, on the main thread, when it starts the activity.</summary>
        public void PerformCreate(Android.OS.Bundle savedInstanceState) => Android.OS.Looper.MainLooper.Run(() => OnCreate(savedInstanceState));

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }
    }
}

namespace Android.Graphics
{
    public struct Color : IEquatable<Color>
    {
        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public static Color Transparent => new Color(0, 0, 0, 0);

        public bool Equals(Color other) => R == other.R && G == other.G && B == other.B && A == other.A;
        public override bool Equals(object obj) => obj is Color other && Equals(other);
        public override int GetHashCode() => (A << 24) | (R << 16) | (G << 8) | B;
        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public class PorterDuff
    {
        public enum Mode
        {
            Clear,
            Src,
            SrcIn,
            SrcOver,
            Multiply,
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
        /// <summary>The tint last set, as the device would draw it.</summary>
        public Android.Graphics.Color? FilterColor { get; private set; }
        public Android.Graphics.PorterDuff.Mode? FilterMode { get; private set; }

        public void SetColorFilter(Android.Graphics.Color color, Android.Graphics.PorterDuff.Mode mode)
        {
            FilterColor = color;
            FilterMode = mode;
        }
    }
}

namespace Android.Views
{
    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        Top = 48,
        Bottom = 80,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        CenterHorizontal = 1,
        Center = 17,
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }

    public class MotionEvent
    {
        float x, y;

        public MotionEventActions Action { get; private set; }
        public long DownTime { get; private set; }
        public long EventTime { get; private set; }

        /// <summary>
        /// The metaState argument is ignored here, so the event keeps no modifier state, unlike
        /// Android's MotionEvent.Obtain.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
            => new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, x = x, y = y };

        public float GetX() => x;
        public float GetY() => y;
    }

    public class View
    {
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<GenericMotionEventArgs> GenericMotion;

        public GravityFlags Gravity { get; set; }
        public Android.Graphics.Color? BackgroundColor { get; private set; }

        public void SetBackgroundColor(Android.Graphics.Color color) => BackgroundColor = color;

        /// <summary>What the system calls with each touch on the view.</summary>
        public bool DispatchTouchEvent(MotionEvent e)
        {
            var args = new TouchEventArgs(e);
            Touch?.Invoke(this, args);
            return args.Handled;
        }

        public bool DispatchGenericMotionEvent(MotionEvent e)
        {
            var args = new GenericMotionEventArgs(e);
            GenericMotion?.Invoke(this, args);
            return args.Handled;
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(MotionEvent e) => Event = e;
            public MotionEvent Event { get; }
            public bool Handled { get; set; }
        }

        public class GenericMotionEventArgs : EventArgs
        {
            public GenericMotionEventArgs(MotionEvent e) => Event = e;
            public MotionEvent Event { get; }
            public bool Handled { get; set; }
        }
    }

    /// <summary>
    /// Turns a down...up touch sequence into a fling on its listener, with the velocities in
    /// pixels per second.
    /// </summary>
    public class GestureDetector
    {
        readonly IOnGestureListener listener;
        MotionEvent down;

        public GestureDetector(IOnGestureListener listener) => this.listener = listener;

        public bool OnTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    down = e;
                    return listener.OnDown(e);
                case MotionEventActions.Up when down != null:
                    // The velocity here is the straight-line average from down to up, and a fling
                    // is reported on every up that follows a down, even a tap, whereas Android's
                    // GestureDetector tracks the move events and calls OnFling only above a
                    // minimum fling velocity. Example: down at x 100 at 0 ms and up at x 300 at
                    // 200 ms give 0.2 seconds and a velocity of 1000; equal times count as 1 ms.
                    var seconds = Math.Max(e.EventTime - down.EventTime, 1) / 1000f;
                    var start = down;
                    down = null;
                    return listener.OnFling(start, e, (e.GetX() - start.GetX()) / seconds, (e.GetY() - start.GetY()) / seconds);
                default:
                    return false;
            }
        }

        public interface IOnGestureListener
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
        }

        public class SimpleOnGestureListener : IOnGestureListener
        {
            public virtual bool OnDown(MotionEvent e) => false;
            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
        }
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
    }

    public class Button : TextView
    {
    }

    public class ProgressBar : Android.Views.View
    {
        public int Max { get; set; } = 100;
        public int Progress { get; set; }
        public Android.Graphics.Drawables.Drawable IndeterminateDrawable { get; } = new Android.Graphics.Drawables.Drawable();
        public Android.Graphics.Drawables.Drawable ProgressDrawable { get; } = new Android.Graphics.Drawables.Drawable();
    }
}
