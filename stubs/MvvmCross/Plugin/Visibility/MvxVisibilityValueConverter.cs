// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Visibility.MvxVisibilityValueConverter (namespace MvvmCross.Plugin.Visibility).
using System.Collections;
using System.Globalization;
using MvvmCross.UI;

namespace MvvmCross.Plugin.Visibility
{
    /// <summary>
    /// Visible for a true value (true, a non-zero number, a non-empty string or collection, any
    /// other non-null object); Collapsed otherwise, or Hidden when the parameter is true.
    /// </summary>
    public class MvxVisibilityValueConverter : MvxBaseVisibilityValueConverter
    {
        protected override MvxVisibility Convert(object value, object parameter, CultureInfo culture)
        {
            var hide = parameter is bool flag && flag;
            return IsTrue(value) ? MvxVisibility.Visible : (hide ? MvxVisibility.Hidden : MvxVisibility.Collapsed);
        }

        private static bool IsTrue(object value)
        {
            switch (value)
            {
                case null:
                    return false;
                case bool b:
                    return b;
                case int i:
                    return i != 0;
                case long l:
                    return l != 0;
                case double d:
                    return d != 0;
                case string s:
                    return !string.IsNullOrEmpty(s);
                case ICollection c:
                    return c.Count > 0;
                default:
                    return true;
            }
        }
    }
}
