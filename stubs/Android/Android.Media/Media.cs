// Stands in for Mono.Android's Android.Media types: Image, ImageReader, RingtoneManager,
// RingtoneType, MediaScannerConnection and ExifInterface. Plain: no camera produces images, the
// default ringtone is a settings URI, scanning a file tells the callback at once, and EXIF tags are
// read from nothing (defaults).
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Media
{
    [Register ("android/media/Image", DoNotGenerateAcw = true)]
    public abstract class Image : Java.Lang.Object, IDisposable
    {
        public abstract int Width { get; }
        public abstract int Height { get; }
        public abstract ImageFormatType Format { get; }
        public abstract long Timestamp { get; }
        public abstract Plane[] GetPlanes ();
        public abstract void Close ();

        [Register ("android/media/Image$Plane", DoNotGenerateAcw = true)]
        public abstract class Plane : Java.Lang.Object
        {
            public abstract Java.Nio.ByteBuffer Buffer { get; }
            public abstract int PixelStride { get; }
            public abstract int RowStride { get; }
        }
    }

    [Register ("android/media/ImageReader", DoNotGenerateAcw = true)]
    public class ImageReader : Java.Lang.Object
    {
        ImageReader (int width, int height, ImageFormatType format, int maxImages)
        {
            Width = width;
            Height = height;
            ImageFormat = format;
            MaxImages = maxImages;
        }

        public int Width { get; }
        public int Height { get; }
        public ImageFormatType ImageFormat { get; }
        public int MaxImages { get; }
        public Surface Surface => null;

        public static ImageReader NewInstance (int width, int height, [GeneratedEnum] ImageFormatType format, int maxImages) => new ImageReader (width, height, format, maxImages);
        public void SetOnImageAvailableListener (IOnImageAvailableListener listener, Handler handler) { }
        public Image AcquireLatestImage () => null;
        public Image AcquireNextImage () => null;
        public void Close () { }

        [Register ("android/media/ImageReader$OnImageAvailableListener", "", "Android.Media.ImageReader/IOnImageAvailableListenerInvoker")]
        public interface IOnImageAvailableListener : IJavaObject
        {
            void OnImageAvailable (ImageReader reader);
        }
    }

    [Flags]
    public enum RingtoneType
    {
        Ringtone = 1,
        Notification = 2,
        Alarm = 4,
        All = 7,
    }

    [Register ("android/media/RingtoneManager", DoNotGenerateAcw = true)]
    public class RingtoneManager : Java.Lang.Object
    {
        public static Android.Net.Uri GetDefaultUri ([GeneratedEnum] RingtoneType type)
        {
            switch (type) {
            case RingtoneType.Notification: return Android.Net.Uri.Parse ("content://settings/system/notification_sound");
            case RingtoneType.Alarm: return Android.Net.Uri.Parse ("content://settings/system/alarm_alert");
            default: return Android.Net.Uri.Parse ("content://settings/system/ringtone");
            }
        }
    }

    [Register ("android/media/MediaScannerConnection", DoNotGenerateAcw = true)]
    public class MediaScannerConnection : Java.Lang.Object
    {
        public static void ScanFile (Context context, string[] paths, string[] mimeTypes, IOnScanCompletedListener callback)
        {
            if (paths == null)
                return;
            foreach (var path in paths)
                callback?.OnScanCompleted (path, System.IO.File.Exists (path) ? Android.Net.Uri.FromFile (new Java.IO.File (path)) : null);
        }

        [Register ("android/media/MediaScannerConnection$OnScanCompletedListener", "", "Android.Media.MediaScannerConnection/IOnScanCompletedListenerInvoker")]
        public interface IOnScanCompletedListener : IJavaObject
        {
            void OnScanCompleted (string path, Android.Net.Uri uri);
        }
    }

    public enum Orientation
    {
        Undefined = 0,
        Normal = 1,
        FlipHorizontal = 2,
        Rotate180 = 3,
        FlipVertical = 4,
        Transpose = 5,
        Rotate90 = 6,
        Transverse = 7,
        Rotate270 = 8,
    }

    [Register ("android/media/ExifInterface", DoNotGenerateAcw = true)]
    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";
        public const string TagDatetime = "DateTime";
        public const string TagGpsLatitude = "GPSLatitude";
        public const string TagGpsLongitude = "GPSLongitude";

        readonly System.Collections.Generic.Dictionary<string, string> attributes = new System.Collections.Generic.Dictionary<string, string> ();

        public ExifInterface (string filename) { }
        public ExifInterface (System.IO.Stream inputStream) { }

        public string GetAttribute (string tag) => attributes.TryGetValue (tag, out var value) ? value : null;
        public int GetAttributeInt (string tag, int defaultValue) => int.TryParse (GetAttribute (tag), out int value) ? value : defaultValue;
        public void SetAttribute (string tag, string value) => attributes [tag] = value;
        public void SaveAttributes () { }
    }
}
