// Stands in for Mono.Android's Android.Media types: Image, ImageReader, RingtoneManager,
// RingtoneType, MediaScannerConnection and ExifInterface. Plain: an image reader holds the JPEG
// frames the camera stand-in puts into its surface and tells its listener of each; the default
// ringtone is a settings URI, scanning a file tells the callback at once, and EXIF tags are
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
        readonly System.Collections.Generic.Queue<byte[]> frames = new System.Collections.Generic.Queue<byte[]> ();
        IOnImageAvailableListener listener;
        Handler handler;

        ImageReader (int width, int height, ImageFormatType format, int maxImages)
        {
            Width = width;
            Height = height;
            ImageFormat = format;
            MaxImages = maxImages;
            Surface = new Surface (this);
        }

        public int Width { get; }
        public int Height { get; }
        public ImageFormatType ImageFormat { get; }
        public int MaxImages { get; }
        public Surface Surface { get; }

        public static ImageReader NewInstance (int width, int height, [GeneratedEnum] ImageFormatType format, int maxImages) => new ImageReader (width, height, format, maxImages);

        public void SetOnImageAvailableListener (IOnImageAvailableListener listener, Handler handler)
        {
            this.listener = listener;
            this.handler = handler;
        }

        /// <summary>The newest frame; older ones are dropped.</summary>
        public Image AcquireLatestImage ()
        {
            lock (frames) {
                while (frames.Count > 1)
                    frames.Dequeue ();
            }
            return AcquireNextImage ();
        }

        public Image AcquireNextImage ()
        {
            lock (frames)
                return frames.Count == 0 ? null : new JpegImage (Width, Height, frames.Dequeue ());
        }

        /// <summary>
        /// Clears the queue and drops the listener, but the reader stays usable: a later acquire
        /// just returns null. On a device, the reader and the images it gave out throw
        /// IllegalStateException after Close.
        /// </summary>
        public void Close ()
        {
            lock (frames)
                frames.Clear ();
            listener = null;
        }

        /// <summary>A frame written into the reader's surface: kept (at most MaxImages) and told to the listener.</summary>
        internal void Deliver (byte[] jpeg)
        {
            lock (frames) {
                if (frames.Count >= MaxImages)
                    return;
                frames.Enqueue (jpeg);
            }
            var told = listener;
            if (told == null)
                return;
            // With no handler the listener runs at once on the delivering thread; Android would
            // post it to the calling thread's looper instead.
            if (handler != null)
                handler.Post (() => told.OnImageAvailable (this));
            else
                told.OnImageAvailable (this);
        }

        sealed class JpegImage : Image
        {
            readonly Plane[] planes;

            public JpegImage (int width, int height, byte[] jpeg)
            {
                Width = width;
                Height = height;
                // The timestamp is taken when the frame is acquired, not when it was delivered; a
                // real Image carries the time its producer gave the frame.
                Timestamp = Java.Lang.JavaSystem.NanoTime ();
                planes = new Plane[] { new JpegPlane (jpeg) };
            }

            public override int Width { get; }
            public override int Height { get; }
            public override ImageFormatType Format => ImageFormatType.Jpeg;
            public override long Timestamp { get; }
            public override Plane[] GetPlanes () => planes;
            /// <summary>
            /// Does nothing here, so an image stays readable after it is closed; on a device, any
            /// call on a closed Image throws IllegalStateException.
            /// </summary>
            public override void Close () { }
        }

        sealed class JpegPlane : Image.Plane
        {
            public JpegPlane (byte[] jpeg) { Buffer = Java.Nio.ByteBuffer.Wrap (jpeg); }

            public override Java.Nio.ByteBuffer Buffer { get; }
            public override int PixelStride => 0;
            public override int RowStride => 0;
        }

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
            // Ringtone, and any combined flag such as All, give the ringtone URI here; Android
            // returns null for a type other than the three single ones.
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
            // Calls back synchronously, once per path, and ignores mimeTypes; on a device the scan
            // is asynchronous and the callback comes later on another thread.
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

        /// <summary>
        /// Both constructors ignore their input, so every tag reads as null (and GetAttributeInt
        /// gives its default) until SetAttribute; a real ExifInterface parses the file or stream.
        /// </summary>
        public ExifInterface (string filename) { }
        public ExifInterface (System.IO.Stream inputStream) { }

        public string GetAttribute (string tag) => attributes.TryGetValue (tag, out var value) ? value : null;
        public int GetAttributeInt (string tag, int defaultValue) => int.TryParse (GetAttribute (tag), out int value) ? value : defaultValue;
        public void SetAttribute (string tag, string value) => attributes [tag] = value;
        /// <summary>
        /// Writes nothing; the real method saves the set tags back into the file.
        /// </summary>
        public void SaveAttributes () { }
    }
}
