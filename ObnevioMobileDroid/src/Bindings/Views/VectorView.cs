/*
 * Draws a vector annotation as a stroked path clipped to its cropping rectangle, and keeps an
 * offscreen copy of the same path for touch detection. OnDrawContent builds a paint from the
 * annotation's colour, opacity and thickness, draws through DrawOnCanvas, then redraws the
 * hit-test bitmap. That bitmap uses a wider stroke. IsPointInView treats any non-transparent pixel
 * in it under the touch as a hit. Points are shifted by the cropping rectangle's top-left corner,
 * scaled, and rotated for the page rotation. The cropping rectangle is recomputed whenever the
 * annotation is translated.
 */
using System;
using System.ComponentModel;

using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Droid.Util;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    public class VectorView : AnnotationView<VectorAnnotationInfo>
    {
        /// <summary>
        /// Cached copy of the annotation's cropping rectangle; DrawOnCanvas and ContentRectangle
        /// both read it.
        /// </summary>
        private RectangleInfo _croppedRectangle;
        /// <summary>
        /// Holds the last hit-test drawing. It stays null until a draw with nonzero size, and then
        /// IsPointInView finds no hits.
        /// </summary>
        private Bitmap _hittestBitmap;
        /// <summary>
        /// Minimum hit-test stroke width, divided by ScaleFactor before use.
        /// </summary>
        private const float HitTestWidth = 50;

        public VectorView(Context context, AnnotationInfo info, int pageRotation, float scaleFactor, float displayRatio) : base(context, info, pageRotation, scaleFactor, displayRatio)
        {
            _croppedRectangle = MoreInfo.GetCroppingRectangle();
        }

        /// <summary>
        /// The area that the annotation covers.
        /// </summary>
        public override RectF ContentRectangle
        {
            get
            {
                return new RectF(_croppedRectangle.Left * DisplayRatio, _croppedRectangle.Top * DisplayRatio,
                    _croppedRectangle.Right * DisplayRatio, _croppedRectangle.Bottom * DisplayRatio);
            }
        }

        /// <summary>
        /// Handles what happens when the info property of the annotation is changed.
        /// </summary>
        /// <param name="sender">Object that is sending the event.</param>
        /// <param name="e">Event arguments.</param>
        protected override void OnAnnotationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A translation moves the points, so the cropping offset must be refreshed before the
            // base handler reacts.
            if (e.PropertyName == "Translate")
            {
                _croppedRectangle = MoreInfo.GetCroppingRectangle();
            }

            base.OnAnnotationPropertyChanged(sender, e);
        }

        private void DrawOnCanvas(Canvas canvas, Android.Graphics.Rect rect, Paint paint)
        {
            Path path = new Path();
            bool start = true;
            foreach (PointInfo point in MoreInfo.Points)
            {
                // A null point ends the current stroke: the path so far is drawn, and the next
                // point starts a new path with MoveTo.
                if (point == null)
                {
                    canvas.DrawPath(path, paint);
                    path = new Path();
                    start = true;
                }
                else
                {
                    // Subtract offset of cropping area
                    PointF rotatedPoint = RotatePoint(
                        new PointF(Setup.ConvertDpToPixel((point.X - _croppedRectangle.Left) * DisplayRatio),
                              Setup.ConvertDpToPixel((point.Y - _croppedRectangle.Top) * DisplayRatio)),
                        rect.Width(), rect.Height(),
                        PageRotation);
                    if (start)
                    {
                        path.MoveTo(rotatedPoint.X + rect.Left, rotatedPoint.Y + rect.Top);
                        start = false;
                    }
                    else
                    {
                        path.LineTo(rotatedPoint.X + rect.Left, rotatedPoint.Y + rect.Top);
                    }
                }
            }

            // Draw polygon fill if appropriate
            if (Info.Type == AnnotationType.Polygon)
            {
                // A FillColor of -1 means no fill. Otherwise the packed value holds red in the low
                // byte, then green, then blue. Opacity runs 0 to 100 and becomes alpha through the
                // factor 2.55; for example, 50 gives 127.
                Paint fillPaint = new Paint
                {
                    Color = MoreInfo.FillColor == -1 ? Color.Transparent : new Color(MoreInfo.FillColor % 256, (MoreInfo.FillColor >> 8) % 256, (MoreInfo.FillColor >> 16) % 256, (int)(MoreInfo.Opacity * 2.55))
                };
                canvas.DrawPath(path, fillPaint);
            }

            canvas.DrawPath(path, paint);
        }

        /// <summary>
        /// Draws the vector annotation visuals.
        /// </summary>
        /// <param name="canvas">Canvas to paint the treatment on.</param>
        /// <param name="rect">Rectangle area to paint the treatment on.</param>
        protected override void OnDrawContent(Canvas canvas, Android.Graphics.Rect rect)
        {
            Paint paint = new Paint(PaintFlags.AntiAlias)
            {
            };
            paint.SetStyle(Paint.Style.Stroke);
            paint.StrokeJoin = Paint.Join.Round;
            paint.StrokeCap = Paint.Cap.Round;
            // Uses the same packing and opacity scaling as the fill colour.
            paint.Color = new Color(MoreInfo.Color % 256, (MoreInfo.Color >> 8) % 256, (MoreInfo.Color >> 16) % 256, (int)(MoreInfo.Opacity * 2.55));
            // The stroke is never thinner than one pixel, even for very small thickness or display
            // ratio.
            paint.StrokeWidth = Math.Max(Setup.ConvertDpToPixel(MoreInfo.Thickness * DisplayRatio), 1.0f);

            DrawOnCanvas(canvas, rect, paint);

            // The hit-test bitmap is rebuilt on every content draw, so it follows the latest
            // points and size.
            DrawHitTestBitmap();
        }

        private void DrawHitTestBitmap()
        {
            // Account for inset
            int width = (int)(Width - 2 * DrawingInset);
            // Both dimensions exclude the drawing inset on each side, matching the rectangle
            // IsPointInView uses.
            int height = (int)(Height - 2 * DrawingInset);

            // At zero size no bitmap is created, and any earlier bitmap is kept.
            if (width == 0)
            {
                return;
            }

            if (height == 0)
            {
                return;
            }

            DisplayMetrics displayMetrics = new DisplayMetrics();
            Context.GetSystemService("window").JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(displayMetrics);
            // Recycling frees the previous bitmap's pixels before it is replaced.
            _hittestBitmap?.Recycle();
            _hittestBitmap = Android.Graphics.Bitmap.CreateBitmap(displayMetrics, width, height, Bitmap.Config.Argb8888);

            // Create canvas for offscreen drawing
            Canvas hittestCanvas = new Canvas(_hittestBitmap);

            // Reuse DrawOnCanvas to draw hit-test bitmap
            Paint paint = new Paint(PaintFlags.AntiAlias)
            {
            };
            paint.SetStyle(Paint.Style.Stroke);
            paint.StrokeJoin = Paint.Join.Round;
            paint.StrokeCap = Paint.Cap.Round;
            paint.Color = Color.Red;
            // The stroke is widened so thin lines stay easy to touch; at a ScaleFactor of 2 it is
            // at least 25 pixels.
            paint.StrokeWidth = Math.Max(Setup.ConvertDpToPixel(MoreInfo.Thickness * DisplayRatio), HitTestWidth / ScaleFactor);

            hittestCanvas.DrawColor(Color.Transparent);
            // The bitmap covers only the inset area, so drawing starts at the origin.
            DrawOnCanvas(hittestCanvas, new Android.Graphics.Rect(0, 0, width, height), paint);
        }

        /// <summary>
        /// Maps a point into a page rotated by 90, 180 or 270 degrees; at 90, (x, y) becomes (width
        /// − y, x). Any other angle leaves the point unchanged.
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
        /// Check if a point is within the view.
        /// </summary>
        /// <param name="x">Horizontal coordinate</param>
        /// <param name="y">Vertical coordinate</param>
        /// <returns></returns>
        public override bool IsPointInView(int x, int y)
        {
            // Left, Top, Right and Bottom place the view in its parent's coordinates, which is the
            // space x and y arrive in.
            Android.Graphics.Rect rect = new Android.Graphics.Rect(Left, Top, Right, Bottom);
            rect.Inset((int)DrawingInset, (int)DrawingInset);
            if (!rect.Contains(x, y))
            {
                return false;
            }

            // Translate to offset to match dimensions of hittest bitmap
            int hittestX = x - rect.Left;
            // After the inset, the rectangle's top-left corner corresponds to pixel (0, 0) of the
            // hit-test bitmap.
            int hittestY = y - rect.Top;

            if (_hittestBitmap != null)
            {
                // This bounds check guards against any gap between the inset rectangle and the
                // bitmap size.
                if (hittestX < 0
                    || hittestX >= _hittestBitmap.Width
                    || hittestY < 0
                    || hittestY >= _hittestBitmap.Height)
                {
                    return false;
                }

                // Read pixel at point
                int pixel = _hittestBitmap.GetPixel(hittestX, hittestY);
                Color color = new Color(pixel);
                // The stroke colour does not matter; any pixel with nonzero alpha counts as a hit.
                if (color.A != 0)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
