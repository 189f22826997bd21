/*
 * On a Firebase token refresh, stores the new token in a static property and, once IDeviceUtil can
 * be resolved, starts the form notification service.
 */
using Android.App;
using Firebase.Iid;
using Obnevio.Mobile.Core.Util;
using MvvmCross;

namespace Obnevio.Mobile.Droid.View
{
    [Service(Exported = true), IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class ObnevioInstanceIDListenerService : FirebaseInstanceIdService
    {
        public static string Token { get; set; }

        public override void OnTokenRefresh()
        {
            Token = FirebaseInstanceId.Instance.Token;

            // Returns early when the IoC container can't yet supply IDeviceUtil; the token is
            // still stored.
            if (!Mvx.IoCProvider.CanResolve<IDeviceUtil>()) return;
            var deviceUtil = Mvx.IoCProvider.Resolve<IDeviceUtil>();
            deviceUtil.StartFormNotificationService();
        }
    }
}
