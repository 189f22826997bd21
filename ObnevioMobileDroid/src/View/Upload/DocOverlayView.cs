/*
 * Draws an animated progress mark over a camera screen: a blue ring traced in 1.6 s, then a filled
 * dot that grows inside it. The mark is placed off the canvas center, in a direction that follows
 * the camera orientation. StartToUpdateSpinner records the start time, sets the draw flag and
 * posts an Invalidate on the main looper. From then on, each OnDraw requests the next animation
 * frame until StopUpdateSpinner clears the flag. OrientationListener must be set before the
 * spinner starts, because OnDraw calls it on every frame.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using System;

namespace Obnevio.Mobile.Droid.View.Upload
{
    public class DocOverlayView : RelativeLayout
    {
        public CameraView.CameraOrientationEventListener OrientationListener { get; set; }

        public bool ShouldDrawSpinner { get; set; }
        /// <summary>
        /// Reference time for the animation; every frame measures its elapsed milliseconds from
        /// here.
        /// </summary>
        private DateTime _startTime;
        /// <summary>
        /// Radius of the ring and the largest radius of the filled dot, in pixels.
        /// </summary>
        private const float _circleSize = 60f;

        public DocOverlayView(Context context) : base(context)
        {
        }

        public DocOverlayView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public DocOverlayView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public DocOverlayView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected DocOverlayView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            if (ShouldDrawSpinner)
            {
                int offset = OrientationListener.GetCameraOrientationDegreesWithOffset();

                // The orientation chooses the offset, with integer division: 0 gives x 0 and y
                // +150, 90 gives x +150 and y 0, 180 gives x 0 and y -150, and 270 gives x -150
                // and y 0.
                float offsetXCircle = offset % 180 == 0 ? 0 : ((offset / 180) == 0) ? 150 : -150;
                float offsetYCircle = offset % 180 == 90 ? 0 : ((offset % 360) / 180) == 0 ? 150 : -150;

                Paint paint = new Paint()
                {
                    AntiAlias = true,
                    Dither = true,
                    Color = Color.RoyalBlue
                };

                paint.SetStyle(Paint.Style.Stroke);
                paint.StrokeWidth = 8f;

                // A 120 px square around the offset center; canvas.Width / 2 is integer division
                // before the float offsets are added.
                RectF rect = new RectF(canvas.Width / 2 - _circleSize + offsetXCircle, canvas.Height / 2 - _circleSize + offsetYCircle, canvas.Width / 2 + _circleSize + offsetXCircle, canvas.Height / 2 + _circleSize + offsetYCircle);

                //spin over 1.6s
                float convertAngle = (float)(DateTime.Now - _startTime).TotalMilliseconds / 1600 * 360;

                Path path = new Path();
                // The sweep stops at 359.9 degrees, so after 1.6 s the arc stays drawn as a nearly
                // closed ring.
                float forceCap = Java.Lang.Math.Min(convertAngle, 359.9f);
                path.ArcTo(rect, 0, forceCap, true);
                canvas.DrawPath(path, paint);
                if (convertAngle > 360)
                {
                    // Past one full turn, the dot radius grows over the next 90 degrees (400 ms)
                    // up to _circleSize: at 1800 ms the angle is 405, giving (45 / 90) * 60 = 30
                    // px.
                    float endSize = Java.Lang.Math.Min((convertAngle - 360) / 90 * _circleSize, _circleSize);
                    paint.SetStyle(Paint.Style.Fill);
                    paint.StrokeWidth = 1f;
                    canvas.DrawCircle(canvas.Width / 2f + offsetXCircle, canvas.Height / 2f + offsetYCircle, endSize, paint);
                }

                // Requesting the next frame here keeps the animation running for as long as
                // ShouldDrawSpinner stays true.
                PostInvalidateOnAnimation();
            }            
        }

        public void StartToUpdateSpinner()
        {
            _startTime = DateTime.Now;
            ShouldDrawSpinner = true;
            // Posting to the main looper lets this method be called from any thread; the
            // Invalidate starts the OnDraw loop.
            using (var h = new Handler(Looper.MainLooper))
            {
                h.Post(() =>
                {
                    Invalidate();
                });
            }         
        }

        public void StopUpdateSpinner()
        {
            // The next OnDraw skips drawing and requests no further frame, which ends the loop.
            ShouldDrawSpinner = false;
        }
    }
}
