// Stands in for MvvmCross 6.4: MvvmCross.Binding.Bindings.Target.MvxWithEventPropertyInfoTargetBinding (namespace MvvmCross.Binding.Bindings.Target).
using System;
using System.Reflection;

namespace MvvmCross.Binding.Bindings.Target
{
    /// <summary>
    /// A property binding for a view property with a matching "PropertyChanged" event (Value and
    /// ValueChanged): it is two-way, the event reporting the view's new value.
    /// </summary>
    public class MvxWithEventPropertyInfoTargetBinding : MvxPropertyInfoTargetBinding
    {
        private readonly EventInfo _changedEvent;
        private readonly EventHandler _handler;
        private bool _subscribed;

        public MvxWithEventPropertyInfoTargetBinding(object target, PropertyInfo targetPropertyInfo, EventInfo changedEvent)
            : base(target, targetPropertyInfo)
        {
            _changedEvent = changedEvent;
            _handler = OnTargetChanged;
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        public override void SubscribeToEvents()
        {
            var target = Target;
            if (target == null || _subscribed)
            {
                return;
            }
            _changedEvent.AddEventHandler(target, _handler);
            _subscribed = true;
        }

        private void OnTargetChanged(object sender, EventArgs e)
        {
            var target = Target;
            if (target != null)
            {
                FireValueChanged(TargetPropertyInfo.GetValue(target));
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _subscribed)
            {
                var target = Target;
                if (target != null)
                {
                    _changedEvent.RemoveEventHandler(target, _handler);
                }
                _subscribed = false;
            }
            base.Dispose(isDisposing);
        }
    }
}
