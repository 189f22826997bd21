// Stands in for MvvmCross 6.4: MvvmCross.Binding.Bindings.Source (namespace MvvmCross.Binding.Bindings.Source), the source end of a binding.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using MvvmCross.Binding.Extensions;
using MvvmCross.Converters;

namespace MvvmCross.Binding.Bindings.Source
{
    /// <summary>
    /// Follows a dotted property path ("Entry.Name") from a source object. Every object on the
    /// path that raises PropertyChanged is watched; Changed fires when the value may have changed.
    /// A path that cannot be followed (a null on the way, a missing property) gives UnsetValue.
    /// </summary>
    public class MvxPathSourceBinding : IDisposable
    {
        private readonly string[] _steps;
        private readonly List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>> _watched
            = new List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>>();
        private object _source;

        public MvxPathSourceBinding(object source, string path)
        {
            _source = source;
            // The path is split only on dots, so an indexed step such as Items[0] finds no
            // property and gives UnsetValue. MvvmCross's source bindings follow indexers.
            _steps = string.IsNullOrEmpty(path) ? new string[0] : path.Split('.');
            Watch();
        }

        public event EventHandler Changed;

        public Type SourceType
        {
            get
            {
                var (owner, property) = ResolveLast();
                return property?.PropertyType ?? owner?.GetType();
            }
        }

        public object GetValue()
        {
            if (_steps.Length == 0)
            {
                return _source;
            }
            var (owner, property) = ResolveLast();
            if (owner == null || property == null || !property.CanRead)
            {
                return MvxBindingConstant.UnsetValue;
            }
            try
            {
                return property.GetValue(owner);
            }
            catch (TargetInvocationException)
            {
                // A getter that throws leaves the target as it is, as MvvmCross's source bindings do.
                return MvxBindingConstant.UnsetValue;
            }
        }

        public void SetValue(object value)
        {
            var (owner, property) = ResolveLast();
            if (owner != null && property != null && property.CanWrite)
            {
                property.SetValue(owner, property.PropertyType.MakeSafeValue(value));
            }
        }

        private (object owner, PropertyInfo property) ResolveLast()
        {
            object current = _source;
            for (var i = 0; i < _steps.Length; i++)
            {
                if (current == null)
                {
                    return (null, null);
                }
                var property = current.GetType().GetProperty(_steps[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                if (property == null)
                {
                    return (null, null);
                }
                if (i == _steps.Length - 1)
                {
                    return (current, property);
                }
                try
                {
                    current = property.GetValue(current);
                }
                catch (TargetInvocationException)
                {
                    return (null, null);
                }
            }
            return (current, null);
        }

        private void Watch()
        {
            Unwatch();
            object current = _source;
            for (var i = 0; i < _steps.Length && current != null; i++)
            {
                var step = _steps[i];
                var isLast = i == _steps.Length - 1;
                if (current is INotifyPropertyChanged notifier)
                {
                    PropertyChangedEventHandler handler = (sender, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == step)
                        {
                            if (!isLast)
                            {
                                Watch();
                            }
                            Changed?.Invoke(this, EventArgs.Empty);
                        }
                    };
                    // The handler stays strongly attached until Unwatch or Dispose. MvvmCross
                    // subscribes to PropertyChanged weakly.
                    notifier.PropertyChanged += handler;
                    _watched.Add(new KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>(notifier, handler));
                }
                var property = current.GetType().GetProperty(step, BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                current = property != null && !isLast ? property.GetValue(current) : null;
            }
        }

        private void Unwatch()
        {
            foreach (var pair in _watched)
            {
                pair.Key.PropertyChanged -= pair.Value;
            }
            _watched.Clear();
        }

        public void Dispose()
        {
            Unwatch();
            _source = null;
        }
    }
}
