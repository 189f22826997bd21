/*
 * Turns an integer into the path of a numbered image under Images/Default/BPs, with any value
 * below 0 or above 9 mapped to 0, so 12 gives bp0.png.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace Obnevio.Mobile.Droid.Util.Converters
{
    public class AndroidBPIconConverter : MvxValueConverter<int>
    {
        protected override object Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value >= 10 || value < 0)
                value = 0;
            string bpImageSrc = string.Format("Images/Default/BPs/bp{0}.png", value);
            return bpImageSrc;
        } 
    }
}
