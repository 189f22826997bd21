/*
 * Draws a line annotation on an Android view, with a decorated shape at each end, and answers
 * touch hit tests against it. OnDrawContent refreshes the shared cropping rectangle, builds the
 * stroke and fill paints and passes them to DrawOnCanvas. It then repaints the same geometry with
 * a wider stroke into an alpha-only bitmap, which IsPointInView samples later. Every endpoint goes
 * through the same conversion in drawing, hit testing and OnDrawBorder: offset from the cropping
 * rectangle, scaled by DisplayRatio, converted from dp to pixels, then rotated by RotatePoint. The
 * hit bitmap only reflects the most recent OnDrawContent call.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Java.Lang;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using System;
using System.ComponentModel;
using System.Drawing;
using Bitmap = Android.Graphics.Bitmap;
using Color = Android.Graphics.Color;
using PointF = System.Drawing.PointF;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    /// <summary>
    /// View for a line annotation; MoreInfo supplies the begin and end positions, ending styles,
    /// colors, opacity, thickness and line style used below.
    /// </summary>
    public class LineView : AnnotationView<LineAnnotationInfo>
    {
        /// <summary>
        /// Bounds from MoreInfo.GetCroppingRectangle in annotation units; every endpoint subtracts
        /// its Left and Top so positions become relative to the content origin.
        /// </summary>
        private RectangleInfo _croppedRectangle;
        /// <summary>
        /// Alpha-only copy of the drawn line, rebuilt on each content draw and null before the
        /// first one; while null, IsPointInView only tests the endpoint areas.
        /// </summary>
        private Bitmap _hittestBitmap;

        /// <summary>
        /// Minimum hit-test stroke before division by ScaleFactor; at ScaleFactor 2 the hit line is
        /// at least 25 px wide.
        /// </summary>
        private const float HitTestWidth = 50.0f;

        public LineView(Context context, AnnotationInfo info, int pageRotation, float scaleFactor, float displayRatio) : base(context, info, pageRotation, scaleFactor, displayRatio)
        {
            // Read here so ContentRectangle and the hit tests have bounds before the first draw.
            _croppedRectangle = MoreInfo.GetCroppingRectangle();
            ShouldShowBorder = false;
        }

        public override RectF ContentRectangle
        {
            // Only DisplayRatio is applied here, with no dp conversion; a Left of 10 at ratio 1.5
            // becomes 15.
            get { return new RectF(_croppedRectangle.Left * DisplayRatio, _croppedRectangle.Top * DisplayRatio, _croppedRectangle.Right * DisplayRatio, _croppedRectangle.Bottom * DisplayRatio); }
        }

        protected override void OnAnnotationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Translation moves the endpoints, so the bounds are reread before the event reaches
            // the base handler; other property changes keep the old bounds until the next
            // OnDrawContent.
            if (e.PropertyName == "Translate" || e.PropertyName == "BeginTranslate" || e.PropertyName == "EndTranslate")
            {
                _croppedRectangle = MoreInfo.GetCroppingRectangle();
            }
            base.OnAnnotationPropertyChanged(sender, e);
        }

        /// <summary>
        /// Draws the annotation, - entire path - using the specified paints <paramref name="linePaint"/> and <paramref name="fillPaint"/>.
        /// </summary>
        private void DrawOnCanvas(Canvas canvas, Rect rect, Paint linePaint, Paint fillPaint = null)
        {
            // Builds three paths: the line itself, the begin ending and the end ending. fillPaint
            // only fills the two ending paths, so the hit bitmap, which passes none, gets outlined
            // endings only.
            var path = new Path();
            // Example: BeginPosition.X 110, cropped Left 100, DisplayRatio 2 gives 20 before dp
            // conversion. The rotated result is relative to rect, so rect.Left and rect.Top are
            // added afterwards.
            var startPoint =
                RotatePoint(new PointF(Setup.ConvertDpToPixel((MoreInfo.BeginPosition.X - _croppedRectangle.Left) * DisplayRatio),
                Setup.ConvertDpToPixel((MoreInfo.BeginPosition.Y - _croppedRectangle.Top) * DisplayRatio)), rect.Width(), rect.Height(), PageRotation);

            path.MoveTo(startPoint.X + rect.Left, startPoint.Y + rect.Top);

            var endPoint =
                RotatePoint(new PointF(Setup.ConvertDpToPixel((MoreInfo.EndPosition.X - _croppedRectangle.Left) * DisplayRatio),
                Setup.ConvertDpToPixel((MoreInfo.EndPosition.Y - _croppedRectangle.Top) * DisplayRatio)), rect.Width(), rect.Height(), PageRotation);

            path.LineTo(endPoint.X + rect.Left, endPoint.Y + rect.Top);

            //Ending Style Switch
            AnnotationLineEnding beginStyle;
            AnnotationLineEnding endStyle;
            // May swap the open and closed form of one ending, depending on whether the line runs
            // up or down the screen.
            Trigger(MoreInfo, startPoint, endPoint, out beginStyle, out endStyle);

            //angle between y axis and the annotation
            var angle = System.Math.Atan((startPoint.X - endPoint.X) / (startPoint.Y - endPoint.Y));

            var beginPath = new Path();
            beginPath.MoveTo(startPoint.X + rect.Left, startPoint.Y + rect.Top);
            PointF centerPoint1 = new PointF(startPoint.X + rect.Left, startPoint.Y + rect.Top);
            // Round uses AddCircle, which takes absolute coordinates, so it needs the explicit
            // center; every other style moves relative to the MoveTo point above.
            if (MoreInfo.BeginStyle == AnnotationLineEnding.Round)
            {
                DrawArrow(beginPath, -angle, beginStyle, centerPoint1);
            }
            else
            {
                DrawArrow(beginPath, -angle, beginStyle);
            }

            var endPath = new Path();
            endPath.MoveTo(endPoint.X + rect.Left, endPoint.Y + rect.Top);
            PointF centerPoint2 = new PointF(endPoint.X + rect.Left, endPoint.Y + rect.Top);
            if (MoreInfo.EndStyle == AnnotationLineEnding.Round)
            {
                DrawArrow(endPath, -angle, endStyle, centerPoint2);
            }
            else
            {
                DrawArrow(endPath, -angle, endStyle);
            }

            // The main line uses linePaint, which may carry a dash effect; the endings get their
            // own paint without one, so their outlines stay solid.
            canvas.DrawPath(path, linePaint);

            //Create new brush for Arrows due to the rotation of arrows, to avoid border thickness problem
            Paint arrowPaint = new Paint(PaintFlags.AntiAlias);
            arrowPaint.SetStyle(Paint.Style.Stroke);
            arrowPaint.StrokeJoin = Paint.Join.Round;
            arrowPaint.StrokeCap = Paint.Cap.Round;
            // Low byte is red, next byte green, next blue. Opacity is scaled by 2.55 and
            // truncated, so 100 gives 255 and 50 gives 127.
            arrowPaint.Color = new Color(MoreInfo.Color % 256, (MoreInfo.Color >> 8) % 256, (MoreInfo.Color >> 16) % 256, (int)(MoreInfo.Opacity * 2.55));
            // Kept at least 1 px so a very thin or zero thickness still shows.
            arrowPaint.StrokeWidth = System.Math.Max(Setup.ConvertDpToPixel(MoreInfo.Thickness * DisplayRatio), 1.0f);

            canvas.DrawPath(beginPath, arrowPaint);
            canvas.DrawPath(endPath, arrowPaint);
            // Only OnDrawContent supplies a fill paint; the hit-test pass leaves the endings
            // unfilled.
            if (fillPaint != null)
            {
                canvas.DrawPath(beginPath, fillPaint);
                canvas.DrawPath(endPath, fillPaint);
            }
        }

        /// <summary>
        /// Both outputs start as the stored styles. If the end lies above the start (smaller Y),
        /// only the begin style can change; otherwise only the end style can. OpenClosed and
        /// ClosedOpen swap, OpenArrow and ClosedArrow swap, and every other style passes through.
        /// This is needed because the direction along the line in DrawArrow always points toward
        /// larger Y. Example: a line drawn upward with BeginStyle OpenArrow is drawn with
        /// ClosedArrow at its begin point.
        /// </summary>
        private void Trigger(LineAnnotationInfo moreInfo, PointF startPoint, PointF endPoint,
            out AnnotationLineEnding beginStyle, out AnnotationLineEnding endStyle)
        {
            beginStyle = moreInfo.BeginStyle;
            endStyle = moreInfo.EndStyle;
            var tempBeginStyle = moreInfo.BeginStyle;
            var tempEndStyle = moreInfo.EndStyle;
            if (endPoint.Y < startPoint.Y)
            {
                if (tempBeginStyle == AnnotationLineEnding.OpenClosed)
                {
                    beginStyle = AnnotationLineEnding.ClosedOpen;
                    return;
                }
                else if (tempBeginStyle == AnnotationLineEnding.OpenArrow)
                {
                    beginStyle = AnnotationLineEnding.ClosedArrow;
                    return;
                }
                else if (tempBeginStyle == AnnotationLineEnding.ClosedOpen)
                {
                    beginStyle = AnnotationLineEnding.OpenClosed;
                    return;
                }
                else if (tempBeginStyle == AnnotationLineEnding.ClosedArrow)
                {
                    beginStyle = AnnotationLineEnding.OpenArrow;
                    return;
                }
            }
            else
            {
                if (tempEndStyle == AnnotationLineEnding.OpenClosed)
                {
                    endStyle = AnnotationLineEnding.ClosedOpen;
                    return;
                }
                else if (tempEndStyle == AnnotationLineEnding.OpenArrow)
                {
                    endStyle = AnnotationLineEnding.ClosedArrow;
                    return;
                }
                else if (tempEndStyle == AnnotationLineEnding.ClosedOpen)
                {
                    endStyle = AnnotationLineEnding.OpenClosed;
                    return;
                }
                else if (tempEndStyle == AnnotationLineEnding.ClosedArrow)
                {
                    endStyle = AnnotationLineEnding.OpenArrow;
                    return;
                }
            }
        }

        //angle = angle at origin
        //position = for round arrowheads, thus is origin
        private void DrawArrow(Path currentPath, double angle, AnnotationLineEnding style, PointF position = new PointF())
        {
            //Length of 1 dash (as well as diameter of round arrowhead)
            var dashLength = 8 * MoreInfo.Thickness;
            //The radius of both round arrowheads and imaginary arrows, which consist of several main dashes
            var arrowRadius = dashLength / 2;

            // Sizes use raw MoreInfo.Thickness, with no DisplayRatio or dp conversion: thickness 2
            // gives dashLength 16 and arrowRadius 8. Below, p is (cos, sin), perpendicular to the
            // line, u is (-sin, cos), along it, and S is the path's current point.
            switch (style)
            {
                // Leaves the path empty, so nothing is drawn at this end.
                case AnnotationLineEnding.None: return;

                // Steps back one radius, then draws a full dash, giving a crossbar of length
                // dashLength centred on S and perpendicular to the line.
                case AnnotationLineEnding.Open:
                    currentPath.RLineTo(-(float)System.Math.Cos(angle) * arrowRadius, -(float)System.Math.Sin(angle) * arrowRadius);
                    currentPath.RLineTo((float)System.Math.Cos(angle) * dashLength, (float)System.Math.Sin(angle) * dashLength);
                    break;

                // Starts at S - r·p + √3·r·u and traces a closed triangle with its tip at S, base
                // width dashLength and side length dashLength; the fill paint later fills it.
                case AnnotationLineEnding.OpenClosed:
                    currentPath.RMoveTo(-(float)System.Math.Cos(angle) * arrowRadius, -(float)System.Math.Sin(angle) * arrowRadius);
                    currentPath.RMoveTo(-(float)(System.Math.Sqrt(3) * arrowRadius * System.Math.Sin(angle)),
                        (float)(System.Math.Sqrt(3) * arrowRadius * System.Math.Cos(angle)));
                    currentPath.RLineTo((float)System.Math.Cos(angle) * dashLength, (float)System.Math.Sin(angle) * dashLength);
                    currentPath.RLineTo(-(float)System.Math.Cos(angle) * arrowRadius + (float)(System.Math.Sqrt(3) * arrowRadius * System.Math.Sin(angle)),
                        -(float)System.Math.Sin(angle) * arrowRadius - (float)(System.Math.Sqrt(3) * arrowRadius * System.Math.Cos(angle)));

                    currentPath.RLineTo(-(float)System.Math.Cos(angle) * arrowRadius - (float)(System.Math.Sqrt(3) * arrowRadius * System.Math.Sin(angle)),
                        -(float)System.Math.Sin(angle) * arrowRadius + (float)(System.Math.Sqrt(3) * arrowRadius * System.Math.Cos(angle)));
                    break;

                // Mirror image of OpenClosed: the same triangle with its base at S - √3·r·u, on
                // the other side of the tip along the line.
                case AnnotationLineEnding.ClosedOpen:
                    currentPath.RMoveTo(-(float)System.Math.Cos(angle) * arrowRadius, -(float)System.Math.Sin(angle) * arrowRadius);
                    currentPath.RMoveTo((float)(System.Math.Sqrt(3) * arrowRadius * System.Math.Sin(angle)), (float)(-System.Math.Sqrt(3) * arrowRadius * System.Math.Cos(angle)));
                    currentPath.RLineTo((float)System.Math.Cos(angle) * dashLength, (float)System.Math.Sin(angle) * dashLength);
                    currentPath.RLineTo(-(float)System.Math.Cos(angle) * arrowRadius - (float)(System.Math.Sqrt(3) * arrowRadius * System.Math.Sin(angle)),
                        -(float)System.Math.Sin(angle) * arrowRadius + (float)(System.Math.Sqrt(3) * arrowRadius * System.Math.Cos(angle)));

                    currentPath.RLineTo(-(float)System.Math.Cos(angle) * arrowRadius + (float)(System.Math.Sqrt(3) * arrowRadius * System.Math.Sin(angle)),
                    -(float)System.Math.Sin(angle) * arrowRadius - (float)(System.Math.Sqrt(3) * arrowRadius * System.Math.Cos(angle)));
                    break;

                // Starts at S + r·p + √3·r·u and draws two arms of length dashLength meeting at S,
                // 30° either side of the line; the last segment retraces an arm back to the tip,
                // so the V stays open.
                case AnnotationLineEnding.OpenArrow:
                    currentPath.RMoveTo((float)System.Math.Cos(angle) * arrowRadius, (float)System.Math.Sin(angle) * arrowRadius);
                    currentPath.RMoveTo(-(float)(System.Math.Sqrt(3) * arrowRadius * System.Math.Sin(angle)), (float)(System.Math.Sqrt(3) * arrowRadius * System.Math.Cos(angle)));

                    currentPath.RLineTo(-(float)System.Math.Cos(angle) * arrowRadius + (float)(System.Math.Sqrt(3) * arrowRadius * System.Math.Sin(angle)),
                        -(float)System.Math.Sin(angle) * arrowRadius - (float)(System.Math.Sqrt(3) * arrowRadius * System.Math.Cos(angle)));
                    currentPath.RLineTo(-(float)System.Math.Cos(angle) * arrowRadius - (float)(System.Math.Sqrt(3) * arrowRadius * System.Math.Sin(angle)),
                        -(float)System.Math.Sin(angle) * arrowRadius + (float)(System.Math.Sqrt(3) * arrowRadius * System.Math.Cos(angle)));
                    currentPath.RLineTo((float)System.Math.Cos(angle) * arrowRadius + (float)(System.Math.Sqrt(3) * arrowRadius * System.Math.Sin(angle)),
                        (float)System.Math.Sin(angle) * arrowRadius - (float)(System.Math.Sqrt(3) * arrowRadius * System.Math.Cos(angle)));

                    break;

                // Same V as OpenArrow but opening toward -u; the two differ only in which way
                // along the line they open, which is why Trigger swaps them.
                case AnnotationLineEnding.ClosedArrow:
                    currentPath.RMoveTo((float)System.Math.Cos(angle) * arrowRadius, (float)System.Math.Sin(angle) * arrowRadius);
                    currentPath.RMoveTo((float)(System.Math.Sqrt(3) * arrowRadius * System.Math.Sin(angle)), (float)(-System.Math.Sqrt(3) * arrowRadius * System.Math.Cos(angle)));

                    currentPath.RLineTo(-(float)System.Math.Cos(angle) * arrowRadius - (float)(System.Math.Sqrt(3) * arrowRadius * System.Math.Sin(angle)),
                        -(float)System.Math.Sin(angle) * arrowRadius + (float)(System.Math.Sqrt(3) * arrowRadius * System.Math.Cos(angle)));
                    currentPath.RLineTo(-(float)System.Math.Cos(angle) * arrowRadius + (float)(System.Math.Sqrt(3) * arrowRadius * System.Math.Sin(angle)),
                        -(float)System.Math.Sin(angle) * arrowRadius - (float)(System.Math.Sqrt(3) * arrowRadius * System.Math.Cos(angle)));
                    currentPath.RLineTo((float)System.Math.Cos(angle) * arrowRadius - (float)(System.Math.Sqrt(3) * arrowRadius * System.Math.Sin(angle)),
                        (float)System.Math.Sin(angle) * arrowRadius + (float)(System.Math.Sqrt(3) * arrowRadius * System.Math.Cos(angle)));
                    break;

                // Same crossbar as Open, turned 30° (π/6) from the perpendicular.
                case AnnotationLineEnding.OpenReversed:
                    angle += System.Math.PI / 6;
                    currentPath.RLineTo(-(float)System.Math.Cos(angle) * arrowRadius, -(float)System.Math.Sin(angle) * arrowRadius);
                    currentPath.RLineTo((float)System.Math.Cos(angle) * dashLength, (float)System.Math.Sin(angle) * dashLength);
                    break;

                // Moves one radius along the line, then traces four segments through S - r·p, S -
                // r·u and S + r·p back to the start. The result is a closed outline whose corners
                // lie one radius from S on the line and on its perpendicular.
                case AnnotationLineEnding.Square:
                    currentPath.RMoveTo(-(float)System.Math.Sin(angle) * arrowRadius, (float)System.Math.Cos(angle) * arrowRadius);
                    currentPath.RLineTo(-(float)System.Math.Cos(angle) * arrowRadius + (float)System.Math.Sin(angle) * arrowRadius,
                        -(float)System.Math.Sin(angle) * arrowRadius - (float)System.Math.Cos(angle) * arrowRadius);

                    currentPath.RLineTo((float)System.Math.Cos(angle) * arrowRadius + (float)System.Math.Sin(angle) * arrowRadius,
                        (float)System.Math.Sin(angle) * arrowRadius - (float)System.Math.Cos(angle) * arrowRadius);

                    currentPath.RLineTo((float)System.Math.Cos(angle) * arrowRadius - (float)System.Math.Sin(angle) * arrowRadius,
                        (float)System.Math.Sin(angle) * arrowRadius + (float)System.Math.Cos(angle) * arrowRadius);

                    currentPath.RLineTo(-(float)System.Math.Cos(angle) * arrowRadius - (float)System.Math.Sin(angle) * arrowRadius,
                        -(float)System.Math.Sin(angle) * arrowRadius + (float)System.Math.Cos(angle) * arrowRadius);
                    break;

                // Starts at S + r·u - r·p and traces a closed square of side dashLength centred on
                // S, with sides parallel and perpendicular to the line.
                case AnnotationLineEnding.Diamond:
                    currentPath.RMoveTo(-(float)(System.Math.Sin(angle) * arrowRadius + System.Math.Cos(angle) * arrowRadius),
                        (float)(System.Math.Cos(angle) * arrowRadius - System.Math.Sin(angle) * arrowRadius));
                    currentPath.RLineTo((float)(System.Math.Sin(angle) * dashLength), -(float)(System.Math.Cos(angle) * dashLength));
                    currentPath.RLineTo((float)(System.Math.Cos(angle) * dashLength), (float)(System.Math.Sin(angle) * dashLength));
                    currentPath.RLineTo(-(float)(System.Math.Sin(angle) * dashLength), (float)(System.Math.Cos(angle) * dashLength));
                    currentPath.RLineTo(-(float)(System.Math.Cos(angle) * dashLength), -(float)(System.Math.Sin(angle) * dashLength));
                    break;

                // Circle of radius arrowRadius at the absolute center; the default position is
                // (0,0), which is why the Round callers pass the endpoint.
                case AnnotationLineEnding.Round:
                    currentPath.AddCircle(position.X, position.Y, arrowRadius, Path.Direction.Cw);
                    break;
            }
        }

        /// <summary>
        /// Rebuilds paints on every draw from the current MoreInfo, draws the visible line, then
        /// regenerates the hit bitmap so hit tests match what was just drawn.
        /// </summary>
        protected override void OnDrawContent(Canvas canvas, Rect rect)
        {
            _croppedRectangle = MoreInfo.GetCroppingRectangle();
            var linePaint = new Paint(PaintFlags.AntiAlias);
            linePaint.SetStyle(Paint.Style.Stroke);
            linePaint.StrokeJoin = Paint.Join.Round;
            linePaint.StrokeCap = Paint.Cap.Round;
            linePaint.Color = new Color(MoreInfo.Color % 256, (MoreInfo.Color >> 8) % 256, (MoreInfo.Color >> 16) % 256, (int)(MoreInfo.Opacity * 2.55));
            linePaint.StrokeWidth = System.Math.Max(Setup.ConvertDpToPixel(MoreInfo.Thickness * DisplayRatio), 1.0f);

            // A null pattern leaves the stroke solid; otherwise the pattern becomes dash intervals
            // starting at phase 0.
            var lineStylePattern = this.GetPattern(MoreInfo.LineStyle);

            if (lineStylePattern != null)
            {
                linePaint.SetPathEffect(new DashPathEffect(lineStylePattern, 0.0f));
            }

            //Create the Paint for FillColor
            Paint fillPaint = new Paint(PaintFlags.AntiAlias);
            fillPaint.SetStyle(Paint.Style.Fill);
            fillPaint.StrokeJoin = Paint.Join.Round;
            // Fill uses FillColor, with the same byte order and opacity scaling as the stroke.
            fillPaint.Color = new Color(MoreInfo.FillColor % 256, (MoreInfo.FillColor >> 8) % 256, (MoreInfo.FillColor >> 16) % 256, (int)(MoreInfo.Opacity * 2.55));

            DrawOnCanvas(canvas, rect, linePaint, fillPaint);

            // Draw hit test bitmap
            DrawHitTestBitmap();
        }

        /// <summary>
        /// Size is the view minus DrawingInset on each side, matching the rect IsPointInView tests
        /// against. A zero dimension is raised to 1 because Android cannot create a bitmap with
        /// zero width or height.
        /// </summary>
        private void DrawHitTestBitmap()
        {
            var bitmapWidth = (int)(Width - 2 * DrawingInset);
            var bitmapHeight = (int)(Height - 2 * DrawingInset);
            if (bitmapWidth == 0)
            {
                bitmapWidth = 1;
            }

            if (bitmapHeight == 0)
            {
                bitmapHeight = 1;
            }

            // Display metrics come from the default display and set the new bitmap's density.
            var metrics = new Android.Util.DisplayMetrics();
            Context.GetSystemService(Context.WindowService).JavaCast<global::Android.Views.IWindowManager>()
                .DefaultDisplay.GetMetrics(metrics);
            // The previous bitmap is released before a new one is made on each redraw.
            _hittestBitmap?.Dispose();
            _hittestBitmap = null;
            // Alpha8 stores only alpha, so the red paint color only matters for its opacity;
            // IsPointInView checks nothing but alpha.
            _hittestBitmap = Bitmap.CreateBitmap(metrics, bitmapWidth, bitmapHeight, Bitmap.Config.Alpha8);
            var bitmapCanvas = new Canvas(_hittestBitmap);
            var paint = new Paint(PaintFlags.AntiAlias);
            paint.SetStyle(Paint.Style.Stroke);
            paint.StrokeJoin = Paint.Join.Round;
            paint.StrokeCap = Paint.Cap.Round;
            paint.Color = Color.Red;
            // Real stroke width or HitTestWidth / ScaleFactor, whichever is larger; a 3 px line at
            // ScaleFactor 1 is hit-tested as 50 px wide.
            paint.StrokeWidth = System.Math.Max(Setup.ConvertDpToPixel(MoreInfo.Thickness * DisplayRatio), HitTestWidth / ScaleFactor);
            // Sets every pixel to zero alpha, so only the stroked line counts as a hit.
            bitmapCanvas.DrawColor(Color.Transparent);

            DrawOnCanvas(bitmapCanvas, new Rect(0, 0, bitmapWidth, bitmapHeight), paint);
        }

        /// <summary>
        /// Maps a point in unrotated content space into a rect of the given rotated width and
        /// height. Example: rotation 90, width 100, point (10,30) gives (70,10). Any rotation other
        /// than 90, 180 or 270, including 0, returns the point unchanged.
        /// </summary>
        private PointF RotatePoint(PointF point, float currentWidth, float currentHeight, int rotation)
        {
            switch (rotation)
            {
                case 90:
                    return new PointF(currentWidth - point.Y, point.X);
                case 180:
                    return new PointF(currentWidth - point.X, currentHeight - point.Y);
                case 270:
                    return new PointF(point.Y, currentHeight - point.X);
                default:
                    return point;
            }
        }

        /// <summary>
        /// x and y use the same coordinate frame as Left and Top. Points outside the inset rect, or
        /// with a transparent hit-bitmap pixel, still count if they fall in either endpoint area.
        /// </summary>
        public override bool IsPointInView(int x, int y)
        {
            var rect = new Rect(Left, Top, Right, Bottom);
            rect.Inset((int)DrawingInset, (int)DrawingInset);
            if (!rect.Contains(x, y))
                    return IsPointInLineEndArea(x, y) || IsPointInLineStartArea(x, y);
            // We are making the hit test bitmap out-of-shape, plus we want most points inside to be touchable.
            // So first we make the point relative to rect. Then we test if it is in the bitmap or already on
            // the background(useless part, which is ok to be outside of shape).
            var bitmapX = x - rect.Left;
            // Converts the point to bitmap coordinates by subtracting the inset rect's origin.
            var bitmapY = y - rect.Top;
            if (_hittestBitmap != null)
            {
                // A coordinate equal to the bitmap's size passes this check and is clamped to the
                // last pixel below, so edge touches do not make GetPixel fail.
                if (bitmapX < 0 || bitmapX > _hittestBitmap.Width || bitmapY < 0 || bitmapY > _hittestBitmap.Height)
                    return IsPointInLineEndArea(x, y) || IsPointInLineStartArea(x, y);
                if (bitmapX == _hittestBitmap.Width)
                    bitmapX--;
                if (bitmapY == _hittestBitmap.Height)
                    bitmapY--;
                var color = new Color(_hittestBitmap.GetPixel(bitmapX, bitmapY));
                // Any nonzero alpha is a hit, so the antialiased edge of the widened stroke counts
                // too.
                if (color.A != 0)
                {
                    return true;
                }
            }
            return IsPointInLineEndArea(x, y) || IsPointInLineStartArea(x, y);
        }

        /// <summary>
        /// Computes the end point exactly as DrawOnCanvas does, offset by the view's own Left and
        /// Top. The point is a hit if it lies within a square of half-side 1.5 × LargeInset; with
        /// LargeInset 20, that is within 30 px on each axis.
        /// </summary>
        public override bool IsPointInLineEndArea(int x, int y)
        {
            var rect = new Rect(Left, Top, Right, Bottom);
            rect.Inset((int)DrawingInset, (int)DrawingInset);

            var point = RotatePoint(new PointF(Setup.ConvertDpToPixel((MoreInfo.EndPosition.X - _croppedRectangle.Left) * DisplayRatio),
                Setup.ConvertDpToPixel((MoreInfo.EndPosition.Y - _croppedRectangle.Top) * DisplayRatio)), rect.Width(), rect.Height(), PageRotation);

            point.X += rect.Left;
            point.Y += rect.Top;

            return (System.Math.Abs(x - point.X) < LargeInset * 1.5 && System.Math.Abs(y - point.Y) < LargeInset * 1.5);
        }

        /// <summary>
        /// Same test as IsPointInLineEndArea, applied to the begin point.
        /// </summary>
        public override bool IsPointInLineStartArea(int x, int y)
        {
            var rect = new Rect(Left, Top, Right, Bottom);
            rect.Inset((int)DrawingInset, (int)DrawingInset);

            var point = RotatePoint(new PointF(Setup.ConvertDpToPixel((MoreInfo.BeginPosition.X - _croppedRectangle.Left) * DisplayRatio),
                Setup.ConvertDpToPixel((MoreInfo.BeginPosition.Y - _croppedRectangle.Top) * DisplayRatio)), rect.Width(), rect.Height(), PageRotation);

            point.X += rect.Left;
            point.Y += rect.Top;

            return (System.Math.Abs(x - point.X) < LargeInset * 1.5 && System.Math.Abs(y - point.Y) < LargeInset * 1.5);
        }

        /// <summary>
        /// Uses view-local coordinates because this canvas belongs to the view. A handle at one
        /// endpoint is drawn only when the other end is disabled, and it is large when its own end
        /// is enabled. With both ends enabled nothing is drawn; with neither enabled, both points
        /// get medium handles.
        /// </summary>
        protected override void OnDrawBorder(Canvas canvas)
        {
            var rect = new Rect(0, 0, Width, Height);
            rect.Inset((int)DrawingInset, (int)DrawingInset);

            var beginPoint = RotatePoint(new PointF(Setup.ConvertDpToPixel((MoreInfo.BeginPosition.X - _croppedRectangle.Left) * DisplayRatio),
                Setup.ConvertDpToPixel((MoreInfo.BeginPosition.Y - _croppedRectangle.Top) * DisplayRatio)), rect.Width(), rect.Height(), PageRotation);

            var endPoint = RotatePoint(new PointF(Setup.ConvertDpToPixel((MoreInfo.EndPosition.X - _croppedRectangle.Left) * DisplayRatio),
                Setup.ConvertDpToPixel((MoreInfo.EndPosition.Y - _croppedRectangle.Top) * DisplayRatio)), rect.Width(), rect.Height(), PageRotation);

            // Used for the white ring; the shadow layer set below gives it a black drop shadow of
            // radius LargeInset.
            var whitePaint = new Paint
            {
                AntiAlias = true,
                Dither = true,
                StrokeJoin = Paint.Join.Round,
                StrokeWidth = 6,
                Color = new Color(AndroidX.Core.Content.ContextCompat.GetColor(Context, Resource.Color.applicationColor_white))
            };

            var disabledPaint = new Paint
            {
                AntiAlias = true,
                Dither = true,
                StrokeJoin = Paint.Join.Round,
                StrokeWidth = 6,
                Color = new Color(AndroidX.Core.Content.ContextCompat.GetColor(Context, Resource.Color.applicationColor_Gray6))
            };
            disabledPaint.SetStyle(Paint.Style.FillAndStroke);

            whitePaint.SetShadowLayer(LargeInset, LargeInset / 3, LargeInset / 2, Color.Black);
            whitePaint.SetStyle(Paint.Style.FillAndStroke);

            var disabledPaintWithShadow = new Paint
            {
                AntiAlias = true,
                Dither = true,
                StrokeJoin = Paint.Join.Round,
                StrokeWidth = 6,
                Color = new Color(AndroidX.Core.Content.ContextCompat.GetColor(Context, Resource.Color.applicationColor_Gray7))
            };
            disabledPaintWithShadow.SetStyle(Paint.Style.FillAndStroke);

            var shadowPaint = new Paint
            {
                AntiAlias = true,
                Dither = true,
                StrokeJoin = Paint.Join.Round,
                StrokeWidth = 6,
                Color = new Color(AndroidX.Core.Content.ContextCompat.GetColor(Context, Resource.Color.applicationColor_DarkGray))
            };
            shadowPaint.SetStyle(Paint.Style.FillAndStroke);

            // Layering order is shadow disc (size + 5), then the white disc, then the smaller gray
            // centre, so each later circle sits inside the earlier ones.
            if (!IsBeginEnabled)
            {
                canvas.DrawCircle(endPoint.X + rect.Left, endPoint.Y + rect.Top, ((IsEndEnabled ? LargeInset : MediumInset) + 5) / 2.0f, shadowPaint);
            }

            if (!IsEndEnabled)
            {
                canvas.DrawCircle(beginPoint.X + rect.Left, beginPoint.Y + rect.Top, ((IsBeginEnabled ? LargeInset : MediumInset) + 5) / 2.0f, shadowPaint);
            }

            if (!IsEndEnabled)
            {
                canvas.DrawCircle(beginPoint.X + rect.Left, beginPoint.Y + rect.Top, ((IsBeginEnabled ? LargeInset : MediumInset)) / 2.0f, whitePaint);
            }

            if (!IsEndEnabled)
            {
                // The gray centre is one size step smaller than the white disc: MediumInset inside
                // LargeInset when this end is enabled, DrawingInset inside MediumInset when it is
                // not.
                canvas.DrawCircle(beginPoint.X + rect.Left, beginPoint.Y + rect.Top, ((IsBeginEnabled ? MediumInset : DrawingInset)) / 2.0f, IsBeginEnabled ? disabledPaintWithShadow : disabledPaint);
            }

            if (!IsBeginEnabled)
            {
                canvas.DrawCircle(endPoint.X + rect.Left, endPoint.Y + rect.Top, ((IsEndEnabled ? LargeInset : MediumInset)) / 2.0f, whitePaint);
            }

            if (!IsBeginEnabled)
            {
                canvas.DrawCircle(endPoint.X + rect.Left, endPoint.Y + rect.Top, ((IsEndEnabled ? MediumInset : DrawingInset)) / 2.0f, IsEndEnabled ? disabledPaintWithShadow : disabledPaint);
            }
        }
    }
}
