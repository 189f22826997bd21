// Stands in for AndroidX.Core.App.NotificationCompat (Xamarin.AndroidX.Core): the notification
// builder that works on every Android version. It hands on to Android.App.Notification.Builder.
using System;
using Android.App;
using Android.Content;
using Android.Runtime;

namespace AndroidX.Core.App
{
    [Register ("androidx/core/app/NotificationCompat", DoNotGenerateAcw = true)]
    public class NotificationCompat : Java.Lang.Object
    {
        public const int PriorityDefault = 0;
        public const int PriorityLow = -1;
        public const int PriorityHigh = 1;

        [Register ("androidx/core/app/NotificationCompat$Builder", DoNotGenerateAcw = true)]
        public class Builder : Java.Lang.Object
        {
            /// <summary>
            /// Every call goes straight to a platform Notification.Builder, so none of the real
            /// NotificationCompat's per-version handling happens here. For example, a channel id is
            /// used as given even on platforms without channels.
            /// </summary>
            readonly Notification.Builder builder;

            public Builder (Context context)
            {
                builder = new Notification.Builder (context ?? throw new ArgumentNullException (nameof (context)));
            }

            public Builder (Context context, string channelId)
            {
                builder = new Notification.Builder (context ?? throw new ArgumentNullException (nameof (context)), channelId);
            }

            public Builder SetSmallIcon (int icon) { builder.SetSmallIcon (icon); return this; }

            public Builder SetContentTitle (string title) { builder.SetContentTitle (title); return this; }

            public Builder SetContentText (string text) { builder.SetContentText (text); return this; }

            public Builder SetTicker (string tickerText) { builder.SetTicker (tickerText); return this; }

            public Builder SetSound (Android.Net.Uri sound) { builder.SetSound (sound); return this; }

            public Builder SetColor (int argb) { builder.SetColor (argb); return this; }

            public Builder SetAutoCancel (bool autoCancel) { builder.SetAutoCancel (autoCancel); return this; }

            public Builder SetOngoing (bool ongoing) { builder.SetOngoing (ongoing); return this; }

            public Builder SetContentIntent (PendingIntent intent) { builder.SetContentIntent (intent); return this; }

            public Builder SetPriority (int priority) { builder.SetPriority (priority); return this; }

            public Builder SetChannelId (string channelId) { builder.SetChannelId (channelId); return this; }

            public Notification Build () => builder.Build ();
        }
    }
}
