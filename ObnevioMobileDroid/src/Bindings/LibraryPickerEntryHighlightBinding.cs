/*
 * Highlights a library picker row one way. A true value gives the row the transparency_drawable_5
 * color resource as its background, and false makes the background transparent.
 */
using Android.Views;
using MvvmCross.Platforms.Android.Binding.Target;
using System;
using MvvmCross.Binding;
using Android.Graphics;

namespace Obnevio.Mobile.Droid.Bindings
{
    using View = Android.Views.View;
    public class LibraryPickerEntryHighlightBinding : MvxAndroidTargetBinding
    {
        private bool _currentValue;

        public LibraryPickerEntryHighlightBinding(View view) : base(view) { }

        protected View ItemView
        {
            get { return (View)Target; }
        }

        public override MvxBindingMode DefaultMode { get { return MvxBindingMode.OneWay; } }

        public override Type TargetType
        {
            get { return typeof(bool); }
        }

        protected override void SetValueImpl(object target, object value)
        {
            // The value is stored even when the background is not updated below.
            _currentValue = (bool)value;
            SetItemBackground();
        }

        private void SetItemBackground()
        {
            // Returns early when Target is null.
            if (ItemView == null) return;

            // Only a visible view is repainted. A hidden or gone view keeps its old background
            // until a later value arrives while it is visible.
            if (ItemView.Visibility == ViewStates.Visible)
            {
                ItemView.SetBackgroundResource(_currentValue ? Resource.Color.transparency_drawable_5 : (int)Color.Transparent);
            }
        }
    }
}
