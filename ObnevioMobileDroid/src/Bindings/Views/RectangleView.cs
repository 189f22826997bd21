/*
 * Draws a rectangle annotation as a filled shape with an outlined border: an oval, a rounded
 * rectangle or a plain rectangle, depending on the annotation's box style. The content area is the
 * annotation's stored rectangle scaled by the display ratio. Colors are unpacked from packed
 * integer fill and line colors and share one opacity. The two cached rectangles are cleared when
 * the rotation or a shape-related property changes, and every draw rebuilds them.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    public class RectangleView : AnnotationView<RectangleAnnotationInfo>
    {
        private RectF _fillRect;
        private RectF _borderRect;

        public override bool HasResizingHandle
        {
            get
            {
                return CanEdit;
            }
        }

        /// <summary>
        /// Built anew on every read from each edge times DisplayRatio; for example, a left edge of
        /// 10 with a ratio of 2 gives 20.
        /// </summary>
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

        public RectangleView(Context context, AnnotationInfo info, int pageRotation, float scaleFactor, float displayRatio)
            : base(context, info, pageRotation, scaleFactor, displayRatio)
        {
        }

        protected override void RotationUpdated()
        {
            base.RotationUpdated();
            _fillRect = null;
            _borderRect = null;
        }

        protected override void OnAnnotationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "FillColor"
                || e.PropertyName == "Rectangle"
                || e.PropertyName == "LineColor"
                || e.PropertyName == "Thickness")
            {
                _fillRect = null;
                _borderRect = null;
            }

            base.OnAnnotationPropertyChanged(sender, e);
        }

        protected override void OnDrawContent(Canvas canvas, Rect rect)
        {
            if (canvas == null || rect == null)
                return;
            // Opacity is a percentage turned into an alpha byte: 50 gives 127.5, which the byte
            // cast truncates to 127.
            float opacity = (float)MoreInfo.Opacity / 100f * 255.0f;

            _fillRect = new RectF(rect.Left, rect.Top, rect.Right, rect.Bottom);
            _borderRect = new RectF(rect.Left, rect.Top, rect.Right, rect.Bottom);

            // The lowest byte is red, then green, then blue; for example, 0x0000FF unpacks to pure
            // red.
            Color fillColor = new Color((byte)(MoreInfo.FillColor & 0xFF),
                       (byte)((MoreInfo.FillColor >> 8) & 0xFF),
                       (byte)((MoreInfo.FillColor >> 16) & 0xFF),
                       (byte)opacity);

            Color boxColor = new Color((byte)(MoreInfo.LineColor & 0xFF),
                       (byte)((MoreInfo.LineColor >> 8) & 0xFF),
                       (byte)((MoreInfo.LineColor >> 16) & 0xFF),
                       (byte)opacity);

            Paint fillPaint = new Paint() { Color = fillColor };
            fillPaint.SetStyle(Paint.Style.Fill);

            Paint boundaryPaint = new Paint() { Color = boxColor };
            boundaryPaint.SetStyle(Paint.Style.Stroke);
            boundaryPaint.StrokeWidth = MoreInfo.Thickness;
            // When GetPattern returns null no path effect is set, so the border is drawn solid.
            float[] lineStylePattern = GetPattern(MoreInfo.LineStyle);
            if (lineStylePattern != null)
            {
                boundaryPaint.SetPathEffect(new DashPathEffect(lineStylePattern, 0f));
            }

            // The fill is drawn before the border so the stroke stays on top; rounded rectangles
            // use a 5 px corner radius, and any other box style falls back to a plain rectangle.
            if (MoreInfo.BoxStyle == AnnotationBoxStyle.RoundedOval)
            {
                canvas.DrawOval(_fillRect, fillPaint);
                canvas.DrawOval(_borderRect, boundaryPaint);
            }
            else if (MoreInfo.BoxStyle == AnnotationBoxStyle.RoundedRectangle)
            {
                canvas.DrawRoundRect(_fillRect, 5, 5, fillPaint);
                canvas.DrawRoundRect(_borderRect, 5, 5, boundaryPaint);
            }
            else
            {
                canvas.DrawRect(_fillRect, fillPaint);
                canvas.DrawRect(_borderRect, boundaryPaint);
            }
        }
    }
}
