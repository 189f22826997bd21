// Stands in for Xamarin.Controls.SignaturePadView (Xamarin.Controls.SignaturePad for Android): a view
// the user signs on with a finger, with a caption, a signature line and a "clear" label. Here the
// strokes are recorded from touch events (down, move, up), the clear label shows once there is a
// stroke, and GetImage draws the strokes as lines onto a bitmap of the view's size.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Xamarin.Controls
{
    public class SignaturePadView : RelativeLayout
    {
        private readonly List<List<PointF>> _strokes = new List<List<PointF>> ();
        private List<PointF> _currentStroke;

        public SignaturePadView (Context context) : base (context)
        {
            Initialize (context);
        }

        public SignaturePadView (Context context, IAttributeSet attrs) : base (context, attrs)
        {
            Initialize (context);
        }

        public SignaturePadView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
        {
            Initialize (context);
        }

        /// <summary>Raised when a stroke ends (the finger is lifted).</summary>
        public event EventHandler StrokeCompleted;

        /// <summary>Raised when the pad is cleared.</summary>
        public event EventHandler Cleared;

        public Color StrokeColor { get; set; } = Color.Black;

        public float StrokeWidth { get; set; } = 2f;

        public Color BackgroundColor { get; set; } = Color.White;

        /// <summary>The caption under the signature line.</summary>
        public TextView Caption { get; private set; }

        /// <summary>The label that clears the pad; visible only while there is a stroke.</summary>
        public TextView ClearLabel { get; private set; }

        /// <summary>The line the user signs on.</summary>
        public global::Android.Views.View SignatureLine { get; private set; }

        public bool IsBlank => _strokes.Count == 0;

        private void Initialize (Context context)
        {
            SignatureLine = new global::Android.Views.View (context);
            AddView (SignatureLine);

            Caption = new TextView (context) { Text = "Sign here" };
            AddView (Caption);

            ClearLabel = new TextView (context) { Text = "Clear" };
            ClearLabel.Visibility = ViewStates.Invisible;
            ClearLabel.Click += (sender, e) => Clear ();
            AddView (ClearLabel);
        }

        public override bool OnTouchEvent (MotionEvent e)
        {
            var point = new PointF (e.GetX (), e.GetY ());
            switch (e.Action) {
            case MotionEventActions.Down:
                _currentStroke = new List<PointF> { point };
                return true;
            case MotionEventActions.Move:
                _currentStroke?.Add (point);
                return true;
            case MotionEventActions.Up:
                if (_currentStroke != null) {
                    _currentStroke.Add (point);
                    _strokes.Add (_currentStroke);
                    _currentStroke = null;
                    ClearLabel.Visibility = ViewStates.Visible;
                    StrokeCompleted?.Invoke (this, EventArgs.Empty);
                }
                return true;
            default:
                return base.OnTouchEvent (e);
            }
        }

        /// <summary>Removes every stroke and hides the clear label.</summary>
        public void Clear ()
        {
            _strokes.Clear ();
            _currentStroke = null;
            ClearLabel.Visibility = ViewStates.Invisible;
            Cleared?.Invoke (this, EventArgs.Empty);
        }

        /// <summary>
        /// Draws the strokes onto a bitmap of the view's size (at least 1 x 1). With shouldCrop the
        /// bitmap is cut to the strokes' bounds (plus the stroke width); keepAspectRatio is kept for
        /// the caller's sake, since no scaling happens here.
        /// </summary>
        public Bitmap GetImage (bool shouldCrop = true, bool keepAspectRatio = true)
        {
            float left = 0, top = 0;
            int width = Math.Max (1, Width);
            int height = Math.Max (1, Height);

            if (shouldCrop && _strokes.Count > 0) {
                float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
                foreach (List<PointF> stroke in _strokes) {
                    foreach (PointF p in stroke) {
                        minX = Math.Min (minX, p.X);
                        minY = Math.Min (minY, p.Y);
                        maxX = Math.Max (maxX, p.X);
                        maxY = Math.Max (maxY, p.Y);
                    }
                }
                float pad = StrokeWidth;
                left = Math.Max (0, minX - pad);
                top = Math.Max (0, minY - pad);
                width = Math.Max (1, (int)Math.Ceiling (maxX + pad - left));
                height = Math.Max (1, (int)Math.Ceiling (maxY + pad - top));
            }

            Bitmap bitmap = Bitmap.CreateBitmap (width, height, Bitmap.Config.Argb8888);
            using (var canvas = new Canvas (bitmap))
            using (var paint = new Paint ()) {
                canvas.DrawColor (BackgroundColor);
                paint.Color = StrokeColor;
                paint.StrokeWidth = StrokeWidth;
                foreach (List<PointF> stroke in _strokes) {
                    for (int i = 1; i < stroke.Count; i++)
                        canvas.DrawLine (stroke[i - 1].X - left, stroke[i - 1].Y - top, stroke[i].X - left, stroke[i].Y - top, paint);
                }
            }
            return bitmap;
        }
    }
}
