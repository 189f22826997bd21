/*
 * Draws a bitmap annotation, stretched to fit the drawing rectangle, at an alpha taken from the
 * annotation's opacity. The bitmap is loaded lazily. A draw that finds no cached bitmap requests
 * one from the image cache manager and draws nothing. The success callback stores the image and
 * invalidates the view, which triggers the next draw. A rotation change clears the cache, which
 * forces a new request for the new rotation.
 */
using System.ComponentModel;
using Android.Content;
using Core = Obnevio.Mobile.Core;
using Android.Graphics;
using MvvmCross;
using MvvmCross.Base;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    public class BitmapView : AnnotationView<Core.Model.BusinessLayer.Annotation.BitmapAnnotationInfo>
    {
        /// <summary>
        /// Stays null until the asynchronous load finishes, and is set back to null on rotation.
        /// </summary>
        private Bitmap _bitmap;

        /// <summary>
        /// The resizing handle is shown only when the annotation can be edited.
        /// </summary>
        public override bool HasResizingHandle => CanEdit;

        public override RectF ContentRectangle => new RectF(MoreInfo.Rectangle.Left * DisplayRatio,
                                                            MoreInfo.Rectangle.Top * DisplayRatio,
                                                            MoreInfo.Rectangle.Right * DisplayRatio,
                                                            MoreInfo.Rectangle.Bottom * DisplayRatio);

        public BitmapView(Context context, Core.Model.BusinessLayer.Annotation.AnnotationInfo info, int pageRotation, float scaleFactor, float displayRatio)
            : base(context, info, pageRotation, scaleFactor, displayRatio)
        {
        }

        protected override void RotationUpdated()
        {
            base.RotationUpdated();
            // The cached image belongs to the old rotation. Clearing it makes the next draw
            // request it again.
            _bitmap = null;
        }

        protected override void OnAnnotationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnAnnotationPropertyChanged(sender, e);
        }

        protected override void OnDrawContent(Canvas canvas, Rect rect)
        {
            if (canvas == null || rect == null)
                return;

            if (_bitmap == null)
            {
                // The request depends on PageRotation, so each rotation needs its own image.
                var request = Core.Model.BusinessLayer.Annotation.BitmapAnnotation.GetBitmap(Info, PageRotation).ImageRequest;
                var manager = Mvx.IoCProvider.Resolve<Core.Model.BusinessLayer.Managers.Interfaces.IImageCacheManager<Bitmap>>();
                manager.RequestImage(request,
                    (bitmap) =>
                    {
                        _bitmap = bitmap;
                        this.Invalidate();
                    },
                    (error) =>
                    {
                        // Ignored, can't show messages here
                    },
                    true);

                // Nothing is drawn until the image arrives. Any draw that happens while the
                // request is pending issues another request.
                return;
            }

            // Opacity is multiplied by 2.55, so 100 gives an alpha of 255 and 50 gives 127 after
            // truncation.
            canvas.DrawBitmap(_bitmap, null, rect, new Paint() { Alpha = (int)(this.MoreInfo.Opacity * 2.55) });
        }
    }
}
