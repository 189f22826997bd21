// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Binding.Target.MvxAndroidTargetBinding (namespace MvvmCross.Platforms.Android.Binding.Target).
using MvvmCross.Binding.Bindings.Target;

namespace MvvmCross.Platforms.Android.Binding.Target
{
    /// <summary>
    /// Base of the custom bindings on Android views: SetValueImpl puts the (type-fitted) value on
    /// the view whenever the bound source changes.
    /// </summary>
    public abstract class MvxAndroidTargetBinding : MvxConvertingTargetBinding
    {
        protected MvxAndroidTargetBinding(object target)
            : base(target)
        {
        }

        protected IMvxAndroidGlobals AndroidGlobals => Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();
    }
}
