/*
 * Resolves a search image file name to a density-specific asset path. Unlike the entry icon
 * converter, it returns an empty string instead of a fallback image whenever the name is blank or
 * the asset is missing. The folder follows Setup.DpiDensityBucket, and existence is checked
 * through the IMvxResourceLoader resolved from the MvvmCross IoC container.
 */
using Android.Graphics;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace Obnevio.Mobile.Droid.Util.Converters
{
    public class AndroidSearchIconConverter : MvxValueConverter<string>
    {
        public static string ConvertPath(string value)
        {
            // Null, empty or whitespace-only names return an empty string before the resource
            // loader is resolved.
            if (string.IsNullOrWhiteSpace(value)) return string.Empty;

            string path = "Images/Default/Entries/" + value;

            /** Get the image resources loader **/
            IMvxResourceLoader resourceLoader = global::MvvmCross.Mvx.IoCProvider.Resolve<IMvxResourceLoader>();
            // Only High and Xhigh have their own folders. Every other bucket, including Medium and
            // denser ones, uses Images/Default, whereas the entry icon converter falls back to
            // xhdpi.
            switch (Setup.DpiDensityBucket)
            {
                /** hdpi asset is in hdpi folder **/
                case global::Android.Util.DisplayMetricsDensity.High:
                    {
                        path = "Images/hdpi/Entries/" + value;
                        if (!resourceLoader.ResourceExists(path))
                        {
                            return string.Empty;
                        }

                        return "Images/hdpi/Entries/" + value;
                    }
                /** xhdpi asset is in xhdpi folder **/
                case global::Android.Util.DisplayMetricsDensity.Xhigh:
                    {
                        path = "Images/xhdpi/Entries/" + value;
                        if (!resourceLoader.ResourceExists(path))
                        {
                            return string.Empty;
                        }

                        return "Images/xhdpi/Entries/" + value;
                    }
                /** other densities use the default folder **/
                default:
                    {
                        // path still holds the Default folder value built before the switch.
                        if (!resourceLoader.ResourceExists(path))
                        {
                            return string.Empty;
                        }

                        return "Images/Default/Entries/" + value;

                    }
            }
        }

        protected override object Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertPath(value);
        }
    }
}
