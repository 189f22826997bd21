// Stands in for Mono.Android's Android.Graphics.Bitmap (an image in memory): its size and its pixels
// (ARGB), which a matrix transforms and Compress encodes with SkiaSharp.
using System;
using System.IO;
using Android.Runtime;
using SkiaSharp;

namespace Android.Graphics
{
    [Register ("android/graphics/Bitmap", DoNotGenerateAcw = true)]
    public sealed class Bitmap : Java.Lang.Object, Android.OS.IParcelable
    {
        int[] pixels;

        internal Bitmap (int width, int height, Config config)
        {
            Width = width;
            Height = height;
            BitmapConfig = config ?? Config.Argb8888;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public Config BitmapConfig { get; }
        public bool IsRecycled { get; private set; }
        public bool IsMutable { get; internal set; } = true;
        public bool HasAlpha => BitmapConfig == Config.Argb8888;
        public int Density { get; set; } = 160;
        /// <summary>
        /// Always four bytes a pixel whatever the config, though Android's RGB_565 and ALPHA_8 rows
        /// are narrower.
        /// </summary>
        public int RowBytes => Width * 4;
        public int ByteCount => RowBytes * Height;
        public int AllocationByteCount => ByteCount;

        /// <summary>
        /// After Recycle this hands back a fresh zeroed array, whereas Android throws
        /// IllegalStateException on pixel access to a recycled bitmap.
        /// </summary>
        internal int[] Pixels => pixels ??= new int [Math.Max (0, Width) * Math.Max (0, Height)];

        public static Bitmap CreateBitmap (int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
                throw new Java.Lang.IllegalArgumentException ("width and height must be > 0");
            return new Bitmap (width, height, config);
        }

        /// <summary>
        /// The display is ignored, whereas Android takes the new bitmap's density from it.
        /// </summary>
        public static Bitmap CreateBitmap (Android.Util.DisplayMetrics display, int width, int height, Config config) => CreateBitmap (width, height, config);

        public static Bitmap CreateBitmap (Bitmap source) => CreateBitmap (source, 0, 0, source.Width, source.Height);

        /// <summary>
        /// No range check is made, so pixels beyond the source stay zero, whereas Android throws
        /// IllegalArgumentException.
        /// </summary>
        public static Bitmap CreateBitmap (Bitmap source, int x, int y, int width, int height)
        {
            var copy = new Bitmap (width, height, source.BitmapConfig);
            for (int row = 0; row < height && y + row < source.Height; row++)
                for (int col = 0; col < width && x + col < source.Width; col++)
                    copy.Pixels [row * width + col] = source.Pixels [(y + row) * source.Width + x + col];
            return copy;
        }

        /// <summary>The source's part turned by the matrix, as large as the part's turned bounds; each pixel the source's it comes from.</summary>
        public static Bitmap CreateBitmap (Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            var part = CreateBitmap (source, x, y, width, height);
            var corners = new float [] { 0, 0, width, 0, 0, height, width, height };
            m.MapPoints (corners);
            float left = Math.Min (Math.Min (corners [0], corners [2]), Math.Min (corners [4], corners [6])), right = Math.Max (Math.Max (corners [0], corners [2]), Math.Max (corners [4], corners [6]));
            float top = Math.Min (Math.Min (corners [1], corners [3]), Math.Min (corners [5], corners [7])), bottom = Math.Max (Math.Max (corners [1], corners [3]), Math.Max (corners [5], corners [7]));
            var turned = new Bitmap ((int) Math.Round (right - left), (int) Math.Round (bottom - top), source.BitmapConfig);
            var inverse = new Matrix ();
            m.Invert (inverse);
            var point = new float [2];
            for (int row = 0; row < turned.Height; row++)
                for (int col = 0; col < turned.Width; col++) {
                    point [0] = left + col + 0.5f;
                    point [1] = top + row + 0.5f;
                    inverse.MapPoints (point);
                    int from = (int) Math.Floor (point [0]), at = (int) Math.Floor (point [1]);
                    if (from >= 0 && from < width && at >= 0 && at < height)
                        turned.Pixels [row * turned.Width + col] = part.Pixels [at * width + from];
                }
            return turned;
        }

        public static Bitmap CreateBitmap (int[] colors, int width, int height, Config config)
        {
            var bitmap = new Bitmap (width, height, config);
            Array.Copy (colors, bitmap.Pixels, Math.Min (colors.Length, bitmap.Pixels.Length));
            return bitmap;
        }

        /// <summary>Scales by picking the nearest source pixel.</summary>
        public static Bitmap CreateScaledBitmap (Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            // The filter flag is ignored, whereas Android filters the scaled pixels when it is
            // true.
            var scaled = new Bitmap (dstWidth, dstHeight, src.BitmapConfig);
            for (int row = 0; row < dstHeight; row++)
                for (int col = 0; col < dstWidth; col++)
                    scaled.Pixels [row * dstWidth + col] = src.Pixels [(row * src.Height / dstHeight) * src.Width + col * src.Width / dstWidth];
            return scaled;
        }

        public Bitmap Copy (Config config, bool isMutable)
        {
            // The config is ignored and the copy keeps this bitmap's, whereas Android converts to
            // the config given.
            var copy = CreateBitmap (this);
            copy.IsMutable = isMutable;
            return copy;
        }

        public int GetPixel (int x, int y) => Pixels [y * Width + x];

        public void SetPixel (int x, int y, int color)
        {
            Pixels [y * Width + x] = color;
        }

        public void GetPixels (int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            for (int row = 0; row < height; row++)
                Array.Copy (Pixels, (y + row) * Width + x, pixels, offset + row * stride, width);
        }

        public void SetPixels (int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            for (int row = 0; row < height; row++)
                Array.Copy (pixels, offset + row * stride, Pixels, (y + row) * Width + x, width);
        }

        public void EraseColor (int c)
        {
            for (int i = 0; i < Pixels.Length; i++)
                Pixels [i] = c;
        }

        public void CopyPixelsToBuffer (Java.Nio.Buffer dst)
        {
            if (dst is Java.Nio.ByteBuffer bytes)
                foreach (int pixel in Pixels) {
                    bytes.Put ((sbyte) (pixel >> 16));
                    bytes.Put ((sbyte) (pixel >> 8));
                    bytes.Put ((sbyte) pixel);
                    bytes.Put ((sbyte) (pixel >> 24));
                }
        }

        public void CopyPixelsFromBuffer (Java.Nio.Buffer src)
        {
            if (src is Java.Nio.ByteBuffer bytes)
                for (int i = 0; i < Pixels.Length && bytes.Remaining () >= 4; i++) {
                    int r = (byte) bytes.Get (), g = (byte) bytes.Get (), b = (byte) bytes.Get (), a = (byte) bytes.Get ();
                    Pixels [i] = (a << 24) | (r << 16) | (g << 8) | b;
                }
        }

        /// <summary>Writes the pixels as an image of the format at the quality (0-100; a PNG's is ignored).</summary>
        public bool Compress (CompressFormat format, int quality, Stream stream)
        {
            if (IsRecycled)
                throw new Java.Lang.IllegalStateException ("Can't compress a recycled bitmap");
            using (var image = SKImage.FromPixelCopy (new SKImageInfo (Width, Height, SKColorType.Bgra8888, SKAlphaType.Unpremul), System.Runtime.InteropServices.MemoryMarshal.AsBytes (Pixels.AsSpan ()), RowBytes))
            using (var data = image.Encode (format == CompressFormat.Jpeg ? SKEncodedImageFormat.Jpeg : format == CompressFormat.Webp ? SKEncodedImageFormat.Webp : SKEncodedImageFormat.Png, quality))
                data.SaveTo (stream);
            return true;
        }

        public System.Threading.Tasks.Task<bool> CompressAsync (CompressFormat format, int quality, Stream stream)
        {
            return System.Threading.Tasks.Task.FromResult (Compress (format, quality, stream));
        }

        public void Recycle ()
        {
            IsRecycled = true;
            pixels = null;
        }

        public void Reconfigure (int width, int height, Config config)
        {
            // The config is ignored, and an immutable bitmap is not refused as Android refuses it.
            Width = width;
            Height = height;
            pixels = null;
        }

        [Register ("android/graphics/Bitmap$Config", DoNotGenerateAcw = true)]
        public sealed class Config : Java.Lang.Object
        {
            public static readonly Config Alpha8 = new Config ("ALPHA_8");
            public static readonly Config Rgb565 = new Config ("RGB_565");
            public static readonly Config Argb4444 = new Config ("ARGB_4444");
            public static readonly Config Argb8888 = new Config ("ARGB_8888");
            public static readonly Config Hardware = new Config ("HARDWARE");

            readonly string name;
            Config (string name) { this.name = name; }
            public string Name () => name;
            public override string ToString () => name;
        }

        [Register ("android/graphics/Bitmap$CompressFormat", DoNotGenerateAcw = true)]
        public sealed class CompressFormat : Java.Lang.Object
        {
            public static readonly CompressFormat Jpeg = new CompressFormat ("JPEG");
            public static readonly CompressFormat Png = new CompressFormat ("PNG");
            public static readonly CompressFormat Webp = new CompressFormat ("WEBP");

            readonly string name;
            CompressFormat (string name) { this.name = name; }
            public string Name () => name;
            public override string ToString () => name;
        }
    }
}
