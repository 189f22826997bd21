/*
 * A two-way checkbox built on an ImageButton. The view model sets the state through SetValueImpl,
 * and each click flips a local bool, redraws the icon and reports the new value back. Both paths
 * share _currentValue, which always holds the state the icon shows.
 */
using System;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace Obnevio.Mobile.Droid.Bindings
{
    public class IsCheckedImageButtonBinding : MvxAndroidTargetBinding
    {
        private bool _currentValue;

        public IsCheckedImageButtonBinding(ImageButton button) : base(button)
        {
            button.Click += ButtonOnClick;
        }
        
        private void ButtonOnClick(object sender, EventArgs eventArgs)
        {
            // Toggles from the stored state rather than rereading the source, so it relies on
            // _currentValue matching the last value set or shown.
            _currentValue = !_currentValue;
            SetButtonBackground();
            FireValueChanged(_currentValue);
        }
       
        protected override void SetValueImpl(object target, object value)
        {
            bool shouldBeChecked = (bool)value;
            // A value set from the source does not fire a change event, so nothing is echoed back
            // to the view model.
            _currentValue = shouldBeChecked;
            SetButtonBackground();
        }

        private void SetButtonBackground()
        {
            var imageButton = ImageButton;
            imageButton?.SetImageResource(_currentValue ?
                Resource.Drawable.ic_checked_box_gray :
                Resource.Drawable.ic_unchecked_box_gray);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                // Removes the click handler added in the constructor, so later clicks no longer
                // reach this binding.
                ImageButton.Click -= ButtonOnClick;
            }
            base.Dispose(isDisposing);
        }

        public override Type TargetType
		{
			get { return typeof(bool); }
		}

		public override MvxBindingMode DefaultMode { get { return MvxBindingMode.TwoWay; } }

        protected ImageButton ImageButton
        {
            get { return (ImageButton)Target; }
        }
	}
}
