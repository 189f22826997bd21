/*
 * Shows a four-corner cropping shape over an image and lets the user drag one corner at a time.
 * Corners are integer image-space points: drawing scales them by DisplayRatio and maps them
 * through the matrix from GetImageRotationMatrix, and touches are taken back through ScaleFactor,
 * the parent offset, the inverted matrix and DisplayRatio. A drag edits the list in place. If the
 * drag ends on a shape that fails the image processing manager's check or the local intersection,
 * size or duplicate checks, the last passing position is restored. InvalidateScrollViewAction and
 * GetImageRotationMatrix must be set before points are assigned or touches arrive, since
 * Invalidate and the touch path call them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    using View = Android.Views.View;
    /// <summary>
    /// Overlay view that draws the cropping area and lets the user drag its corners
    /// </summary>
    public class CroppingOverlayView : View
    {
        /// <summary>
        /// Resolved from the MvvmCross container in the field initializer, so the manager must be
        /// registered before the view is constructed.
        /// </summary>
        private readonly IImageProcessingManager _imageProcessingManager = Mvx.IoCProvider.Resolve<IImageProcessingManager>();
        private bool _shouldShowGrid;

        /// <summary>
        /// Assigned by reference, and drags replace entries inside that same list, so the caller
        /// who assigned it sees every edit. Touch handling and drawing do nothing unless it holds
        /// exactly four points.
        /// </summary>
        private IList<Tuple<int, int>> _croppingPoints;
        private const string CroppingAreaFillColor = "#500197CC";
        private const string CroppingAreaStrokeColor = "#FF0197CC";
        /// <summary>
        /// The view-space position of the dragged corner in the last shape that passed every check,
        /// taken after the inverse rotation but before division by DisplayRatio. Up and Cancel
        /// divide it back into image space to restore the corner.
        /// </summary>
        private float _lastValidX;
        private float _lastValidY;
        /// <summary>
        /// Set only by an accepted Down; Move and Up return false without it.
        /// </summary>
        private bool _isTouching;

        /// <summary>
        /// Index into CroppingPoints of the corner being dragged, or -1 when none; Up and Cancel
        /// reset it.
        /// </summary>
        private int _draggedCornerIndex = -1;
        private readonly Paint _paint = new Paint();
        public float ScaleFactor { get; set; } = 1;
        /// <summary>
        /// An image-space coordinate times this gives view space, and dividing by it goes back.
        /// </summary>
        public float DisplayRatio { get; set; } = 1;

        public CroppingOverlayView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public CroppingOverlayView(Context context) : base(context)
        {
        }

        public CroppingOverlayView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CroppingOverlayView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
        }

        public CroppingOverlayView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(
            context, attrs, defStyleAttr, defStyleRes)
        {
        }


        /// <summary>
        /// Whether or not the gride should be shown
        /// </summary>
        public bool ShouldShowGrid
        {
            get => _shouldShowGrid;
            set
            {
                _shouldShowGrid = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The cropping points
        /// </summary>
        public IList<Tuple<int, int>> CroppingPoints
        {
            get => _croppingPoints;
            set
            {
                _croppingPoints = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Called on every touch and every draw; its inverse takes touches back into the unrotated
        /// frame.
        /// </summary>
        public Func<Matrix> GetImageRotationMatrix { get; set; }

        public override bool OnTouchEvent(MotionEvent motionEvent)
        {
            if (CroppingPoints == null || CroppingPoints.Count != 4)
            {
                return true;
            }

            // Example: GetX 300 with ScaleFactor 2 and a parent Left of 50 gives x = 100. The
            // bounds test below uses these values before the inverse rotation.
            var x = (motionEvent.GetX() / ScaleFactor) - (Parent as View).Left;
            var y = (motionEvent.GetY() / ScaleFactor) - (Parent as View).Top;
            var isWithinBound = x >= 0 && y >= 0 && x <= (Parent as View).Width && y <= (Parent as View).Height;

            // Invert the matrix to get the original image coordinates back
            var imageRotationMatrix = GetImageRotationMatrix();
            Matrix invertedMatrix = new Matrix();
            imageRotationMatrix.Invert(invertedMatrix);
            var rotationPoint = new float[] { x, y };
            invertedMatrix.MapPoints(rotationPoint);
            x = rotationPoint[0];
            y = rotationPoint[1];

            switch (motionEvent.Action)
            {
                case MotionEventActions.Down:
                    // Returning false on Down tells Android this view does not take the gesture,
                    // so it receives no Move or Up for it.
                    if (!isWithinBound)
                    {
                        return false;
                    }

                    FindDraggingCorner(x, y);
                    if (_draggedCornerIndex >= 0)
                    {
                        // On press the corner snaps to the finger. The fallback used when the drag
                        // ends invalid starts at the corner's previous position (the half unit keeps
                        // truncation on release at the same value) and moves to the finger only
                        // when that shape passes every check.
                        var previousCorner = CroppingPoints[_draggedCornerIndex];
                        // Example: a corner at 203 with DisplayRatio 0.5 gives 101.75, which
                        // divides back to 203.5 and truncates to 203.
                        _lastValidX = (previousCorner.Item1 + 0.5f) * DisplayRatio;
                        _lastValidY = (previousCorner.Item2 + 0.5f) * DisplayRatio;
                        CroppingPoints[_draggedCornerIndex] = new Tuple<int, int>((int)(x / DisplayRatio), (int)(y / DisplayRatio));
                        if (_imageProcessingManager.IsCroppingAreaValid(CroppingPoints) && !HasSelfIntersection && !IsCroppingAreaTooSmall && !HaveSamePoints)
                        {
                            _lastValidX = x;
                            _lastValidY = y;
                        }
                        Invalidate();
                        _isTouching = true;
                    }
                    else
                    {
                        return false;
                    }

                    break;

                case MotionEventActions.Move:
                    if (!_isTouching)
                    {
                        return false;
                    }
                    if (!isWithinBound)
                    {
                        // Outside the parent the gesture stays claimed, but the corner is left
                        // where it was.
                        return true;
                    }
                    if (_draggedCornerIndex >= 0)
                    {
                        // The corner follows the finger even while the shape is invalid; only the
                        // fallback position waits for a shape that passes.
                        CroppingPoints[_draggedCornerIndex] = new Tuple<int, int>((int)(x / DisplayRatio), (int)(y / DisplayRatio));
                        if (_imageProcessingManager.IsCroppingAreaValid(CroppingPoints) && !HasSelfIntersection && !IsCroppingAreaTooSmall && !HaveSamePoints)
                        {
                            _lastValidX = x;
                            _lastValidY = y;
                        }
                        Invalidate();
                    }
                    else
                    { 
                        return false;
                    }
                    break;

                case MotionEventActions.Up:
                    if (!_isTouching)
                    {
                        return false;
                    }
                    if (_draggedCornerIndex >= 0)
                    {
                        CroppingPoints[_draggedCornerIndex] = new Tuple<int, int>((int)(x / DisplayRatio), (int)(y / DisplayRatio));

                        // The finger position is written first so the checks see the final shape.
                        // Leaving the bounds or failing any check puts back the last passing
                        // position instead.
                        if (!isWithinBound || !_imageProcessingManager.IsCroppingAreaValid(CroppingPoints) || HasSelfIntersection || IsCroppingAreaTooSmall || HaveSamePoints)
                        {
                            CroppingPoints[_draggedCornerIndex] = new Tuple<int, int>((int)(_lastValidX / DisplayRatio), (int)(_lastValidY / DisplayRatio));
                        }
                    }
                    _isTouching = false;
                    _draggedCornerIndex = -1;
                    Invalidate();
                    break;

                case MotionEventActions.Cancel:
                    // A cancelled drag falls back to the last passing position whatever the
                    // current shape is.
                    if (_isTouching && _draggedCornerIndex >= 0)
                    {
                        CroppingPoints[_draggedCornerIndex] = new Tuple<int, int>((int)(_lastValidX / DisplayRatio), (int)(_lastValidY / DisplayRatio));
                    }
                    _isTouching = false;
                    _draggedCornerIndex = -1;
                    Invalidate();
                    break;
            }

            return true;
        }

        /// <summary>
        /// Distances are squared and never rooted, since only the order matters. The image-space
        /// points are scaled by DisplayRatio so they compare with the view-space touch. A corner is
        /// chosen only on a strictly smaller distance, so ties go to
        /// the lower index.
        /// </summary>
        private void FindDraggingCorner(float touchX, float touchY)
        {
            float minDistance = float.MaxValue;
            for (int i = 0; i < CroppingPoints.Count; i++)
            {
                float dx = touchX - (CroppingPoints[i].Item1 * DisplayRatio);
                float dy = touchY - (CroppingPoints[i].Item2 * DisplayRatio);
                float distance = dx * dx + dy * dy;
                if (distance < minDistance)
                {
                    minDistance = distance;
                    _draggedCornerIndex = i;
                }
            }
        }

        /// <summary>
        /// Treats the corners as A, B, C, D in list order and tests both pairs of opposite sides,
        /// AB with CD and AD with BC. A crossing of the infinite lines counts when it lies in the
        /// bounding box of either side of the pair, not necessarily both. Parallel sides give no
        /// crossing and are skipped.
        /// </summary>
        private bool HasSelfIntersection
        {
            get
            {
                // Get corners
                Tuple<int, int> corner1 = CroppingPoints[0];
                Tuple<int, int> corner2 = CroppingPoints[1];
                Tuple<int, int> corner3 = CroppingPoints[2];
                Tuple<int, int> corner4 = CroppingPoints[3];

                // Check if line segments
                // AB and DC intersect
                Tuple<int, int> intersectionPoint = GetIntersectionPoint(corner1, corner2, corner3, corner4);
                if (intersectionPoint != null)
                {
                    if (IsInsideLineSegment(intersectionPoint, corner1, corner2) || IsInsideLineSegment(intersectionPoint, corner3, corner4))
                    {
                        return true;
                    }
                }

                // AD and BC intersect
                intersectionPoint = GetIntersectionPoint(corner1, corner4, corner2, corner3);
                return intersectionPoint != null && (IsInsideLineSegment(intersectionPoint, corner1, corner4) || IsInsideLineSegment(intersectionPoint, corner2, corner3));
            }
        }

        /// <summary>
        /// Bounding-box test with inclusive edges; it does not check that p lies on the line
        /// itself.
        /// </summary>
        private bool IsInsideLineSegment(Tuple<int, int> p, Tuple<int, int> p1, Tuple<int, int> p2)
        {
            return Math.Min(p1.Item1, p2.Item1) <= p.Item1 && p.Item1 <= Math.Max(p1.Item1, p2.Item1) && Math.Min(p1.Item2, p2.Item2) <= p.Item2
                && p.Item2 <= Math.Max(p1.Item2, p2.Item2);
        }

        /// <summary>
        /// Finds where the two lines cross using determinants in int arithmetic, and the division
        /// truncates toward zero. A zero denominator means parallel or coincident lines and yields
        /// null. Example: (0,0)-(10,10) with (0,10)-(10,0) gives a denominator of -200 and
        /// numerators of -1000, so the crossing is (5,5).
        /// </summary>
        private Tuple<int, int> GetIntersectionPoint(Tuple<int, int> p1, Tuple<int, int> p2, Tuple<int, int> p3, Tuple<int, int> p4)
        {
            int denominator = (p1.Item1 - p2.Item1) * (p3.Item2 - p4.Item2) - (p1.Item2 - p2.Item2) * (p3.Item1 - p4.Item1);
            if (Math.Abs(denominator) != 0)
            {
                return new Tuple<int, int>(((p1.Item1 * p2.Item2 - p1.Item2 * p2.Item1) * (p3.Item1 - p4.Item1) - (p1.Item1 - p2.Item1) * (p3.Item1 * p4.Item2 - p3.Item2 * p4.Item1)) / denominator, ((p1.Item1 * p2.Item2 - p1.Item2 * p2.Item1) * (p3.Item2 - p4.Item2) - (p1.Item2 - p2.Item2) * (p3.Item1 * p4.Item2 - p3.Item2 * p4.Item1)) / denominator);
            }
            return null;
        }

        /// <summary>
        /// The shorter measured side is divided by 8 in integer arithmetic before the float
        /// division by DisplayRatio, and the quotient is truncated to int, so an 801 by 1200 view
        /// at 0.5 still gives 200.
        /// </summary>
        private bool IsCroppingAreaTooSmall
        {
            get
            {
                // Every pair of corners must be more than an eighth of the shorter view side
                // apart, taken into image space by DisplayRatio. Example: an 800x1200 view at
                // DisplayRatio 0.5 needs more than 200 between any two corners.
                // The distance is compared squared to avoid a square root.
                int minimumDistance = (int)(Math.Min(MeasuredWidth, MeasuredHeight) / 8 / DisplayRatio);


                // Checks all six pairs of the four corners; the first pair at or under the limit
                // returns true.
                for (int i = 0; i < CroppingPoints.Count; i++)
                {
                    for (int j = i + 1; j < CroppingPoints.Count; j++)
                    {
                        int distanceX = CroppingPoints[i].Item1 - CroppingPoints[j].Item1;
                        int distanceY = CroppingPoints[i].Item2 - CroppingPoints[j].Item2;
                        if (distanceX * distanceX + distanceY * distanceY <= minimumDistance * minimumDistance)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// True when another corner has exactly the dragged corner's coordinates. It indexes
        /// CroppingPoints with _draggedCornerIndex, so that index must be valid, which holds on
        /// every path that reads this.
        /// </summary>
        private bool HaveSamePoints => CroppingPoints.Where((p, i) => i != _draggedCornerIndex && p.Item1 == CroppingPoints[_draggedCornerIndex].Item1 && p.Item2 == CroppingPoints[_draggedCornerIndex].Item2).Any();
        public Action InvalidateScrollViewAction { get; set; }

        /// <summary>
        /// Notifies the enclosing scroll container before the normal redraw request. The action
        /// must be non-null, and because the ShouldShowGrid and CroppingPoints setters call this
        /// method, it must be set before either is used.
        /// </summary>
        public override void Invalidate()
        {
            InvalidateScrollViewAction();
            base.Invalidate();
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            if (CroppingPoints == null || CroppingPoints.Count != 4)
            {
                return;
            }

            List<PointF> points = new List<PointF>();
            foreach (var point in CroppingPoints)
            {
                var imageRotationMatrix = GetImageRotationMatrix();
                // Scales the image point into view space and then rotates it, the same order the
                // touch path undoes.
                var rotatedPoint = new float[] { point.Item1 * DisplayRatio, point.Item2 * DisplayRatio };
                imageRotationMatrix.MapPoints(rotatedPoint);
                points.Add(new PointF(rotatedPoint[0], rotatedPoint[1]));
            }

            _paint.AntiAlias = true;
            _paint.Dither = true;
            _paint.StrokeJoin = Paint.Join.Round;

            // Draw Cropping Area
            _paint.SetStyle(Paint.Style.Stroke);
            _paint.Color = Color.ParseColor(CroppingAreaStrokeColor);
            _paint.StrokeWidth = 2;
            var path = new Path();
            path.MoveTo(points[0].X, points[0].Y);
            // Runs to i = 4 so that points[4 % 4] closes the outline back at the first corner.
            for (int i = 1; i <= 4; i++)
            {
                path.LineTo(points[i % 4].X, points[i % 4].Y);
            }
            canvas.DrawPath(path, _paint);

            // Draw Background of Cropping Area
            _paint.SetStyle(Paint.Style.Fill);
            _paint.Color = Color.ParseColor(CroppingAreaFillColor);
            // The translucent fill is painted over the same path after the stroke.
            canvas.DrawPath(path, _paint);

            // Draw Cropping Area Corners
            _paint.Color = Color.ParseColor(CroppingAreaStrokeColor);
            // Handles keep the Fill style set for the background and use a radius of 20 view
            // pixels.
            for (int i = 0; i < 4; i++)
            {
                canvas.DrawCircle(points[i].X, points[i].Y, 20, _paint);
            }

            // Draw Cropping Grid Lines
            if (ShouldShowGrid)
            {
                // The grid splits the whole view, not the cropping shape, into thirds, with two
                // lines each way at one and two thirds.
                _paint.SetStyle(Paint.Style.Stroke);
                _paint.Color = Color.White;
                _paint.StrokeWidth = 1;

                // "-" (horizontal)
                for (int i = 1; i < 3f; i++)
                {
                    canvas.DrawLine(0, Height / 3f * i, Width, Height / 3f * i, _paint);
                }

                // "|" (vertical)
                for (int i = 1; i < 3f; i++)
                {
                    canvas.DrawLine(Width / 3f * i, 0, Width / 3f * i, Height, _paint);
                }
            }
        }
    }

}
