// Stands in for Mono.Android's Android.Graphics.BitmapFactory (decodes images). Plain: it reads the
// size from a PNG, JPEG, GIF or BMP header and keeps the encoded bytes; the pixels stay blank.
using System;
using System.IO;
using Android.Runtime;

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

        public static Bitmap DecodeResource (Android.Content.Res.Resources res, int id) => null;

        public static Bitmap DecodeResource (Android.Content.Res.Resources res, int id, Options opts) => null;

        static Bitmap Decode (byte[] bytes, Options opts)
        {
            if (!ReadSize (bytes, out int width, out int height, out var format, out string mime))
                return null;
            int sample = opts != null && opts.InSampleSize > 1 ? opts.InSampleSize : 1;
            if (opts != null) {
                opts.OutWidth = width / sample;
                opts.OutHeight = height / sample;
                opts.OutMimeType = mime;
                if (opts.InJustDecodeBounds)
                    return null;
            }
            var bitmap = new Bitmap (Math.Max (1, width / sample), Math.Max (1, height / sample), opts?.InPreferredConfig);
            if (sample == 1) {
                bitmap.Encoded = bytes;
                bitmap.EncodedFormat = format;
            }
            bitmap.IsMutable = opts?.InMutable ?? false;
            return bitmap;
        }

        static bool ReadSize (byte[] b, out int width, out int height, out Bitmap.CompressFormat format, out string mime)
        {
            width = height = 0;
            format = Bitmap.CompressFormat.Png;
            mime = null;
            if (b.Length >= 24 && b [0] == 0x89 && b [1] == (byte) 'P' && b [2] == (byte) 'N' && b [3] == (byte) 'G') {
                width = (b [16] << 24) | (b [17] << 16) | (b [18] << 8) | b [19];
                height = (b [20] << 24) | (b [21] << 16) | (b [22] << 8) | b [23];
                mime = "image/png";
                return true;
            }
            if (b.Length >= 4 && b [0] == 0xFF && b [1] == 0xD8) {
                format = Bitmap.CompressFormat.Jpeg;
                mime = "image/jpeg";
                int i = 2;
                while (i + 9 < b.Length) {
                    if (b [i] != 0xFF) {
                        i++;
                        continue;
                    }
                    byte marker = b [i + 1];
                    int length = (b [i + 2] << 8) | b [i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) {
                        height = (b [i + 5] << 8) | b [i + 6];
                        width = (b [i + 7] << 8) | b [i + 8];
                        return width > 0 && height > 0;
                    }
                    i += 2 + length;
                }
                return false;
            }
            if (b.Length >= 10 && b [0] == (byte) 'G' && b [1] == (byte) 'I' && b [2] == (byte) 'F') {
                width = b [6] | (b [7] << 8);
                height = b [8] | (b [9] << 8);
                mime = "image/gif";
                return true;
            }
            if (b.Length >= 26 && b [0] == (byte) 'B' && b [1] == (byte) 'M') {
                width = BitConverter.ToInt32 (b, 18);
                height = Math.Abs (BitConverter.ToInt32 (b, 22));
                mime = "image/bmp";
                return true;
            }
            return false;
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
