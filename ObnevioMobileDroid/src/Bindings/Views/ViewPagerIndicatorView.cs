/*
 * Draws a row of circles showing position among a number of pages, sized by styled XML attributes.
 * In normal mode only the circle at CurrentNum is filled. In progress style every circle before
 * CurrentNum is filled. Setting CurrentNum only redraws, while setting TotalNum also remeasures,
 * because the width depends on the count.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    using View = Android.Views.View;
    public class ViewPagerIndicatorView : View
    {
        /// <summary>
        /// These are indices into the obtained attribute array and must match the order of the
        /// ViewPagerIndicatorView styleable entries.
        /// </summary>
        private const int CIRCLECOLOR = 0;
        private const int CIRCLERADIUS = 1;
        private const int CIRCLESTROKE = 2;
        private const int MARGINBETWEEN = 3;
        private const int PROGRESSSTYLE = 4;
        private const int TOTALNUM = 5;

        private int _totalNum;
        private int _currentNum;
        private float _marginBetween;
        private float _circleRadius;
        private float _circleStroke;
        private Color _circleColor;
        private bool _progressStyle;

        public ViewPagerIndicatorView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Android.Content.Res.TypedArray typedArray = context.ObtainStyledAttributes(attrs, Resource.Styleable.ViewPagerIndicatorView, 0, 0);

            // Without attributes, the view shows one black circle of radius 10 with a stroke of 2
            // and margins of 10.
            _totalNum = typedArray.GetInteger(TOTALNUM, 1);
            _marginBetween = typedArray.GetDimension(MARGINBETWEEN, 10);
            _circleRadius = typedArray.GetDimension(CIRCLERADIUS, 10);
            _circleStroke = typedArray.GetDimension(CIRCLESTROKE, 2);
            _circleColor = typedArray.GetColor(CIRCLECOLOR, (int) Color.Black);
            _progressStyle = typedArray.GetBoolean(PROGRESSSTYLE, false);

            // The typed array is recycled once all values are copied into fields.
            typedArray.Recycle();
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The measure specs are ignored. For example, three circles of radius 10 with stroke 2
            // and margin 10 give 60 + 6 + 20 = 86 pixels of width plus padding.
            SetMeasuredDimension((int) (_circleRadius * _totalNum * 2 + _circleStroke * _totalNum + _marginBetween * (_totalNum - 1)) + PaddingLeft + PaddingRight,
                (int) (_circleRadius * 2 + _circleStroke) + PaddingTop + PaddingBottom);
        }

        public int CurrentNum
        {
            get
            {
                return _currentNum;
            }
            set
            {
                _currentNum = value;
                Invalidate();
            }
        }

        public int TotalNum
        {
            get
            {
                return _totalNum;
            }
            set
            {
                _totalNum = value;
                RequestLayout();
                Invalidate();
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            Paint fillPainter = new Paint()
            {
                Color = _circleColor,
                StrokeWidth = _circleStroke
            };
            fillPainter.SetStyle(Paint.Style.FillAndStroke);

            Paint strokePainter = new Paint()
            {
                Color = _circleColor,
                StrokeWidth = _circleStroke
            };
            strokePainter.SetStyle(Paint.Style.Stroke);

            // Centres are offset by half the stroke so the outer edge of the stroke is not clipped
            // at the padding.
            float top = PaddingTop + _circleRadius + _circleStroke / 2;
            float start = PaddingLeft + _circleRadius + _circleStroke / 2;

            for (int i = 0; i < _totalNum; i++)
            {
                // With CurrentNum 2, progress style fills circles 0 and 1, while normal mode fills
                // only circle 2. A CurrentNum of 0 in progress style fills none.
                bool isFillPainter = _progressStyle ? i < _currentNum : i == _currentNum;
                canvas.DrawCircle(start, top, _circleRadius, isFillPainter ? fillPainter : strokePainter);
                // Each step is one diameter plus the stroke plus the margin, matching the width
                // used in OnMeasure.
                start += _marginBetween + 2 * _circleRadius + _circleStroke;
            }
        }
    }
}
