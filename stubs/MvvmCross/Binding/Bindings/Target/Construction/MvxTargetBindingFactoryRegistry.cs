// Stands in for MvvmCross 6.4: MvvmCross.Binding.Bindings.Target.Construction.MvxTargetBindingFactoryRegistry (namespace MvvmCross.Binding.Bindings.Target.Construction).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    /// <summary>
    /// Finds the target binding for a view and a name: a registered custom factory for the view's
    /// type (the most derived type first, the latest registration winning), else a public
    /// property of that name (two-way when the view has a "NameChanged" event), else an event of
    /// that name (bound to a command).
    /// </summary>
    public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
    {
        private readonly Dictionary<string, List<KeyValuePair<Type, IMvxPluginTargetBindingFactory>>> _lookups
            = new Dictionary<string, List<KeyValuePair<Type, IMvxPluginTargetBindingFactory>>>();

        public void RegisterFactory(IMvxPluginTargetBindingFactory factory)
        {
            foreach (var supported in factory.SupportedTypes)
            {
                lock (_lookups)
                {
                    if (!_lookups.TryGetValue(supported.Name, out var list))
                    {
                        list = new List<KeyValuePair<Type, IMvxPluginTargetBindingFactory>>();
                        _lookups[supported.Name] = list;
                    }
                    list.Add(new KeyValuePair<Type, IMvxPluginTargetBindingFactory>(supported.Type, factory));
                }
            }
        }

        public IMvxTargetBinding CreateBinding(object target, string targetName)
        {
            return TryCreateBinding(target, targetName, out var binding) ? binding : null;
        }

        public bool TryCreateBinding(object target, string targetName, out IMvxTargetBinding binding)
        {
            binding = null;
            if (target == null || string.IsNullOrEmpty(targetName))
            {
                return false;
            }

            var factory = FindFactory(target.GetType(), targetName);
            if (factory != null)
            {
                binding = factory.CreateBinding(target, targetName);
                if (binding != null)
                {
                    return true;
                }
            }

            var property = target.GetType().GetProperty(targetName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
            if (property != null && property.GetIndexParameters().Length == 0)
            {
                var changed = target.GetType().GetEvent(targetName + "Changed", BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                binding = changed != null && changed.EventHandlerType == typeof(EventHandler)
                    ? new MvxWithEventPropertyInfoTargetBinding(target, property, changed)
                    : new MvxPropertyInfoTargetBinding(target, property);
                return true;
            }

            var eventInfo = target.GetType().GetEvent(targetName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
            if (eventInfo != null)
            {
                binding = new MvxEventHandlerEventInfoTargetBinding(target, eventInfo);
                return true;
            }
            return false;
        }

        private IMvxPluginTargetBindingFactory FindFactory(Type targetType, string name)
        {
            lock (_lookups)
            {
                if (!_lookups.TryGetValue(name, out var list))
                {
                    return null;
                }
                for (var type = targetType; type != null; type = type.BaseType)
                {
                    for (var i = list.Count - 1; i >= 0; i--)
                    {
                        if (list[i].Key == type)
                        {
                            return list[i].Value;
                        }
                    }
                }
                for (var i = list.Count - 1; i >= 0; i--)
                {
                    if (list[i].Key.IsInterface && list[i].Key.IsAssignableFrom(targetType))
                    {
                        return list[i].Value;
                    }
                }
                return null;
            }
        }
    }
}
