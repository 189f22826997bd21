// Stands in for Mono.Android's Android.Appwidget: AppWidgetManager and AppWidgetProvider (home-screen
// widgets) and Android.Widget.RemoteViews (the views a widget shows). The host has no home screen:
// updates are kept by provider, and a remote view keeps its texts and click intents.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;

namespace Android.Appwidget
{
    [Register ("android/appwidget/AppWidgetManager", DoNotGenerateAcw = true)]
    public class AppWidgetManager : Java.Lang.Object
    {
        public const string ActionAppwidgetUpdate = "android.appwidget.action.APPWIDGET_UPDATE";
        public const string ExtraAppwidgetIds = "appWidgetIds";

        static readonly AppWidgetManager instance = new AppWidgetManager ();
        readonly Dictionary<string, Android.Widget.RemoteViews> views = new Dictionary<string, Android.Widget.RemoteViews> ();

        AppWidgetManager ()
        {
        }

        public static AppWidgetManager GetInstance (Context context) => instance;

        public void UpdateAppWidget (ComponentName provider, Android.Widget.RemoteViews views)
        {
            lock (this.views)
                this.views [provider?.FlattenToString () ?? ""] = views;
        }

        /// <summary>
        /// Ignored, like the next overload, while Android pushes the views to those widgets.
        /// </summary>
        public void UpdateAppWidget (int[] appWidgetIds, Android.Widget.RemoteViews views) { }
        public void UpdateAppWidget (int appWidgetId, Android.Widget.RemoteViews views) { }
        /// <summary>
        /// Always empty, while Android returns the ids of the provider's placed widgets.
        /// </summary>
        public int[] GetAppWidgetIds (ComponentName provider) => new int [0];
    }

    [Register ("android/appwidget/AppWidgetProvider", DoNotGenerateAcw = true)]
    public class AppWidgetProvider : BroadcastReceiver
    {
        public override void OnReceive (Context context, Intent intent)
        {
            // Only the update action is dispatched, while Android also calls OnDeleted, OnEnabled
            // and OnDisabled for their actions.
            if (intent?.Action == AppWidgetManager.ActionAppwidgetUpdate)
                OnUpdate (context, AppWidgetManager.GetInstance (context), intent.GetIntArrayExtra (AppWidgetManager.ExtraAppwidgetIds) ?? new int [0]);
        }

        public virtual void OnUpdate (Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds) { }
        public virtual void OnDeleted (Context context, int[] appWidgetIds) { }
        public virtual void OnEnabled (Context context) { }
        public virtual void OnDisabled (Context context) { }
    }
}

namespace Android.Widget
{
    [Register ("android/widget/RemoteViews", DoNotGenerateAcw = true)]
    public class RemoteViews : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly Dictionary<int, PendingIntent> clicks = new Dictionary<int, PendingIntent> ();
        readonly Dictionary<int, string> texts = new Dictionary<int, string> ();

        public RemoteViews (string packageName, int layoutId)
        {
            Package = packageName;
            LayoutId = layoutId;
        }

        public string Package { get; }
        public int LayoutId { get; }

        public void SetOnClickPendingIntent (int viewId, PendingIntent pendingIntent) => clicks [viewId] = pendingIntent;
        public void SetTextViewText (int viewId, Java.Lang.ICharSequence text) => texts [viewId] = text?.ToString ();
        public void SetTextViewText (int viewId, string text) => texts [viewId] = text;
        public void SetImageViewResource (int viewId, int srcId) { }
        public void SetViewVisibility (int viewId, Android.Views.ViewStates visibility) { }
        public void SetInt (int viewId, string methodName, int value) { }
    }
}
