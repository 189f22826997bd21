// Stands in for Mono.Android's Android.Views.ViewPropertyAnimator (animates view properties). Plain:
// Start sets the end values at once and runs the end action.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Views
{
    [Register ("android/view/ViewPropertyAnimator", DoNotGenerateAcw = true)]
    public class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View view;
        readonly List<Action> changes = new List<Action> ();
        Action startAction;
        Action endAction;
        Android.Animation.Animator.IAnimatorListener listener;

        internal ViewPropertyAnimator (View view)
        {
            this.view = view;
        }

        public long Duration { get; private set; } = 300;
        public long StartDelay { get; private set; }

        public ViewPropertyAnimator SetDuration (long duration) { Duration = duration; return this; }
        public ViewPropertyAnimator SetStartDelay (long startDelay) { StartDelay = startDelay; return this; }
        /// <summary>
        /// The interpolator is ignored here, unlike Android, which eases values by it.
        /// </summary>
        public ViewPropertyAnimator SetInterpolator (Android.Animation.ITimeInterpolator interpolator) => this;
        public ViewPropertyAnimator SetListener (Android.Animation.Animator.IAnimatorListener listener) { this.listener = listener; return this; }
        public ViewPropertyAnimator WithStartAction (Action runnable) { startAction = runnable; return this; }
        public ViewPropertyAnimator WithEndAction (Action runnable) { endAction = runnable; return this; }
        public ViewPropertyAnimator WithEndAction (Java.Lang.IRunnable runnable) { endAction = () => runnable?.Run (); return this; }
        public ViewPropertyAnimator WithLayer () => this;

        ViewPropertyAnimator Change (Action change) { changes.Add (change); return this; }

        public ViewPropertyAnimator Alpha (float value) => Change (() => view.Alpha = value);
        public ViewPropertyAnimator AlphaBy (float value) => Change (() => view.Alpha += value);
        public ViewPropertyAnimator TranslationX (float value) => Change (() => view.TranslationX = value);
        public ViewPropertyAnimator TranslationY (float value) => Change (() => view.TranslationY = value);
        public ViewPropertyAnimator TranslationXBy (float value) => Change (() => view.TranslationX += value);
        public ViewPropertyAnimator TranslationYBy (float value) => Change (() => view.TranslationY += value);
        public ViewPropertyAnimator X (float value) => Change (() => view.X = value);
        public ViewPropertyAnimator Y (float value) => Change (() => view.Y = value);
        public ViewPropertyAnimator ScaleX (float value) => Change (() => view.ScaleX = value);
        public ViewPropertyAnimator ScaleY (float value) => Change (() => view.ScaleY = value);
        public ViewPropertyAnimator Rotation (float value) => Change (() => view.Rotation = value);
        public ViewPropertyAnimator RotationBy (float value) => Change (() => view.Rotation += value);

        /// <summary>
        /// On Android the animation starts by itself on the next frame; here nothing changes until
        /// Start, which never reads Duration or StartDelay, and the listener hears only
        /// OnAnimationEnd with a null animator, never OnAnimationStart.
        /// </summary>
        public void Start ()
        {
            startAction?.Invoke ();
            foreach (var change in changes)
                change ();
            changes.Clear ();
            endAction?.Invoke ();
            listener?.OnAnimationEnd (null);
        }

        public void Cancel () => changes.Clear ();
    }
}
