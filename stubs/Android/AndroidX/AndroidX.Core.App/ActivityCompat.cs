// Stands in for AndroidX.Core.App.ActivityCompat (Xamarin.AndroidX.Core): activity helpers; here the
// permission request, handed on to the activity (whose host answers at once).
using System;
using Android.App;
using Android.Runtime;

namespace AndroidX.Core.App
{
    [Register ("androidx/core/app/ActivityCompat", DoNotGenerateAcw = true)]
    public class ActivityCompat : AndroidX.Core.Content.ContextCompat
    {
        protected ActivityCompat ()
        {
        }

        public static void RequestPermissions (Activity activity, string[] permissions, int requestCode)
        {
            if (activity == null)
                throw new ArgumentNullException (nameof (activity));
            activity.RequestPermissions (permissions, requestCode);
        }

        public static bool ShouldShowRequestPermissionRationale (Activity activity, string permission)
        {
            return activity.ShouldShowRequestPermissionRationale (permission);
        }
    }
}
