/*
 * Shows web content in a view that takes no touch input. Both touch callbacks return false, so
 * gestures pass on to parent views.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    public class ReadOnlyWebView : WebView
    {
        public ReadOnlyWebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public ReadOnlyWebView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            return false;
        }

        /// <summary>
        /// Returning false also lets child views keep their own events, because this view never
        /// takes over a gesture.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return false;
        }
    }
}
