/*
 * Indents a view for an integer indent level bound one way, by shifting its left padding.
 */
using Android.Views;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace Obnevio.Mobile.Droid.Bindings
{
    using View = Android.Views.View;
    public class ViewIndentLevelBinding : MvxAndroidTargetBinding
    {
        /// <summary>
        /// Holds the last level applied. It starts at 0, so the view's original left padding counts
        /// as level 0.
        /// </summary>
        private int _currentValue;

        public ViewIndentLevelBinding(View view) : base(view)
        {
        }

        public override MvxBindingMode DefaultMode { get { return MvxBindingMode.OneWay; } }

        public override Type TargetType
        {
            get { return typeof(int); }
        }

        protected override void SetValueImpl(object target, object value)
        {
            var previousIndentLevel = _currentValue;
            _currentValue = (int)value;
            var indentLevelsToMove = _currentValue - previousIndentLevel;

            // Moves by the difference in levels, 10 pixels per level. Going from level 1 to 3 adds
            // 20 to the left padding, and going from 3 to 0 removes 30.
            ItemView.SetPadding(ItemView.PaddingLeft + (indentLevelsToMove * 10), ItemView.PaddingTop, ItemView.PaddingRight, ItemView.PaddingBottom);
        }

        protected View ItemView
        {
            get { return (View)Target; }
        }
    }
}
