// Stands in for Mono.Android's Android.Content.Context and FileCreationMode (access to the app's
// environment). Files lie under a temporary folder, preferences are kept in memory, starting an
// activity creates it and runs its lifecycle, starting a service runs it in place.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    [Flags]
    public enum FileCreationMode
    {
        Private = 0,
        WorldReadable = 1,
        WorldWriteable = 2,
        MultiProcess = 4,
        Append = 32768,
        EnableWriteAheadLogging = 8,
    }

    [Register ("android/content/Context", DoNotGenerateAcw = true)]
    public abstract class Context : Java.Lang.Object
    {
        public const string AccessibilityService = "accessibility";
        public const string ActivityService = "activity";
        public const string AlarmService = "alarm";
        public const string AudioService = "audio";
        public const string CameraService = "camera";
        public const string ClipboardService = "clipboard";
        public const string ConnectivityService = "connectivity";
        public const string DownloadService = "download";
        public const string FingerprintService = "fingerprint";
        public const string InputMethodService = "input_method";
        public const string KeyguardService = "keyguard";
        public const string LayoutInflaterService = "layout_inflater";
        public const string LocationService = "location";
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string RestrictionsService = "restrictions";
        public const string SensorService = "sensor";
        public const string TelephonyService = "phone";
        public const string VibratorService = "vibrator";
        public const string WifiService = "wifi";
        public const string WindowService = "window";

        protected Context ()
        {
        }

        protected Context (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        // The app and its package

        public virtual Context ApplicationContext => Application.Context;
        public virtual string PackageName => AndroidHost.PackageName;
        public virtual Android.Content.PM.PackageManager PackageManager => AndroidHost.PackageManager;
        public virtual Android.Content.PM.ApplicationInfo ApplicationInfo => AndroidHost.ApplicationInfo;
        public virtual Android.Content.Res.Resources Resources => AndroidHost.Resources;
        public virtual Android.Content.Res.AssetManager Assets => AndroidHost.Resources.Assets;
        public virtual ContentResolver ContentResolver => AndroidHost.ContentResolver;
        public virtual Looper MainLooper => Looper.MainLooper;
        /// <summary>
        /// This hands out a new theme on every read, and SetTheme ignores its argument, while
        /// Android returns the context's own theme, which SetTheme changes.
        /// </summary>
        public virtual Android.Content.Res.Resources.Theme Theme => Resources.NewTheme ();
        public virtual void SetTheme (int resid) { }

        public string GetString (int resId) => Resources.GetString (resId);
        public string GetString (int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString (resId, formatArgs);
        public Java.Lang.ICharSequence GetText (int resId) => Resources.GetText (resId);
        public Android.Graphics.Drawables.Drawable GetDrawable (int id) => Resources.GetDrawable (id);
        public Android.Graphics.Color GetColor (int id) => Resources.GetColor (id);
        public Android.Content.Res.TypedArray ObtainStyledAttributes (Android.Util.IAttributeSet set, int[] attrs) => Android.Content.Res.AppResources.Styled (set, attrs, 0);
        /// <summary>
        /// The defStyleAttr argument is ignored here, while Android reads default values from the
        /// style that attribute names in the theme.
        /// </summary>
        public Android.Content.Res.TypedArray ObtainStyledAttributes (Android.Util.IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => Android.Content.Res.AppResources.Styled (set, attrs, defStyleRes);
        public Android.Content.Res.TypedArray ObtainStyledAttributes (int[] attrs) => Android.Content.Res.AppResources.Styled (null, attrs, 0);

        // Files

        public virtual Java.IO.File FilesDir => AndroidHost.Folder ("files");
        public virtual Java.IO.File CacheDir => AndroidHost.Folder ("cache");
        public virtual Java.IO.File NoBackupFilesDir => AndroidHost.Folder ("no_backup");
        public virtual Java.IO.File ExternalCacheDir => AndroidHost.Folder ("external", "cache");
        public virtual Java.IO.File DataDir => AndroidHost.Folder ();
        public virtual Java.IO.File ObbDir => AndroidHost.Folder ("obb");

        public virtual Java.IO.File GetExternalFilesDir (string type)
        {
            return type == null ? AndroidHost.Folder ("external", "files") : AndroidHost.Folder ("external", "files", type);
        }

        public virtual Java.IO.File[] GetExternalFilesDirs (string type) => new [] { GetExternalFilesDir (type) };
        public virtual Java.IO.File[] GetExternalCacheDirs () => new [] { ExternalCacheDir };
        public virtual Java.IO.File GetDir (string name, FileCreationMode mode) => AndroidHost.Folder ("app_" + name);
        public virtual Java.IO.File GetDatabasePath (string name) => new Java.IO.File (AndroidHost.Folder ("databases"), name);
        public virtual Java.IO.File GetFileStreamPath (string name) => new Java.IO.File (FilesDir, name);
        public virtual bool DeleteFile (string name) => GetFileStreamPath (name).Delete ();
        public virtual string[] FileList () => FilesDir.List ();
        public virtual bool DeleteDatabase (string name) => GetDatabasePath (name).Delete ();

        public virtual Stream OpenFileInput (string name) => File.OpenRead (GetFileStreamPath (name).Path);

        public virtual Stream OpenFileOutput (string name, FileCreationMode mode)
        {
            string path = GetFileStreamPath (name).Path;
            return (mode & FileCreationMode.Append) != 0 ? new FileStream (path, FileMode.Append) : File.Create (path);
        }

        // Preferences

        public virtual ISharedPreferences GetSharedPreferences (string name, FileCreationMode mode)
        {
            return MemorySharedPreferences.Named (name);
        }

        // System services

        public virtual Java.Lang.Object GetSystemService (string name) => AndroidHost.GetSystemService (this, name);

        /// <summary>
        /// This always gives null here, while Android returns the system service of the given
        /// class.
        /// </summary>
        public Java.Lang.Object GetSystemService (Java.Lang.Class serviceClass) => null;

        // Permissions: the host grants every permission.

        public virtual Android.Content.PM.Permission CheckSelfPermission (string permission) => Android.Content.PM.Permission.Granted;
        public virtual Android.Content.PM.Permission CheckCallingOrSelfPermission (string permission) => Android.Content.PM.Permission.Granted;
        public virtual Android.Content.PM.Permission CheckPermission (string permission, int pid, int uid) => Android.Content.PM.Permission.Granted;
        public virtual void GrantUriPermission (string toPackage, Android.Net.Uri uri, ActivityFlags modeFlags) { }
        public virtual void RevokeUriPermission (Android.Net.Uri uri, ActivityFlags modeFlags) { }

        // Activities, services and broadcasts

        public virtual void StartActivity (Intent intent) => AndroidHost.StartActivity (this, intent, -1, null);

        public virtual void StartActivity (Intent intent, Bundle options) => AndroidHost.StartActivity (this, intent, -1, options);

        public void StartActivity (Type type) => StartActivity (new Intent (this, type));

        public virtual ComponentName StartService (Intent service) => AndroidHost.StartService (this, service);

        public virtual ComponentName StartForegroundService (Intent service) => AndroidHost.StartService (this, service);

        public virtual bool StopService (Intent name) => AndroidHost.StopService (name);

        /// <summary>
        /// The bind flags are ignored here, while Android creates a service that is not already
        /// running only when AutoCreate is set.
        /// </summary>
        public virtual bool BindService (Intent service, IServiceConnection conn, Bind flags) => AndroidHost.BindService (this, service, conn);

        public virtual void UnbindService (IServiceConnection conn) => AndroidHost.UnbindService (conn);

        public virtual void SendBroadcast (Intent intent) => AndroidHost.SendBroadcast (this, intent);

        public virtual Intent RegisterReceiver (BroadcastReceiver receiver, IntentFilter filter) => AndroidHost.RegisterReceiver (receiver, filter);

        /// <summary>
        /// The flags are ignored here, while Android uses them to choose whether other apps can
        /// send to the receiver.
        /// </summary>
        public virtual Intent RegisterReceiver (BroadcastReceiver receiver, IntentFilter filter, ActivityFlags flags) => AndroidHost.RegisterReceiver (receiver, filter);

        public virtual void UnregisterReceiver (BroadcastReceiver receiver) => AndroidHost.UnregisterReceiver (receiver);
    }

    /// <summary>Stands in for Android.Content.Bind (flags of BindService).</summary>
    [Flags]
    public enum Bind
    {
        None = 0,
        AutoCreate = 1,
        DebugUnbind = 2,
        NotForeground = 4,
        AboveClient = 8,
        AllowOomManagement = 16,
        WaivePriority = 32,
        Important = 64,
        AdjustWithActivity = 128,
    }
}
