/*
 * Moves a ViewPager to a page index bound one way from the view model.
 */
using AndroidX.ViewPager.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace Obnevio.Mobile.Droid.Bindings
{
    public class ViewPagerCurrentPageNumBinding : MvxAndroidTargetBinding
    {
        private int _currentValue;

        protected ViewPager ViewPager => (ViewPager)Target;

        public ViewPagerCurrentPageNumBinding(ViewPager target) : base(target)
        {
        }

        protected override void SetValueImpl(object target, object value)
        {
            // The bound int is a zero-based page index.
            var shouldBeExpanded = (int)value;
            _currentValue = shouldBeExpanded;
            // Passing true makes the pager scroll smoothly to the page instead of jumping straight
            // to it.
            ViewPager.SetCurrentItem(shouldBeExpanded, true);
        }

        public override Type TargetType
        {
            get { return typeof(int); }
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
    }
}
