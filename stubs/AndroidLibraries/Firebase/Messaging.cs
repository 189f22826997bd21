// Stands in for Firebase Cloud Messaging (Xamarin.Firebase.Messaging): the service that receives
// messages and the message itself. Plain stand-in: no message arrives from a cloud; the host hands
// one to the app with FirebaseMessaging.Deliver, which reaches the app's messaging service (the
// service whose intent filter takes com.google.firebase.MESSAGING_EVENT) as a delivery would.
using System;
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

    /// <summary>A service that receives cloud messages (started with the MESSAGING_EVENT intent of each).</summary>
    public abstract class FirebaseMessagingService : Service
    {
        const string FromExtra = "google.from";

        public virtual void OnMessageReceived (RemoteMessage message)
        {
        }

        public override StartCommandResult OnStartCommand (Android.Content.Intent intent, [Android.Runtime.GeneratedEnum] StartCommandFlags flags, int startId)
        {
            if (intent?.Action == FirebaseMessaging.MessagingEvent) {
                var data = new Dictionary<string, string> ();
                var extras = intent.Extras;
                if (extras != null)
                    foreach (var key in extras.KeySet ())
                        if (key != FromExtra)
                            data [key] = extras.GetString (key);
                OnMessageReceived (new RemoteMessage (extras?.GetString (FromExtra), data));
            }
            return StartCommandResult.NotSticky;
        }

        /// <summary>The intent that brings the message to the service.</summary>
        internal static Android.Content.Intent IntentOf (Type service, RemoteMessage message)
        {
            var intent = new Android.Content.Intent (Application.Context, service);
            intent.SetAction (FirebaseMessaging.MessagingEvent);
            intent.PutExtra (FromExtra, message.From);
            foreach (var pair in message.Data)
                intent.PutExtra (pair.Key, pair.Value);
            return intent;
        }

        public override Android.OS.IBinder OnBind (Android.Content.Intent intent)
        {
            return null;
        }
    }

    /// <summary>Cloud messaging as the host drives it.</summary>
    public static class FirebaseMessaging
    {
        public const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";

        /// <summary>
        /// Hands the message to the app's messaging service, started as the system starts it with
        /// the MESSAGING_EVENT intent, on the calling thread; false when the app declares none.
        /// </summary>
        public static bool Deliver (RemoteMessage message)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies ()) {
                if (assembly.IsDynamic)
                    continue;
                Type[] types;
                try {
                    types = assembly.GetTypes ();
                } catch (System.Reflection.ReflectionTypeLoadException e) {
                    types = Array.FindAll (e.Types, t => t != null);
                }
                foreach (var type in types) {
                    if (type.IsAbstract || !typeof (FirebaseMessagingService).IsAssignableFrom (type))
                        continue;
                    foreach (IntentFilterAttribute filter in Attribute.GetCustomAttributes (type, typeof (IntentFilterAttribute), false)) {
                        if (filter.Actions != null && Array.IndexOf (filter.Actions, MessagingEvent) >= 0) {
                            Application.Context.StartService (FirebaseMessagingService.IntentOf (type, message));
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
