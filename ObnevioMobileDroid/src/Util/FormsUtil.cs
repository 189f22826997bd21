/*
 * Makes Android thumbnails for the shared forms utility: it decodes image bytes to a bitmap,
 * scales it to the requested size and PNG-encodes the result through BitmapUtil.
 */
using Android.Graphics;
using Obnevio.Mobile.Core.Util;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Droid.Util
{
    public class FormsUtil : BaseFormsUtil
    {
        protected async override Task<byte[]> GenerateThumbnailDataAsync(byte[] bytes, uint thumbnailWidth, uint thumbnailHeight)
        {
            Bitmap initialImage = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
            // Width and height are scaled independently, so the aspect ratio is not kept. The
            // false argument turns off bilinear filtering.
            Bitmap resizedImage = Bitmap.CreateScaledBitmap(initialImage, (int) thumbnailWidth,
                                                            (int) thumbnailHeight, false);
            return await BitmapUtil.GetBytesAsync(resizedImage, Bitmap.CompressFormat.Png);
        }
    }
}
