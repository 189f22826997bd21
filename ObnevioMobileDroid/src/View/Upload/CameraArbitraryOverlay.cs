/*
 * Draws a camera guide overlay made of two-tone grid lines and, in the lower-left corner, a level
 * indicator whose mark moves with the device tilt. Gravity readings arrive through OnSensorChanged
 * and are reduced to a relative offset. SetCircleMark stores that offset in _markPos and posts a
 * delayed invalidate, which makes OnDraw repaint. OnDraw recomputes the grid positions from the
 * canvas size on each pass, then paints the indicator from the last stored offset. The paints and
 * rectangles are created once in CommonInit and reused on every draw.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Hardware;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Obnevio.Mobile.Droid.View.Upload
{
    /// <summary>
    /// Camera overlay that draws a 3x3 guide grid and a tilt indicator driven by gravity sensor
    /// readings; it must be registered as a sensor listener elsewhere to update.
    /// </summary>
    public class CameraArbitraryOverlay : Android.Views.View, ISensorEventListener
    {
        private Paint _paintLight;
        private Paint _paintDark;
        private RectF _circleRect;

        private Color _colorLight;
        private Color _colorDark;
        private Color _colorCircle;
        private Color _colorCross;

        private Paint _paintCircle;
        private Paint _fillCircle;
        private Paint _paintCross;

        private PointF _markPos;
        private RectF _markRect;

        /// <summary>
        /// Stroke width shared by the outlined paints; _halfThick is half of it and shifts the two
        /// passes of each grid line apart.
        /// </summary>
        private readonly float _thick = 3.0f;
        private readonly float _halfThick = 1.5f;
        /// <summary>
        /// Sizes relative to the indicator diameter: the cross arm length on each side of the
        /// centre, and the half-width of the mark.
        /// </summary>
        private readonly float _crossRelSize = 0.09f;
        private readonly float _markRelSize = 0.09f;

        /// <summary>
        /// Grid coordinates are rebuilt by OnDraw. Indexes 0 and 4 are the edges inset by one
        /// pixel, and 1 to 3 are the inner lines at 1/6, 1/2 and 5/6 of the size.
        /// </summary>
        private float[] _x = new float[5];
        private float[] _y = new float[5];

        public CameraArbitraryOverlay(Context context)
            : base(context)
        {
            CommonInit();
        }

        public CameraArbitraryOverlay(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            CommonInit();
        }

        public CameraArbitraryOverlay(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            CommonInit();
        }

        /// <summary>
        /// Every constructor calls this, so the view is set up the same way whether it is built in
        /// code or inflated from a layout. The light and dark colours use alpha 48 so the grid
        /// stays faint over the preview, while the circle and cross use alpha 160.
        /// </summary>
        protected void CommonInit()
        {
            _colorLight = Color.Argb(48, 255, 255, 255);
            _colorDark = Color.Argb(48, 0, 0, 0);
            _colorCircle = Color.Argb(160, 255, 255, 255);
            _colorCross = Color.Argb(160, 192, 192, 192);

            _paintLight = new Paint(PaintFlags.AntiAlias);
            _paintLight.SetStyle(Paint.Style.Stroke);
            _paintLight.Color = _colorLight;
            _paintLight.StrokeWidth = _thick;

            _paintDark = new Paint(PaintFlags.AntiAlias);
            _paintDark.SetStyle(Paint.Style.Stroke);
            _paintDark.Color = _colorDark;
            _paintDark.StrokeWidth = _thick;

            _circleRect = new RectF();

            _paintCircle = new Paint(PaintFlags.AntiAlias);
            _paintCircle.SetStyle(Paint.Style.Stroke);
            _paintCircle.Color = _colorCircle;
            _paintCircle.StrokeWidth = _thick;

            _fillCircle = new Paint();
            _fillCircle.SetStyle(Paint.Style.Fill);
            _fillCircle.Color = _colorDark;

            _paintCross = new Paint(PaintFlags.AntiAlias);
            _paintCross.StrokeWidth = _thick;
            _paintCross.Color = _colorCross;

            _markPos = new PointF();
            _markRect = new RectF();
        }

        public void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy)
        {
            
        }

        public void OnSensorChanged(SensorEvent e)
        {
            // Only gravity events move the mark; any other sensor type delivered to this listener
            // is ignored.
            if (e.Sensor.Type != SensorType.Gravity)
                return;

            IList<float> values = e.Values;
            if (values == null || values.Count < 3)
                return;

            float xVal = values[0], yVal = values[1], zVal = values[2];
            float absX = Math.Abs(xVal), absY = Math.Abs(yVal), absZ = Math.Abs(zVal);

            // A reading is kept only when Z has the largest magnitude and is at least 1, so the
            // divisions below never use a small divisor. Otherwise the mark keeps its last
            // position.
            if (absX > absZ || absY > absZ || absZ < 1)
                return;

            // The axes are swapped: the Y reading drives horizontal movement and the X reading
            // drives vertical movement. Example: readings (0.98, 1.96, 9.6) give relX ≈ 0.204 and
            // relY ≈ 0.102.
            float relX = yVal / absZ;
            float relY = xVal / absZ;

            SetCircleMark(relX, relY);
        }

        private void SetCircleMark(float relativeX, float relativeY)
        {
            _markPos.Set(relativeX, relativeY);
            // PostInvalidateDelayed can be called off the UI thread, and it schedules the repaint
            // 100 ms after each reading.
            PostInvalidateDelayed(100);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            float width = (float)canvas.Width;
            float height = (float)canvas.Height;

            _x[0] = 1.0f; _x[1] = width * (1.0f/6); _x[2] = width * (3.0f/6); _x[3] = width * (5.0f/6); _x[4] = width - 1.0f;
            _y[0] = 1.0f; _y[1] = height * (1.0f/6); _y[2] = height * (3.0f/6); _y[3] = height * (5.0f/6); _y[4] = height - 1.0f;

            // Each line is painted twice: dark shifted down and right by half a stroke, then light
            // shifted up and left. This keeps the line visible over both bright and dark
            // backgrounds.
            DrawGridLines(canvas, _halfThick, _paintDark);
            DrawGridLines(canvas, -_halfThick, _paintLight);

            // The indicator diameter is a tenth of the shorter side, anchored 5% in from the left
            // and 5% up from the bottom. On a 1080x1920 canvas that is 108 px wide, with left at
            // 54 and bottom at 1824.
            float dim = Math.Min(width, height);
            float size = dim * 0.1f;
            float left = width * 0.05f;
            float bottom = height * 0.95f;

            DrawGravityCircle(canvas, left, bottom, size);
        }

        private void DrawGridLines(Canvas canvas, float lineOffset, Paint paint)
        {
            if (paint == null || canvas == null)
                return;

            float minX = _x[0], maxX = _x[4], minY = _y[0], maxY = _y[4];
            // Each pass draws one horizontal and one vertical line, both spanning the inset edges.
            for (int i = 3; i >= 1; i--)
            {
                float x = _x[i] + lineOffset;
                float y = _y[i] + lineOffset;
                canvas.DrawLine(minX, y, maxX, y, paint);
                canvas.DrawLine(x, minY, x, maxY, paint);
            }
        }

        private void DrawGravityCircle(Canvas canvas, float left, float bottom, float diameter)
        {
            float top = bottom - diameter;
            float right = left + diameter;

            float x = _markPos.X, y = _markPos.Y, r2 = x * x + y * y;
            // limit is 1 − 2×0.09 = 0.82. Once the offset length reaches 0.82 (r2 ≥ 0.6724), the
            // whole indicator, including the circle and cross, is skipped for that frame.
            float limit = (1.0f - 2 * _markRelSize), radius = diameter * 0.5f;

            float markThick = _thick;

            if (r2 >= (limit*limit)) return;

            // The circle is filled with the translucent dark colour first and outlined afterwards.
            _circleRect.Set(left, top, right, bottom);
            canvas.DrawOval(_circleRect, _fillCircle);
            canvas.DrawOval(_circleRect, _paintCircle);

            float crossCMinS = diameter * (0.5f - _crossRelSize);
            float crossCenter = diameter * 0.5f;
            float crossCPlusS = diameter * (0.5f + _crossRelSize);

            // draw the cross
            canvas.DrawLine(left + crossCMinS, top + crossCenter, left + crossCPlusS, top + crossCenter, _paintCross);
            canvas.DrawLine(left + crossCenter, top + crossCMinS, left + crossCenter, top + crossCPlusS, _paintCross);

            //draw the mark
            float mx = markThick + left + radius * (1.0f + x);
            float my = markThick + top + radius * (1.0f + y);
            float mLim = diameter * _markRelSize;
            _markRect.Set(mx - mLim, my - mLim, mx + mLim, my + mLim);
            canvas.DrawOval(_markRect, _paintDark);
            // Moving the rectangle back by markThick draws the light ring at the true position,
            // which leaves the dark ring showing as a shadow.
            _markRect.Offset(-markThick, -markThick);
            canvas.DrawOval(_markRect, _paintCircle);
        }
    }
}
