// Stands in for Mono.Android's Android.OS.Environment (the device's storage folders). The shared
// ("external") storage lies in the host's data folder, under "sdcard", and is always mounted.
using Android.Runtime;

namespace Android.OS
{
    [Register ("android/os/Environment", DoNotGenerateAcw = true)]
    public class Environment : Java.Lang.Object
    {
        public const string MediaMounted = "mounted";
        public const string MediaUnmounted = "unmounted";
        public const string MediaRemoved = "removed";
        public const string MediaShared = "shared";

        public static string DirectoryMusic => "Music";
        public static string DirectoryPodcasts => "Podcasts";
        public static string DirectoryRingtones => "Ringtones";
        public static string DirectoryAlarms => "Alarms";
        public static string DirectoryNotifications => "Notifications";
        public static string DirectoryPictures => "Pictures";
        public static string DirectoryMovies => "Movies";
        public static string DirectoryDownloads => "Download";
        public static string DirectoryDcim => "DCIM";
        public static string DirectoryDocuments => "Documents";

        public static Java.IO.File ExternalStorageDirectory => Android.App.AndroidHost.Folder ("..", "sdcard");
        public static Java.IO.File DataDirectory => Android.App.AndroidHost.Folder ("..", "data");
        public static Java.IO.File DownloadCacheDirectory => Android.App.AndroidHost.Folder ("..", "cache");
        public static Java.IO.File RootDirectory => Android.App.AndroidHost.Folder ("..", "system");
        /// <summary>
        /// Always mounted here, and GetExternalStorageState ignores its path; on a device both
        /// report the storage's actual state.
        /// </summary>
        public static string ExternalStorageState => MediaMounted;
        public static bool IsExternalStorageEmulated => true;
        public static bool IsExternalStorageRemovable => false;

        public static Java.IO.File GetExternalStoragePublicDirectory (string type) => Android.App.AndroidHost.Folder ("..", "sdcard", type ?? "");
        public static string GetExternalStorageState (Java.IO.File path) => MediaMounted;
    }
}
