// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Visibility.MvxBaseVisibilityValueConverter (namespace MvvmCross.Plugin.Visibility).
using System;
using System.Globalization;
using MvvmCross.Converters;
using MvvmCross.UI;

namespace MvvmCross.Plugin.Visibility
{
    /// <summary>
    /// Converts a value to MvxVisibility; the platform layer turns that into its own visibility.
    /// </summary>
    public abstract class MvxBaseVisibilityValueConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var visibility = Convert(value, parameter, culture);
            return PlatformVisibility(visibility, targetType);
        }

        protected abstract MvxVisibility Convert(object value, object parameter, CultureInfo culture);

        /// <summary>
        /// A target of an enum type with a member of the same name (Visible, Gone for Collapsed,
        /// Invisible for Hidden) gets that member; otherwise the MvxVisibility itself is returned.
        /// </summary>
        protected virtual object PlatformVisibility(MvxVisibility visibility, Type targetType)
        {
            if (targetType != null && targetType.IsEnum)
            {
                var name = visibility == MvxVisibility.Visible ? "Visible" : visibility == MvxVisibility.Collapsed ? "Gone" : "Invisible";
                if (Enum.IsDefined(targetType, name))
                {
                    return Enum.Parse(targetType, name);
                }
            }
            return visibility;
        }
    }
}
