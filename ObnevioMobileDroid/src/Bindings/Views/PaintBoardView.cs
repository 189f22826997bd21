using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using PointF = System.Drawing.PointF;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    /// <summary>
    /// Freehand drawing layer that TileView lays over a page. Touches arrive in TileView
    /// coordinates and are stored unscaled, relative to this view, as ScaleFactor and the view's
    /// position give them. Points holds every stroke in order; PointF.Empty ends a stroke.
    /// </summary>
    public class PaintBoardView : Android.Views.View
    {
        /// <summary>
        /// A touch that moves less than this many pixels counts as a tap.
        /// </summary>
        private const float TapSlop = 10f;

        private readonly List<PointF> _points = new List<PointF>();
        private readonly Paint _paint;
        private PointF _downPoint;
        private bool _movedSinceDown;
        private bool _isDrawing;

        public PaintBoardView(Context context)
            : base(context)
        {
            _paint = new Paint
            {
                AntiAlias = true,
                Color = Color.Black,
                StrokeWidth = 4f
            };
            _paint.SetStyle(Paint.Style.Stroke);
            _paint.StrokeCap = Paint.Cap.Round;
            _paint.StrokeJoin = Paint.Join.Round;
            SetWillNotDraw(false);
        }

        /// <summary>
        /// Raised when a stroke is finished; read Points for the drawing.
        /// </summary>
        public event EventHandler PointsUpdated;

        /// <summary>
        /// Raised when IsDrawing changes.
        /// </summary>
        public event EventHandler IsDrawingUpdated;

        /// <summary>
        /// Raised instead of drawing a dot when IsPlayGroundSingleTab is set and the user taps;
        /// the point is in the same coordinates as Points.
        /// </summary>
        public event EventHandler<PointF> OnSingleTap;

        /// <summary>
        /// Zoom of the parent; touch coordinates are divided by it.
        /// </summary>
        public float ScaleFactor { get; set; } = 1.0f;

        /// <summary>
        /// When set, a tap is reported through OnSingleTap and leaves no mark.
        /// </summary>
        public bool IsPlayGroundSingleTab { get; set; }

        public Color StrokeColor
        {
            get { return _paint.Color; }
            set
            {
                _paint.Color = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Stroke width in display pixels.
        /// </summary>
        public float StrokeWidth
        {
            get { return _paint.StrokeWidth; }
            set
            {
                _paint.StrokeWidth = value;
                Invalidate();
            }
        }

        /// <summary>
        /// True from the moment a finger goes down until it is lifted.
        /// </summary>
        public bool IsDrawing
        {
            get { return _isDrawing; }
            private set
            {
                if (_isDrawing == value)
                {
                    return;
                }
                _isDrawing = value;
                IsDrawingUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A copy of the drawn points; PointF.Empty separates strokes.
        /// </summary>
        public PointF[] Points
        {
            get { return _points.ToArray(); }
        }

        /// <summary>
        /// Replaces the drawing with the given points without raising PointsUpdated.
        /// </summary>
        public void LoadPoints(PointF[] points)
        {
            _points.Clear();
            if (points != null)
            {
                _points.AddRange(points);
            }
            Invalidate();
        }

        /// <summary>
        /// Removes the drawing without raising PointsUpdated.
        /// </summary>
        public void Clear()
        {
            _points.Clear();
            Invalidate();
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            var point = new PointF(e.GetX() / ScaleFactor - Left, e.GetY() / ScaleFactor - Top);

            switch (e.Action)
            {
                case MotionEventActions.Down:
                    _downPoint = point;
                    _movedSinceDown = false;
                    IsDrawing = true;
                    _points.Add(point);
                    Invalidate();
                    return true;

                case MotionEventActions.Move:
                    if (!IsDrawing)
                    {
                        return true;
                    }
                    if (Math.Abs(point.X - _downPoint.X) > TapSlop || Math.Abs(point.Y - _downPoint.Y) > TapSlop)
                    {
                        _movedSinceDown = true;
                    }
                    _points.Add(point);
                    Invalidate();
                    return true;

                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    if (!IsDrawing)
                    {
                        return true;
                    }
                    IsDrawing = false;

                    if (IsPlayGroundSingleTab && !_movedSinceDown)
                    {
                        // The tap leaves no mark: drop the points of this touch.
                        RemoveCurrentStroke();
                        Invalidate();
                        if (e.Action == MotionEventActions.Up)
                        {
                            OnSingleTap?.Invoke(this, _downPoint);
                        }
                        return true;
                    }

                    _points.Add(PointF.Empty);
                    Invalidate();
                    PointsUpdated?.Invoke(this, EventArgs.Empty);
                    return true;
            }

            return true;
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            using (var path = new Path())
            {
                var strokeStarted = false;
                foreach (var point in _points)
                {
                    if (point.IsEmpty)
                    {
                        strokeStarted = false;
                        continue;
                    }

                    if (!strokeStarted)
                    {
                        path.MoveTo(point.X, point.Y);
                        // A single point still shows as a dot.
                        path.LineTo(point.X + 0.1f, point.Y);
                        strokeStarted = true;
                    }
                    else
                    {
                        path.LineTo(point.X, point.Y);
                    }
                }
                canvas.DrawPath(path, _paint);
            }
        }

        /// <summary>
        /// Drops the points after the last stroke separator, that is the stroke in progress.
        /// </summary>
        private void RemoveCurrentStroke()
        {
            var lastSeparator = _points.FindLastIndex(p => p.IsEmpty);
            _points.RemoveRange(lastSeparator + 1, _points.Count - lastSeparator - 1);
        }
    }
}
