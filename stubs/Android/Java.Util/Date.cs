// Stands in for Mono.Android's Java.Util.Date, Calendar, CalendarField and TimeZone (dates and time zones).
using System;
using Android.Runtime;

namespace Java.Util
{
    [Register ("java/util/Date", DoNotGenerateAcw = true)]
    public class Date : Java.Lang.Object
    {
        public Date ()
            : this (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ())
        {
        }

        public Date (long milliseconds)
        {
            Time = milliseconds;
        }

        /// <summary>Milliseconds since 1970-01-01 UTC.</summary>
        public long Time { get; set; }

        public bool Before (Date when) => Time < when.Time;
        public bool After (Date when) => Time > when.Time;
        public int CompareTo (Date anotherDate) => Time.CompareTo (anotherDate.Time);
        /// <summary>
        /// Always formats in UTC with the literal "GMT"; Java's Date.toString uses the default time
        /// zone and its abbreviation.
        /// </summary>
        public override string ToString () => DateTimeOffset.FromUnixTimeMilliseconds (Time).UtcDateTime.ToString ("ddd MMM dd HH:mm:ss 'GMT' yyyy", System.Globalization.CultureInfo.InvariantCulture);
        public override bool Equals (object obj) => obj is Date other && other.Time == Time;
        public override int GetHashCode () => Time.GetHashCode ();
    }

    public enum CalendarField
    {
        Era = 0,
        Year = 1,
        Month = 2,
        WeekOfYear = 3,
        WeekOfMonth = 4,
        Date = 5,
        DayOfMonth = 5,
        DayOfYear = 6,
        DayOfWeek = 7,
        AmPm = 9,
        Hour = 10,
        HourOfDay = 11,
        Minute = 12,
        Second = 13,
        Millisecond = 14,
    }

    [Register ("java/util/TimeZone", DoNotGenerateAcw = true)]
    public class TimeZone : Java.Lang.Object
    {
        readonly TimeZoneInfo zone;

        TimeZone (TimeZoneInfo zone)
        {
            this.zone = zone;
        }

        internal TimeZoneInfo Info => zone;
        public string ID => zone.Id;
        public string DisplayName => zone.DisplayName;
        public int RawOffset => (int) zone.BaseUtcOffset.TotalMilliseconds;
        public int GetOffset (long date) => (int) zone.GetUtcOffset (DateTimeOffset.FromUnixTimeMilliseconds (date)).TotalMilliseconds;
        public bool InDaylightTime (Date date) => zone.IsDaylightSavingTime (DateTimeOffset.FromUnixTimeMilliseconds (date.Time));

        public static TimeZone Default => new TimeZone (TimeZoneInfo.Local);

        public static TimeZone GetTimeZone (string id)
        {
            try {
                return new TimeZone (TimeZoneInfo.FindSystemTimeZoneById (id));
            } catch (TimeZoneNotFoundException) {
                return new TimeZone (TimeZoneInfo.Utc);
            }
        }
    }

    [Register ("java/util/Calendar", DoNotGenerateAcw = true)]
    public class Calendar : Java.Lang.Object
    {
        DateTimeOffset value;
        readonly TimeZone zone;

        protected Calendar (TimeZone zone)
        {
            this.zone = zone ?? TimeZone.Default;
            value = TimeZoneInfo.ConvertTime (DateTimeOffset.UtcNow, this.zone.Info);
        }

        public static Calendar GetInstance () => new Calendar (TimeZone.Default);
        public static Calendar GetInstance (TimeZone zone) => new Calendar (zone);
        public static Calendar Instance => GetInstance ();

        public Date Time {
            get => new Date (value.ToUnixTimeMilliseconds ());
            set => TimeInMillis = value.Time;
        }

        public long TimeInMillis {
            get => value.ToUnixTimeMilliseconds ();
            set => this.value = TimeZoneInfo.ConvertTime (DateTimeOffset.FromUnixTimeMilliseconds (value), zone.Info);
        }

        public TimeZone TimeZone => zone;

        public int Get (CalendarField field)
        {
            switch (field) {
            case CalendarField.Year: return value.Year;
            case CalendarField.Month: return value.Month - 1;
            case CalendarField.DayOfMonth: return value.Day;
            case CalendarField.DayOfYear: return value.DayOfYear;
            case CalendarField.DayOfWeek: return (int) value.DayOfWeek + 1;
            case CalendarField.HourOfDay: return value.Hour;
            case CalendarField.Hour: return value.Hour % 12;
            case CalendarField.AmPm: return value.Hour < 12 ? 0 : 1;
            case CalendarField.Minute: return value.Minute;
            case CalendarField.Second: return value.Second;
            case CalendarField.Millisecond: return value.Millisecond;
            // Era, WeekOfYear and WeekOfMonth give 0 here, where Java computes them.
            default: return 0;
            }
        }

        /// <summary>
        /// The offset of value stays fixed across an Add, so crossing a daylight-saving change
        /// shifts the wall time by the offset difference; Java keeps the wall time and takes the
        /// new offset.
        /// </summary>
        public void Add (CalendarField field, int amount)
        {
            switch (field) {
            case CalendarField.Year: value = value.AddYears (amount); break;
            case CalendarField.Month: value = value.AddMonths (amount); break;
            case CalendarField.DayOfMonth:
            case CalendarField.DayOfYear:
            case CalendarField.DayOfWeek: value = value.AddDays (amount); break;
            case CalendarField.WeekOfYear:
            case CalendarField.WeekOfMonth: value = value.AddDays (7 * amount); break;
            case CalendarField.Hour:
            case CalendarField.HourOfDay: value = value.AddHours (amount); break;
            case CalendarField.Minute: value = value.AddMinutes (amount); break;
            case CalendarField.Second: value = value.AddSeconds (amount); break;
            case CalendarField.Millisecond: value = value.AddMilliseconds (amount); break;
            }
        }

        /// <summary>
        /// Set moves by the difference through Add, so setting Month on January 31 to February
        /// gives February 28 or 29 here, where lenient Java gives early March, and WeekOfYear or
        /// WeekOfMonth, which Get reports as 0, move by the whole amount in weeks.
        /// </summary>
        public void Set (CalendarField field, int amount) => Add (field, amount - Get (field) + (field == CalendarField.Month ? 0 : 0));

        /// <summary>
        /// An out-of-range day such as 32 throws ArgumentOutOfRangeException here and milliseconds
        /// drop to 0; lenient Java rolls the date over and keeps milliseconds.
        /// </summary>
        public void Set (int year, int month, int date)
        {
            value = new DateTimeOffset (year, month + 1, date, value.Hour, value.Minute, value.Second, value.Offset);
        }

        public void Set (int year, int month, int date, int hourOfDay, int minute)
        {
            value = new DateTimeOffset (year, month + 1, date, hourOfDay, minute, value.Second, value.Offset);
        }
    }
}
