/*
 * An activity that logs its own creation and finishes at once in OnCreate.
 * FormNotificationActivity starts it just before finishing itself.
 */
using Android.App;
using Android.OS;
using Android.Util;
using AndroidX.Fragment.App;

namespace Obnevio.Mobile.Droid.View
{
    /// <summary>
    /// Immediately auto-closes
    /// </summary>
    [Activity]
    public class AutoCloseView : FragmentActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Log.Debug("v", "{0} created", this);
            Finish();
        }
    }
}
