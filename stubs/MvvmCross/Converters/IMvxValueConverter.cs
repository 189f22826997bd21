// Stands in for MvvmCross 6.4: MvvmCross.Converters.IMvxValueConverter (namespace MvvmCross.Converters).
using System;
using System.Globalization;

namespace MvvmCross.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}
