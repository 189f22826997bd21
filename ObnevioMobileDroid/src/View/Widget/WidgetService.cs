/*
 * Builds the home-screen widget's RemoteViews and hands them to AppWidgetManager. BuildUpdate
 * attaches one click intent to each button; each intent opens WidgetActionReceiver with its own
 * action extra. WidgetProvider calls BuildUpdate on each widget update broadcast, and
 * WidgetService calls it whenever the service is started. The constants here are the action extras
 * that WidgetActionReceiver switches on.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.ViewModel;
using Java.Lang;
using AndroidX.Core.View;
using Android.Appwidget;
using MvvmCross.Platforms.Android.Views;
using AndroidUri = Android.Net.Uri;
using Android.Content.PM;

namespace Obnevio.Mobile.Droid.View.Widget
{
    /// <summary>
    /// The provider draws the widget and sets its click intents itself, as the service would: from
    /// Android 8 on, an app in the background may not start a service.
    /// </summary>
    [IntentFilter(new[] { "android.appwidget.action.APPWIDGET_UPDATE" })]
    [MetaData("android.appwidget.provider", Resource = "@xml/widget")]
    [BroadcastReceiver(Label = "Obnevio Mobile",Exported=true)]
    public class WidgetProvider : AppWidgetProvider
    {
        public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
            // The update goes to every widget instance of this provider's component, whichever ids
            // were passed in.
            appWidgetManager.UpdateAppWidget(new ComponentName(context, Class.FromType(typeof(WidgetProvider)).Name), WidgetService.BuildUpdate(context));
        }
    }

    [Android.App.Service]
    public class WidgetService : Service
    {
        public const string NewCameraAction = "com.obnevio.mobile.droid.NEW_CAMERA";
        public const string NewPhotoAction = "com.obnevio.mobile.droid.NEW_PHOTO";
        public const string NewEdocAction = "com.obnevio.mobile.droid.NEW_EDOC";
        public const string ExtraAction = "android.intent.extra.WIDGET_ACTION";

        /// <summary>
        /// Returning null means no client can bind to this service.
        /// </summary>
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        [Obsolete("This method has been deprecated in API level 24, use above method instead, remove once min API level is higher than 24.")]
        public override void OnStart(Intent intent, int startId)
        {
            var views = BuildUpdate(this);
            var componentName = new ComponentName(this, Class.FromType(typeof(WidgetProvider)).Name);
            AppWidgetManager.GetInstance(this).UpdateAppWidget(componentName, views);
        }

        [return: GeneratedEnum]
        public override StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
        {
            var views = BuildUpdate(this);
            var componentName = new ComponentName(this, Class.FromType(typeof(WidgetProvider)).Name);
            AppWidgetManager.GetInstance(this).UpdateAppWidget(componentName, views);
            // The base result decides the restart behaviour if the system stops the service.
            return base.OnStartCommand(intent, flags, startId);
        }

        internal static RemoteViews BuildUpdate(Context context)
        {
            var updateViews = new RemoteViews(context.PackageName, Resource.Layout.widget_small);

            // On devices without the camera feature the camera button is hidden, and no click
            // intent is set for it.
            bool hasCamera = Application.Context.PackageManager.HasSystemFeature(PackageManager.FeatureCamera);
            updateViews.SetViewVisibility(Resource.Id.widgetCamera, hasCamera ? ViewStates.Visible : ViewStates.Gone);

            // From Android 12 (S) onwards a PendingIntent must declare its mutability, so
            // Immutable is used there; older versions use UpdateCurrent.
            PendingIntentFlags flags = (Build.VERSION.SdkInt >= BuildVersionCodes.S) ? PendingIntentFlags.Immutable : PendingIntentFlags.UpdateCurrent;
            if (hasCamera)
            {
                var intentCamera = new Intent(context, typeof(WidgetActionReceiver));
                intentCamera.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
                intentCamera.PutExtra(ExtraAction, NewCameraAction);

                // Request codes 0, 1 and 2 keep the three PendingIntents apart. Android ignores
                // extras when matching intents, so intents that differ only in their extra would
                // otherwise share one PendingIntent.
                updateViews.SetOnClickPendingIntent(Resource.Id.widgetCamera, PendingIntent.GetActivity(context, 0, intentCamera, flags));
            }

            var intentDocument = new Intent(context, typeof(WidgetActionReceiver));
            intentDocument.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            intentDocument.PutExtra(ExtraAction, NewEdocAction);

            updateViews.SetOnClickPendingIntent(Resource.Id.widgetDocument, PendingIntent.GetActivity(context, 1, intentDocument, flags));

            var intentPhoto = new Intent(context, typeof(WidgetActionReceiver));
            intentPhoto.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            intentPhoto.PutExtra(ExtraAction, NewPhotoAction);

            updateViews.SetOnClickPendingIntent(Resource.Id.widgetPhoto, PendingIntent.GetActivity(context, 2, intentPhoto, flags));

            return updateViews;
        }

    }
}
