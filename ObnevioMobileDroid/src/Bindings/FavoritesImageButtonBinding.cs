using System;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace Obnevio.Mobile.Droid.Bindings
{
    /// <summary>
    /// Two-way favorite toggle on an image button ("IsFavorite"): a tap flips the value, shows the
    /// filled or empty favorite icon, and pushes the value back to the source.
    /// </summary>
    public class FavoritesImageButtonBinding : MvxAndroidTargetBinding
    {
        private bool _currentValue;

        public FavoritesImageButtonBinding(ImageButton button) : base(button)
        {
            button.Click += ButtonOnClick;
        }

        private void ButtonOnClick(object sender, EventArgs eventArgs)
        {
            _currentValue = !_currentValue;
            SetButtonImage();
            FireValueChanged(_currentValue);
        }

        /// <summary>
        /// Values from the source only redraw the icon and fire no change.
        /// </summary>
        protected override void SetValueImpl(object target, object value)
        {
            _currentValue = value is bool isFavorite && isFavorite;
            SetButtonImage();
        }

        private void SetButtonImage()
        {
            ImageButton?.SetImageResource(_currentValue ?
                Resource.Drawable.bm_favorite_on :
                Resource.Drawable.bm_favorite_off);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && ImageButton != null)
            {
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
