/*
 * Draws a camera overlay with two-tone grid lines and a bottom-left level indicator. The indicator
 * is a circle with a centre cross and a mark that moves as the device tilts. Gravity sensor events
 * are turned into tilt ratios stored in _markPos, followed by a delayed redraw. OnDraw then
 * recomputes the grid coordinates from the canvas size, draws the grid twice with offset paints,
 * and draws the circle from the stored ratios.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Hardware;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Obnevio.Mobile.Droid.View.Upload
{
    /// <summary>
    /// Displays grid lines and a cross and tilt-indicating circle.
    /// </summary>
    public class Camera2ArbitraryOverlay : Android.Views.View, ISensorEventListener
    {
        Paint _paintLight, _paintDark;

        RectF _circleRect;

        /// <summary>
        /// _thick is the stroke width for every outlined paint and the mark's shadow offset;
        /// _halfThick is half of it and shifts the two grid passes.
        /// </summary>
        readonly float _thick = 3;
        readonly float _halfThick = 1.5f;
        /// <summary>
        /// Both are fractions of the circle diameter: the cross arm half-length, and the mark
        /// radius that also narrows the allowed rim.
        /// </summary>
        readonly float _crossRelSize = 0.09f;
        readonly float _markRelSize = 0.09f;

        Color _colorLight, _colorDark;

        Color _colorCircle;
        Color _colorCross;

        Paint _paintCircle;
        Paint _fillCircle;
        Paint _paintCross;

        /// <summary>
        /// Tilt ratios, with (0,0) meaning the device lies flat; SetCircleMark writes them and
        /// OnDraw reads them.
        /// </summary>
        PointF _markPos;
        RectF _markRect;

        public Camera2ArbitraryOverlay(Context context) : base(context)
        {
            CommonInit();
        }

        public Camera2ArbitraryOverlay(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            CommonInit();
        }

        public Camera2ArbitraryOverlay(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            CommonInit();
        }

        protected void CommonInit()
        {
            // Alpha 48 keeps the grid faint, while 160 makes the circle and cross stand out.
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

        public void OnAccuracyChanged(Sensor sensor, [GeneratedEnum] SensorStatus accuracy)
        {

        }

        public void OnSensorChanged(SensorEvent e)
        {
            if (e.Sensor.Type != SensorType.Gravity)
                return;
            var acceleration = e.Values;
            if (acceleration == null || acceleration.Count < 3)
                return;
            float x = acceleration[0];
            float y = acceleration[1];
            float z = acceleration[2];
            float absX = Math.Abs(x);
            float absY = Math.Abs(y);
            float absZ = Math.Abs(z);
            // Ignores readings unless the device mostly faces up or down: both in-plane components
            // must not exceed z, and z must be at least 1. This keeps both ratios within -1..1.
            // For example, x=2, y=1, z=9.6 passes.
            if (absX > absZ || absY > absZ || absZ < 1)
                return;

            // The axes swap: y over |z| becomes horizontal and x over |z| vertical. With the
            // example reading, the mark goes to (0.104, 0.208).
            SetCircleMark(y / absZ, x / absZ);
        }

        private void SetCircleMark(float relativeX, float relativeY)
        {
            _markPos.Set(relativeX, relativeY);
            // Schedules a redraw within 100 ms through the view's message queue instead of drawing
            // here.
            PostInvalidateDelayed(100);
        }

        /// <summary>
        /// Reused on each draw. Indexes 0 and 4 are the edges inset by one pixel, and 1 to 3 sit at
        /// 1/6, 1/2 and 5/6 of the size.
        /// </summary>
        float[] _x = new float[5], _y = new float[5];

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            var width = canvas.Width;
            var height = canvas.Height;
            _x[0] = 1;
            _x[1] = width * 1.0f / 6;
            _x[2] = width * 1.0f / 2;
            _x[3] = width * 5.0f / 6;
            _x[4] = width - 1.0f;
            _y[0] = 1;
            _y[1] = height * 1.0f / 6;
            _y[2] = height * 1.0f / 2;
            _y[3] = height * 5.0f / 6;
            _y[4] = height - 1.0f;

            // The dark pass is shifted +1.5 and the light pass -1.5. For a width of 1200, the line
            // at 600 is drawn dark at 601.5 and light at 598.5, so it shows on any background.
            DrawGridLines(canvas, _halfThick, _paintDark);
            DrawGridLines(canvas, -_halfThick, _paintLight);

            // The diameter is 10% of the shorter side, with the circle's left at 5% of the width
            // and its bottom at 95% of the height. For 1080x1920 that gives 108, 54 and 1824.
            var dm = Math.Min(width, height) * 0.10f;
            var left = width * 0.05f;
            var bottom = height * 0.95f;
            DrawGravityCircle(canvas, left, bottom, dm);
        }

        private void DrawGridLines(Canvas canvas, float lineOffset, Paint paint)
        {
            if (canvas == null || paint == null)
                return;

            float left = _x[0];
            float right = _x[4];
            float top = _y[0];
            float bottom = _y[4];
            // Only indexes 3 to 1 become lines; indexes 0 and 4 serve as line end points.
            for (var k = 3; k > 0; k--)
            {
                var x = _x[k] + lineOffset;
                var y = _y[k] + lineOffset;
                canvas.DrawLine(left, y, right, y, paint);
                canvas.DrawLine(x, top, x, bottom, paint);
            }
        }

        private void DrawGravityCircle(Canvas canvas, float left, float bottom, float diameter)
        {
            var top = bottom - diameter;
            var right = left + diameter;

            var relx = _markPos.X;
            var rely = _markPos.Y;
            var dsq = relx * relx + rely * rely;
            // rim = 1 - 2*0.09 = 0.82. At that distance or beyond, nothing is drawn, not even the
            // circle. For example, relx = rely = 0.6 gives dsq 0.72, which is at least 0.6724, so
            // the indicator is hidden.
            var rim = 1 - 2 * _markRelSize;

            float lw = _thick;
            if (dsq >= rim * rim)
                return;

            _circleRect.Set(left, top, right, bottom);
            canvas.DrawOval(_circleRect, _fillCircle);
            canvas.DrawOval(_circleRect, _paintCircle);

            // The cross arms run from 0.41 to 0.59 of the diameter, centred in the circle.
            var rl = diameter * (0.5f - _crossRelSize);
            var mid = diameter * 0.5f;
            var rr = diameter * (0.5f + _crossRelSize);
            canvas.DrawLine(left + rl, top + mid, left + rr, top + mid, _paintCross);
            canvas.DrawLine(left + mid, top + rl, left + mid, top + rr, _paintCross);

            // Ratios of -1..1 map across the circle, shifted by lw. For diameter 100, left 54 and
            // relx 0.2, markx = 54+3+50*1.2 = 117. The dark oval acts as a shadow, and the outline
            // is then drawn lw up and to the left.
            var markx = left + lw + diameter * 0.5f * (1 + relx);
            var marky = top + lw + diameter * 0.5f * (1 + rely);
            var markhw = diameter * _markRelSize;
            _markRect.Set(markx - markhw, marky - markhw, markx + markhw, marky + markhw);
            canvas.DrawOval(_markRect, _paintDark);
            _markRect.Offset(-lw, -lw);
            canvas.DrawOval(_markRect, _paintCircle);
        }
    }
}
