// Stands in for Firebase Instance ID (Xamarin.Firebase.Iid): the instance id and its token, and the
// service told when the token changes. Plain stand-in: no token can be obtained here, so Token is
// null and the refresh callback is never called by the stand-in.
using Android.App;

namespace Firebase.Iid
{
    public sealed class FirebaseInstanceId : Java.Lang.Object
    {
        private static readonly FirebaseInstanceId s_instance = new FirebaseInstanceId ();

        private FirebaseInstanceId ()
        {
        }

        public static FirebaseInstanceId Instance => s_instance;

        /// <summary>The registration token: null, since cloud messaging is not available.</summary>
        public string Token => null;
    }

    /// <summary>A service told when the instance id token changes.</summary>
    public abstract class FirebaseInstanceIdService : Service
    {
        public virtual void OnTokenRefresh ()
        {
        }

        public override Android.OS.IBinder OnBind (Android.Content.Intent intent)
        {
            return null;
        }
    }
}
