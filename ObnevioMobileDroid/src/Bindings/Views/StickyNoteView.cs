/*
 * Draws a sticky note annotation as an icon bitmap chosen by the note's color value. The note is
 * anchored at one point, so ContentRectangle has zero size at the scaled position and the visible
 * size comes from padding. PaddingDp adds extra room that is divided by ScaleFactor. DrawingInset
 * converts only the base padding to pixels.
 */
using Android.Content;
using Android.Graphics;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    public class StickyNoteView : AnnotationView<StickyNoteAnnotationInfo>
    {
		public StickyNoteView(Context context, AnnotationInfo info,
            int pageRotation,
            float scaleFactor,
            float displayRatio)
            : base(context, info, pageRotation, scaleFactor, displayRatio)
		{
		}

        public override RectF ContentRectangle
        {
            get
            {
                // Left equals right and top equals bottom; for example, position (10, 20) at ratio
                // 2 gives a zero-size rectangle at (20, 40).
                return new RectF(MoreInfo.Position.X * DisplayRatio,
                            MoreInfo.Position.Y * DisplayRatio,
                            MoreInfo.Position.X * DisplayRatio,
                            MoreInfo.Position.Y * DisplayRatio);
            }
        }

        /// <summary>
        /// The extra 14 is divided by ScaleFactor, so a scale of 2 adds 7 on top of the base
        /// padding.
        /// </summary>
        public override float PaddingDp
        {
            get
            {
                // add an extra padding in for sticky note
                return 14.0f / ScaleFactor + base.PaddingDp;
            }
        }

        /// <summary>
        /// The inset uses only the base padding, so the extra sticky-note padding is left out of
        /// it.
        /// </summary>
        protected override float DrawingInset
        {
            get
            {
                return Setup.ConvertDpToPixel(base.PaddingDp);
            }
        }

        protected override void OnDrawContent(Canvas canvas, Rect rect)
        {
            if (canvas == null || rect == null)
            {
                return;
            }

            // The drawable is decoded from resources again on every draw and stretched to fill the
            // given rectangle.
            canvas.DrawBitmap(BitmapFactory.DecodeResource(Context.Resources, GetColorResourceId(MoreInfo.Color)), null, rect, new Paint());
        }

        public int GetColorResourceId(int color)
        {
            // Only exact matches select a drawable. Any value not listed falls back to the same
            // yellow drawable that 65535 returns.
            switch (color)
            {
                case 255:
                    return Resource.Drawable.StickyRed;

                case 33023:
                    return Resource.Drawable.StickyPink;

                case 33535:
                    return Resource.Drawable.StickyOrange;

                case 65280:
                    return Resource.Drawable.StickyGreen;

                case 65535:
                    return Resource.Drawable.StickyYellow;

                case 16777088:
                    return Resource.Drawable.StickySea;

                case 16744448:
                    return Resource.Drawable.StickyBlue;

                case 16728192:
                    return Resource.Drawable.StickyLightBlue;

                case 16745215:
                    return Resource.Drawable.StickyPurple;

                case 16744703:
                    return Resource.Drawable.StickyVerDeepPurple;

                default:
                    return Resource.Drawable.StickyYellow;
            }
        }
    }
}
