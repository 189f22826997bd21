/*
 * Binding converter that turns a SignatureFont into a font asset path, leaving the whole mapping
 * to FontUtil.GetFontAssetPath.
 */
using Android.Graphics;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace Obnevio.Mobile.Droid.Util.Converters
{
    public class AndroidTextFontConverter : MvxValueConverter<SignatureFont>
    {
        protected override object Convert(SignatureFont value, Type targetType, object parameter, CultureInfo culture)
        {
            return FontUtil.GetFontAssetPath(value);
        }
    }
}
