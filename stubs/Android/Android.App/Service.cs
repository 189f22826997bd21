// Stands in for Mono.Android's Android.App.Service, StartCommandResult and StartCommandFlags (a
// background component). The host creates it on the first StartService or BindService and calls it in place.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public enum StartCommandResult
    {
        StickyCompatibility = 0,
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3,
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2,
    }

    [Register ("android/app/Service", DoNotGenerateAcw = true)]
    public abstract class Service : ContextWrapper
    {
        protected Service ()
            : base (null)
        {
        }

        protected Service (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        public Application Application => Application.Instance;

        public virtual void OnCreate () { }
        public virtual void OnStart (Intent intent, int startId) { }
        public virtual void OnDestroy () { }
        public virtual void OnLowMemory () { }
        public virtual void OnTaskRemoved (Intent rootIntent) { }

        [return: GeneratedEnum]
        public virtual StartCommandResult OnStartCommand (Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
        {
            OnStart (intent, startId);
            return StartCommandResult.Sticky;
        }

        public abstract IBinder OnBind (Intent intent);

        public virtual bool OnUnbind (Intent intent) => false;

        public void StopSelf () => AndroidHost.StopService (this);
        /// <summary>
        /// startId is ignored, so this always stops the service, while Android stops it only for
        /// the latest start id.
        /// </summary>
        public void StopSelf (int startId) => AndroidHost.StopService (this);
        public bool StopSelfResult (int startId) { AndroidHost.StopService (this); return true; }

        /// <summary>
        /// Does nothing here, while Android posts the notification and runs the service in the
        /// foreground.
        /// </summary>
        public void StartForeground (int id, Notification notification) { }
        public void StopForeground (bool removeNotification) { }
    }
}
