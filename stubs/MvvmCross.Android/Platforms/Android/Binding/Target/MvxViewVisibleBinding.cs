// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Binding.Target.MvxViewVisibleBinding (namespace MvvmCross.Platforms.Android.Binding.Target).
using System;
using Android.Views;

namespace MvvmCross.Platforms.Android.Binding.Target
{
    /// <summary>"Visible" on a view: true shows it, false makes it gone.</summary>
    public class MvxViewVisibleBinding : MvxAndroidTargetBinding
    {
        public MvxViewVisibleBinding(View target)
            : base(target)
        {
        }

        public override Type TargetType => typeof(bool);

        protected override void SetValueImpl(object target, object value)
        {
            ((View)target).Visibility = (bool)value ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
