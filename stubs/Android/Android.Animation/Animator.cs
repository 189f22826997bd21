// Stands in for Mono.Android's Android.Animation: Animator, ValueAnimator, ObjectAnimator,
// AnimatorSet, ITimeInterpolator, AnimatorListenerAdapter. Plain: Start jumps to the end value and
// runs the listeners at once.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Runtime;

namespace Android.Animation
{
    [Register ("android/animation/TimeInterpolator", "", "Android.Animation.ITimeInterpolatorInvoker")]
    public interface ITimeInterpolator : IJavaObject
    {
        float GetInterpolation (float input);
    }

    [Register ("android/animation/Animator", DoNotGenerateAcw = true)]
    public abstract class Animator : Java.Lang.Object
    {
        readonly List<IAnimatorListener> listeners = new List<IAnimatorListener> ();

        /// <summary>
        /// Duration, StartDelay and Interpolator are stored but never read, because Start finishes
        /// at once; in Android they decide when and how the value changes.
        /// </summary>
        public virtual long Duration { get; set; } = 300;
        public virtual long StartDelay { get; set; }
        public bool IsRunning { get; private set; }
        public bool IsStarted { get; private set; }
        public ITimeInterpolator Interpolator { get; set; }

        public event EventHandler AnimationStart;
        public event EventHandler AnimationEnd;
        public event EventHandler AnimationCancel;

        public virtual Animator SetDuration (long duration) { Duration = duration; return this; }
        public void SetInterpolator (ITimeInterpolator value) => Interpolator = value;
        public void AddListener (IAnimatorListener listener) { if (listener != null) listeners.Add (listener); }
        public void RemoveListener (IAnimatorListener listener) => listeners.Remove (listener);
        public void RemoveAllListeners () => listeners.Clear ();

        public virtual void Start ()
        {
            IsStarted = IsRunning = true;
            foreach (var l in listeners.ToArray ())
                l.OnAnimationStart (this);
            AnimationStart?.Invoke (this, EventArgs.Empty);
            Run ();
            End ();
        }

        /// <summary>
        /// Calling End on an animator that is not running does nothing here, whereas Android's
        /// ValueAnimator.end first starts it and then jumps to the end value.
        /// </summary>
        public virtual void End ()
        {
            if (!IsRunning)
                return;
            IsStarted = IsRunning = false;
            foreach (var l in listeners.ToArray ())
                l.OnAnimationEnd (this);
            AnimationEnd?.Invoke (this, EventArgs.Empty);
        }

        public virtual void Cancel ()
        {
            if (!IsRunning)
                return;
            foreach (var l in listeners.ToArray ())
                l.OnAnimationCancel (this);
            AnimationCancel?.Invoke (this, EventArgs.Empty);
            End ();
        }

        internal virtual void Run () { }

        [Register ("android/animation/Animator$AnimatorListener", "", "Android.Animation.Animator/IAnimatorListenerInvoker")]
        public interface IAnimatorListener : IJavaObject
        {
            void OnAnimationCancel (Animator animation);
            void OnAnimationEnd (Animator animation);
            void OnAnimationRepeat (Animator animation);
            void OnAnimationStart (Animator animation);
        }
    }

    [Register ("android/animation/AnimatorListenerAdapter", DoNotGenerateAcw = true)]
    public abstract class AnimatorListenerAdapter : Java.Lang.Object, Animator.IAnimatorListener
    {
        public virtual void OnAnimationCancel (Animator animation) { }
        public virtual void OnAnimationEnd (Animator animation) { }
        public virtual void OnAnimationRepeat (Animator animation) { }
        public virtual void OnAnimationStart (Animator animation) { }
    }

    [Register ("android/animation/ValueAnimator", DoNotGenerateAcw = true)]
    public class ValueAnimator : Animator
    {
        float[] floatValues;
        int[] intValues;

        public Java.Lang.Object AnimatedValue { get; private set; }
        public float AnimatedFraction { get; private set; }
        /// <summary>
        /// RepeatCount is never read and OnAnimationRepeat is never called, unlike Android, which
        /// repeats the animation that many times.
        /// </summary>
        public int RepeatCount { get; set; }
        public event EventHandler<AnimatorUpdateEventArgs> Update;

        public static ValueAnimator OfFloat (params float[] values) => new ValueAnimator { floatValues = values };
        public static ValueAnimator OfInt (params int[] values) => new ValueAnimator { intValues = values };
        public void SetFloatValues (params float[] values) => floatValues = values;
        public void SetIntValues (params int[] values) => intValues = values;
        public new ValueAnimator SetDuration (long duration) { Duration = duration; return this; }

        internal override void Run ()
        {
            AnimatedFraction = 1f;
            if (floatValues != null && floatValues.Length > 0)
                AnimatedValue = new Java.Lang.Float (floatValues [floatValues.Length - 1]);
            else if (intValues != null && intValues.Length > 0)
                AnimatedValue = new Java.Lang.Integer (intValues [intValues.Length - 1]);
            Apply ();
            // Update fires only once here; Android raises it on every frame.
            Update?.Invoke (this, new AnimatorUpdateEventArgs (this));
        }

        internal virtual void Apply () { }

        public class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs (ValueAnimator animation) { Animation = animation; }
            public ValueAnimator Animation { get; }
        }
    }

    [Register ("android/animation/ObjectAnimator", DoNotGenerateAcw = true)]
    public sealed class ObjectAnimator : ValueAnimator
    {
        Java.Lang.Object target;
        string propertyName;

        public static ObjectAnimator OfFloat (Java.Lang.Object target, string propertyName, params float[] values)
        {
            var animator = new ObjectAnimator { target = target, propertyName = propertyName };
            animator.SetFloatValues (values);
            return animator;
        }

        public static ObjectAnimator OfInt (Java.Lang.Object target, string propertyName, params int[] values)
        {
            var animator = new ObjectAnimator { target = target, propertyName = propertyName };
            animator.SetIntValues (values);
            return animator;
        }

        public new ObjectAnimator SetDuration (long duration) { Duration = duration; return this; }

        /// <summary>Sets the named property ("alpha", "translationX", …) of the target to the end value.</summary>
        internal override void Apply ()
        {
            if (target == null || string.IsNullOrEmpty (propertyName) || AnimatedValue == null)
                return;
            // The stub sets the .NET property whose name is the property name with its first
            // letter capitalised, and silently skips it if there is none; Android's ObjectAnimator
            // calls the Java setter instead, such as setAlpha.
            var property = target.GetType ().GetProperty (char.ToUpperInvariant (propertyName [0]) + propertyName.Substring (1), BindingFlags.Public | BindingFlags.Instance);
            if (property == null || !property.CanWrite)
                return;
            if (property.PropertyType == typeof (float) && AnimatedValue is Java.Lang.Number f)
                property.SetValue (target, f.FloatValue ());
            else if (property.PropertyType == typeof (int) && AnimatedValue is Java.Lang.Number i)
                property.SetValue (target, i.IntValue ());
        }
    }

    [Register ("android/animation/AnimatorSet", DoNotGenerateAcw = true)]
    public sealed class AnimatorSet : Animator
    {
        readonly List<Animator> animators = new List<Animator> ();

        public void PlayTogether (params Animator[] items) => animators.AddRange (items);
        public void PlaySequentially (params Animator[] items) => animators.AddRange (items);

        internal override void Run ()
        {
            foreach (var animator in animators)
                animator.Start ();
        }
    }
}
