/*
 * Shows a preview of a NewDocumentImage as a bitmap, fitted to the view and centred through the
 * image matrix. Setting Image decodes the picture either from the media store, for gallery images,
 * or from the MvvmCross file store, where it is sampled to RequiredWidth and RequiredHeight and
 * rotated by the image's orientation. SetImage recycles the previous bitmap whenever a new one is
 * shown, and ShouldDispose uses it to free the bitmap on demand. OnLayout rebuilds the matrix from
 * the current drawable's size each time the view is laid out.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using MvvmCross;
using MvvmCross.Plugin.File;
using Android.Util;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Droid.Util;
using ImageView = Android.Widget.ImageView;
using Matrix = Android.Graphics.Matrix;
using Uri = Android.Net.Uri;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    public class PhotoPreviewImageView : ImageView
    {
        /// <summary>
        /// The file store is resolved from the MvvmCross IoC container when the view is created.
        /// </summary>
        private readonly IMvxFileStore _fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();

        private NewDocumentImage _image;
        private Matrix _matrix;
        private bool _shouldDispose;
        /// <summary>
        /// Both stay -1 until set and are passed unchanged to the sampled decoder.
        /// </summary>
        private int _requiredWidth = -1;
        private int _requiredHeight = -1;

        public PhotoPreviewImageView(Context context)
            : base(context)
        {
            SharedConstructing();
        }

        public PhotoPreviewImageView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            SharedConstructing();
        }

        private void SharedConstructing()
        {
            _matrix = new Matrix();
            ImageMatrix = _matrix;
        }

        public bool ShouldDispose
        {
            get { return _shouldDispose; }
            set
            {
                _shouldDispose = value;
                // Setting this to true drops the bitmap and the image reference; setting it to
                // false only records the flag.
                if (_shouldDispose)
                {
                    SetImage(null);
                    _image = null;
                }
            }
        }

        public int RequiredWidth
        {
            get { return _requiredWidth; }
            set { _requiredWidth = value; }
        }

        public int RequiredHeight
        {
            get { return _requiredHeight; }
            set { _requiredHeight = value; }
        }

        public NewDocumentImage Image
        {
            get { return _image; }
            set
            {
                // Assigning the same image again skips decoding, but the redraw below is still
                // posted.
                if (_image != value)
                {
                    _image = value;
                    if (_image != null)
                    {
                        // Gallery images are decoded by photo id from the external media content
                        // URI, sampled to 1024 by 768; other images are read from FileLocation.
                        SetImage(_image.IsFromGallery ? BitmapUtil.DecodeSampledBitmapFromUri(Uri.WithAppendedPath(Android.Provider.MediaStore.Images.Media.ExternalContentUri, _image.GalleryPhotoId.ToString()), 1024, 768) : LoadBitmap(_image.FileLocation));
                    }
                }

                // Invalidate is posted to the main looper, so the setter can be called from a
                // background thread.
                using (Handler handler = new Handler(Looper.MainLooper))
                {
                    handler.Post(this.Invalidate);
                }
            }
        }

        /// <summary>
        /// Falls back to Up when no image is set.
        /// </summary>
        private ImageOrientation ImageOrientation => Image?.Orientation ?? ImageOrientation.Up;

        private Bitmap LoadBitmap(string localPath)
        {
            byte[] bytes;
            // A file that cannot be read yields null, which SetImage then shows as no bitmap.
            if (!_fileStore.TryReadBinaryFile(localPath, out bytes))
            {
                return null;
            }
            // Scale it down if necessary to avoid out of memory errors
            var bitmap = BitmapUtil.DecodeSampledBitmapFromByteArray(bytes, RequiredWidth, RequiredHeight);
            return BitmapUtil.RotateBitmap(bitmap, ImageOrientation);
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);

            _matrix = new Matrix();
            var d = Drawable;
            // Without a sized drawable the method returns before ImageMatrix is assigned, so the
            // previous matrix stays in use.
            if (d == null || d.IntrinsicWidth == 0 || d.IntrinsicHeight == 0)
                return;
            int drawableWidth = d.IntrinsicWidth;
            int drawableHeight = d.IntrinsicHeight;

            // Orientations with a numeric value of 5 or more are mirrored horizontally about the
            // drawable's centre before scaling.
            if ((int)ImageOrientation >= 5)
            {
                _matrix.PostScale(-1, 1, drawableWidth / 2f, drawableHeight / 2f);
            }

            _matrix.PostRotate(0, drawableWidth / 2f, drawableHeight / 2f);

            // The drawable is fitted by its own sides (a file image is already turned by
            // LoadBitmap). View 1080x1920 with a drawable 768x1024: min(1.406, 1.875) = 1.406.
            var widthRatio = (float)Width / drawableWidth;
            var heightRatio = (float)Height / drawableHeight;
            var ratio = Math.Min(widthRatio, heightRatio);
            float scaleX = ratio, scaleY = ratio;
            _matrix.PostScale(scaleX, scaleY, drawableWidth / 2f, drawableHeight / 2f);

            // Scaling was done about the drawable's centre, so shifting by half the size
            // difference moves that centre to the view's centre: a 1080x1920 view and a 768x1024
            // drawable give 156 and 448.
            float translateY = (Height - (drawableHeight)) / 2f;
            float translateX = (Width - (drawableWidth)) / 2f;
            _matrix.PostTranslate(translateX, translateY);

            ImageMatrix = _matrix;
        }

        private void SetImage(Bitmap bitmap)
        {
            var previousBitmapDrawable = Drawable as BitmapDrawable;
            if (previousBitmapDrawable != null)
            {
                var previousBitmap = previousBitmapDrawable.Bitmap;
                if (previousBitmap != null)
                {
                    // The drawable is switched to a transparent colour first, so the view no
                    // longer refers to the bitmap when it is recycled; the using block also
                    // disposes the managed wrapper.
                    SetImageResource(Resource.Color.transparent);
                    using (previousBitmap)
                    {
                        previousBitmap.Recycle();
                    }
                }
            }
            SetImageBitmap(bitmap);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
        }
    }

}
