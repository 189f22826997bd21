/*
 * Decodes an in-memory image byte array for an ImageView through MvxBaseImageViewTargetBinding's
 * GetBitmap hook. It returns false for any value that cannot yield a bitmap.
 */
using Android.Graphics;
using Android.Widget;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace Obnevio.Mobile.Droid.Bindings
{
    public class ImageViewByteArrayBinding : MvxBaseImageViewTargetBinding
    {
        public ImageViewByteArrayBinding(ImageView imageView) : base(imageView)
        {
        }

        public override Type TargetType
        {
            get { return typeof(byte[]); }
        }

        protected override bool GetBitmap(object value, out Bitmap bitmap)
        {
            // Null or a non-array value logs a warning if a logger can be resolved, and yields no
            // bitmap.
            if (!(value is byte[] image))
            {
                if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                {
                    Mvx.IoCProvider.Resolve<INLogUtil>().Warn("Value was not a valid Path");
                }

                bitmap = null;
                return false;
            }

            // An empty array is rejected before decoding, without any log entry.
            if (image.Length == 0)
            {
                bitmap = null;
                return false;
            }

            bitmap = BitmapFactory.DecodeByteArray(image, 0, image.Length);
            // After decoding, the view is scaled on both axes by the pixel size of 1 dp, as
            // returned by Setup.ConvertDpToPixel.
            ImageView.ScaleX = Setup.ConvertDpToPixel(1);
            ImageView.ScaleY = Setup.ConvertDpToPixel(1);
            return true;
        }
    }
}
