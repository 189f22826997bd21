/*
 * Draws a rule-of-thirds guide: two white horizontal lines and two white vertical lines split the
 * view's measured size into thirds. Lines are drawn only while ShouldShowGrid is true. The setter
 * invalidates the view, so changing the flag redraws the grid or clears it.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using System;

namespace Obnevio.Mobile.Droid.View.Upload
{
    public class GridOverlayView : RelativeLayout
    {
        private bool _shouldShowGrid;
        public bool ShouldShowGrid
        {
            get
            {
                return _shouldShowGrid;
            }
            set
            {
                _shouldShowGrid = value;
                // Forces a redraw, so the new value shows at once instead of waiting for the next
                // layout or draw pass.
                Invalidate();
            }
        }

        public GridOverlayView(Context context) : base(context)
        {
        }

        public GridOverlayView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public GridOverlayView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public GridOverlayView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected GridOverlayView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            if (!ShouldShowGrid)
            {
                return;
            }

            Paint paint;
            paint = new Paint();
            paint.AntiAlias = true;
            paint.Dither = true;
            paint.StrokeJoin = Paint.Join.Round;
            paint.SetStyle(Paint.Style.Stroke);
            paint.Color = Color.White;
            paint.StrokeWidth = 3;

            // i takes the values 1 and 2: a measured height of 900 puts lines at 300 and 600. The
            // 3f keeps fractional positions.
            for (int i = 1; i < 3; i++)
            {
                canvas.DrawLine(0, MeasuredHeight / 3f * i, MeasuredWidth, MeasuredHeight / 3f * i, paint);
            }
            for (int i = 1; i < 3; i++)
            {
                canvas.DrawLine(MeasuredWidth / 3f * i, 0, MeasuredWidth / 3f * i, MeasuredHeight, paint);
            }
        }
    }
}
