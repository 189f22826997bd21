// Stands in for Mono.Android's Android.Widget.Scroller and OverScroller (scroll position over time).
// Plain: a scroll or fling reaches its end at the first ComputeScrollOffset.
using System;
using Android.Content;
using Android.Runtime;
using Android.Views.Animations;

namespace Android.Widget
{
    [Register ("android/widget/Scroller", DoNotGenerateAcw = true)]
    public class Scroller : Java.Lang.Object
    {
        public Scroller (Context context) { }
        public Scroller (Context context, IInterpolator interpolator) { }
        public Scroller (Context context, IInterpolator interpolator, bool flywheel) { }
        protected Scroller (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public int StartX { get; private set; }
        public int StartY { get; private set; }
        public int CurrX { get; private set; }
        public int CurrY { get; private set; }
        public int FinalX { get; set; }
        public int FinalY { get; set; }
        public int Duration { get; private set; }
        public bool IsFinished { get; private set; } = true;
        /// <summary>
        /// Always zero here; Android reports the current speed of a running fling.
        /// </summary>
        public float CurrVelocity => 0f;

        public void StartScroll (int startX, int startY, int dx, int dy) => StartScroll (startX, startY, dx, dy, 250);

        public void StartScroll (int startX, int startY, int dx, int dy, int duration)
        {
            StartX = CurrX = startX;
            StartY = CurrY = startY;
            FinalX = startX + dx;
            FinalY = startY + dy;
            Duration = duration;
            IsFinished = false;
        }

        public void Fling (int startX, int startY, int velocityX, int velocityY, int minX, int maxX, int minY, int maxY)
        {
            StartX = CurrX = startX;
            StartY = CurrY = startY;
            // Android works out a fling's end from deceleration physics; here it is the start plus
            // a quarter of the velocity, clamped to the bounds, and Duration is left unchanged.
            FinalX = Math.Max (minX, Math.Min (maxX, startX + velocityX / 4));
            FinalY = Math.Max (minY, Math.Min (maxY, startY + velocityY / 4));
            IsFinished = false;
        }

        public bool ComputeScrollOffset ()
        {
            if (IsFinished)
                return false;
            CurrX = FinalX;
            CurrY = FinalY;
            IsFinished = true;
            return true;
        }

        public void ForceFinished (bool finished) => IsFinished = finished;

        public void AbortAnimation ()
        {
            CurrX = FinalX;
            CurrY = FinalY;
            IsFinished = true;
        }
    }

    [Register ("android/widget/OverScroller", DoNotGenerateAcw = true)]
    public class OverScroller : Scroller
    {
        public OverScroller (Context context) : base (context) { }
        public OverScroller (Context context, IInterpolator interpolator) : base (context, interpolator) { }
    }
}
