// Stands in for the Android system itself (the activity manager, package manager, service manager
// and file system layout), as far as the app's code needs it to run headless. Not a type of
// Mono.Android: the public stand-in types hand on to it.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.OS;

namespace Android.App
{
    internal static class AndroidHost
    {
        static readonly object gate = new object ();
        static readonly List<Activity> activities = new List<Activity> ();
        static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service> ();
        static readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>> ();
        static readonly List<KeyValuePair<IServiceConnection, Service>> bindings = new List<KeyValuePair<IServiceConnection, Service>> ();
        static readonly Dictionary<string, Java.Lang.Object> systemServices = new Dictionary<string, Java.Lang.Object> ();
        static Android.Content.PM.PackageManager packageManager;
        static Android.Content.PM.ApplicationInfo applicationInfo;
        static Android.Content.Res.Resources resources;
        static ContentResolver contentResolver;

        /// <summary>The package of the app the code names (its FileProvider authority); ANDROID_PACKAGE_NAME overrides it.</summary>
        public static string PackageName => System.Environment.GetEnvironmentVariable ("ANDROID_PACKAGE_NAME") ?? "com.obnevio.mobile.droid";

        /// <summary>The app's data folder: a folder under the temporary folder (ANDROID_HOST_DIR overrides it).</summary>
        public static string DataFolder {
            get {
                string root = System.Environment.GetEnvironmentVariable ("ANDROID_HOST_DIR");
                if (string.IsNullOrEmpty (root))
                    root = Path.Combine (Path.GetTempPath (), "android-host");
                return Path.Combine (root, PackageName);
            }
        }

        /// <summary>Where the device's key store keeps the app's keys: beside its data folder, as long as the app is installed.</summary>
        public static string KeyStoreFolder => Path.Combine (Path.GetDirectoryName (DataFolder), "keystore", PackageName);

        public static Java.IO.File Folder (params string[] parts)
        {
            string path = DataFolder;
            foreach (var part in parts)
                path = Path.Combine (path, part);
            Directory.CreateDirectory (path);
            return new Java.IO.File (path);
        }

        public static Android.Content.PM.PackageManager PackageManager {
            get { lock (gate) return packageManager ??= new Android.Content.PM.PackageManager (); }
        }

        public static Android.Content.PM.ApplicationInfo ApplicationInfo {
            get {
                lock (gate)
                    return applicationInfo ??= new Android.Content.PM.ApplicationInfo {
                        PackageName = PackageName,
                        DataDir = DataFolder,
                        TargetSdkVersion = Build.VERSION.SdkInt,
                    };
            }
        }

        public static Android.Content.Res.Resources Resources {
            get { lock (gate) return resources ??= new Android.Content.Res.Resources (); }
        }

        public static ContentResolver ContentResolver {
            get { lock (gate) return contentResolver ??= new ContentResolver (); }
        }

        // System services: one plain instance per name, made on first use.

        static readonly Dictionary<string, Func<Context, Java.Lang.Object>> serviceFactories = new Dictionary<string, Func<Context, Java.Lang.Object>> ();

        /// <summary>Lets a stand-in type offer itself as the system service of a name.</summary>
        public static void RegisterSystemService (string name, Func<Context, Java.Lang.Object> factory)
        {
            lock (gate)
                serviceFactories [name] = factory;
        }

        public static Java.Lang.Object GetSystemService (Context context, string name)
        {
            if (name == null)
                return null;
            SystemServices.EnsureRegistered ();
            lock (gate) {
                if (name == Context.LayoutInflaterService && serviceFactories.TryGetValue (name, out var inflaterFactory))
                    return inflaterFactory (context);
                if (systemServices.TryGetValue (name, out var service))
                    return service;
                if (!serviceFactories.TryGetValue (name, out var factory))
                    return null;
                service = factory (context);
                systemServices [name] = service;
                return service;
            }
        }

        // Activities

        public static IReadOnlyList<Activity> Activities {
            get { lock (gate) return activities.ToArray (); }
        }

        public static Activity TopActivity {
            get { lock (gate) return activities.Count == 0 ? null : activities [activities.Count - 1]; }
        }

        static int transitionDepth;

        /// <summary>Runs one lifecycle transition; when the outermost one ends, activities that called Finish are ended.</summary>
        static void Transition (Action action)
        {
            lock (gate)
                transitionDepth++;
            try {
                action ();
            } finally {
                bool outermost;
                lock (gate)
                    outermost = --transitionDepth == 0;
                if (outermost)
                    Sweep ();
            }
        }

        static void Sweep ()
        {
            while (true) {
                Activity finishing = null;
                lock (gate) {
                    for (int i = activities.Count - 1; i >= 0 && finishing == null; i--)
                        if (activities [i].IsFinishing)
                            finishing = activities [i];
                    if (finishing == null)
                        return;
                    transitionDepth++;
                }
                try {
                    FinishNow (finishing);
                } finally {
                    lock (gate)
                        transitionDepth--;
                }
            }
        }

        /// <summary>
        /// Creates the activity the intent names and runs its lifecycle: the one on top pauses, the
        /// new one is created, started and resumed, then the one below stops (or is destroyed when it
        /// finished meanwhile).
        /// </summary>
        public static void StartActivity (Context from, Intent intent, int requestCode, Bundle options)
        {
            if (intent == null)
                throw new ArgumentNullException (nameof (intent));
            Type type = intent.ComponentType ?? FindComponentType (intent.Component?.ClassName);
            if (type == null && intent.Component == null && SystemApps.Start (from as Activity, intent, requestCode))
                return;
            if (type == null && intent.Component == null) {
                var matches = ResolveActivities (intent);
                type = matches.Count > 0 ? matches [0] : null;
            }
            if (type == null || !typeof (Activity).IsAssignableFrom (type)) {
                if (intent.Component != null)
                    throw new ActivityNotFoundException ("Unable to find explicit activity class " + intent.Component.FlattenToString ());
                Android.Util.Log.Info ("ActivityManager", "No activity on this device handles " + intent);
                return;
            }

            Transition (() => {
                Activity previous = TopActivity;
                if ((intent.Flags & (ActivityFlags.ClearTop | ActivityFlags.ClearTask)) != 0) {
                    foreach (var old in Activities)
                        if ((intent.Flags & ActivityFlags.ClearTask) != 0 || old.GetType () == type)
                            old.MarkFinishing ();
                }
                previous?.PerformPause ();
                var activity = (Activity) Activator.CreateInstance (type, true);
                activity.Attach (from as Activity ?? (Context) Application.Context, intent, from as Activity, requestCode);
                lock (gate)
                    activities.Add (activity);
                activity.PerformCreate (null);
                if (!activity.IsFinishing) {
                    activity.PerformStart ();
                    activity.PerformResume ();
                }
                previous?.PerformStop ();
            });
        }

        /// <summary>
        /// Called by Activity.Finish: as on a device, the activity ends once the caller's work has
        /// returned: when the running transition ends, after the input being handled, else a
        /// moment later (the code that finished it closes its dialogs first).
        /// </summary>
        public static void RequestFinish (Activity activity)
        {
            lock (gate)
                if (transitionDepth > 0)
                    return;
            if (!Android.OS.Looper.PostAfterMessage (() => Transition (() => { })))
                new Android.OS.Handler ().PostDelayed (() => Transition (() => { }), 50);
        }

        /// <summary>Ends a finishing activity: pauses, stops and destroys it, hands its result back and resumes the one below.</summary>
        static void FinishNow (Activity activity)
        {
            bool wasTop;
            lock (gate)
                wasTop = activities.Count > 0 && activities [activities.Count - 1] == activity;
            activity.PerformPause ();
            activity.PerformStop ();
            lock (gate)
                activities.Remove (activity);
            activity.PerformDestroy ();
            activity.DeliverResult ();
            if (wasTop) {
                var below = TopActivity;
                if (below != null && !below.IsFinishing) {
                    below.PerformRestart ();
                    below.PerformStart ();
                    below.PerformResume ();
                }
            }
        }

        /// <summary>
        /// The app's activities that an intent naming no class reaches, as the manifest would say:
        /// the main launcher activity for MAIN/LAUNCHER, else those whose intent filter lists the action.
        /// </summary>
        public static List<Type> ResolveActivities (Intent intent)
        {
            var found = new List<Type> ();
            if (intent?.Action == null || (intent.Package != null && intent.Package != PackageName))
                return found;
            bool launcher = intent.Action == Intent.ActionMain && intent.HasCategory (Intent.CategoryLauncher);
            foreach (var type in LoadedTypes ()) {
                if (type.IsAbstract || !typeof (Activity).IsAssignableFrom (type))
                    continue;
                var activity = (ActivityAttribute) Attribute.GetCustomAttribute (type, typeof (ActivityAttribute), false);
                if (activity == null)
                    continue;
                if (launcher && activity.MainLauncher) {
                    found.Add (type);
                    continue;
                }
                if (Takes (type, intent))
                    found.Add (type);
            }
            return found;
        }

        /// <summary>
        /// An intent filter of the type lists the intent's action and, when it names a data scheme
        /// (and host), the intent's data has it; when it names a MIME type, the intent's type
        /// matches it (`*/*`, `image/*`).
        /// </summary>
        static bool Takes (Type type, Intent intent)
        {
            var data = intent.Data;
            foreach (IntentFilterAttribute filter in Attribute.GetCustomAttributes (type, typeof (IntentFilterAttribute), false))
                if (filter.Actions != null && Array.IndexOf (filter.Actions, intent.Action) >= 0
                    && (filter.DataScheme == null || (data != null && string.Equals (filter.DataScheme, data.Scheme, StringComparison.OrdinalIgnoreCase)))
                    && (filter.DataHost == null || (data != null && string.Equals (filter.DataHost, data.Host, StringComparison.OrdinalIgnoreCase)))
                    && (filter.DataMimeType == null || (intent.Type != null && MimeMatches (filter.DataMimeType, intent.Type))))
                    return true;
            return false;
        }

        internal static bool MimeMatches (string pattern, string type)
        {
            if (pattern == "*/*" || string.Equals (pattern, type, StringComparison.OrdinalIgnoreCase))
                return true;
            return pattern.EndsWith ("/*", StringComparison.Ordinal) && type.StartsWith (pattern.Substring (0, pattern.Length - 1), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The receivers the app's manifest declares whose intent filter takes the intent.</summary>
        static List<Type> ResolveReceivers (Intent intent)
        {
            var found = new List<Type> ();
            if (intent?.Action == null || (intent.Package != null && intent.Package != PackageName))
                return found;
            foreach (var type in LoadedTypes ())
                if (!type.IsAbstract && typeof (BroadcastReceiver).IsAssignableFrom (type) && Attribute.IsDefined (type, typeof (BroadcastReceiverAttribute), false) && Takes (type, intent))
                    found.Add (type);
            return found;
        }

        /// <summary>The types of every loaded assembly (those of a partly loadable one that load).</summary>
        internal static IEnumerable<Type> LoadedTypes ()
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
                foreach (var type in types)
                    yield return type;
            }
        }

        static Type FindComponentType (string className)
        {
            if (string.IsNullOrEmpty (className))
                return null;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies ()) {
                Type type = assembly.GetType (className, false, true);
                if (type != null)
                    return type;
            }
            return null;
        }

        // Services

        public static ComponentName StartService (Context from, Intent intent)
        {
            Type type = intent?.ComponentType ?? FindComponentType (intent?.Component?.ClassName);
            if (type == null || !typeof (Service).IsAssignableFrom (type))
                return null;
            Service service = ServiceOf (type, from);
            service.OnStartCommand (intent, 0, 1);
            return intent.Component;
        }

        static Service ServiceOf (Type type, Context from)
        {
            Service service;
            bool created = false;
            lock (gate) {
                if (!services.TryGetValue (type, out service)) {
                    service = (Service) Activator.CreateInstance (type, true);
                    service.AttachBaseContextFromHost (Application.Context);
                    services [type] = service;
                    created = true;
                }
            }
            if (created)
                service.OnCreate ();
            return service;
        }

        public static bool StopService (Intent intent)
        {
            Type type = intent?.ComponentType ?? FindComponentType (intent?.Component?.ClassName);
            Service service;
            lock (gate) {
                if (type == null || !services.TryGetValue (type, out service))
                    return false;
                services.Remove (type);
            }
            service.OnDestroy ();
            return true;
        }

        internal static void StopService (Service service)
        {
            lock (gate) {
                if (!services.ContainsKey (service.GetType ()) || services [service.GetType ()] != service)
                    return;
                services.Remove (service.GetType ());
            }
            service.OnDestroy ();
        }

        public static bool BindService (Context from, Intent intent, IServiceConnection connection)
        {
            Type type = intent?.ComponentType ?? FindComponentType (intent?.Component?.ClassName);
            if (type == null || !typeof (Service).IsAssignableFrom (type))
                return false;
            Service service = ServiceOf (type, from);
            IBinder binder = service.OnBind (intent);
            lock (gate)
                bindings.Add (new KeyValuePair<IServiceConnection, Service> (connection, service));
            connection?.OnServiceConnected (intent.Component, binder);
            return true;
        }

        public static void UnbindService (IServiceConnection connection)
        {
            lock (gate)
                bindings.RemoveAll (pair => pair.Key == connection);
        }

        // Broadcasts

        public static Intent RegisterReceiver (BroadcastReceiver receiver, IntentFilter filter)
        {
            if (receiver != null)
                lock (gate)
                    receivers.Add (new KeyValuePair<BroadcastReceiver, IntentFilter> (receiver, filter));
            return null;
        }

        public static void UnregisterReceiver (BroadcastReceiver receiver)
        {
            lock (gate)
                receivers.RemoveAll (pair => pair.Key == receiver);
        }

        /// <summary>
        /// Hands the intent to every registered receiver whose filter matches its action, and to the
        /// receiver type it names or, naming none, to the declared receivers whose filter takes it.
        /// </summary>
        public static void SendBroadcast (Context from, Intent intent)
        {
            var targets = new List<BroadcastReceiver> ();
            lock (gate)
                foreach (var pair in receivers)
                    if (pair.Value == null || pair.Value.MatchAction (intent.Action))
                        targets.Add (pair.Key);
            Type type = intent.ComponentType;
            if (type != null && typeof (BroadcastReceiver).IsAssignableFrom (type))
                targets.Add ((BroadcastReceiver) Activator.CreateInstance (type, true));
            else if (type == null && intent.Component == null)
                foreach (var declared in ResolveReceivers (intent))
                    targets.Add ((BroadcastReceiver) Activator.CreateInstance (declared, true));
            foreach (var receiver in targets)
                receiver.OnReceive (from, intent);
        }
    }
}
