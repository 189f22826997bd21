/*
 * Fills an ImageView with a media-store thumbnail of the image whose id is bound one way. The
 * thumbnail size is the kind chosen at construction.
 */
using Android.Provider;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace Obnevio.Mobile.Droid.Bindings
{
    public class ImageViewThumbnailBinding : MvxAndroidTargetBinding
    {

        private readonly ThumbnailKind _kind;
        private int _currentValue;

        /// <summary>
        /// Callers that pass no kind get MicroKind thumbnails.
        /// </summary>
        public ImageViewThumbnailBinding(ImageView view, ThumbnailKind kind = ThumbnailKind.MicroKind)
            : base(view)
        {
            _kind = kind;
        }

        public override MvxBindingMode DefaultMode { get { return MvxBindingMode.OneWay; } }

        public override Type TargetType
        {
            get { return typeof(int); }
        }

        protected override void SetValueImpl(object target, object value)
        {
            int thumbnailId = (int)value;
            // Only a changed id triggers a lookup. Because the field starts at 0, an initial id of
            // 0 is ignored.
            if (_currentValue != thumbnailId)
            {
                _currentValue = thumbnailId;

                // Fetches the thumbnail through the application's ContentResolver with default
                // decode options, on the calling thread.
                ImageView.SetImageBitmap(MediaStore.Images.Thumbnails.GetThumbnail(Android.App.Application.Context.ContentResolver, thumbnailId, _kind, new Android.Graphics.BitmapFactory.Options()));
            }
        }

        protected ImageView ImageView
        {
            get { return (ImageView)Target; }
        }
    }
}
