// Stands in for MvvmCross 6.4: MvvmCross.Binding.Bindings.Target.MvxPropertyInfoTargetBinding (namespace MvvmCross.Binding.Bindings.Target).
using System;
using System.Reflection;

namespace MvvmCross.Binding.Bindings.Target
{
    /// <summary>
    /// Sets a public property of the target by reflection.
    /// </summary>
    public class MvxPropertyInfoTargetBinding : MvxConvertingTargetBinding
    {
        public MvxPropertyInfoTargetBinding(object target, PropertyInfo targetPropertyInfo)
            : base(target)
        {
            TargetPropertyInfo = targetPropertyInfo;
        }

        protected PropertyInfo TargetPropertyInfo { get; }

        public override Type TargetType => TargetPropertyInfo.PropertyType;

        protected override void SetValueImpl(object target, object value)
        {
            if (TargetPropertyInfo.CanWrite)
            {
                TargetPropertyInfo.SetValue(target, value);
            }
        }
    }

    /// <summary>
    /// A property binding whose target is a view of type TView.
    /// </summary>
    public class MvxPropertyInfoTargetBinding<TView> : MvxPropertyInfoTargetBinding where TView : class
    {
        public MvxPropertyInfoTargetBinding(object target, PropertyInfo targetPropertyInfo)
            : base(target, targetPropertyInfo)
        {
        }

        protected TView View => Target as TView;
    }
}
