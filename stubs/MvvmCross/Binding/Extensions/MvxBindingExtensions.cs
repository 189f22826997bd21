// Stands in for MvvmCross 6.4: MvvmCross.Binding.Extensions.MvxBindingExtensions (namespace MvvmCross.Binding.Extensions).
using System;
using System.Globalization;

namespace MvvmCross.Binding.Extensions
{
    public static class MvxBindingExtensions
    {
        /// <summary>
        /// Makes a value fit a property type: null becomes the type's default, strings and
        /// numbers are converted, enums are parsed from names or numbers.
        /// </summary>
        public static object MakeSafeValue(this Type propertyType, object value)
        {
            if (propertyType == null || propertyType == typeof(object))
            {
                return value;
            }
            if (value == null)
            {
                return propertyType.IsValueType && Nullable.GetUnderlyingType(propertyType) == null ? Activator.CreateInstance(propertyType) : null;
            }
            if (propertyType.IsInstanceOfType(value))
            {
                return value;
            }
            if (propertyType == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            }
            var underlying = Nullable.GetUnderlyingType(propertyType) ?? propertyType;
            try
            {
                if (underlying.IsEnum)
                {
                    return value is string text ? Enum.Parse(underlying, text, true) : Enum.ToObject(underlying, value);
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying))
                {
                    return Convert.ChangeType(value, underlying, CultureInfo.CurrentCulture);
                }
            }
            catch (Exception)
            {
                return propertyType.IsValueType ? Activator.CreateInstance(underlying) : null;
            }
            return value;
        }
    }
}
