// Stands in for MvvmCross 6.4: MvvmCross.Binding.Bindings.Target.MvxTargetBinding (namespace MvvmCross.Binding.Bindings.Target).
using System;

namespace MvvmCross.Binding.Bindings.Target
{
    /// <summary>
    /// Base of the target bindings; it holds its target weakly, as views may go away first.
    /// </summary>
    public abstract class MvxTargetBinding : IMvxTargetBinding
    {
        private readonly WeakReference _target;

        protected MvxTargetBinding(object target)
        {
            _target = new WeakReference(target);
        }

        protected object Target => _target.Target;

        public abstract Type TargetType { get; }

        public virtual MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public abstract void SetValue(object value);

        public virtual void SubscribeToEvents()
        {
        }

        public event EventHandler<MvxTargetChangedEventArgs> ValueChanged;

        protected virtual void FireValueChanged(object newValue)
        {
            ValueChanged?.Invoke(this, new MvxTargetChangedEventArgs(newValue));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
        }
    }

    /// <summary>
    /// A target binding with a typed target and value.
    /// </summary>
    public abstract class MvxTargetBinding<TTarget, TValue> : MvxTargetBinding where TTarget : class
    {
        protected MvxTargetBinding(TTarget target)
            : base(target)
        {
        }

        protected new TTarget Target => base.Target as TTarget;

        public override Type TargetType => typeof(TValue);

        public override void SetValue(object value)
        {
            SetValue(value is TValue typed ? typed : default);
        }

        protected abstract void SetValue(TValue value);
    }
}
