/*
 * Shows a one-way bool from the view model as an arrow icon on an ImageView. Each incoming value
 * is cast to bool and stored in _currentValue, which then picks the drawable.
 */
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace Obnevio.Mobile.Droid.Bindings
{
    public class ExpandedBackwardArrowBinding : MvxAndroidTargetBinding
    {
        private bool _currentValue;

        public ExpandedBackwardArrowBinding(ImageView view) : base(view)
        {
        }

        protected override void SetValueImpl(object target, object value)
        {
            // The cast throws on null or a non-bool value, so the bound source property must be a
            // plain bool.
            bool shouldBeExpanded = (bool)value;
            _currentValue = shouldBeExpanded;
            SetButtonBackground();
        }

        private void SetButtonBackground()
        {
            var imageButton = ImageView;
            // True shows the 16dp backward arrow and false the 10dp forward arrow. A null Target
            // makes the cast yield null, and the null-conditional call then does nothing.
            imageButton?.SetImageResource(_currentValue ?
                Resource.Drawable.ic_arrow_backward_gray_tint_16dp :
                Resource.Drawable.ic_arrow_forward_gray_tint_10dp);
        }

        public override Type TargetType
        {
            get { return typeof(bool); }
        }

        public override MvxBindingMode DefaultMode { get { return MvxBindingMode.OneWay; } }

        protected ImageView ImageView
        {
            get { return (ImageView)Target; }
        }
    }
}
