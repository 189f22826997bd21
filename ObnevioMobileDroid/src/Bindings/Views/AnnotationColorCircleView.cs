/*
 * Draws a small colour swatch as a circle: the chosen colour fills a disc two thirds of the
 * configured radius, outlined in black, and a selected swatch also gets a gray disc of the full
 * radius behind it. The radius is read from styled attributes at construction. Setting Color,
 * BgrColor or IsSelected updates the state and requests a redraw.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    using View = Android.Views.View;
    [global::Android.Runtime.Register("obnevio.mobile.droid.bindings.views.AnnotationColorCircleView")]
    public class AnnotationColorCircleView : View
    {
        /// <summary>
        /// Taken from the first attribute of the styleable set, or 8 when unset; it sets both the
        /// measured size and the drawing geometry.
        /// </summary>
        private float _circleRadius;

        private const int PaintStroke = 2;
        private int _color;
        private bool _isSelected;
        private readonly Paint _mPaint = new Paint();
        private readonly Paint _selectPaint = new Paint();
        private readonly Paint _mBorderPaint = new Paint();

        public AnnotationColorCircleView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            TypedArray a = context.ObtainStyledAttributes(attrs, Resource.Styleable.ColorCircleView, 0, 0);
            _circleRadius = a.GetDimension(0, 8.0f);
            Initialize();
        }

        public AnnotationColorCircleView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            TypedArray a = context.ObtainStyledAttributes(attrs, Resource.Styleable.ColorCircleView, 0, 0);
            _circleRadius = a.GetDimension(0, 8.0f);
            Initialize();
        }

        private void Initialize()
        {
            _selectPaint.SetStyle(Paint.Style.Fill);
            _selectPaint.Color = Android.Graphics.Color.Gray;
            _mPaint.StrokeWidth = PaintStroke;
            _mPaint.SetStyle(Paint.Style.Fill);
            _mBorderPaint.StrokeWidth = PaintStroke;
            _mBorderPaint.SetStyle(Paint.Style.Stroke);
            _mBorderPaint.Color = Android.Graphics.Color.Black;
        }

        /// <summary>
        /// Stored as an ARGB int and handed to the fill paint as its colour.
        /// </summary>
        public int Color
        {
            get => _color;
            set
            {
                _color = value;
                _mPaint.Color = new Android.Graphics.Color(Color);
                Invalidate();
            }
        }

        /// <summary>
        /// Swaps the lowest and third bytes. Example: a stored 0xFF112233 reads as 0x332211, with
        /// the alpha byte dropped; writing 0x332211 stores 0xFF112233 again, so a written colour is
        /// always fully opaque.
        /// </summary>
        public int BgrColor
        {
            get
            {
                int b = _color & 0xFF;
                int g = (_color >> 8) & 0xFF;
                int r = (_color >> 16) & 0xFF;
                return (b << 16) | (g << 8) | r;
            }

            set
            {
                int b = value & 0xFF;
                int g = (value >> 8) & 0xFF;
                int r = (value >> 16) & 0xFF;
                _color = unchecked((int)0xFF000000) | (b << 16) | (g << 8) | r;
                _mPaint.Color = new Android.Graphics.Color(Color);
                Invalidate();
            }

        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Redraws only when the value actually changes.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    Invalidate();
                }
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Diameter plus the border width, so the default radius 8 gives 18 pixels plus padding
            // on each axis; the parent's measure specs are not consulted.
            float viewDiameter = 2 * _circleRadius + PaintStroke;
            SetMeasuredDimension((int)viewDiameter + PaddingLeft + PaddingRight, (int)viewDiameter + PaddingBottom + PaddingTop);
        }

        protected override void OnDraw(Canvas canvas)
        {
            // The extra 1 is half the stroke width, which puts the centre 9 from the padded edge
            // for radius 8 and matches the measured size.
            float cx = _circleRadius + PaddingLeft + 1;
            float cy = _circleRadius + PaddingTop + 1;

            if (_isSelected)
            {
                canvas.DrawCircle(cx, cy, _circleRadius, _selectPaint);
            }

            // Fill and border both use two thirds of the radius (about 5.33 for radius 8), so the
            // gray disc shows only as a ring around the swatch when selected.
            canvas.DrawCircle(cx, cy, _circleRadius * 2 / 3, _mPaint);
            canvas.DrawCircle(cx, cy, _circleRadius * 2 / 3, _mBorderPaint);
        }
    }
}
