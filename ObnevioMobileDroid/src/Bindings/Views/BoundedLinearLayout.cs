/*
 * Caps a LinearLayout's measured width and height at maxima read from the bounded_width and
 * bounded_height attributes. It does this by shrinking the size inside the incoming measure specs
 * before the normal LinearLayout measure runs.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    public class BoundedLinearLayout : LinearLayout
    {
        /// <summary>
        /// Stays 0, meaning no cap, when the view is built without attributes or the attribute is
        /// missing.
        /// </summary>
        private readonly int _boundedWidth;
        private readonly int _boundedHeight;

        protected BoundedLinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public BoundedLinearLayout(Context context) : base(context)
        {
        }

        public BoundedLinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var attarray = context.ObtainStyledAttributes(attrs, Resource.Styleable.BoundedView);
            _boundedWidth = attarray.GetDimensionPixelSize(Resource.Styleable.BoundedView_bounded_width, 0);
            _boundedHeight = attarray.GetDimensionPixelSize(Resource.Styleable.BoundedView_bounded_height, 0);
            attarray.Recycle();
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {

            int specWidthSize = MeasureSpec.GetSize(widthMeasureSpec);

            // Tightens the spec only when the cap is below what the parent offers. A 300px cap
            // with a 500px spec gives a 300px spec in the same mode; with 200px offered, the spec
            // is left alone.
            if (_boundedWidth > 0 && _boundedWidth < specWidthSize)
            {
                // The mode is kept, so an EXACTLY spec becomes exact at the cap and AT_MOST
                // becomes a limit at the cap. An UNSPECIFIED spec whose size is 0 is never capped.
                MeasureSpecMode specWidthMode = MeasureSpec.GetMode(widthMeasureSpec);
                widthMeasureSpec = MeasureSpec.MakeMeasureSpec(_boundedWidth, specWidthMode);
            }

            int specHeightSize = MeasureSpec.GetSize(heightMeasureSpec);

            if (_boundedHeight > 0 && _boundedHeight < specHeightSize)
            {
                MeasureSpecMode specHeightMode = MeasureSpec.GetMode(heightMeasureSpec);
                heightMeasureSpec = MeasureSpec.MakeMeasureSpec(_boundedHeight, specHeightMode);
            }

            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }
    }
}
