// Stands in for Mono.Android's Android.Views.Animations: Animation, AnimationSet, AlphaAnimation,
// TranslateAnimation, ScaleAnimation, RotateAnimation, AnimationUtils, Dimension and the
// interpolators. Plain: an animation started on a view starts and ends at once, raising its events.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Android.Views.Animations
{
    public enum Dimension
    {
        Absolute = 0,
        RelativeToSelf = 1,
        RelativeToParent = 2,
    }

    [Register ("android/view/animation/Interpolator", "", "Android.Views.Animations.IInterpolatorInvoker")]
    public interface IInterpolator : Android.Animation.ITimeInterpolator
    {
    }

    [Register ("android/view/animation/Animation", DoNotGenerateAcw = true)]
    public abstract class Animation : Java.Lang.Object
    {
        public const int Infinite = -1;
        IAnimationListener listener;

        protected Animation ()
        {
        }

        protected Animation (Context context, Android.Util.IAttributeSet attrs)
        {
        }

        protected Animation (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        public long Duration { get; set; }
        public long StartOffset { get; set; }
        public int RepeatCount { get; set; }
        public RepeatMode RepeatMode { get; set; }
        public bool FillAfter { get; set; }
        public bool FillBefore { get; set; } = true;
        public bool FillEnabled { get; set; }
        public IInterpolator Interpolator { get; set; }
        public bool HasStarted { get; private set; }
        public bool HasEnded { get; private set; }

        public event EventHandler<AnimationStartEventArgs> AnimationStart;
        public event EventHandler<AnimationEndEventArgs> AnimationEnd;
        public event EventHandler<AnimationRepeatEventArgs> AnimationRepeat;

        public void SetAnimationListener (IAnimationListener listener) => this.listener = listener;
        public void SetInterpolator (Context context, int resID) { }
        public virtual void Initialize (int width, int height, int parentWidth, int parentHeight) { }
        /// <summary>
        /// Start, StartNow and Cancel do nothing here; in Android, Start schedules the animation
        /// for the next frame, StartNow begins it at once, and Cancel ends a running animation and
        /// calls the listener's OnAnimationEnd.
        /// </summary>
        public void Start () { }
        public void StartNow () { }
        public void Cancel () { }
        public void Reset () { HasStarted = false; HasEnded = false; }

        protected virtual void ApplyTransformation (float interpolatedTime, Transformation t) { }

        /// <summary>
        /// The whole animation happens in one call: one transformation at time 1, then start and
        /// end raised back to back, ignoring Duration, StartOffset and repeats; Android spreads
        /// ApplyTransformation over Duration and calls OnAnimationRepeat.
        /// </summary>
        internal void RunOn (View view)
        {
            ApplyTransformation (1f, new Transformation ());
            HasStarted = true;
            listener?.OnAnimationStart (this);
            AnimationStart?.Invoke (this, new AnimationStartEventArgs (this));
            HasEnded = true;
            listener?.OnAnimationEnd (this);
            AnimationEnd?.Invoke (this, new AnimationEndEventArgs (this));
        }

        [Register ("android/view/animation/Animation$AnimationListener", "", "Android.Views.Animations.Animation/IAnimationListenerInvoker")]
        public interface IAnimationListener : IJavaObject
        {
            void OnAnimationEnd (Animation animation);
            void OnAnimationRepeat (Animation animation);
            void OnAnimationStart (Animation animation);
        }

        public class AnimationStartEventArgs : EventArgs
        {
            public AnimationStartEventArgs (Animation animation) { Animation = animation; }
            public Animation Animation { get; }
        }

        public class AnimationEndEventArgs : EventArgs
        {
            public AnimationEndEventArgs (Animation animation) { Animation = animation; }
            public Animation Animation { get; }
        }

        public class AnimationRepeatEventArgs : EventArgs
        {
            public AnimationRepeatEventArgs (Animation animation) { Animation = animation; }
            public Animation Animation { get; }
        }
    }

    [Register ("android/view/animation/Transformation", DoNotGenerateAcw = true)]
    public class Transformation : Java.Lang.Object
    {
        public float Alpha { get; set; } = 1f;
        public Android.Graphics.Matrix Matrix { get; } = new Android.Graphics.Matrix ();
        public void Clear () { Alpha = 1f; Matrix.Reset (); }
    }

    public enum RepeatMode
    {
        Restart = 1,
        Reverse = 2,
    }

    [Register ("android/view/animation/AnimationSet", DoNotGenerateAcw = true)]
    public class AnimationSet : Animation
    {
        readonly List<Animation> animations = new List<Animation> ();

        public AnimationSet (bool shareInterpolator)
        {
        }

        public IList<Animation> Animations => animations;
        public void AddAnimation (Animation a) => animations.Add (a);
    }

    [Register ("android/view/animation/AlphaAnimation", DoNotGenerateAcw = true)]
    public class AlphaAnimation : Animation
    {
        public AlphaAnimation (float fromAlpha, float toAlpha) { FromAlpha = fromAlpha; ToAlpha = toAlpha; }
        public float FromAlpha { get; }
        public float ToAlpha { get; }
    }

    [Register ("android/view/animation/TranslateAnimation", DoNotGenerateAcw = true)]
    public class TranslateAnimation : Animation
    {
        /// <summary>
        /// These constructors discard their arguments, so no delta, scale, angle or pivot is kept,
        /// and no subclass here overrides ApplyTransformation; in Android these animations apply
        /// them to the view.
        /// </summary>
        public TranslateAnimation (float fromXDelta, float toXDelta, float fromYDelta, float toYDelta) { }
        public TranslateAnimation (Dimension fromXType, float fromXValue, Dimension toXType, float toXValue, Dimension fromYType, float fromYValue, Dimension toYType, float toYValue) { }
    }

    [Register ("android/view/animation/ScaleAnimation", DoNotGenerateAcw = true)]
    public class ScaleAnimation : Animation
    {
        public ScaleAnimation (float fromX, float toX, float fromY, float toY) { }
        public ScaleAnimation (float fromX, float toX, float fromY, float toY, float pivotX, float pivotY) { }
        public ScaleAnimation (float fromX, float toX, float fromY, float toY, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
    }

    [Register ("android/view/animation/RotateAnimation", DoNotGenerateAcw = true)]
    public class RotateAnimation : Animation
    {
        public RotateAnimation (float fromDegrees, float toDegrees) { }
        public RotateAnimation (float fromDegrees, float toDegrees, float pivotX, float pivotY) { }
        public RotateAnimation (float fromDegrees, float toDegrees, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
    }

    /// <summary>A plain animation: what AnimationUtils hands back for an animation resource.</summary>
    internal sealed class PlainAnimation : Animation
    {
    }

    [Register ("android/view/animation/AnimationUtils", DoNotGenerateAcw = true)]
    public class AnimationUtils : Java.Lang.Object
    {
        /// <summary>
        /// Any id gives a new empty animation, and LoadInterpolator gives a LinearInterpolator for
        /// any id; Android inflates the resource and throws Resources.NotFoundException for an
        /// unknown id.
        /// </summary>
        public static Animation LoadAnimation (Context context, int id) => new PlainAnimation ();
        public static IInterpolator LoadInterpolator (Context context, int id) => new LinearInterpolator ();
        public static long CurrentAnimationTimeMillis () => Android.OS.SystemClock.UptimeMillis ();
    }

    [Register ("android/view/animation/LinearInterpolator", DoNotGenerateAcw = true)]
    public class LinearInterpolator : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation (float input) => input;
    }

    [Register ("android/view/animation/AccelerateDecelerateInterpolator", DoNotGenerateAcw = true)]
    public class AccelerateDecelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation (float input) => (float) (Math.Cos ((input + 1) * Math.PI) / 2.0) + 0.5f;
    }

    [Register ("android/view/animation/DecelerateInterpolator", DoNotGenerateAcw = true)]
    public class DecelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        public DecelerateInterpolator () { }
        public DecelerateInterpolator (float factor) { }
        public float GetInterpolation (float input) => 1f - (1f - input) * (1f - input);
    }

    [Register ("android/view/animation/AccelerateInterpolator", DoNotGenerateAcw = true)]
    public class AccelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        public AccelerateInterpolator () { }
        public AccelerateInterpolator (float factor) { }
        public float GetInterpolation (float input) => input * input;
    }

    [Register ("android/view/animation/OvershootInterpolator", DoNotGenerateAcw = true)]
    public class OvershootInterpolator : Java.Lang.Object, IInterpolator
    {
        public OvershootInterpolator () { }
        public OvershootInterpolator (float tension) { }
        /// <summary>
        /// Returns the input unchanged and ignores tension; Android's overshoot curve goes past 1
        /// before settling back.
        /// </summary>
        public float GetInterpolation (float input) => input;
    }
}
