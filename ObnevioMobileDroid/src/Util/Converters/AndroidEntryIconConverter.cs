/*
 * Maps an entry image file name to a density-specific asset path chosen by Setup.DpiDensityBucket,
 * and falls back to edoc.png when the resource loader does not find the named file. Convert only
 * delegates to the static ConvertPath, which other code can also call directly.
 */
using Android.Content;
using Android.Views;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace Obnevio.Mobile.Droid.Util.Converters
{
    public class AndroidEntryIconConverter : MvxValueConverter<string>
    {
        public static string ConvertPath(string value)
        {
            string path = "Images/Default/Entries/" + value;

            /** Get the image resources loader **/
            IMvxResourceLoader resourceLoader = global::MvvmCross.Mvx.IoCProvider.Resolve<IMvxResourceLoader>();
            // Medium uses Images/Default, High uses Images/hdpi, and every other bucket, low ones
            // included, uses Images/xhdpi. For example, "a.png" at High gives
            // Images/hdpi/Entries/a.png if that file exists, and Images/hdpi/Entries/edoc.png if
            // it does not.
            switch (Setup.DpiDensityBucket)
            {
                /** mdpi asset is in default folder **/
                case global::Android.Util.DisplayMetricsDensity.Medium:
                    {
                        // Only the requested file is checked; the edoc.png fallback is returned
                        // without its own existence check.
                        if (!resourceLoader.ResourceExists(path))
                            value = "edoc.png";

                        return "Images/Default/Entries/" + value;
                    }
                /** hdpi asset is in hdpi folder **/
                case global::Android.Util.DisplayMetricsDensity.High:
                    {
                        path = "Images/hdpi/Entries/" + value;
                        if (!resourceLoader.ResourceExists(path))
                            value = "edoc.png";

                        return "Images/hdpi/Entries/" + value;
                    }
                /** other densities use the xhdpi folder **/
                default:
                    {
                        path = "Images/xhdpi/Entries/" + value;
                        if (!resourceLoader.ResourceExists(path))
                            value = "edoc.png";

                        return "Images/xhdpi/Entries/" + value;
                    }
            }

        }

        protected override object Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertPath(value);
        }
    }
}
