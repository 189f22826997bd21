// Stands in for MvvmCross 6.4: MvvmCross.Binding.Bindings.Target.MvxConvertingTargetBinding (namespace MvvmCross.Binding.Bindings.Target).
using System;
using MvvmCross.Binding.Extensions;
using MvvmCross.Converters;

namespace MvvmCross.Binding.Bindings.Target
{
    /// <summary>
    /// A target binding that makes the value fit TargetType and then calls SetValueImpl; a change
    /// the binding itself makes on the view is not reported back as a view change.
    /// </summary>
    public abstract class MvxConvertingTargetBinding : MvxTargetBinding
    {
        private bool _isUpdatingTarget;

        protected MvxConvertingTargetBinding(object target)
            : base(target)
        {
        }

        public override void SetValue(object value)
        {
            var target = Target;
            if (target == null || value == MvxBindingConstant.UnsetValue || value == MvxBindingConstant.DoNothing)
            {
                return;
            }
            _isUpdatingTarget = true;
            try
            {
                SetValueImpl(target, MakeSafeValue(value));
            }
            finally
            {
                _isUpdatingTarget = false;
            }
        }

        protected abstract void SetValueImpl(object target, object value);

        protected virtual object MakeSafeValue(object value)
        {
            return TargetType.MakeSafeValue(value);
        }

        protected override void FireValueChanged(object newValue)
        {
            if (_isUpdatingTarget)
            {
                return;
            }
            base.FireValueChanged(newValue);
        }
    }
}
