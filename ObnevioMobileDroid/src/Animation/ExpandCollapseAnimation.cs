/*
 * Animates a view opening or closing inside a LinearLayout by sliding its bottom margin between
 * minus its height and zero, while the view keeps its own size. The constructor records the height
 * and sets the starting margin. ApplyTransformation then moves the margin on each frame and
 * requests a layout, so the parent reflows around the view.
 */
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

namespace Obnevio.Mobile.Droid.Animation
{
    using View = Android.Views.View;
    public class ExpandCollapseAnimation : Android.Views.Animations.Animation
    {
        private readonly View _animatedView;
        private readonly int _endHeight;
        private readonly int _type;
        private readonly LinearLayout.LayoutParams _layoutParams;
        public static readonly int Collapse = 1;
        public static readonly int Expand = 0;

        public ExpandCollapseAnimation(View view, int type)
        {
            _animatedView = view;
            // Height is read here, so the view must already be laid out; at a height of zero the
            // margin never moves.
            _endHeight = _animatedView.Height;
            // The cast only succeeds if the view's parent is a LinearLayout.
            _layoutParams = (LinearLayout.LayoutParams)view.LayoutParameters;
            _type = type;
            if (_type == Expand)
            {
                _layoutParams.BottomMargin = -_endHeight;
            }
            else
            {
                _layoutParams.BottomMargin = 0;
            }
            view.Visibility = ViewStates.Visible;
        }

        protected override void ApplyTransformation(float interpolatedTime, Transformation t)
        {
            base.ApplyTransformation(interpolatedTime, t);

            if (interpolatedTime < 1.0f)
            {
                if (_type == Expand)
                {
                    // With a height of 200, a frame at 0.25 sets the expanding margin to -200 + 50
                    // = -150. The collapsing margin at the same frame is -50.
                    _layoutParams.BottomMargin = -_endHeight + (int)(_endHeight * interpolatedTime);
                }
                else
                {
                    _layoutParams.BottomMargin = -(int)(_endHeight * interpolatedTime);
                }
                Log.Debug("ExpandCollapseAnimation", "anim height " + _layoutParams.BottomMargin);
                _animatedView.RequestLayout();
            }
            else
            {
                if (_type == Expand)
                {
                    _layoutParams.BottomMargin = 0;
                    _animatedView.RequestLayout();
                }
                else
                {
                    _layoutParams.BottomMargin = -_endHeight;
                    // A collapse ends with the view Gone, so it takes no space even once the
                    // margin is reset later.
                    _animatedView.Visibility = ViewStates.Gone;
                    _animatedView.RequestLayout();
                }
            }
        }
    }
}
