/*
 * Enables or disables a view from a bound bool. It sets Enabled and Clickable together and
 * switches the background between a transparent resource and bg_text_box.
 */
using AndroidX.Core.Content;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace Obnevio.Mobile.Droid.Bindings
{
    class ViewSelectorButtonBindings : MvxAndroidTargetBinding
    {
        private readonly Android.Views.View _viewTarget;
        public ViewSelectorButtonBindings(object target) : base(target)
        {
            _viewTarget = (Android.Views.View)target;
        }

        public override Type TargetType
        {
            get { return typeof(bool); }
        }

        protected override void SetValueImpl(object target, object value)
        {
            // The cast throws on null or a non-bool value.
            bool shouldBeEnabled = (bool)value;
            Android.App.Activity topActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            if (!shouldBeEnabled)
            {
                // A disabled view takes neither input nor clicks.
                _viewTarget.Enabled = false;
                _viewTarget.Clickable = false;
                // ContextCompat.GetDrawable loads the drawable from the application context
                // without needing an activity.
                _viewTarget.Background = ContextCompat.GetDrawable(Android.App.Application.Context.ApplicationContext, Resource.Color.transparent);
            }
            else
            {
                // Enabling restores input, clicks and the text box background.
                _viewTarget.Enabled = true;
                _viewTarget.Clickable = true;
                _viewTarget.Background = ContextCompat.GetDrawable(Android.App.Application.Context.ApplicationContext, Resource.Drawable.bg_text_box);
            }
        }
    }
}
