// Stands in for AndroidX.Core.Content.PermissionChecker (Xamarin.AndroidX.Core): the permission check
// that also takes app-ops into account. There are no app-ops here, so it gives the context's own
// answer.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;

namespace AndroidX.Core.Content
{
    [Register ("androidx/core/content/PermissionChecker", DoNotGenerateAcw = true)]
    public sealed class PermissionChecker : Java.Lang.Object
    {
        public const int PermissionGranted = 0;
        public const int PermissionDenied = -1;
        public const int PermissionDeniedAppOp = -2;

        PermissionChecker ()
        {
        }

        public static int CheckSelfPermission (Context context, string permission)
        {
            if (context == null)
                throw new ArgumentNullException (nameof (context));
            return context.CheckSelfPermission (permission) == Permission.Granted ? PermissionGranted : PermissionDenied;
        }
    }
}
