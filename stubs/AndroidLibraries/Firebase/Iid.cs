// Stands in for Firebase Instance ID (Xamarin.Firebase.Iid): the instance id and its token, and the
// service told when the token changes. Plain stand-in: the token is a fixed registration token of
// this install (the host's FIREBASE_TOKEN overrides it), so the app can subscribe a server to push
// messages; the refresh callback is never called, as the token never changes.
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

        /// <summary>The registration token of this install.</summary>
        public string Token => System.Environment.GetEnvironmentVariable ("FIREBASE_TOKEN") ?? "host-registration-token";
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
