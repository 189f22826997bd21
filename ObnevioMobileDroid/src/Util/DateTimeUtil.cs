using System;
using System.Globalization;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Droid.Util
{
    /// <summary>
    /// Formats dates and times for display in the current culture, with the clock the device is
    /// set to (12 or 24 hours). A string that cannot be read as a date is returned unchanged.
    /// </summary>
    public class DateTimeUtil : IDateTimeUtil
    {
        public string FormatDate(string value)
        {
            return TryParse(value, out var date) ? FormatDate(date) : value;
        }

        public string FormatDate(DateTime date)
        {
            return date.ToString("d", CultureInfo.CurrentCulture);
        }

        public string FormatTime(string value)
        {
            return TryParse(value, out var time) ? FormatTime(time) : value;
        }

        /// <summary>
        /// Example: 14:05 shows as "14:05" on a 24-hour device and as "2:05 PM" (in English) on a
        /// 12-hour one.
        /// </summary>
        public string FormatTime(DateTime time)
        {
            var is24Hour = Android.Text.Format.DateFormat.Is24HourFormat(Android.App.Application.Context);
            var culture = CultureInfo.CurrentCulture;
            if (is24Hour)
            {
                return time.ToString("HH:mm", culture);
            }

            var designator = time.Hour < 12 ? culture.DateTimeFormat.AMDesignator : culture.DateTimeFormat.PMDesignator;
            // Cultures without AM/PM designators fall back to the invariant ones.
            if (string.IsNullOrEmpty(designator))
            {
                designator = time.Hour < 12 ? "AM" : "PM";
            }
            return time.ToString("h:mm", culture) + " " + designator;
        }

        public string FormatDateTime(string value)
        {
            return TryParse(value, out var dateTime) ? FormatDateTime(dateTime) : value;
        }

        public string FormatDateTime(DateTime dateTime)
        {
            return FormatDate(dateTime) + " " + FormatTime(dateTime);
        }

        /// <summary>
        /// Shows the moment in the device's time zone followed by the zone offset it was given
        /// with, e.g. "2024-03-01T10:00:00+01:00" as the local date and time and "(UTC+01:00)".
        /// </summary>
        public string FormatDateTimeWithTimeZone(string value)
        {
            if (!DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTimeOffset)
                && !DateTimeOffset.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out dateTimeOffset))
            {
                return value;
            }

            var offset = dateTimeOffset.Offset;
            var sign = offset < TimeSpan.Zero ? "-" : "+";
            return FormatDateTime(dateTimeOffset.LocalDateTime) + string.Format(CultureInfo.InvariantCulture, " (UTC{0}{1:hh\\:mm})", sign, offset.Duration());
        }

        /// <summary>
        /// Reads datetime as a time in the named time zone and gives the same moment in the
        /// device's time zone. An unknown or empty zone leaves the time as it is.
        /// </summary>
        public DateTime GetLocalTimeWithTimeZone(DateTime datetime, string timezone)
        {
            if (string.IsNullOrEmpty(timezone))
            {
                return datetime;
            }

            try
            {
                var zone = TimeZoneInfo.FindSystemTimeZoneById(timezone);
                var unspecified = DateTime.SpecifyKind(datetime, DateTimeKind.Unspecified);
                return TimeZoneInfo.ConvertTime(unspecified, zone, TimeZoneInfo.Local);
            }
            catch (TimeZoneNotFoundException)
            {
                return datetime;
            }
            catch (InvalidTimeZoneException)
            {
                return datetime;
            }
            catch (ArgumentException)
            {
                return datetime;
            }
        }

        private static bool TryParse(string value, out DateTime result)
        {
            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out result)
                || DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out result);
        }
    }
}
