// Stands in for AndroidX.AppCompat.View.ContextThemeWrapper (Xamarin.AndroidX.AppCompat): a context
// wrapping another with a theme of its own. Everything else is the wrapped context's.
using System;
using Android.Content;
using Android.Runtime;

namespace AndroidX.AppCompat.View
{
    [Register ("androidx/appcompat/view/ContextThemeWrapper", DoNotGenerateAcw = true)]
    public class ContextThemeWrapper : ContextWrapper
    {
        int themeResource;

        public ContextThemeWrapper ()
            : base (null)
        {
        }

        public ContextThemeWrapper (Context @base, int themeResId)
            : base (@base)
        {
            themeResource = themeResId;
        }

        protected ContextThemeWrapper (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        public int ThemeResId => themeResource;

        public override void SetTheme (int resid) => themeResource = resid;
    }
}
