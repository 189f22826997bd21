// Stands in for Mono.Android's Android.Provider: MediaStore (the media content provider's names),
// Settings (system settings) and ThumbnailKind. No media provider is installed: its content URIs
// are names only, inserting an image keeps nothing and thumbnails are not found.
using Android.Content;
using Android.Graphics;
using Android.Runtime;

namespace Android.Provider
{
    public enum ThumbnailKind
    {
        MiniKind = 1,
        FullScreenKind = 2,
        MicroKind = 3,
    }

    [Register ("android/provider/MediaStore", DoNotGenerateAcw = true)]
    public sealed class MediaStore : Java.Lang.Object
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ActionVideoCapture = "android.media.action.VIDEO_CAPTURE";
        public const string ExtraOutput = "output";
        public const string ExtraVideoQuality = "android.intent.extra.videoQuality";
        public const string Authority = "media";

        [Register ("android/provider/MediaStore$MediaColumns", DoNotGenerateAcw = true)]
        public sealed class MediaColumns : Java.Lang.Object
        {
            public const string Data = "_data";
            public const string DateAdded = "date_added";
            public const string DateModified = "date_modified";
            public const string DisplayName = "_display_name";
            public const string MimeType = "mime_type";
            public const string Size = "_size";
            public const string Title = "title";
        }

        [Register ("android/provider/MediaStore$Images", DoNotGenerateAcw = true)]
        public sealed class Images : Java.Lang.Object
        {
            [Register ("android/provider/MediaStore$Images$Media", DoNotGenerateAcw = true)]
            public sealed class Media : Java.Lang.Object
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse ("content://media/external/images/media");
                public static Android.Net.Uri InternalContentUri { get; } = Android.Net.Uri.Parse ("content://media/internal/images/media");

                /// <summary>
                /// Both overloads store nothing and return null, while Android adds the image to
                /// the media store and returns its new content URL as a string, or null on failure.
                /// </summary>
                public static string InsertImage (ContentResolver cr, Bitmap source, string title, string description) => null;
                public static string InsertImage (ContentResolver cr, string imagePath, string name, string description) => null;
                public static Bitmap GetBitmap (ContentResolver cr, Android.Net.Uri url) => BitmapFactory.DecodeStream (cr.OpenInputStream (url));
            }

            [Register ("android/provider/MediaStore$Images$Thumbnails", DoNotGenerateAcw = true)]
            public sealed class Thumbnails : Java.Lang.Object
            {
                /// <summary>
                /// Always null here, while Android returns the stored thumbnail bitmap of the image
                /// with that id.
                /// </summary>
                public static Bitmap GetThumbnail (ContentResolver cr, long origId, [GeneratedEnum] ThumbnailKind kind, BitmapFactory.Options options) => null;
            }
        }

        [Register ("android/provider/MediaStore$Video", DoNotGenerateAcw = true)]
        public sealed class Video : Java.Lang.Object
        {
            [Register ("android/provider/MediaStore$Video$Media", DoNotGenerateAcw = true)]
            public sealed class Media : Java.Lang.Object
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse ("content://media/external/video/media");
                public static Android.Net.Uri InternalContentUri { get; } = Android.Net.Uri.Parse ("content://media/internal/video/media");
            }
        }

        [Register ("android/provider/MediaStore$Audio", DoNotGenerateAcw = true)]
        public sealed class Audio : Java.Lang.Object
        {
            [Register ("android/provider/MediaStore$Audio$Media", DoNotGenerateAcw = true)]
            public sealed class Media : Java.Lang.Object
            {
                public const string RecordSoundAction = "android.provider.MediaStore.RECORD_SOUND";
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse ("content://media/external/audio/media");
                public static Android.Net.Uri InternalContentUri { get; } = Android.Net.Uri.Parse ("content://media/internal/audio/media");
            }
        }
    }

    [Register ("android/provider/Settings", DoNotGenerateAcw = true)]
    public sealed class Settings : Java.Lang.Object
    {
        public const string ActionSettings = "android.settings.SETTINGS";
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
        public const string ActionWirelessSettings = "android.settings.WIRELESS_SETTINGS";
        public const string ActionSecuritySettings = "android.settings.SECURITY_SETTINGS";

        [Register ("android/provider/Settings$Secure", DoNotGenerateAcw = true)]
        public sealed class Secure : Java.Lang.Object
        {
            public const string AndroidId = "android_id";

            /// <summary>The device's ANDROID_ID is a fixed value per host data folder; other settings are unset.</summary>
            public static string GetString (ContentResolver resolver, string name)
            {
                // Any other name gives null here, while Android returns the stored value of any
                // secure setting that exists.
                if (name != AndroidId)
                    return null;
                var bytes = global::System.Security.Cryptography.SHA256.HashData (global::System.Text.Encoding.UTF8.GetBytes (Android.App.AndroidHost.DataFolder));
                return global::System.Convert.ToHexString (bytes, 0, 8).ToLowerInvariant ();
            }

            /// <summary>
            /// Always the default here, while Android returns the stored value when the setting
            /// exists.
            /// </summary>
            public static int GetInt (ContentResolver cr, string name, int def) => def;
        }

        [Register ("android/provider/Settings$System", DoNotGenerateAcw = true)]
        public sealed class System : Java.Lang.Object
        {
            public const string AccelerometerRotation = "accelerometer_rotation";
            public const string ScreenBrightness = "screen_brightness";

            /// <summary>
            /// No system setting exists here: GetString gives null, and GetInt gives the default or
            /// throws, even for names such as screen_brightness that Android normally stores.
            /// </summary>
            public static string GetString (ContentResolver resolver, string name) => null;
            public static int GetInt (ContentResolver cr, string name, int def) => def;
            public static int GetInt (ContentResolver cr, string name) => throw new SettingNotFoundException (name);
        }

        [Register ("android/provider/Settings$SettingNotFoundException", DoNotGenerateAcw = true)]
        public class SettingNotFoundException : Android.Util.AndroidException
        {
            public SettingNotFoundException (string msg) : base (msg) { }
        }
    }
}
