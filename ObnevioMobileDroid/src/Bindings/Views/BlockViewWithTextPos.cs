/*
 * Draws a block annotation as a set of rectangles on a page view and decides which touches land on
 * it. Each rectangle in MoreInfo.Rectangles is shifted so the cropping rectangle's top-left
 * becomes the origin, scaled by DisplayRatio, passed through Setup.ConvertDpToPixel and rotated by
 * PageRotation. It is then added to one path whose shape depends on the annotation type.
 * OnDrawContent paints that path in the annotation's color and, on every draw, rebuilds an
 * alpha-only hit-test bitmap from the same path with a wider stroke. IsPointInView reads that
 * bitmap, so touches count only on drawn pixels and only after a draw has produced it.
 */
using Android.Content;
using Android.Runtime;
using Android.Widget;
using AndroidX.Core.View;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using System;
using System.ComponentModel;
using System.Drawing;
using Color = Android.Graphics.Color;
using Debug = System.Diagnostics.Debug;

namespace Obnevio.Mobile.Droid.Bindings.Views {
    public class BlockViewWithTextPos : AnnotationView<BlockAnnotationInfo> {

        #region Fields

        /// <summary>
        /// Origin for every rectangle coordinate in GetRotatedPointF and the source of
        /// ContentRectangle; it is read in the constructor and read again when the annotation
        /// reports a Translate change.
        /// </summary>
        private RectangleInfo _croppedRectangle;

        #endregion Fields
        #region Private Properties

        /// <summary>
        /// Alpha-only copy of the drawn shape, replaced by each OnDrawContent that has a positive
        /// area. It is null until the first such draw, or after a failed allocation, and while it
        /// is null IsPointInView accepts no point.
        /// </summary>
        Android.Graphics.Bitmap _hittestBitmap;
        /// <summary>
        /// Minimum hit-test stroke before scaling. It is divided by ScaleFactor, so at a
        /// ScaleFactor of 2 the stroked lines are at least 25 pixels wide in the hit-test bitmap.
        /// </summary>
        const float HitTestWidth = 50;

        #endregion Private Properties

        #region Public Properties

        public override bool CanEdit {
            //if the block annotation is created with text positions, the block is created from RTF, cannot be moved
            get {
                if (MoreInfo.hasTextPos) {
                    return false;
                } else {
                    return base.CanEdit;
                }
            }
        }

        #endregion Public Properties

        #region Constructor

        public BlockViewWithTextPos(Context context, AnnotationInfo info, int pageRotation, float scaleFactor, float displayRatio)
            : base(context, info, pageRotation, scaleFactor, displayRatio) {
            _croppedRectangle = MoreInfo.GetCroppingRectangle();
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// Scales the cropping rectangle by DisplayRatio only; unlike the points built in
        /// GetRotatedPointF, no dp conversion or rotation is applied.
        /// </summary>
        public override Android.Graphics.RectF ContentRectangle {
            get {
                return new Android.Graphics.RectF(
                            (float)_croppedRectangle.Left * DisplayRatio,
                            (float)_croppedRectangle.Top * DisplayRatio,
                            (float)_croppedRectangle.Right * DisplayRatio,
                            (float)_croppedRectangle.Bottom * DisplayRatio);
            }
        }

        #endregion Public Properties

        #region Event Listeners

        protected override void OnAnnotationPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == "Translate") {
                // The cropping rectangle is read again before the base handler is called, so it is
                // already current when the event is passed on.
                _croppedRectangle = MoreInfo.GetCroppingRectangle();
            }

            base.OnAnnotationPropertyChanged(sender, e);
        }

        #endregion Event Listeners

        #region Public Methods

        /// <summary>
        /// Draw the lines of black blocks on the canvas
        /// </summary>
        /// <param name="canvas">canvas</param>
        /// <param name="rect">block rect</param>
        /// <param name="linePaint">draw line</param>
        /// <param name="fillPaint">fill of black block</param>
        private void DrawOnCanvas(Android.Graphics.Canvas canvas, Android.Graphics.Rect rect, Android.Graphics.Paint linePaint, Android.Graphics.Paint fillPaint = null) {
            // All rectangles go into one path drawn by a single DrawPath call, so they share one
            // paint. Filled outlines that overlap are painted once as a union rather than stacking
            // their alpha.
            Android.Graphics.Path path = new Android.Graphics.Path();

            foreach (var rectangleInfo in MoreInfo.Rectangles) {
                // Types not listed below add nothing to the path.
                switch (Info.Type) {
                    case AnnotationType.Hilite:
                    case AnnotationType.HollowRedaction:
                        // set all rectangles with the same properties
                        var upLeftPointF = GetRotatedPointF(rect, rectangleInfo.Left, rectangleInfo.Top);
                        // Each rectangle becomes a closed outline: top-left, top-right,
                        // bottom-right, bottom-left and back to the start. Each corner is rotated
                        // on its own so the shape follows PageRotation, and adding rect.Left/Top
                        // moves it into the target rect.
                        path.MoveTo(upLeftPointF.X + rect.Left, upLeftPointF.Y + rect.Top);

                        var upRightPointF = GetRotatedPointF(rect, rectangleInfo.Right, rectangleInfo.Top);
                        path.LineTo(upRightPointF.X + rect.Left, upRightPointF.Y + rect.Top);

                        var downRightPointF = GetRotatedPointF(rect, rectangleInfo.Right, rectangleInfo.Bottom);
                        path.LineTo(downRightPointF.X + rect.Left, downRightPointF.Y + rect.Top);

                        var downLeftPointF = GetRotatedPointF(rect, rectangleInfo.Left, rectangleInfo.Bottom);
                        path.LineTo(downLeftPointF.X + rect.Left, downLeftPointF.Y + rect.Top);

                        path.LineTo(upLeftPointF.X + rect.Left, upLeftPointF.Y + rect.Top);
                        break;

                    //lines in the middle for redaction
                    case AnnotationType.Redaction:
                        // Direction 0 or 180, or any other multiple of 180, gives a horizontal
                        // line through the vertical middle. Any other direction gives a vertical
                        // line through the horizontal middle. The midpoint uses integer division,
                        // so Top 10 and Bottom 15 give 12.
                        if (MoreInfo.Direction % 180 == 0) {
                            var middleLeftPointF = GetRotatedPointF(rect, rectangleInfo.Left, (rectangleInfo.Top + rectangleInfo.Bottom) / 2);
                            path.MoveTo(middleLeftPointF.X + rect.Left, middleLeftPointF.Y + rect.Top);

                            var middleRightPointF = GetRotatedPointF(rect, rectangleInfo.Right, (rectangleInfo.Top + rectangleInfo.Bottom) / 2);
                            path.LineTo(middleRightPointF.X + rect.Left, middleRightPointF.Y + rect.Top);
                        } else {
                            var middleLeftPointF = GetRotatedPointF(rect, (rectangleInfo.Left + rectangleInfo.Right) / 2, rectangleInfo.Top);
                            path.MoveTo(middleLeftPointF.X + rect.Left, middleLeftPointF.Y + rect.Top);

                            var middleRightPointF = GetRotatedPointF(rect, (rectangleInfo.Left + rectangleInfo.Right) / 2, rectangleInfo.Bottom);
                            path.LineTo(middleRightPointF.X + rect.Left, middleRightPointF.Y + rect.Top);
                        }
                        break;

                    case AnnotationType.FakeRedaction:
                        // lines on baseline 4 sides
                        switch (MoreInfo.Direction) {
                            // The line runs along the edge the text rests on for that direction:
                            // the bottom for 0, the top for 180, the left for 90 and the right for
                            // 270. Any other Direction value draws nothing for this rectangle.
                            case 0: {
                                    var baseLinePointLeft = GetRotatedPointF(rect, rectangleInfo.Left, rectangleInfo.Bottom);
                                    path.MoveTo(baseLinePointLeft.X + rect.Left, baseLinePointLeft.Y + rect.Top);

                                    var baseLinePointRight = GetRotatedPointF(rect, rectangleInfo.Right, rectangleInfo.Bottom);
                                    path.LineTo(baseLinePointRight.X + rect.Left, baseLinePointRight.Y + rect.Top);
                                }
                                break;
                            case 180: {
                                    var baseLinePointLeft = GetRotatedPointF(rect, rectangleInfo.Left, rectangleInfo.Top);
                                    path.MoveTo(baseLinePointLeft.X + rect.Left, baseLinePointLeft.Y + rect.Top);

                                    var baseLinePointRight = GetRotatedPointF(rect, rectangleInfo.Right, rectangleInfo.Top);
                                    path.LineTo(baseLinePointRight.X + rect.Left, baseLinePointRight.Y + rect.Top);
                                }
                                break;
                            case 90: {
                                    var baseLinePointLeft = GetRotatedPointF(rect, rectangleInfo.Left, rectangleInfo.Top);
                                    path.MoveTo(baseLinePointLeft.X + rect.Left, baseLinePointLeft.Y + rect.Top);

                                    var baseLinePointRight = GetRotatedPointF(rect, rectangleInfo.Left, rectangleInfo.Bottom);
                                    path.LineTo(baseLinePointRight.X + rect.Left, baseLinePointRight.Y + rect.Top);
                                }
                                break;
                            case 270: {
                                    var baseLinePointLeft = GetRotatedPointF(rect, rectangleInfo.Right, rectangleInfo.Top);
                                    path.MoveTo(baseLinePointLeft.X + rect.Left, baseLinePointLeft.Y + rect.Top);

                                    var baseLinePointRight = GetRotatedPointF(rect, rectangleInfo.Right, rectangleInfo.Bottom);
                                    path.LineTo(baseLinePointRight.X + rect.Left, baseLinePointRight.Y + rect.Top);
                                }
                                break;
                        }

                        break;
                }
            }

            canvas.DrawPath(path, linePaint);
        }

        /// <summary>
        /// Turns a document coordinate into a point inside rect. It subtracts the cropping
        /// rectangle's top-left, scales by DisplayRatio, converts with Setup.ConvertDpToPixel, then
        /// rotates against rect's width and height. With Left 100, x 110 and DisplayRatio 2, the X
        /// passed to the conversion is 20. The result excludes rect.Left/Top, which callers add.
        /// </summary>
        PointF GetRotatedPointF(Android.Graphics.Rect rect, int x, int y) {
            PointF point = new PointF(
                Setup.ConvertDpToPixel((x - _croppedRectangle.Left) * DisplayRatio),
                Setup.ConvertDpToPixel((y - _croppedRectangle.Top) * DisplayRatio));

            return RotatePoint(point, rect.Width(), rect.Height(), PageRotation);
        }

        /// <summary>
        /// Draws the block's lines or rectangles with the annotation's color and refreshes the hit-test bitmap.
        /// </summary>
        protected override void OnDrawContent(Android.Graphics.Canvas canvas, Android.Graphics.Rect rect) {
            // Redaction and FakeRedaction are drawn as stroked lines; every other type fills the
            // closed outlines.
            Android.Graphics.Paint linePaint = new Android.Graphics.Paint(Android.Graphics.PaintFlags.AntiAlias);

            if (Info.Type == AnnotationType.Redaction || Info.Type == AnnotationType.FakeRedaction) {
                linePaint.SetStyle(Android.Graphics.Paint.Style.Stroke);
            } else {
                linePaint.SetStyle(Android.Graphics.Paint.Style.Fill);
            }

            linePaint.StrokeJoin = Android.Graphics.Paint.Join.Round;
            linePaint.StrokeCap = Android.Graphics.Paint.Cap.Round;

            int transparentAlpha = 255; //except for the two situations below, other types of annotations are opaque
            if (Info.Type == AnnotationType.Hilite || Info.Type == AnnotationType.HollowRedaction) {
                transparentAlpha = 127;
            }

            //if annotation is hollow redaction with a colored box inside
            if (Info.Type == AnnotationType.HollowRedaction && MoreInfo.Color != 0) {
                // A colored hollow redaction is painted as a light gray box at half alpha instead
                // of in its own color.
                linePaint.Color = new Color(0xee, 0xee, 0xee, transparentAlpha);
            } else { //set color
                // Color keeps red in its lowest byte, then green, then blue, so 0x0000FF gives red
                // 255, green 0, blue 0.
                linePaint.Color = new Color(MoreInfo.Color % 256, (MoreInfo.Color >> 8) % 256, (MoreInfo.Color >> 16) % 256, transparentAlpha);
            }

            // Line width is 4 dp scaled by DisplayRatio and converted to pixels, but never below 1
            // pixel.
            linePaint.StrokeWidth = Math.Max(Setup.ConvertDpToPixel(4 * DisplayRatio), 1);

            DrawOnCanvas(canvas, rect, linePaint);

            // The hit-test bitmap is rebuilt after each draw, so it follows the current size,
            // rotation and rectangles.
            DrawHitTestBitmap();
        }

        /// <summary>
        /// Renders the same path into an Alpha8 bitmap the size of the view minus DrawingInset on
        /// each side, for IsPointInView. Only the alpha channel is stored, so the red paint matters
        /// only in being opaque.
        /// </summary>
        void DrawHitTestBitmap() {
            //HitTest Bitmap
            int hittestBitmapWidth = (int)(Width - (DrawingInset * 2));
            int hittestBitmapHeight = (int)(Height - (DrawingInset * 2));

            // With no positive area the method returns before the old bitmap is disposed, so the
            // previous hit-test bitmap stays in use.
            if (hittestBitmapWidth <= 0) {
                return;
            }

            if (hittestBitmapHeight <= 0) {
                return;
            }

            Android.Util.DisplayMetrics outMetrics = new Android.Util.DisplayMetrics();
            Android.Views.Display display =
                Context.GetSystemService(Context.WindowService).JavaCast<Android.Views.IWindowManager>().DefaultDisplay;
            display.GetMetrics(outMetrics);

            // The old bitmap is released before the new one is allocated. If CreateBitmap throws,
            // the field stays null and no point hits until a later draw succeeds.
            _hittestBitmap?.Dispose();
            _hittestBitmap = null;
            // Allocation repeats while CreateBitmap returns null and stops at the first exception.
            do {
                try {
                    _hittestBitmap = Android.Graphics.Bitmap.CreateBitmap(outMetrics, hittestBitmapWidth, hittestBitmapHeight, Android.Graphics.Bitmap.Config.Alpha8);
                } catch {
                    return;
                }
            } while (_hittestBitmap == null);

            Android.Graphics.Canvas hittestCanvas = new Android.Graphics.Canvas(_hittestBitmap);

            Android.Graphics.Paint hittestPaint = new Android.Graphics.Paint(Android.Graphics.PaintFlags.AntiAlias);

            if (Info.Type == AnnotationType.Redaction || Info.Type == AnnotationType.FakeRedaction) {
                hittestPaint.SetStyle(Android.Graphics.Paint.Style.Stroke);
            } else {
                hittestPaint.SetStyle(Android.Graphics.Paint.Style.Fill);
            }

            hittestPaint.StrokeJoin = Android.Graphics.Paint.Join.Round;
            hittestPaint.StrokeCap = Android.Graphics.Paint.Cap.Round;
            hittestPaint.Color = Color.Red;
            // The hit stroke is the larger of the visible line width and HitTestWidth /
            // ScaleFactor, giving the stroked redaction types a wider touch target than they show.
            hittestPaint.StrokeWidth = Math.Max(Setup.ConvertDpToPixel(4 * DisplayRatio), HitTestWidth / ScaleFactor);

            hittestCanvas.DrawColor(Android.Graphics.Color.Transparent);
            // The bitmap rect starts at 0,0, so DrawOnCanvas adds no offset and rotates against
            // the bitmap's size. Bitmap pixels therefore line up with positions inside the view's
            // inset box.
            DrawOnCanvas(hittestCanvas, new Android.Graphics.Rect(0, 0, hittestBitmapWidth, hittestBitmapHeight), hittestPaint, null);
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Rotates a point clockwise inside a box of the given width and height: at 90, the point
        /// (10, 20) in a 100-wide box becomes (80, 10). Any rotation other than 90, 180 or 270,
        /// including 0, returns the point unchanged.
        /// </summary>
        private PointF RotatePoint(PointF point, float currentWidth, float currentHeight, int rotation) {
            switch (rotation) {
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

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Was point x, y on annotation if it is a highlight annotation
        /// Need to exclude transparent points even when it is inside a region of annotation
        /// </summary>
        /// <param name="x">point x</param>
        /// <param name="y">point y</param>
        /// <returns></returns>
        public override bool IsPointInView(int x, int y) {
            // x and y are in the same space as Left/Top/Right/Bottom, and the inset box matches
            // the area the hit-test bitmap was sized to.
            Android.Graphics.Rect r = new Android.Graphics.Rect(Left, Top, Right, Bottom);
            r.Inset((int)DrawingInset, (int)this.DrawingInset);

            if (r.Contains(x, y)) {
                int retX = x - r.Left;
                int retY = y - r.Top;

                // Without a hit-test bitmap, no point counts as inside.
                if (_hittestBitmap != null) {
                    // A coordinate equal to the width or height is rejected here, as GetPixel
                    // would reject it.
                    if (retX < 0 || retX >= _hittestBitmap.Width || retY < 0 || retY >= _hittestBitmap.Height) {
                        return false;
                    }

                    int pixel = _hittestBitmap.GetPixel(retX, retY);
                    Color col = new Color(pixel);
                    // Only pixels the path touched have non-zero alpha, so the empty space between
                    // rectangles and lines is rejected even inside the box.
                    if (col.A != 0) {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion Public Methods
    }
}
