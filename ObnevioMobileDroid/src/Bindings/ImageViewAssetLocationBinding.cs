/*
 * Loads an ImageView's picture from a path inside the app's Android assets.
 * MvxBaseImageViewTargetBinding calls GetBitmap with each bound value, and a true result hands it
 * the decoded bitmap.
 */
using Android.Graphics;
using Android.Widget;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace Obnevio.Mobile.Droid.Bindings
{
    public class ImageViewAssetLocationBinding : MvxBaseImageViewTargetBinding
    {
        public ImageViewAssetLocationBinding(ImageView imageView) : base(imageView)
        {
        }

        public override Type TargetType
        {
            get { return typeof(string); }
        }

        protected override bool GetBitmap(object value, out Bitmap bitmap)
        {
            // A non-string value, including null, logs a warning when an INLogUtil is registered
            // and returns false with no bitmap.
            if (!(value is string strValue))
            {
                if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                {
                    Mvx.IoCProvider.Resolve<INLogUtil>().Warn("Value was not a valid Path");
                }

                bitmap = null;
                return false;
            }

            // Asset paths are relative, so leading slashes are trimmed: "/img/a.png" opens
            // "img/a.png".
            var imageStream = Android.App.Application.Context.Assets.Open(strValue.TrimStart('/'));
            var options = new BitmapFactory.Options
            {
                InPurgeable = true
            };

            bitmap = BitmapFactory.DecodeStream(imageStream, null, options);
            return true;
        }
    }
}
