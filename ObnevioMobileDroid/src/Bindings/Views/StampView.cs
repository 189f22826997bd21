/*
 * Draws a stamp annotation from a bitmap fetched through the image cache manager, which is
 * resolved from the MvvmCross IoC container. The bitmap is kept in a field and dropped when the
 * page rotation or the annotation color changes, since the request is built from the page
 * rotation. Drawing takes two passes: a draw without a bitmap only starts the request, and the
 * callback stores the bitmap and calls Invalidate so that the next draw paints it.
 */
using System.ComponentModel;

using Android.Content;
using Android.Graphics;

using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;

using MvvmCross;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    public class StampView : AnnotationView<StampAnnotationInfo>
    {
        Bitmap _bitmap;

        public override bool HasResizingHandle
        {
            get
            {
                return CanEdit;
            }
        }

        public override RectF ContentRectangle
        {
            get
            {
                return new RectF(MoreInfo.Rectangle.Left * DisplayRatio,
                    MoreInfo.Rectangle.Top * DisplayRatio,
                    MoreInfo.Rectangle.Right * DisplayRatio,
                    MoreInfo.Rectangle.Bottom * DisplayRatio);
            }
        }

        public StampView(Context context,
            AnnotationInfo info,
            int pageRotation,
            float scaleFactor,
            float displayRatio)
            : base(context, info, pageRotation, scaleFactor, displayRatio)
        {
        }

        protected override void RotationUpdated()
        {
            base.RotationUpdated();

            _bitmap = null;
        }

        protected override void OnAnnotationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Color")
            {
                _bitmap = null;
            }

            base.OnAnnotationPropertyChanged(sender, e);
        }

        protected override void OnDrawContent(Canvas canvas, Rect rect)
        {
            if (canvas == null || rect == null)
            {
                return;
            }

            // Nothing is painted on this pass. The error callback is empty, so after a failure the
            // bitmap stays null and each later draw requests it again.
            if (_bitmap == null)
            {
                FileCacheRequest imageRequest = Core.Model.BusinessLayer.Annotation.Stamp.GetStamp(Info, PageRotation).ImageRequest;

                Mvx.IoCProvider.Resolve<IImageCacheManager<Bitmap>>().RequestImage(imageRequest, (bitmap) =>
                {
                    _bitmap = bitmap;
                    Invalidate();
                }, (error) => { }, true);
            }
            else
            {
                // Alpha is Opacity times 2.55, truncated; for example, 100 gives 255 and 50 gives
                // 127.
                canvas.DrawBitmap(_bitmap, null, rect, new Paint() { Alpha = (int)(MoreInfo.Opacity * 2.55) });
            }
        }
    }
}
