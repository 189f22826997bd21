// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.MvxDateTimeExtensions (namespace MvvmCross.Platforms.Android).
using System;

namespace MvvmCross.Platforms.Android
{
    public static class MvxDateTimeExtensions
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC (Android's time stamps) as a UTC DateTime.
        /// </summary>
        public static DateTime FromMillisecondsUnixTimeToUtc(this long milliseconds)
        {
            return UnixEpoch.AddMilliseconds(milliseconds);
        }
    }
}
