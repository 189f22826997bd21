// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Binding.Target.MvxViewHiddenBinding (namespace MvvmCross.Platforms.Android.Binding.Target).
using System;
using Android.Views;

namespace MvvmCross.Platforms.Android.Binding.Target
{
    /// <summary>"Hidden" on a view: true makes it gone, false shows it.</summary>
    public class MvxViewHiddenBinding : MvxAndroidTargetBinding
    {
        public MvxViewHiddenBinding(View target)
            : base(target)
        {
        }

        public override Type TargetType => typeof(bool);

        protected override void SetValueImpl(object target, object value)
        {
            ((View)target).Visibility = (bool)value ? ViewStates.Gone : ViewStates.Visible;
        }
    }
}
