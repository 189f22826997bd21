// Stands in for Mono.Android's Android.App.Application (the app object and its context).
using System;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
    [Register ("android/app/Application", DoNotGenerateAcw = true)]
    public class Application : ContextWrapper
    {
        static readonly object gate = new object ();
        static Application instance;

        public Application ()
            : base (null)
        {
            lock (gate)
                if (instance == null)
                    instance = this;
        }

        protected Application (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
            lock (gate)
                if (instance == null)
                    instance = this;
        }

        /// <summary>The app's context: the application object, made (and created) on first use.</summary>
        public static Context Context => Instance;

        /// <summary>
        /// In this stub the first read makes a plain Application, not the app's own subclass, and
        /// runs its OnCreate; on Android the runtime creates the application before any app code
        /// runs.
        /// </summary>
        internal static Application Instance {
            get {
                Application app;
                bool created = false;
                lock (gate) {
                    if (instance == null) {
                        instance = new Application ();
                        created = true;
                    }
                    app = instance;
                }
                if (created)
                    app.OnCreate ();
                return app;
            }
        }

        public static Android.OS.Handler SynchronizationContextHandler => new Android.OS.Handler (Android.OS.Looper.MainLooper);

        /// <summary>The main thread's context: Post runs the work as RunOnUiThread does, on the caller's thread once the message the main thread handles is done.</summary>
        public static System.Threading.SynchronizationContext SynchronizationContext { get; } = new MainThreadContext ();

        sealed class MainThreadContext : System.Threading.SynchronizationContext
        {
            public override void Post (System.Threading.SendOrPostCallback d, object state) => Android.OS.Looper.RunAfterMessage (() => d (state));
        }

        public override Context ApplicationContext => this;

        public virtual void OnCreate () { }
        public virtual void OnTerminate () { }
        public virtual void OnLowMemory () { }
        public virtual void OnTrimMemory ([GeneratedEnum] TrimMemory level) { }
        public virtual void OnConfigurationChanged (Android.Content.Res.Configuration newConfig) { }

        /// <summary>
        /// Empty in this stub: the callback is neither kept nor called. On Android it is called at
        /// each activity's lifecycle change.
        /// </summary>
        public void RegisterActivityLifecycleCallbacks (IActivityLifecycleCallbacks callback) { }
        public void UnregisterActivityLifecycleCallbacks (IActivityLifecycleCallbacks callback) { }

        [Register ("android/app/Application$ActivityLifecycleCallbacks", "", "Android.App.Application/IActivityLifecycleCallbacksInvoker")]
        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated (Activity activity, Android.OS.Bundle savedInstanceState);
            void OnActivityDestroyed (Activity activity);
            void OnActivityPaused (Activity activity);
            void OnActivityResumed (Activity activity);
            void OnActivitySaveInstanceState (Activity activity, Android.OS.Bundle outState);
            void OnActivityStarted (Activity activity);
            void OnActivityStopped (Activity activity);
        }
    }
}
