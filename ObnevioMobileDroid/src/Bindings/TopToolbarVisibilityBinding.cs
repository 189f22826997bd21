/*
 * Shows or hides a toolbar view with slide animations driven by a bound bool. The first value is
 * applied instantly by setting visibility. Each later change makes the view visible and starts a
 * slide-in or slide-out, and the slide-out's end handler then sets the view to Gone. _first,
 * _currentValue and the two reused Animation objects carry the state between calls.
 */
using Android.Views;
using Android.Views.Animations;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace Obnevio.Mobile.Droid.Bindings
{
    using View = Android.Views.View;
    using Animation = Android.Views.Animations.Animation;
    public class TopToolbarVisibilityBinding : MvxAndroidTargetBinding
    {
        /// <summary>
        /// Both animations are loaded once per binding from the application context and reused for
        /// every change.
        /// </summary>
        private readonly Animation _slideInTop = AnimationUtils.LoadAnimation(Android.App.Application.Context, Resource.Animation.slide_in_top);
        private readonly Animation _slideOutTop = AnimationUtils.LoadAnimation(Android.App.Application.Context, Resource.Animation.slide_out_top);
        /// <summary>
        /// True until the first value arrives, so the initial state is set without animating.
        /// </summary>
        private bool _first = true;
        private bool _currentValue;
        private readonly View _viewTarget;

        public TopToolbarVisibilityBinding(object target) : base(target)
        {
            // Both animations report their end to one handler, which tells them apart by sender.
            _slideInTop.AnimationEnd += OnAnimationEnd;
            _slideOutTop.AnimationEnd += OnAnimationEnd;
            _viewTarget = (View)target;
        }

        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);
            // The handlers are removed whatever isDisposing is.
            _slideInTop.AnimationEnd -= OnAnimationEnd;
            _slideOutTop.AnimationEnd -= OnAnimationEnd;
        }

        public override Type TargetType
        {
            get { return typeof(bool); }
        }

        protected override void SetValueImpl(object target, object value)
        {
            bool shouldBeVisible = (bool)value;
            if (!_first)
            {
                // An unchanged value returns early, so repeated true values don't restart the
                // slide-in.
                if (_currentValue == shouldBeVisible)
                {
                    return;
                }

                // The view is made visible before either animation so that the slide-out can be
                // seen. Hiding happens only when the slide-out ends.
                _viewTarget.Visibility = ViewStates.Visible;

                if (shouldBeVisible)
                {
                    // FillAfter keeps the view at the animation's final frame after it finishes.
                    _slideInTop.FillAfter = true;
                    _viewTarget.StartAnimation(_slideInTop);
                }
                else
                {
                    _slideOutTop.FillAfter = true;
                    _viewTarget.StartAnimation(_slideOutTop);
                }
                _currentValue = shouldBeVisible;
            }
            else
            {
                // For example, a first value of false sets the view to Gone at once, with no
                // slide.
                _viewTarget.Visibility = shouldBeVisible ? ViewStates.Visible : ViewStates.Gone;
                _currentValue = shouldBeVisible;
                _first = false;
            }
        }

        void OnAnimationEnd(object sender, Animation.AnimationEndEventArgs e)
        {
            if (sender == _slideOutTop)
            {
                // because we're still animating the Gone transition
                _viewTarget.Visibility = ViewStates.Gone;
            }
        }
    }
}
