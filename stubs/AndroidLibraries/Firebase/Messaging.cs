// Stands in for Firebase Cloud Messaging (Xamarin.Firebase.Messaging): the service that receives
// messages and the message itself. Plain stand-in: no message ever arrives from the cloud.
using System.Collections.Generic;
using Android.App;

namespace Firebase.Messaging
{
    /// <summary>A message from the cloud: its sender and data payload.</summary>
    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage (string from, IDictionary<string, string> data)
        {
            From = from;
            Data = data ?? new Dictionary<string, string> ();
        }

        public string From { get; }

        public IDictionary<string, string> Data { get; }
    }

    /// <summary>A service that receives cloud messages.</summary>
    public abstract class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived (RemoteMessage message)
        {
        }

        public override Android.OS.IBinder OnBind (Android.Content.Intent intent)
        {
            return null;
        }
    }
}
