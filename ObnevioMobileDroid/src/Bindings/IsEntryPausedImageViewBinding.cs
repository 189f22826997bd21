/*
 * A one-way indicator on an ImageView: a true bound value shows the pink active icon and false
 * shows the gray circle.
 */
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace Obnevio.Mobile.Droid.Bindings
{
    public class IsEntryPausedImageViewBinding : MvxAndroidTargetBinding
    {
        private bool _currentValue;

        public IsEntryPausedImageViewBinding(ImageView view) : base(view)
        {
        }

        protected override void SetValueImpl(object target, object value)
        {
            // The cast throws on null or a non-bool value.
            bool shouldBeChecked = (bool)value;
            _currentValue = shouldBeChecked;
            SetButtonBackground();
        }

        private void SetButtonBackground()
        {
            var imageButton = ImageView;
            // The true case comes from the mipmap resources and the false case from the drawables.
            imageButton?.SetImageResource(_currentValue ?
                Resource.Mipmap.ic_active_pink :
                Resource.Drawable.ic_active_circle_gray);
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
