/*
 * Two-way binding for any view property X that has a matching XChanged event of the plain
 * EventHandler type. The base class writes values into the property. The constructor finds the
 * event by reflection and subscribes OnChanged, so edits made in the view are read back and pushed
 * to the source.
 */
using System;
using System.Reflection;
using MvvmCross.Exceptions;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using Android.Widget;

namespace Obnevio.Mobile.Droid.Bindings
{
    public class GenericPropertyBinding<T> : MvxPropertyInfoTargetBinding<T> where T : class
    {
        private readonly PropertyInfo _propertyInfo;
        private readonly EventInfo _eventInfo;

        public GenericPropertyBinding(object target, PropertyInfo targetPropertyInfo) : base(target, targetPropertyInfo)
        {
            _propertyInfo = targetPropertyInfo;
            // For a property named Text the event looked up is TextChanged. A missing event, or
            // one with another delegate type, makes construction fail with an MvxException.
            var eventName = _propertyInfo.Name + "Changed";

            _eventInfo = View.GetType().GetEvent(eventName);
            if (_eventInfo == null)
            {
                throw new MvxException("Event missing " + eventName);
            }

            if (_eventInfo.EventHandlerType != typeof(EventHandler))
            {
                throw new MvxException("Event type mismatch for " + eventName);
            }

            // Subscribes through the event's add accessor, because the event is only known at run
            // time.
            _eventInfo.GetAddMethod().Invoke(View, new object[] { new EventHandler(OnChanged) });
        }

        public override MvxBindingMode DefaultMode { get { return MvxBindingMode.TwoWay; } }

        private void OnChanged(object sender, EventArgs ignored)
        {
            // Reads the property again instead of using the event arguments, which carry no value.
            var currentValue = _propertyInfo.GetValue(View, null);

            FireValueChanged(currentValue);
        }

        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);

            if (isDisposing)
            {
                // A new EventHandler over the same instance method compares equal to the one added
                // in the constructor, so this removes that subscription.
                _eventInfo.GetRemoveMethod().Invoke(View, new object[] { new EventHandler(OnChanged) });
            }
        }
    }
}
