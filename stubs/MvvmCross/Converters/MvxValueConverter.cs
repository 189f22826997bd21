// Stands in for MvvmCross 6.4: MvvmCross.Converters.MvxValueConverter and MvxValueConverter<TFrom> (namespace MvvmCross.Converters).
using System;
using System.Globalization;

namespace MvvmCross.Converters
{
    /// <summary>
    /// A converter that passes values through unchanged unless a subclass converts them.
    /// </summary>
    public abstract class MvxValueConverter : IMvxValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }

    /// <summary>
    /// A converter from TFrom; a value of another type converts to UnsetValue.
    /// </summary>
    public abstract class MvxValueConverter<TFrom> : IMvxValueConverter
    {
        /// <summary>
        /// If a typed Convert override throws, this stub lets the exception out, while the
        /// library's converter catches it and returns UnsetValue.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TFrom typed)
            {
                return Convert(typed, targetType, parameter, culture);
            }
            if (value == null && default(TFrom) == null)
            {
                return Convert(default(TFrom), targetType, parameter, culture);
            }
            return MvxBindingConstant.UnsetValue;
        }

        protected virtual object Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// A converter from TFrom to TTo, both ways.
    /// </summary>
    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        /// <summary>
        /// Here too, an exception thrown by the typed Convert or ConvertBack reaches the caller in
        /// this stub, while the library returns UnsetValue.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TFrom typed || (value == null && default(TFrom) == null))
            {
                return Convert(value is TFrom t ? t : default(TFrom), targetType, parameter, culture);
            }
            return MvxBindingConstant.UnsetValue;
        }

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TTo typed || (value == null && default(TTo) == null))
            {
                return ConvertBack(value is TTo t ? t : default(TTo), targetType, parameter, culture);
            }
            return MvxBindingConstant.UnsetValue;
        }

        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
