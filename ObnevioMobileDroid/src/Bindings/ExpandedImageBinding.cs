/*
 * Shows a one-way bool as a forward arrow on an ImageView. Each value is cast to bool, stored and
 * used to choose between two sizes of the same arrow icon.
 */
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace Obnevio.Mobile.Droid.Bindings
{
    public class ExpandedImageBinding : MvxAndroidTargetBinding
    {
        private bool _currentValue;

        public ExpandedImageBinding(ImageView view) : base(view)
        {
        }

        protected override void SetValueImpl(object target, object value)
        {
            // The cast throws on null or a non-bool value, so the source must be a non-nullable
            // bool.
            bool shouldBeExpanded = (bool)value;
            _currentValue = shouldBeExpanded;
            SetButtonBackground();
        }

        private void SetButtonBackground()
        {
            var imageButton = ImageView;
            // True selects the 10dp forward arrow and false the 16dp one. If Target is null, the
            // null-conditional call skips the update.
            imageButton?.SetImageResource(_currentValue ?
                Resource.Drawable.ic_arrow_forward_gray_tint_10dp :
                Resource.Drawable.ic_arrow_forward_gray_tint_16dp);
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
