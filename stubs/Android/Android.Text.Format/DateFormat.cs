// Stands in for Mono.Android's Android.Text.Format.DateFormat (the device's date and time format preferences).
using System.Globalization;
using Android.Content;
using Android.Runtime;

namespace Android.Text.Format
{
    [Register ("android/text/format/DateFormat", DoNotGenerateAcw = true)]
    public class DateFormat : Java.Lang.Object
    {
        /// <summary>True when the current culture writes times with a 24-hour clock.</summary>
        public static bool Is24HourFormat (Context context) => !CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains ("t");
    }
}
