/*
 * Repaints a navigation item's background from a bound bool. SetValueImpl stores the value in
 * _currentValue, then SetItemBackground reads the view by casting Target. The binding is one-way,
 * so changes flow only from the source to the view.
 */
using Android.Graphics;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.Target;
using System;
using MvvmCross.Binding;

namespace Obnevio.Mobile.Droid.Bindings
{
    using View = Android.Views.View;
    /// <summary>
    /// Gives a navigation item a fixed highlight colour when true and white otherwise.
    /// </summary>
    public class NavItemHighlightBinding : MvxAndroidTargetBinding
    {
        private bool _currentValue;

        public NavItemHighlightBinding(View view) : base(view) { }

        public override MvxBindingMode DefaultMode { get { return MvxBindingMode.OneWay; } }

        public override Type TargetType
        {
            get { return typeof(bool); }
        }

        protected override void SetValueImpl(object target, object value)
        {
            _currentValue = (bool)value;
            SetItemBackground();
        }


        protected View ItemView
        {
            get { return (View)Target; }
        }


        private void SetItemBackground()
        {
            // Missing or non-visible items are not repainted.
            if (ItemView != null && ItemView.Visibility == ViewStates.Visible)
            {
                // The highlight is the opaque RGB colour 254, 226, 177. False paints opaque white
                // rather than transparent, which replaces any drawable background the item had.
                ItemView.SetBackgroundColor(_currentValue ? new Color(254, 226, 177) : new Color(255, 255, 255));
            }
        }
    }
}
