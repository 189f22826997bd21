// Stands in for Firebase Instance ID (Xamarin.Firebase.Iid): the instance id and its token, and the
// service told when the token changes. Plain stand-in: cloud messaging is not available here, so
// asking for the token fails with IllegalStateException (as when Firebase cannot give one), and the
// refresh callback is never called.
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

        /// <summary>The registration token: none can be obtained, since cloud messaging is not available.</summary>
        public string Token => throw new Java.Lang.IllegalStateException ("Firebase Cloud Messaging is not available: no registration token.");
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
