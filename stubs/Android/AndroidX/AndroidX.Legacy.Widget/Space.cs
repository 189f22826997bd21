// Stands in for AndroidX.Legacy.Widget (Xamarin.AndroidX.Legacy.Support.Core.UI): the namespace the
// code imports, here with its Space view (an empty view that only takes up room); nothing of it is
// used.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace AndroidX.Legacy.Widget
{
    [Register ("androidx/legacy/widget/Space", DoNotGenerateAcw = true)]
    public class Space : Android.Views.View
    {
        public Space (Context context) : base (context)
        {
        }

        public Space (Context context, IAttributeSet attrs) : base (context, attrs)
        {
        }

        protected Space (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
        }
    }
}
