/*
 * Binds a string to a WebView by loading the value as UTF-8 HTML with no base URL.
 */
using System;
using Android.Webkit;
using MvvmCross.Platforms.Android.Binding.Target;

namespace Obnevio.Mobile.Droid.Bindings
{
    public class WebViewContentBinding : MvxAndroidTargetBinding
    {
        public WebViewContentBinding(object target) : base(target)
        {
        }

        /// <summary>
        /// The binding framework converts the source value to this type.
        /// </summary>
        public override Type TargetType => typeof(string);

        protected override void SetValueImpl(object target, object value)
        {
            ((WebView)target).LoadDataWithBaseURL(null, (string)value, "text/html", "utf-8", null);
        }
    }
}
