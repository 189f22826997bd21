/*
 * Switches a view between read-only and editable from a bound bool, changing Enabled, Clickable
 * and the background together.
 */
using Android.Views;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace Obnevio.Mobile.Droid.Bindings
{
    using View = Android.Views.View;
    class ViewIsReadOnlyBinding : MvxAndroidTargetBinding
    {
        private readonly View _viewTarget;
        public ViewIsReadOnlyBinding(object target) : base(target)
        {
            _viewTarget = (View)target;
        }

        public override Type TargetType
        {
            get { return typeof(bool); }
        }

        protected override void SetValueImpl(object target, object value)
        {
            bool shouldBeReadOnly = (bool)value;
            // The drawables are loaded through the application context of the current top
            // activity, which is resolved again for every value.
            Android.App.Activity topActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            if (shouldBeReadOnly)
            {
                // Read-only turns off both input and clicks and sets the transparent resource as
                // the background.
                _viewTarget.Enabled = false;
                _viewTarget.Clickable = false;
                _viewTarget.Background = topActivity.ApplicationContext.GetDrawable(Resource.Color.transparent);
            }
            else
            {
                // Editable turns input and clicks back on and restores the bg_text_box drawable.
                _viewTarget.Enabled = true;
                _viewTarget.Clickable = true;
                _viewTarget.Background = topActivity.ApplicationContext.GetDrawable(Resource.Drawable.bg_text_box);
            }
        }
    }
}
