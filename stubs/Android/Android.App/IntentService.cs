// Stands in for Mono.Android's Android.App.IntentService (a service that handles each start intent
// in turn) and Android.OS.AsyncTask.Execute (runs work on a background thread).
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    [Register ("android/app/IntentService", DoNotGenerateAcw = true)]
    public abstract class IntentService : Service
    {
        readonly object gate = new object ();

        protected IntentService (string name)
        {
            Name = name;
        }

        protected IntentService (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        public string Name { get; }

        protected abstract void OnHandleIntent (Intent intent);

        /// <summary>Each start is handled on a background thread, one after another, as Android's worker thread does.</summary>
        public override StartCommandResult OnStartCommand (Intent intent, StartCommandFlags flags, int startId)
        {
            Task.Run (() => {
                lock (gate)
                    OnHandleIntent (intent);
            });
            return StartCommandResult.NotSticky;
        }

        public override IBinder OnBind (Intent intent) => null;

        public void SetIntentRedelivery (bool enabled) { }
    }
}

namespace Android.OS
{
    [Register ("android/os/AsyncTask", DoNotGenerateAcw = true)]
    public abstract class AsyncTask : Java.Lang.Object
    {
        public static void Execute (Java.Lang.IRunnable runnable) => Task.Run (() => runnable?.Run ());

        public static void Execute (Action action) => Task.Run (action);
    }
}
