// Stands in for MvvmCross 6.4: MvvmCross.ViewModels.MvxBundleExtensions (namespace MvvmCross.ViewModels).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace MvvmCross.ViewModels
{
    /// <summary>
    /// Writes an object's simple public properties (strings, numbers, enums, dates, Guids) into a
    /// bundle, and reads them back into a new object.
    /// </summary>
    public static class MvxBundleExtensions
    {
        public static void Write(this IMvxBundle bundle, object toStore)
        {
            if (bundle == null || toStore == null)
            {
                return;
            }
            foreach (var pair in toStore.ToSimplePropertyDictionary())
            {
                bundle.Data[pair.Key] = pair.Value;
            }
        }

        public static T Read<T>(this IMvxBundle bundle) where T : new()
        {
            var result = new T();
            if (bundle == null)
            {
                return result;
            }
            foreach (var property in typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (!property.CanWrite || property.GetIndexParameters().Length > 0 || !bundle.Data.TryGetValue(property.Name, out var text))
                {
                    continue;
                }
                if (TryParse(property.PropertyType, text, out var value))
                {
                    property.SetValue(result, value);
                }
            }
            return result;
        }

        public static IDictionary<string, string> SafeGetData(this IMvxBundle bundle) => bundle?.Data;

        public static IDictionary<string, string> ToSimplePropertyDictionary(this object input)
        {
            var dictionary = new Dictionary<string, string>();
            if (input == null)
            {
                return dictionary;
            }
            if (input is IDictionary<string, string> strings)
            {
                foreach (var pair in strings)
                {
                    dictionary[pair.Key] = pair.Value;
                }
                return dictionary;
            }
            foreach (var property in input.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0 || !IsSimple(property.PropertyType))
                {
                    continue;
                }
                var value = property.GetValue(input);
                if (value != null)
                {
                    dictionary[property.Name] = Convert.ToString(value, CultureInfo.InvariantCulture);
                }
            }
            return dictionary;
        }

        private static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(Guid) || type == typeof(TimeSpan);
        }

        private static bool TryParse(Type type, string text, out object value)
        {
            value = null;
            var underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                if (string.IsNullOrEmpty(text))
                {
                    return true;
                }
                type = underlying;
            }
            try
            {
                if (type == typeof(string))
                {
                    value = text;
                }
                else if (type.IsEnum)
                {
                    value = Enum.Parse(type, text, true);
                }
                else if (type == typeof(Guid))
                {
                    value = Guid.Parse(text);
                }
                else if (type == typeof(TimeSpan))
                {
                    value = TimeSpan.Parse(text, CultureInfo.InvariantCulture);
                }
                else if (IsSimple(type))
                {
                    value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                }
                else
                {
                    return false;
                }
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
