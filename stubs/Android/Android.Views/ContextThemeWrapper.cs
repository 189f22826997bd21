// Stands in for Mono.Android's Android.Views.ContextThemeWrapper (a context with its own theme).
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
    [Register ("android/view/ContextThemeWrapper", DoNotGenerateAcw = true)]
    public class ContextThemeWrapper : ContextWrapper
    {
        int themeResId;

        public ContextThemeWrapper ()
            : base (null)
        {
        }

        public ContextThemeWrapper (Context @base, int themeResId)
            : base (@base)
        {
            this.themeResId = themeResId;
        }

        protected ContextThemeWrapper (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        public int ThemeResId => themeResId;

        /// <summary>
        /// Only stores the id; Android also rebuilds the wrapper's Theme from it.
        /// </summary>
        public override void SetTheme (int resid) => themeResId = resid;
    }
}
