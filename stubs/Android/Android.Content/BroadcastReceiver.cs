// Stands in for Mono.Android's Android.Content.BroadcastReceiver and IntentFilter (receivers of broadcasts).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Content
{
    [Register ("android/content/BroadcastReceiver", DoNotGenerateAcw = true)]
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver ()
        {
        }

        protected BroadcastReceiver (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        public abstract void OnReceive (Context context, Intent intent);

        public bool IsInitialStickyBroadcast => false;
        public int ResultCode { get; set; }
        public string ResultData { get; set; }
        public void AbortBroadcast () { }
    }

    [Register ("android/content/IntentFilter", DoNotGenerateAcw = true)]
    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> actions = new List<string> ();
        readonly List<string> categories = new List<string> ();

        public IntentFilter ()
        {
        }

        public IntentFilter (string action)
        {
            AddAction (action);
        }

        public int Priority { get; set; }
        public int CountActions () => actions.Count;
        public string GetAction (int index) => actions [index];
        public void AddAction (string action) { if (action != null && !actions.Contains (action)) actions.Add (action); }
        public void AddCategory (string category) { if (category != null && !categories.Contains (category)) categories.Add (category); }
        /// <summary>
        /// Schemes and types are dropped, unlike Android, where they restrict which intents the
        /// filter matches.
        /// </summary>
        public void AddDataScheme (string scheme) { }
        public void AddDataType (string type) { }
        public bool HasAction (string action) => actions.Contains (action);
        public bool MatchAction (string action) => action != null && actions.Contains (action);
    }
}
