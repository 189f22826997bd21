// Stands in for Mono.Android's Android.Graphics.BitmapFactory (decodes images): SkiaSharp decodes
// the image (PNG, JPEG, GIF, BMP, WebP) into the bitmap's pixels.
using System;
using System.IO;
using Android.Runtime;
using SkiaSharp;

namespace Android.Graphics
{
    [Register ("android/graphics/BitmapFactory", DoNotGenerateAcw = true)]
    public class BitmapFactory : Java.Lang.Object
    {
        public static Bitmap DecodeByteArray (byte[] data, int offset, int length) => DecodeByteArray (data, offset, length, null);

        public static Bitmap DecodeByteArray (byte[] data, int offset, int length, Options opts)
        {
            var bytes = new byte [length];
            Array.Copy (data, offset, bytes, 0, length);
            return Decode (bytes, opts);
        }

        public static Bitmap DecodeStream (Stream @is) => DecodeStream (@is, null, null);

        /// <summary>
        /// outPadding is never set here; Android fills it with a nine-patch's padding, or -1 on
        /// each side when there is none.
        /// </summary>
        public static Bitmap DecodeStream (Stream @is, Rect outPadding, Options opts)
        {
            if (@is == null)
                return null;
            using (var buffer = new MemoryStream ()) {
                @is.CopyTo (buffer);
                return Decode (buffer.ToArray (), opts);
            }
        }

        public static Bitmap DecodeFile (string pathName) => DecodeFile (pathName, null);

        public static Bitmap DecodeFile (string pathName, Options opts)
        {
            if (pathName == null || !File.Exists (pathName))
                return null;
            return Decode (File.ReadAllBytes (pathName), opts);
        }

        public static Bitmap DecodeResource (Android.Content.Res.Resources res, int id) => DecodeResource (res, id, null);

        /// <summary>The app's drawable (or mipmap) image file of that id, decoded; null for an XML drawable, as on a device.</summary>
        public static Bitmap DecodeResource (Android.Content.Res.Resources res, int id, Options opts)
        {
            var path = Android.Content.Res.AppResources.FileOf ("drawable", Android.Content.Res.AppResources.NameOf ("drawable", id))
                ?? Android.Content.Res.AppResources.FileOf ("mipmap", Android.Content.Res.AppResources.NameOf ("mipmap", id));
            if (path == null || path.EndsWith (".xml", StringComparison.Ordinal))
                return null;
            // The image is decoded at the file's pixel size here, while Android's decodeResource
            // by default scales it from the resource density to the screen's.
            using (var stream = Android.Content.Res.AppResources.Open (path))
                return DecodeStream (stream, null, opts);
        }

        static Bitmap Decode (byte[] bytes, Options opts)
        {
            using (var codec = SKCodec.Create (new MemoryStream (bytes))) {
                if (codec == null)
                    return null;
                int width = codec.Info.Width, height = codec.Info.Height;
                // A sample size above 1 is used exactly here; Android rounds it down to a power of
                // two, so 3 shrinks the image by 3 here and by 2 on a device.
                int sample = opts != null && opts.InSampleSize > 1 ? opts.InSampleSize : 1;
                if (opts != null) {
                    opts.OutWidth = width / sample;
                    opts.OutHeight = height / sample;
                    opts.OutMimeType = "image/" + codec.EncodedFormat.ToString ().ToLowerInvariant ();
                    if (opts.InJustDecodeBounds)
                        return null;
                }
                var bitmap = new Bitmap (width, height, opts?.InPreferredConfig);
                using (var decoded = SKBitmap.Decode (codec)) {
                    var colors = decoded.Pixels;
                    for (int i = 0; i < colors.Length; i++)
                        bitmap.Pixels [i] = (int) (uint) colors [i];
                }
                if (sample > 1)
                    bitmap = Bitmap.CreateScaledBitmap (bitmap, Math.Max (1, width / sample), Math.Max (1, height / sample), true);
                bitmap.IsMutable = opts?.InMutable ?? false;
                return bitmap;
            }
        }

        [Register ("android/graphics/BitmapFactory$Options", DoNotGenerateAcw = true)]
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public Bitmap.Config InPreferredConfig { get; set; }
            public bool InMutable { get; set; }
            public bool InPurgeable { get; set; }
            public bool InInputShareable { get; set; }
            public bool InScaled { get; set; }
            public bool InDither { get; set; }
            public int InDensity { get; set; }
            public int InTargetDensity { get; set; }
            public byte[] InTempStorage { get; set; }
            public Bitmap InBitmap { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
            public string OutMimeType { get; set; }
        }
    }
}
