/*
 * Receives Firebase Cloud Messaging pushes and turns each one into app work and, when needed, a
 * system notification. OnMessageReceived first asks the form manager to poll if the app is
 * running, then passes the payload's "message" entry to SendNotification. SendNotification hands
 * that string to a view model, which decides whether to ignore it, process it and show it.
 * SendNotificationToSystem posts the notification through a NotificationManager that is fetched
 * lazily. The nested FormNotificationService registers the FCM token with the form manager when
 * started and unsubscribes when destroyed, on threads that share one static lock.
 */
using System;
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Util;
using AndroidX.Core.App;
using Firebase.Iid;
using Firebase.Messaging;
using Obnevio.Mobile.Core.ViewModel;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using AndroidX.Core.Content;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;

namespace Obnevio.Mobile.Droid.View
{
    /// <summary>
    /// Exported with the MESSAGING_EVENT filter so that Firebase delivers incoming messages to
    /// OnMessageReceived.
    /// </summary>
    [Service(Exported = true), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class ObnevioGcmListenerService : FirebaseMessagingService
    {
        // Channel id used on Android O and later both to look up or create the channel and to
        // build each notification; the channel's display name comes from a string resource.
        public const string GENERAL_CHANNEL = "com.obnevio.mobile.droid.general";

        #region Overriden Methods
        public override void OnMessageReceived(RemoteMessage message)
        {
            try
            {
                // Polling only runs when the app has started; if resolving IFormManager throws
                // because the container isn't ready, the catch absorbs it so the notification path
                // below still runs.
                if (ContextManager.IsAppStarted)
                {
                    // Polling to update forms when notification.
                    var manager = Mvx.IoCProvider.Resolve<IFormManager>();
                    manager.Poll();
                }
            }
            catch (Exception)
            {
                //container may not be initialized, no need to do anything here
            }

            // The raw payload string is passed on unchanged: the view models read it, and it is
            // also stored in the tap intent.
            var mText = "";
            message.Data.TryGetValue("message", out mText);

            Log.Debug("MyFcmListenerService", "From:    " + message.From);
            Log.Debug("MyFcmListenerService", "Message: " + mText);

            SendNotification(mText);
        }
        #endregion

        #region Private Methods

        private NotificationManager manager;

        // Fetched from the system on first use and cached in manager for the rest of the service's
        // lifetime.
        private NotificationManager Manager
        {
            get
            {
                if (manager == null)
                {
                    manager = (NotificationManager)GetSystemService(NotificationService);
                }

                return manager;
            }
        }

        // When the app is running, NotificationViewModel can act on the message through
        // ProcessNotificationCommand before deciding whether to show it. Otherwise
        // OffLineNotificationViewModel only decides whether to show it. Any exception from either
        // path is caught here.
        private void SendNotification(string message)
        {
            try
            {
                if (ContextManager.IsAppStarted)
                {
                    var viewModel = new NotificationViewModel();
                    viewModel.Initialize(message);

                    Log.Debug("Notification", $"Received {viewModel.Contract.Topic} message {viewModel.Contract.Message}");
                    // An ignored message returns before the command runs, so it gets neither
                    // processing nor a system notification.
                    if (viewModel.ShouldIgnoreNotification) return;

                    viewModel.ProcessNotificationCommand.Execute(null);

                    if (viewModel.NeedVisualNotification)
                    {
                        SendNotificationToSystem(message, viewModel.Title, viewModel.Text);
                    }
                }
                else //App not open, just trying to send push notification
                {
                    var viewModel = new OffLineNotificationViewModel();
                    viewModel.Initialize(message);

                    Log.Debug("Notification", $"Received {viewModel.Contract.Topic} message {viewModel.Contract.Message}");
                    // With the app not running there is no processing step, so a message that is
                    // ignored or needs no visual notification produces nothing.
                    if (viewModel.ShouldIgnoreNotification || !viewModel.NeedVisualNotification) return;
                    SendNotificationToSystem(message, viewModel.Title, viewModel.Text);
                }
            }
            catch (Exception)
            {
            }
        }

        private void SendNotificationToSystem(string message, string title, string text)
        {
            // NewTask is needed to start an activity from a service context, and ClearTop clears
            // activities above an existing FormNotificationActivity. The full message travels in
            // the "message" extra.
            var intent = new Intent(this, typeof(FormNotificationActivity));
            intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
            intent.PutExtra("message", message);

            //Android 12 requires PendingIntentFlags.Immutable to be passed in
            PendingIntentFlags flags = Build.VERSION.SdkInt >= BuildVersionCodes.S ? PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent : PendingIntentFlags.UpdateCurrent;

            // Every notification uses request code 0 with UpdateCurrent. PendingIntents whose
            // intents differ only in extras match, so each call replaces the extras of earlier
            // ones.
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, flags);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                // The channel is created by the first notification posted on O or later; later
                // calls find it and skip creation.
                if (Manager.GetNotificationChannel(GENERAL_CHANNEL) == null)
                {
                    string name = GetString(Resource.String.notification_general_channel_id);
                    NotificationChannel generalChannel = new NotificationChannel(GENERAL_CHANNEL, name, NotificationImportance.Default);
                    Manager.CreateNotificationChannel(generalChannel);
                }
                // On O and later the builder must be given the channel id, or the notification is
                // not shown.
                Notification.Builder notificationBuilder = new Notification.Builder(ApplicationContext, GENERAL_CHANNEL)
                   .SetSmallIcon(Resource.Drawable.small_icon)
                   .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification))
                   .SetColor(ContextCompat.GetColor(this, Resource.Color.colorPrimary))
                   .SetTicker(title)
                   .SetContentTitle(title)
                   .SetContentText(text)
                   .SetAutoCancel(true)
                   .SetContentIntent(pendingIntent);

                // The id comes from the hash of a fresh Guid, so each notification usually gets
                // its own slot instead of replacing the previous one.
                int notificationId = Guid.NewGuid().GetHashCode();

                Manager.Notify(notificationId, notificationBuilder.Build());
            }
            else
            {
                // Before O there are no channels, so NotificationCompat.Builder is built from the
                // context alone with the same settings.
                NotificationCompat.Builder notificationBuilder = new NotificationCompat.Builder(this)
                   .SetSmallIcon(Resource.Drawable.small_icon)
                   .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification))
                   .SetColor(ContextCompat.GetColor(this, Resource.Color.colorPrimary))
                   .SetTicker(title)
                   .SetContentTitle(title)
                   .SetContentText(text)
                   .SetAutoCancel(true)
                   .SetContentIntent(pendingIntent);

                int notificationId = Guid.NewGuid().GetHashCode();

                Manager.Notify(notificationId, notificationBuilder.Build());
            }
        }

        [Service]
        public class FormNotificationService : IntentService
        {
            private NotificationManager _manager;
            public override IBinder OnBind(Intent intent)
            {
                return null;
            }

            public FormNotificationService() : base("FormNotificationService")
            {

            }


            public override void OnCreate()
            {
                _manager = (NotificationManager)GetSystemService(NotificationService);
                base.OnCreate();
            }

            public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
            {
                Log.Debug("Notification", "Backend service started.");
                // The intent is handled directly rather than through the base OnStartCommand;
                // OnHandleIntent moves the work to its own thread. NotSticky keeps the system from
                // restarting the service after it is killed.
                OnHandleIntent(intent);
                return StartCommandResult.NotSticky;
            }

            /// <summary>
            /// Static, so subscribe and unsubscribe threads from any instance of this service run
            /// one at a time.
            /// </summary>
            static object locker = new object();

            protected override void OnHandleIntent(Intent intent)
            {
                var notificationThread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        lock (locker)
                        {
                            // If reading the token or resolving the manager throws, the catch
                            // below only logs it.
                            var refreshToken = FirebaseInstanceId.Instance.Token;

                            Log.Info("Notification", "FCM Registration Token: " + refreshToken);

                            var formManager = Mvx.IoCProvider.Resolve<IFormManager>();
                            // When SubscribeNotification invokes the callback, StopSelf stops the
                            // service, which leads to OnDestroy and its unsubscribe thread.
                            formManager.SubscribeNotification(refreshToken, (Error err) =>
                            {
                                StopSelf();
                            }, ClientType.Mobile);
                        }
                    }
                    catch (Exception)
                    {
                        Log.Debug("Notification", "Failed to get a registration token");
                    }
                });
                notificationThread.Start();
            }

            public override void OnDestroy()
            {
                base.OnDestroy();

                // The unsubscribe runs on its own thread after base.OnDestroy; the shared lock
                // makes it wait for any subscribe thread still holding it.
                var notificationThread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        lock (locker)
                        {
                            var formManager = Mvx.IoCProvider.Resolve<IFormManager>();
                            formManager.UnsubscribeNotification();
                        }
                    }
                    catch (Exception)
                    {
                        Log.Debug("Notification", "Failed to get a registration token");
                    }
                });
                notificationThread.Start();

                Log.Debug("Notification", "Backend service destroyed.");
            }
        }
        #endregion
    }
}
