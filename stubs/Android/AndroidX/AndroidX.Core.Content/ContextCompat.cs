// Stands in for AndroidX.Core.Content.ContextCompat (Xamarin.AndroidX.Core): resource and permission
// helpers over a Context. They hand on to the context's resources and permission check.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;

namespace AndroidX.Core.Content
{
    [Register ("androidx/core/content/ContextCompat", DoNotGenerateAcw = true)]
    public class ContextCompat : Java.Lang.Object
    {
        protected ContextCompat ()
        {
        }

        /// <summary>The colour of a colour resource, as an ARGB int.</summary>
        public static int GetColor (Context context, int id)
        {
            if (context == null)
                throw new ArgumentNullException (nameof (context));
            return context.Resources.GetColor (id).ToArgb ();
        }

        public static Drawable GetDrawable (Context context, int id)
        {
            if (context == null)
                throw new ArgumentNullException (nameof (context));
            return context.Resources.GetDrawable (id);
        }

        /// <summary>The context's answer for the permission, as an int (0 granted, -1 denied).</summary>
        public static int CheckSelfPermission (Context context, string permission)
        {
            if (context == null)
                throw new ArgumentNullException (nameof (context));
            if (permission == null)
                throw new Java.Lang.IllegalArgumentException ("permission is null");
            return (int) context.CheckSelfPermission (permission);
        }
    }
}
