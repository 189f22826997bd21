// Stands in for MvvmCross 6.4: MvvmCross.Binding.BindingContext.MvxBindingContext (namespace MvvmCross.Binding.BindingContext).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.Bindings;

namespace MvvmCross.Binding.BindingContext
{
    /// <summary>
    /// Keeps the bindings of one view. Setting DataContext hands the new data context to every
    /// binding (which updates its target) and runs the delayed binding actions.
    /// </summary>
    public class MvxBindingContext : IMvxBindingContext
    {
        private readonly List<KeyValuePair<object, IMvxUpdateableBinding>> _bindings = new List<KeyValuePair<object, IMvxUpdateableBinding>>();
        private readonly List<Action> _delayedActions = new List<Action>();
        private object _dataContext;

        public MvxBindingContext()
        {
        }

        public MvxBindingContext(object dataContext)
        {
            _dataContext = dataContext;
        }

        public event EventHandler DataContextChanged;

        public object DataContext
        {
            get => _dataContext;
            set
            {
                if (ReferenceEquals(_dataContext, value) && value != null)
                {
                    return;
                }
                _dataContext = value;
                OnDataContextChange();
                DataContextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected virtual void OnDataContextChange()
        {
            List<Action> delayed;
            lock (_delayedActions)
            {
                delayed = _delayedActions.ToList();
                _delayedActions.Clear();
            }
            foreach (var action in delayed)
            {
                action();
            }
            foreach (var binding in Bindings())
            {
                binding.Value.DataContext = _dataContext;
            }
        }

        public void RegisterBinding(object target, IMvxUpdateableBinding binding)
        {
            lock (_bindings)
            {
                _bindings.Add(new KeyValuePair<object, IMvxUpdateableBinding>(target, binding));
            }
            binding.DataContext = _dataContext;
        }

        /// <summary>
        /// Runs the action now when there is a data context, else when one is set.
        /// </summary>
        public void DelayBind(Action action)
        {
            if (_dataContext != null)
            {
                action();
                return;
            }
            lock (_delayedActions)
            {
                _delayedActions.Add(action);
            }
        }

        public void ClearBindings(object target)
        {
            List<KeyValuePair<object, IMvxUpdateableBinding>> removed;
            lock (_bindings)
            {
                removed = _bindings.Where(b => ReferenceEquals(b.Key, target)).ToList();
                _bindings.RemoveAll(b => ReferenceEquals(b.Key, target));
            }
            foreach (var binding in removed)
            {
                binding.Value.Dispose();
            }
            SetToNullAfterBinding(target);
        }

        /// <summary>
        /// Actions still queued by DelayBind are kept here. MvvmCross's ClearAllBindings clears the
        /// delayed bindings too.
        /// </summary>
        public virtual void ClearAllBindings()
        {
            List<KeyValuePair<object, IMvxUpdateableBinding>> all;
            lock (_bindings)
            {
                all = _bindings.ToList();
                _bindings.Clear();
            }
            foreach (var binding in all)
            {
                binding.Value.Dispose();
            }
            foreach (var target in all.Select(b => b.Key).Distinct())
            {
                SetToNullAfterBinding(target);
            }
        }

        private List<KeyValuePair<object, IMvxUpdateableBinding>> Bindings()
        {
            lock (_bindings)
            {
                return _bindings.ToList();
            }
        }

        /// <summary>
        /// Properties marked [MvxSetToNullAfterBinding] (such as items sources) are emptied when
        /// the target's bindings go.
        /// </summary>
        private static void SetToNullAfterBinding(object target)
        {
            if (target == null)
            {
                return;
            }
            foreach (var property in target.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (property.CanWrite && !property.PropertyType.IsValueType && property.GetCustomAttribute<MvxSetToNullAfterBindingAttribute>() != null)
                {
                    property.SetValue(target, null);
                }
            }
        }
    }
}
