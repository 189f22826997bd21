// Stands in for MvvmCross 6.4: MvvmCross.Converters.MvxValueConverterRegistry (namespace MvvmCross.Converters).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.IoC;

namespace MvvmCross.Converters
{
    /// <summary>
    /// Value converters by name, as bindings name them ("Visibility" for MvxVisibilityValueConverter).
    /// </summary>
    public class MvxValueConverterRegistry : IMvxValueConverterLookup, IMvxValueConverterRegistry
    {
        private readonly Dictionary<string, IMvxValueConverter> _converters = new Dictionary<string, IMvxValueConverter>();

        public IMvxValueConverter Find(string converterName)
        {
            if (string.IsNullOrEmpty(converterName))
            {
                return null;
            }
            lock (_converters)
            {
                _converters.TryGetValue(converterName, out var converter);
                return converter;
            }
        }

        public void AddOrOverwrite(string name, IMvxValueConverter converter)
        {
            lock (_converters)
            {
                _converters[name] = converter;
            }
        }

        /// <summary>
        /// Registers every concrete converter of the assembly with a parameterless constructor,
        /// under its class name without the "ValueConverter" or "Converter" ending and, for
        /// framework converters, without the "Mvx" start.
        /// </summary>
        public void AddOrOverwriteFrom(Assembly assembly)
        {
            var types = assembly.ExceptionSafeGetTypes()
                .Where(t => !t.IsAbstract && !t.ContainsGenericParameters && typeof(IMvxValueConverter).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null);
            foreach (var type in types)
            {
                var name = type.Name;
                if (name.EndsWith("ValueConverter", StringComparison.Ordinal))
                {
                    name = name.Substring(0, name.Length - "ValueConverter".Length);
                }
                else if (name.EndsWith("Converter", StringComparison.Ordinal))
                {
                    name = name.Substring(0, name.Length - "Converter".Length);
                }
                var converter = (IMvxValueConverter)Activator.CreateInstance(type);
                AddOrOverwrite(name, converter);
                if (name.StartsWith("Mvx", StringComparison.Ordinal) && name.Length > 3)
                {
                    AddOrOverwrite(name.Substring(3), converter);
                }
            }
        }

        /// <summary>
        /// Registers the converter fields and properties of a holder object under their member names.
        /// </summary>
        public void AddOrOverwriteFromHolder(object holder)
        {
            var type = holder.GetType();
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => typeof(IMvxValueConverter).IsAssignableFrom(f.FieldType)))
            {
                if (field.GetValue(holder) is IMvxValueConverter converter)
                {
                    AddOrOverwrite(field.Name, converter);
                }
            }
        }
    }
}
