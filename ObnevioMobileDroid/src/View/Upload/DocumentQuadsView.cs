/*
 * Draws a detected document's outline as a four-corner shape over the camera preview. UpdateQuads
 * stores eight ints, four x and y pairs, and schedules a redraw on the main thread. OnDraw maps
 * these through TransformMatrix into view coordinates, then strokes and fills the shape. Drawing
 * happens only while InDocumentMode is true, and every such draw ends by calling
 * NotifyToDoNextDetection, so each draw requests the next detection.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using System;

namespace Obnevio.Mobile.Droid.View.Upload
{
    public class DocumentQuadsView : Android.Views.View
    {
        /// <summary>
        /// Corner coordinates in the order x0, y0, x1, y1, and so on, in the space that
        /// TransformMatrix maps from.
        /// </summary>
        private int[] _quads;
        private int _isReadyForAutoSnap;

        public Matrix TransformMatrix { get; set; }

        public bool ShouldShowQuads { get; set; }

        private bool _inDocumentMode { get; set; }

        public bool InDocumentMode
        {
            get
            {
                return this._inDocumentMode;
            }
            set
            {
                this._inDocumentMode = value;
                // The setter may run off the main thread, so Invalidate is posted to the main
                // looper instead of being called directly.
                using (Handler handler = new Handler(Looper.MainLooper))
                    handler.Post(() => this.Invalidate());
            }
        }

        public Action NotifyToDoNextDetection { get; set; }

        public DocumentQuadsView(Context context)
          : base(context)
        {
        }

        public DocumentQuadsView(Context context, IAttributeSet attrs)
          : base(context, attrs)
        {
        }

        public DocumentQuadsView(Context context, IAttributeSet attrs, int defStyleAttr)
          : base(context, attrs, defStyleAttr)
        {
        }

        public DocumentQuadsView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
          : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected DocumentQuadsView(IntPtr javaReference, JniHandleOwnership transfer)
          : base(javaReference, transfer)
        {
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            if (!this.InDocumentMode)
                return;
            Paint paint = new Paint();
            Path path = new Path();
            // A null array or one with fewer than 8 values draws nothing but still asks for the
            // next detection.
            if (this._quads == null || this._quads.Length < 8)
            {
                this.NotifyToDoNextDetection?.Invoke();
            }
            else
            {
                float[] src = new float[8];
                for (int index = 0; index < 8; ++index)
                    src[index] = (float)this._quads[index];
                // TransformMatrix must be set before the first full set of corners is drawn; the
                // points are mapped in place.
                this.TransformMatrix.MapPoints(src);
                path.MoveTo(src[0], src[1]);
                // Lines go to corners 1, 2 and 3 and back to 0: for index 3 the offsets are 8 % 8
                // = 0 and 9 % 8 = 1, which closes the shape.
                for (int index = 0; index < 4; ++index)
                    path.LineTo(src[(2 * index + 2) % 8], src[(2 * index + 3) % 8]);
                paint.AntiAlias = true;
                paint.Dither = true;
                paint.StrokeJoin = Paint.Join.Round;
                paint.SetStyle(Paint.Style.Stroke);
                // The outline is drawn opaque with a 12 pixel stroke, then the same path is filled
                // at alpha 12 of 255 for a faint tint.
                paint.StrokeWidth = 12f;
                switch (this._isReadyForAutoSnap)
                {
                    case 0:
                        paint.Color = Color.ParseColor("#0099FF");
                        break;
                    case 1:
                        paint.Color = Color.ParseColor("#0099FF");
                        break;
                    default:
                        paint.Color = Color.ParseColor("#0099FF");
                        break;
                }
                paint.Alpha = (int)byte.MaxValue;
                canvas.DrawPath(path, paint);
                paint.SetStyle(Paint.Style.Fill);
                paint.StrokeWidth = 1f;
                paint.Alpha = 12;
                canvas.DrawPath(path, paint);
                this.NotifyToDoNextDetection?.Invoke();
            }
        }

        /// <summary>
        /// The array is kept as given, and its length is checked only at draw time.
        /// </summary>
        public void UpdateQuads(int[] quads, int isReadyForAutoSnap)
        {
            this._quads = quads;
            this._isReadyForAutoSnap = isReadyForAutoSnap;
            using (Handler handler = new Handler(Looper.MainLooper))
                handler.Post(() => this.Invalidate());
        }
    }
}
