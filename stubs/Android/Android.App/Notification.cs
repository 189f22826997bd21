// Stands in for Mono.Android's Android.App notifications: Notification and its Builder,
// NotificationManager (with the status bar's StatusBarNotification), NotificationChannel,
// NotificationImportance, PendingIntent and
// PendingIntentFlags. Plain: posted notifications are kept in memory by id; a pending intent sent
// by the code starts its activity, service or broadcast.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    [Register ("android/app/Notification", DoNotGenerateAcw = true)]
    public class Notification : Java.Lang.Object, IParcelable
    {
        public string ChannelId { get; internal set; }
        public int Icon { get; internal set; }
        public Java.Lang.ICharSequence TickerText { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public PendingIntent ContentIntent { get; set; }
        public NotificationFlags Flags { get; set; }
        public Android.Net.Uri Sound { get; set; }
        public Color Color { get; internal set; }
        public long When { get; set; } = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ();
        public Bundle Extras { get; } = new Bundle ();

        [Register ("android/app/Notification$Builder", DoNotGenerateAcw = true)]
        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification ();

            public Builder (Context context) { }
            public Builder (Context context, string channelId) { notification.ChannelId = channelId; }

            public Builder SetSmallIcon (int icon) { notification.Icon = icon; return this; }
            /// <summary>
            /// The bitmap is ignored.
            /// </summary>
            public Builder SetLargeIcon (Bitmap b) => this;
            public Builder SetContentTitle (string title) { notification.Title = title; return this; }
            public Builder SetContentTitle (Java.Lang.ICharSequence title) => SetContentTitle (title?.ToString ());
            public Builder SetContentText (string text) { notification.Text = text; return this; }
            public Builder SetContentText (Java.Lang.ICharSequence text) => SetContentText (text?.ToString ());
            public Builder SetTicker (string tickerText) { notification.TickerText = tickerText == null ? null : new Java.Lang.String (tickerText); return this; }
            public Builder SetTicker (Java.Lang.ICharSequence tickerText) { notification.TickerText = tickerText; return this; }
            public Builder SetSound (Android.Net.Uri sound) { notification.Sound = sound; return this; }
            public Builder SetColor (int argb) { notification.Color = new Color (argb); return this; }
            public Builder SetAutoCancel (bool autoCancel) { notification.Flags = autoCancel ? notification.Flags | NotificationFlags.AutoCancel : notification.Flags & ~NotificationFlags.AutoCancel; return this; }
            public Builder SetOngoing (bool ongoing) { notification.Flags = ongoing ? notification.Flags | NotificationFlags.OngoingEvent : notification.Flags & ~NotificationFlags.OngoingEvent; return this; }
            public Builder SetContentIntent (PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Builder SetWhen (long when) { notification.When = when; return this; }
            /// <summary>
            /// Priority, progress and style are ignored.
            /// </summary>
            public Builder SetPriority (int pri) => this;
            public Builder SetProgress (int max, int progress, bool indeterminate) => this;
            public Builder SetStyle (Java.Lang.Object style) => this;
            public Builder SetChannelId (string channelId) { notification.ChannelId = channelId; return this; }
            /// <summary>
            /// Returns the same object on every call, so setters called after Build change
            /// notifications already built, while Android builds a new one each time.
            /// </summary>
            public Notification Build () => notification;
        }
    }

    [Flags]
    public enum NotificationFlags
    {
        ShowLights = 1,
        OngoingEvent = 2,
        Insistent = 4,
        OnlyAlertOnce = 8,
        AutoCancel = 16,
        NoClear = 32,
        ForegroundService = 64,
    }

    public enum NotificationImportance
    {
        Unspecified = -1000,
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5,
    }

    [Register ("android/app/NotificationChannel", DoNotGenerateAcw = true)]
    public sealed class NotificationChannel : Java.Lang.Object, IParcelable
    {
        public NotificationChannel (string id, Java.Lang.ICharSequence name, [GeneratedEnum] NotificationImportance importance)
        {
            Id = id;
            NameFormatted = name;
            Importance = importance;
        }

        public NotificationChannel (string id, string name, [GeneratedEnum] NotificationImportance importance)
            : this (id, name == null ? null : new Java.Lang.String (name), importance)
        {
        }

        public string Id { get; }
        public Java.Lang.ICharSequence NameFormatted { get; set; }
        public string Name => NameFormatted?.ToString ();
        public NotificationImportance Importance { get; set; }
        public string Description { get; set; }
        public bool ShouldVibrate { get; private set; }
        public void EnableVibration (bool vibration) => ShouldVibrate = vibration;
        /// <summary>
        /// Lights and badge settings are not kept.
        /// </summary>
        public void EnableLights (bool lights) { }
        public void SetShowBadge (bool showBadge) { }
    }

    [Register ("android/app/NotificationManager", DoNotGenerateAcw = true)]
    public class NotificationManager : Java.Lang.Object
    {
        readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel> ();
        readonly Dictionary<(string, int), Notification> posted = new Dictionary<(string, int), Notification> ();

        internal NotificationManager ()
        {
        }

        /// <summary>The notifications now posted (for a look from outside the app's code).</summary>
        internal IReadOnlyCollection<Notification> Posted {
            get { lock (posted) return new List<Notification> (posted.Values); }
        }

        /// <summary>The notifications posted and not cancelled (the status bar's).</summary>
        public Android.Service.Notification.StatusBarNotification[] GetActiveNotifications ()
        {
            lock (posted) {
                var active = new List<Android.Service.Notification.StatusBarNotification> ();
                foreach (var pair in posted)
                    active.Add (new Android.Service.Notification.StatusBarNotification (pair.Key.Item1, pair.Key.Item2, pair.Value));
                return active.ToArray ();
            }
        }

        /// <summary>
        /// Always true, while Android reports whether the user allows the app's notifications.
        /// </summary>
        public bool AreNotificationsEnabled () => true;
        public void CreateNotificationChannel (NotificationChannel channel) { lock (channels) channels [channel.Id] = channel; }
        public void DeleteNotificationChannel (string channelId) { lock (channels) channels.Remove (channelId); }
        public NotificationChannel GetNotificationChannel (string channelId) { lock (channels) return channels.TryGetValue (channelId, out var c) ? c : null; }
        public IList<NotificationChannel> NotificationChannels { get { lock (channels) return new List<NotificationChannel> (channels.Values); } }

        public void Notify (int id, Notification notification) => Notify (null, id, notification);
        public void Notify (string tag, int id, Notification notification) { lock (posted) posted [(tag, id)] = notification; }
        public void Cancel (int id) => Cancel (null, id);
        public void Cancel (string tag, int id) { lock (posted) posted.Remove ((tag, id)); }
        public void CancelAll () { lock (posted) posted.Clear (); }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 1073741824,
        NoCreate = 536870912,
        CancelCurrent = 268435456,
        UpdateCurrent = 134217728,
        Immutable = 67108864,
        Mutable = 33554432,
    }

    [Register ("android/app/PendingIntent", DoNotGenerateAcw = true)]
    public sealed class PendingIntent : Java.Lang.Object, IParcelable
    {
        enum Kind { Activity, Service, Broadcast }

        readonly Context context;
        readonly Intent intent;
        readonly Kind kind;

        PendingIntent (Context context, Intent intent, Kind kind, int requestCode)
        {
            this.context = context;
            this.intent = intent;
            this.kind = kind;
            RequestCode = requestCode;
        }

        public int RequestCode { get; }
        public string CreatorPackage => context?.PackageName;

        /// <summary>
        /// The flags are ignored, so a new object is made on each call and NoCreate never gives
        /// null, while Android hands back an existing matching pending intent, or null for
        /// NoCreate.
        /// </summary>
        public static PendingIntent GetActivity (Context context, int requestCode, Intent intent, [GeneratedEnum] PendingIntentFlags flags) => new PendingIntent (context, intent, Kind.Activity, requestCode);
        public static PendingIntent GetActivity (Context context, int requestCode, Intent intent, [GeneratedEnum] PendingIntentFlags flags, Bundle options) => GetActivity (context, requestCode, intent, flags);
        public static PendingIntent GetService (Context context, int requestCode, Intent intent, [GeneratedEnum] PendingIntentFlags flags) => new PendingIntent (context, intent, Kind.Service, requestCode);
        public static PendingIntent GetBroadcast (Context context, int requestCode, Intent intent, [GeneratedEnum] PendingIntentFlags flags) => new PendingIntent (context, intent, Kind.Broadcast, requestCode);

        /// <summary>Does what the intent was made for.</summary>
        public void Send ()
        {
            switch (kind) {
            case Kind.Activity: context.StartActivity (intent); break;
            case Kind.Service: context.StartService (intent); break;
            default: context.SendBroadcast (intent); break;
            }
        }

        /// <summary>
        /// Does nothing, so Send still works afterwards, while Android cancels it and later sends
        /// throw CanceledException.
        /// </summary>
        public void Cancel () { }
    }
}

namespace Android.Service.Notification
{
    /// <summary>A notification in the status bar: its tag, id and the notification (opening it sends its content intent).</summary>
    [Register ("android/service/notification/StatusBarNotification", DoNotGenerateAcw = true)]
    public class StatusBarNotification : Java.Lang.Object
    {
        internal StatusBarNotification (string tag, int id, Android.App.Notification notification)
        {
            Tag = tag;
            Id = id;
            Notification = notification;
        }

        public string Tag { get; }
        public int Id { get; }
        public Android.App.Notification Notification { get; }
    }
}
