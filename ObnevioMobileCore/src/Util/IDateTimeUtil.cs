/*
 * Formats dates, times and date-times, each from either a string or a DateTime, with a
 * time-zone-aware string variant. It also converts a DateTime into local time for a given
 * time-zone string.
 */
using System;

namespace Obnevio.Mobile.Core.Util
{
    public interface IDateTimeUtil
    {
        string FormatDate(string value);

        string FormatDate(DateTime date);

        string FormatTime(string value);

        string FormatTime(DateTime time);

        string FormatDateTime(string value);

        string FormatDateTime(DateTime dateTime);

        string FormatDateTimeWithTimeZone(string value);

        DateTime GetLocalTimeWithTimeZone(DateTime datetime, string timezone);
    }
}
