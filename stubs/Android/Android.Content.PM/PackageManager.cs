// Stands in for Mono.Android's Android.Content.PM.PackageManager, PackageInfo, ApplicationInfo,
// ResolveInfo and ActivityInfo (what the system knows of installed packages). Only this app and the
// system apps of SystemApps (documents UI, sound recorder, viewer, email) are installed; no other app resolves an
// intent; of the optional hardware features the device has
// only a back camera with autofocus (no flash, no front camera).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Content.PM
{
    [Register ("android/content/pm/PackageManager", DoNotGenerateAcw = true)]
    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureCamera = "android.hardware.camera";
        public const string FeatureCameraAny = "android.hardware.camera.any";
        public const string FeatureCameraFlash = "android.hardware.camera.flash";
        public const string FeatureCameraFront = "android.hardware.camera.front";
        public const string FeatureFingerprint = "android.hardware.fingerprint";
        public const string FeatureLocation = "android.hardware.location";
        public const string FeatureTelephony = "android.hardware.telephony";

        internal PackageManager ()
        {
        }

        /// <summary>
        /// Only this app's package is found: the system apps of SystemApps also throw
        /// NameNotFoundException, where Android returns info for any installed package. The flags
        /// are ignored, so Activities and RequestedPermissions stay null. The version comes from
        /// the entry assembly, or else this one: 1.2.3 gives VersionName "1.2.3" and VersionCode
        /// 1*10000 + 2*100 + 3 = 10203.
        /// </summary>
        public virtual PackageInfo GetPackageInfo (string packageName, PackageInfoFlags flags)
        {
            if (packageName != Android.App.AndroidHost.PackageName)
                throw new NameNotFoundException (packageName);
            var version = typeof (PackageManager).Assembly.GetName ().Version;
            var entry = System.Reflection.Assembly.GetEntryAssembly ()?.GetName ().Version ?? version;
            return new PackageInfo {
                PackageName = packageName,
                VersionName = entry.ToString (3),
                VersionCode = entry.Major * 10000 + entry.Minor * 100 + entry.Build,
                ApplicationInfo = Android.App.AndroidHost.ApplicationInfo,
            };
        }

        public PackageInfo GetPackageInfo (string packageName, int flags) => GetPackageInfo (packageName, (PackageInfoFlags) flags);

        /// <summary>The system app and the app's own activities that handle the intent (no other app is installed).</summary>
        public virtual IList<ResolveInfo> QueryIntentActivities (Intent intent, PackageInfoFlags flags)
        {
            var list = new List<ResolveInfo> ();
            if (Android.App.SystemApps.LabelOf (intent) is string system)
                list.Add (new ResolveInfo { ActivityInfo = new ActivityInfo { Name = system, PackageName = Android.App.SystemApps.Package } });
            foreach (var type in Android.App.AndroidHost.ResolveActivities (intent))
                list.Add (new ResolveInfo {
                    ActivityInfo = new ActivityInfo {
                        Name = type.FullName,
                        PackageName = Android.App.AndroidHost.PackageName,
                        ApplicationInfo = Android.App.AndroidHost.ApplicationInfo,
                    },
                });
            return list;
        }

        public virtual ResolveInfo ResolveActivity (Intent intent, PackageInfoFlags flags)
        {
            var list = QueryIntentActivities (intent, flags);
            return list.Count == 0 ? null : list [0];
        }

        public virtual Intent GetLaunchIntentForPackage (string packageName)
        {
            if (packageName != Android.App.AndroidHost.PackageName)
                return null;
            var intent = new Intent (Intent.ActionMain).AddCategory (Intent.CategoryLauncher);
            var activities = Android.App.AndroidHost.ResolveActivities (intent);
            return activities.Count == 0 ? null : intent.SetClass (Android.App.Application.Context, activities [0]);
        }

        /// <summary>
        /// Gives the package name, not the label Android reads from the manifest; a null info gives
        /// an empty string.
        /// </summary>
        public virtual Java.Lang.ICharSequence GetApplicationLabelFormatted (ApplicationInfo info) => new Java.Lang.String (info?.PackageName ?? string.Empty);

        public string GetApplicationLabel (ApplicationInfo info) => GetApplicationLabelFormatted (info)?.ToString ();

        public virtual bool HasSystemFeature (string name) => name == FeatureCamera || name == FeatureCameraAny || name == "android.hardware.camera.autofocus";


        [Register ("android/content/pm/PackageManager$NameNotFoundException", DoNotGenerateAcw = true)]
        public class NameNotFoundException : Android.Util.AndroidException
        {
            public NameNotFoundException () { }
            public NameNotFoundException (string name) : base (name) { }
        }
    }

    [Register ("android/content/pm/PackageItemInfo", DoNotGenerateAcw = true)]
    public class PackageItemInfo : Java.Lang.Object
    {
        public string Name { get; set; }
        public string PackageName { get; set; }
        public int Icon { get; set; }
        public int LabelRes { get; set; }
        public Android.OS.Bundle MetaData { get; set; }
    }

    [Register ("android/content/pm/ApplicationInfo", DoNotGenerateAcw = true)]
    public class ApplicationInfo : PackageItemInfo
    {
        public string DataDir { get; set; }
        public string SourceDir { get; set; }
        public string NativeLibraryDir { get; set; }
        public Android.OS.BuildVersionCodes TargetSdkVersion { get; set; }
        public int MinSdkVersion { get; set; }
        public int Uid { get; set; }
        public ApplicationInfoFlags Flags { get; set; }
        public bool Enabled { get; set; } = true;
    }

    [Flags]
    public enum ApplicationInfoFlags
    {
        System = 1,
        Debuggable = 2,
        HasCode = 4,
        Persistent = 8,
        AllowBackup = 32768,
        LargeHeap = 1048576,
    }

    [Register ("android/content/pm/ComponentInfo", DoNotGenerateAcw = true)]
    public class ComponentInfo : PackageItemInfo
    {
        public ApplicationInfo ApplicationInfo { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Exported { get; set; }
        public string ProcessName { get; set; }
    }

    [Register ("android/content/pm/ActivityInfo", DoNotGenerateAcw = true)]
    public class ActivityInfo : ComponentInfo
    {
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public string TaskAffinity { get; set; }
    }

    [Register ("android/content/pm/ResolveInfo", DoNotGenerateAcw = true)]
    public class ResolveInfo : Java.Lang.Object
    {
        public ActivityInfo ActivityInfo { get; set; }
        public int Priority { get; set; }
        public bool IsDefault { get; set; }
        /// <summary>
        /// Gives the activity's class name, where Android loads the activity's label and uses the
        /// name only when there is none.
        /// </summary>
        public Java.Lang.ICharSequence LoadLabelFormatted (PackageManager pm) => new Java.Lang.String (ActivityInfo?.Name ?? string.Empty);
        public string LoadLabel (PackageManager pm) => LoadLabelFormatted (pm).ToString ();
    }

    [Register ("android/content/pm/PackageInfo", DoNotGenerateAcw = true)]
    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
        public long LongVersionCode => VersionCode;
        public long FirstInstallTime { get; set; }
        public long LastUpdateTime { get; set; }
        public ApplicationInfo ApplicationInfo { get; set; }
        public ActivityInfo[] Activities { get; set; }
        public string[] RequestedPermissions { get; set; }
    }
}
