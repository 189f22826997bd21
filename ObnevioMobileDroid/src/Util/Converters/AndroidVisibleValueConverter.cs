/*
 * Maps a boolean to an Android view state: true gives Visible, and false gives Invisible, which
 * hides the view but keeps its layout space.
 */
using Android.Views;
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace Obnevio.Mobile.Droid.Util.Converters
{
    public class AndroidVisibleValueConverter : MvxValueConverter<bool>
    {
        protected override object Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return value ? ViewStates.Visible : ViewStates.Invisible;
        }
    }
}
