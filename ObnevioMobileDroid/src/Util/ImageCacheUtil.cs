using System.Threading.Tasks;
using Android.Graphics;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Droid.Util
{
    /// <summary>
    /// Loads images for the image cache manager and tells how much memory they hold. On Android
    /// the cached image is a Bitmap; the type parameter is kept so the cache manager can ask for
    /// its own image type.
    /// </summary>
    public class ImageCacheUtil<TImage> : IImageCacheUtil<TImage> where TImage : class
    {
        /// <summary>
        /// Decodes the file at the native path, scaled down as BitmapUtil does for display. A file
        /// that cannot be decoded gives null.
        /// </summary>
        public Task<TImage> GetRawImageAsync(string path)
        {
            return Task.Run(() =>
            {
                var options = new BitmapFactory.Options { InJustDecodeBounds = true };
                BitmapFactory.DecodeFile(path, options);
                options.InSampleSize = BitmapUtil.CalculateInSampleSize(options, BitmapUtil.DefaultRequestWidth, BitmapUtil.DefaultRequestHeight);
                options.InJustDecodeBounds = false;
                return BitmapFactory.DecodeFile(path, options) as TImage;
            });
        }

        /// <summary>
        /// The bytes the bitmap's pixels take; 0 for anything that is not a live bitmap.
        /// </summary>
        public int GetSizeInBytes(TImage rawImage)
        {
            var bitmap = rawImage as Bitmap;
            if (bitmap == null || bitmap.IsRecycled)
            {
                return 0;
            }
            return bitmap.ByteCount;
        }
    }
}
