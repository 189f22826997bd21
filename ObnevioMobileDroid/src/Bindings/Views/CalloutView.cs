using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Color = Android.Graphics.Color;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    /// <summary>
    /// Draws a callout annotation: a filled, bordered text box and a leader line from the box to
    /// the focus point, ended by the focus style. The view covers the box and the focus point
    /// together, the cropping rectangle of the callout.
    /// </summary>
    public class CalloutView : AnnotationView<CalloutAnnotationInfo>
    {
        private RectangleInfo _croppedRectangle;

        public CalloutView(Context context, AnnotationInfo info, int pageRotation, float scaleFactor, float displayRatio)
            : base(context, info, pageRotation, scaleFactor, displayRatio)
        {
            _croppedRectangle = MoreInfo.GetCroppingRectangle();
        }

        /// <summary>
        /// Only editable callouts show a resize handle.
        /// </summary>
        public override bool HasResizingHandle => CanEdit;

        public override RectF ContentRectangle
        {
            get
            {
                return new RectF(_croppedRectangle.Left * DisplayRatio, _croppedRectangle.Top * DisplayRatio,
                    _croppedRectangle.Right * DisplayRatio, _croppedRectangle.Bottom * DisplayRatio);
            }
        }

        protected override void OnAnnotationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The bounds depend on the box and the focus point, so they are read again before the
            // base redraws or relays out the view.
            if (e.PropertyName == "Rectangle" || e.PropertyName == "RectTranslate" || e.PropertyName == "Translate"
                || e.PropertyName == "Position" || e.PropertyName == "FocusPosition")
            {
                _croppedRectangle = MoreInfo.GetCroppingRectangle();
            }
            base.OnAnnotationPropertyChanged(sender, e);
        }

        protected override void OnDrawContent(Canvas canvas, Rect rect)
        {
            if (canvas == null || rect == null || MoreInfo.Rectangle == null || MoreInfo.FocusPosition == null)
            {
                return;
            }

            // Opacity is a percentage; colours keep red in the low byte.
            var alpha = (int)(MoreInfo.Opacity * 2.55);
            var fillColor = new Color(MoreInfo.FillColor & 255, MoreInfo.FillColor >> 8 & 255, MoreInfo.FillColor >> 16 & 255, alpha);
            var lineColor = new Color(MoreInfo.LineColor & 255, MoreInfo.LineColor >> 8 & 255, MoreInfo.LineColor >> 16 & 255, alpha);
            var thickness = Math.Max(Setup.ConvertDpToPixel(MoreInfo.Thickness * DisplayRatio), 1.0f);

            var box = ToViewRect(MoreInfo.Rectangle, rect);
            var focus = ToViewPoint(MoreInfo.FocusPosition.X, MoreInfo.FocusPosition.Y, rect);
            var basePoint = GetBasePoint(box, focus);

            var fillPaint = new Paint(PaintFlags.AntiAlias) { Color = fillColor };
            fillPaint.SetStyle(Paint.Style.Fill);

            var linePaint = new Paint(PaintFlags.AntiAlias) { Color = lineColor, StrokeWidth = thickness };
            linePaint.SetStyle(Paint.Style.Stroke);
            linePaint.StrokeJoin = Paint.Join.Round;
            linePaint.StrokeCap = Paint.Cap.Round;
            var dashes = GetPattern(MoreInfo.LineStyle);
            if (dashes != null)
            {
                linePaint.SetPathEffect(new DashPathEffect(dashes, 0));
            }

            canvas.DrawRect(box, fillPaint);
            canvas.DrawRect(box, linePaint);

            // A focus point inside the box has no leader line.
            if (MoreInfo.BasePoint != CalloutBasePoint.Wrong)
            {
                canvas.DrawLine(basePoint.X, basePoint.Y, focus.X, focus.Y, linePaint);
                DrawFocusEnding(canvas, basePoint, focus, thickness, lineColor);
            }

            DrawText(canvas, box);
        }

        /// <summary>
        /// The point on the box edge where the leader line starts, on the side BasePoint names.
        /// </summary>
        private PointF GetBasePoint(RectF box, PointF focus)
        {
            switch (MoreInfo.BasePoint)
            {
                case CalloutBasePoint.Up:
                    return new PointF(box.CenterX(), box.Top);
                case CalloutBasePoint.Down:
                    return new PointF(box.CenterX(), box.Bottom);
                case CalloutBasePoint.Left:
                    return new PointF(box.Left, box.CenterY());
                case CalloutBasePoint.Right:
                    return new PointF(box.Right, box.CenterY());
                case CalloutBasePoint.UpLeft:
                    return new PointF(box.Left, box.Top);
                case CalloutBasePoint.UpRight:
                    return new PointF(box.Right, box.Top);
                case CalloutBasePoint.DownLeft:
                    return new PointF(box.Left, box.Bottom);
                case CalloutBasePoint.DownRight:
                    return new PointF(box.Right, box.Bottom);
                default:
                    return new PointF(box.CenterX(), box.CenterY());
            }
        }

        /// <summary>
        /// Draws the end of the leader line at the focus point: arrows point away from the box,
        /// round, square and diamond endings sit centred on the focus point.
        /// </summary>
        private void DrawFocusEnding(Canvas canvas, PointF from, PointF tip, float thickness, Color color)
        {
            var size = Math.Max(4 * thickness, 8f);
            var angle = Math.Atan2(tip.Y - from.Y, tip.X - from.X);

            var paint = new Paint(PaintFlags.AntiAlias) { Color = color, StrokeWidth = thickness };
            paint.StrokeJoin = Paint.Join.Round;
            paint.StrokeCap = Paint.Cap.Round;

            var path = new Path();
            switch (MoreInfo.FocusStyle)
            {
                case AnnotationLineEnding.None:
                    return;

                case AnnotationLineEnding.Round:
                    paint.SetStyle(Paint.Style.Fill);
                    canvas.DrawCircle(tip.X, tip.Y, size / 2, paint);
                    return;

                case AnnotationLineEnding.Square:
                    paint.SetStyle(Paint.Style.Fill);
                    canvas.DrawRect(tip.X - size / 2, tip.Y - size / 2, tip.X + size / 2, tip.Y + size / 2, paint);
                    return;

                case AnnotationLineEnding.Diamond:
                    paint.SetStyle(Paint.Style.Fill);
                    path.MoveTo(tip.X, tip.Y - size / 2);
                    path.LineTo(tip.X + size / 2, tip.Y);
                    path.LineTo(tip.X, tip.Y + size / 2);
                    path.LineTo(tip.X - size / 2, tip.Y);
                    path.Close();
                    canvas.DrawPath(path, paint);
                    return;

                case AnnotationLineEnding.Open:
                case AnnotationLineEnding.OpenReversed:
                    // A short bar across the line at the tip.
                    var across = angle + Math.PI / 2;
                    path.MoveTo(tip.X - (float)Math.Cos(across) * size / 2, tip.Y - (float)Math.Sin(across) * size / 2);
                    path.LineTo(tip.X + (float)Math.Cos(across) * size / 2, tip.Y + (float)Math.Sin(across) * size / 2);
                    paint.SetStyle(Paint.Style.Stroke);
                    canvas.DrawPath(path, paint);
                    return;

                default:
                    // Arrow heads: two wings 30 degrees off the line, joined for the closed kinds.
                    var left = new PointF(tip.X - (float)Math.Cos(angle - Math.PI / 6) * size, tip.Y - (float)Math.Sin(angle - Math.PI / 6) * size);
                    var right = new PointF(tip.X - (float)Math.Cos(angle + Math.PI / 6) * size, tip.Y - (float)Math.Sin(angle + Math.PI / 6) * size);
                    path.MoveTo(left.X, left.Y);
                    path.LineTo(tip.X, tip.Y);
                    path.LineTo(right.X, right.Y);
                    var closed = MoreInfo.FocusStyle == AnnotationLineEnding.Closed
                        || MoreInfo.FocusStyle == AnnotationLineEnding.ClosedArrow
                        || MoreInfo.FocusStyle == AnnotationLineEnding.ClosedOpen;
                    if (closed)
                    {
                        path.Close();
                    }
                    paint.SetStyle(closed ? Paint.Style.FillAndStroke : Paint.Style.Stroke);
                    canvas.DrawPath(path, paint);
                    return;
            }
        }

        /// <summary>
        /// Writes the text inside the box, one line per line break, clipped to the box.
        /// </summary>
        private void DrawText(Canvas canvas, RectF box)
        {
            if (string.IsNullOrEmpty(MoreInfo.Text))
            {
                return;
            }

            var padding = Setup.ConvertDpToPixel(PaddingDp);
            var textPaint = new Paint(PaintFlags.AntiAlias)
            {
                Color = Color.Black,
                // The size is scaled by 3 and DisplayRatio, as the textbox annotation does.
                TextSize = Setup.ConvertDpToPixel(MoreInfo.TextSize * 3 * DisplayRatio)
            };

            canvas.Save();
            canvas.ClipRect(box);
            var lineHeight = textPaint.FontSpacing;
            var y = box.Top + padding + lineHeight;
            foreach (var line in MoreInfo.Text.Replace("\r\n", "\n").Split('\n'))
            {
                canvas.DrawText(line, box.Left + padding, y, textPaint);
                y += lineHeight;
            }
            canvas.Restore();
        }

        private RectF ToViewRect(RectangleInfo rectangle, Rect rect)
        {
            var topLeft = ToViewPoint(rectangle.Left, rectangle.Top, rect);
            var bottomRight = ToViewPoint(rectangle.Right, rectangle.Bottom, rect);
            // A rotated page can swap the corners, so the rectangle is normalised.
            return new RectF(Math.Min(topLeft.X, bottomRight.X), Math.Min(topLeft.Y, bottomRight.Y),
                Math.Max(topLeft.X, bottomRight.X), Math.Max(topLeft.Y, bottomRight.Y));
        }

        /// <summary>
        /// Maps a page point into the drawing rectangle: relative to the cropping rectangle,
        /// scaled to pixels and turned with the page.
        /// </summary>
        private PointF ToViewPoint(float x, float y, Rect rect)
        {
            var point = new PointF(Setup.ConvertDpToPixel((x - _croppedRectangle.Left) * DisplayRatio),
                Setup.ConvertDpToPixel((y - _croppedRectangle.Top) * DisplayRatio));

            switch (PageRotation)
            {
                case 90:
                    point = new PointF(rect.Width() - point.Y, point.X);
                    break;
                case 180:
                    point = new PointF(rect.Width() - point.X, rect.Height() - point.Y);
                    break;
                case 270:
                    point = new PointF(point.Y, rect.Height() - point.X);
                    break;
            }

            return new PointF(point.X + rect.Left, point.Y + rect.Top);
        }
    }
}
