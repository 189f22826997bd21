/*
 * Shows a picture from the device media store in an ImageView. The picture is identified by an
 * integer id bound one way and decoded through BitmapUtil.
 */
using Android.Net;
using Android.Provider;
using Android.Widget;
using Obnevio.Mobile.Droid.Util;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace Obnevio.Mobile.Droid.Bindings
{
    public class ImageViewIdBinding : MvxAndroidTargetBinding
    {
        /// <summary>
        /// Starts at 0, so a first bound id of 0 counts as unchanged and loads nothing.
        /// </summary>
        private int _currentValue;

        public ImageViewIdBinding(ImageView view) : base(view)
        {
        }

        public override MvxBindingMode DefaultMode { get { return MvxBindingMode.OneWay; } }

        public override Type TargetType
        {
            get { return typeof(int); }
        }

        protected override void SetValueImpl(object target, object value)
        {
            int thumbnailId = (int)value;
            // Only a changed id triggers a new decode, so rebinding the same id leaves the current
            // bitmap in place.
            if (_currentValue != thumbnailId)
            {
                _currentValue = thumbnailId;

                // The id is appended to the external images content URI, so 42 gives a URI ending
                // in /42.
                var thumbnailUri = Android.Net.Uri.WithAppendedPath(MediaStore.Images.Media.ExternalContentUri, thumbnailId.ToString());
                ImageView.SetImageBitmap(BitmapUtil.TryDecodeSampledBitmapFromUri(thumbnailUri));
            }
        }

        protected ImageView ImageView
        {
            get { return (ImageView)Target; }
        }
    }
}
