/*
 * Shows a bitmap that the resolved IImageCacheManager<Bitmap> fetches for the current
 * FileCacheRequest, with an optional fixed size in dp and an optional rectangular border. Setting
 * ImageRequest clears the shown bitmap and resets the _requested flag. A later layout pass that
 * finds a BitmapDrawable with no bitmap then starts a single request. Its first callback sets the
 * bitmap and triggers a redraw and relayout; its second callback clears the flag so a later layout
 * can request again. Subclasses can hold the request back by overriding ShouldRequestImage.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using MvvmCross;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    using Context = Android.Content.Context;
    [Register("obnevio.mobile.droid.bindings.views.BindableImageView")]
    public class BindableImageView : ImageView
    {
        private FileCacheRequest _request;
        private Thumbnail _thumbnail;
        /// <summary>
        /// True while a request is outstanding, so OnLayout does not start another one on every
        /// layout pass.
        /// </summary>
        private bool _requested;
        public BindableImageView(Context context)
            : base(context)
        {
        }

        public BindableImageView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public FileCacheRequest ImageRequest
        {
            get { return _request; }
            set
            {
                _request = value;
                try
                {
                    // Any exception from clearing the image is swallowed, so the new request and
                    // the flag reset still apply.
                    SetImageBitmap(null);
                }
                catch (Exception) { }
                _requested = false;
            }
        }

        public Thumbnail Thumbnail
        {
            get { return _thumbnail; }
            set { _thumbnail = value; }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Applies only when both values are non-zero. For example, DesiredWidth 40 with
            // DesiredHeight 0 falls back to the normal measure.
            if (DesiredWidth != 0 && DesiredHeight != 0)
            {
                // The parent's measure specs are ignored entirely in this branch.
                SetMeasuredDimension(Setup.ConvertDpToPixel(DesiredWidth),
                    Setup.ConvertDpToPixel(DesiredHeight));
                return;
            }
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        public int DesiredWidth { get; set; }

        public int DesiredHeight { get; set; }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            // Loading starts only when the current drawable is a BitmapDrawable with a null bitmap
            // and no request is pending. Any other drawable, or none, skips loading.
            if (!(Drawable is Android.Graphics.Drawables.BitmapDrawable))
                return;
            if (((Android.Graphics.Drawables.BitmapDrawable)Drawable).Bitmap != null || _requested)
                return;
            if (ShouldRequestImage)
            {
                var imageCache = MvvmCross.Mvx.IoCProvider.Resolve<Core.Model.BusinessLayer.Managers.Interfaces.IImageCacheManager<Bitmap>>();
                imageCache.RequestImage(_request, (bitmap) =>
                {
                    // After the bitmap is set, Invalidate redraws the view and RequestLayout lets
                    // the measurement reflect the new image.
                    SetImageBitmap(bitmap);
                    Invalidate();
                    RequestLayout();
                }, (ignore) => _requested = false, true);
                // Set after the request is started; only the second callback clears it.
                _requested = true;
            }
        }

        protected virtual bool ShouldRequestImage
        {
            get { return true; }
        }

        public bool HasBorder { get; set; }

        public Color BorderColor { get; set; }

        public float BorderWidth { get; set; }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            if (!HasBorder)
                return;
            // A new Paint is built on every draw. The stroke is centred on the view's edges, so
            // only its inner half lands inside the canvas.
            var paint = new Paint { StrokeWidth = BorderWidth, Color = BorderColor };
            paint.SetStyle(Paint.Style.Stroke);
            canvas.DrawRect(0, 0, Width, Height, paint);
        }
    }
}
