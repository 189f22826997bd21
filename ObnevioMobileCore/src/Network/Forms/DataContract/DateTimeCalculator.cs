/*
 * Classifies a point in time into relative buckets such as today, this week, last month or
 * overdue, measured against a reference instant, and builds a short localized "ago" text for past
 * times. Each public classifier first converts both the input and Baseline into TimeZone,
 * truncates Baseline to midnight, and then tests thresholds in a fixed order where the first match
 * wins, so reordering the checks changes results. Weeks start on Sunday because the thresholds
 * come from DayOfWeek, where Sunday is 0. CalculateAgoTypeOfUtcTime fills an Ago with both the
 * bucket and the text from _CalculateDetailTime. AgoTypeExceedRestriction compares such a bucket
 * against a limit given by name.
 */
using System;
namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    public class DateTimeCalculator
    {
        /// <summary>
        /// Zone that inputs and Baseline are converted into before comparing; when set to null,
        /// values are compared as given, with no conversion.
        /// </summary>
        public TimeZoneInfo TimeZone = TimeZoneInfo.Local;

        /// <summary>
        /// Reference instant that every classification is measured from; it is read once when the
        /// instance is created, so a long-lived instance keeps that time unless Baseline is
        /// reassigned.
        /// </summary>
        public DateTime Baseline = DateTime.Now;

        /// <summary>
        /// Returns Future for any time after Baseline; otherwise picks a bucket and always sets
        /// AgoDetail. Bounds are strict, so a time exactly at midnight on the first of the month
        /// misses the this-month branch and lands in LastMonth.
        /// </summary>
        public Ago CalculateAgoTypeOfUtcTime(DateTime utcDateTimeToCalc)
        {
            Ago ago = new Ago();
            // ConvertTime reads the input according to its Kind, so a value not marked Utc is
            // converted as local time, not as UTC.
            var time = TimeZone != null ? TimeZoneInfo.ConvertTime(utcDateTimeToCalc, TimeZone) : utcDateTimeToCalc;
            var baseline = TimeZone != null ? TimeZoneInfo.ConvertTime(Baseline, TimeZone) : Baseline;

            if (time > baseline)
            {
                ago.AgoType = AgoType.Future;
            }
            else
            {
                // if true then calculate what the value is.
                DateTime todayStart = new DateTime(baseline.Year, baseline.Month, baseline.Day);
                DateTime thisMonthStart = new DateTime(todayStart.Year, todayStart.Month, 1);

                if (time > thisMonthStart)
                {
                    if (time > todayStart)
                    {
                        ago.AgoType = AgoType.Today;
                        ago.AgoDetail = _CalculateDetailTime(baseline, time);
                        return ago;
                    }

                    int currentDateOfWeek = (int)todayStart.DayOfWeek;

                    // Example: with Baseline on Wednesday the 15th, currentDateOfWeek is 3, so
                    // ThisWeek covers times after Sunday the 12th at midnight and LastWeek times
                    // after Sunday the 5th; anything earlier that is still in this month is
                    // TwoWeeksAgo or ThreeWeeksAgo.
                    if (time > todayStart.AddDays(-currentDateOfWeek))
                    {
                        ago.AgoType = AgoType.ThisWeek;
                    }
                    else if (time > todayStart.AddDays(-currentDateOfWeek - 7))
                    {
                        ago.AgoType = AgoType.LastWeek;
                    }
                    else if (time > todayStart.AddDays(-currentDateOfWeek - 14))
                    {
                        ago.AgoType = AgoType.TwoWeeksAgo;
                    }
                    else
                    {
                        ago.AgoType = AgoType.ThreeWeeksAgo;
                    }
                }
                else
                {
                    // First instant of the previous month; times after it but before this month's
                    // start are LastMonth, and everything earlier is Older.
                    DateTime lastMonth = thisMonthStart.AddMonths(-1);

                    if (time > lastMonth)
                    {
                        ago.AgoType = AgoType.LastMonth;
                    }
                    else
                    {
                        ago.AgoType = AgoType.Older;
                    }
                }
            }

            // Reached for every bucket except Today, including Future, which gets the future text.
            ago.AgoDetail = _CalculateDetailTime(baseline, time);
            return ago;
        }

        /// <summary>
        /// Calculates the <see cref="PastDateType"/> for an UTC time. 
        /// </summary>
        /// <param name="timeToCalc">The date to calculate.</param>
        /// <returns>The result date type.</returns>
        public PastDateType CalculatePastDateType(DateTime timeToCalc)
        {
            var time = TimeZone != null ? TimeZoneInfo.ConvertTime(timeToCalc, TimeZone) : timeToCalc;
            var baseline = TimeZone != null ? TimeZoneInfo.ConvertTime(Baseline, TimeZone) : Baseline;
            var toDay = new DateTime(baseline.Year, baseline.Month, baseline.Day);
            var monthBeginning = new DateTime(toDay.Year, toDay.Month, 1);


            // No future check is made here, so any time after midnight today, even one after
            // Baseline, is Today.
            if (time > toDay)
            {
                return PastDateType.Today;
            }

            if(time > toDay.AddDays(-1))
            {
                return PastDateType.Yesterday;
            }

            // Determine thisweek start and lastweek start.
            int thisDayOfWeek = (int)toDay.DayOfWeek;

            // On Sunday this threshold equals midnight today, and on Monday it equals the
            // Yesterday threshold, so ThisWeek can only be returned from Tuesday on.
            if (time > toDay.AddDays(-thisDayOfWeek))
            {
                return PastDateType.ThisWeek;
            }

            if (time > toDay.AddDays(-thisDayOfWeek - 7))
            {
                return PastDateType.LastWeek;
            }

            // Week checks come first, so on Tuesday the 3rd a time on the 31st of the previous
            // month is after the prior Sunday and returns LastWeek, not LastMonth.
            if (time > monthBeginning)
            {
                return PastDateType.ThisMonth;
            }

            var lastMonth = monthBeginning.AddMonths(-1);

            if (time > lastMonth)
            {
                return PastDateType.LastMonth;
            }

            return PastDateType.Older;
        }

        /// <summary>
        /// Calculates the <see cref="FutureDateType"/> for an future UTC time. 
        /// </summary>
        /// <param name="timeToCalc">The date to calculate.</param>
        /// <returns>The result date type.</returns>
        public FutureDateType CalculateFutureDateType(DateTime? timeToCalc)
        {
            // A missing date is None, before any conversion.
            if (!timeToCalc.HasValue)
            {
                return FutureDateType.None;
            }

            var time = TimeZone != null ? TimeZoneInfo.ConvertTime(timeToCalc.Value, TimeZone) : timeToCalc;
            var baseline = TimeZone != null ? TimeZoneInfo.ConvertTime(Baseline, TimeZone) : Baseline;
            var toDay = new DateTime(baseline.Year, baseline.Month, baseline.Day);

            // Compared with the exact Baseline instant, not midnight, so a time earlier today is
            // already OverDue, and Today covers Baseline up to the next midnight.
            if (time < baseline) {
                return FutureDateType.OverDue;
            } 

            var tomorrow = toDay.AddDays(1);
            if (time < tomorrow)
            {
                return FutureDateType.Today;
            }

            if (time < tomorrow.AddDays(1))
            {
                return FutureDateType.Tomorrow;
            }

            // Determine next week start.
            int thisDayOfWeek = (int)toDay.DayOfWeek;
            // Example: on Wednesday nextSunday is four days ahead, so days after tomorrow up to
            // Saturday are ThisWeek; on Saturday nextSunday equals tomorrow, so ThisWeek is never
            // returned; on Sunday it is seven days ahead.
            var nextSunday = toDay.AddDays(7 - thisDayOfWeek);

            if (time < nextSunday)
            {
                return FutureDateType.ThisWeek;
            }

            return FutureDateType.Later;
        }

        /// <summary>
        /// Calculates the <see cref="OmniDueDateType"/> for an future UTC time. 
        /// </summary>
        /// <param name="timeToCalc">The date to calculate.</param>
        /// <returns>The result date type.</returns>
        public OmniDueDateType CalculateOmniDueDateType(DateTime? timeToCalc)
        {
            // A missing date is None, before any conversion.
            if(!timeToCalc.HasValue)
            {
                return OmniDueDateType.None;
            }
            var time = TimeZone != null ? TimeZoneInfo.ConvertTime(timeToCalc.Value, TimeZone) : timeToCalc;
            var baseline = TimeZone != null ? TimeZoneInfo.ConvertTime(Baseline, TimeZone) : Baseline;
            var toDay = new DateTime(baseline.Year, baseline.Month, baseline.Day);
            int thisDayOfWeek = (int)toDay.DayOfWeek;
            // This check uses the converted toDay, the start of today in TimeZone.
            if (time < toDay)
            {
                // Past dates split on the month first, so a time in the previous month is
                // LastMonth even when it falls in last week, unlike CalculatePastDateType.
                var monthBeginning = new DateTime(toDay.Year, toDay.Month, 1);
                if (time > monthBeginning) {
                    // Inside this branch time is already before midnight, so the Today case
                    // does not match here.
                    if (time > toDay)
                    {
                        return OmniDueDateType.Today;
                    }
                    if (time > toDay.AddDays(-1))
                    {
                        return OmniDueDateType.Yesterday;
                    }
                    // Same Sunday-based thresholds as CalculatePastDateType: ThisWeek is reachable
                    // only from Tuesday on, and older times still inside this month are
                    // EarlierThisMonth.
                    if (time > toDay.AddDays(-thisDayOfWeek))
                    {
                        return OmniDueDateType.ThisWeek;
                    }
                    if (time > toDay.AddDays(-thisDayOfWeek - 7))
                    {
                        return OmniDueDateType.LastWeek;
                    }
                    return OmniDueDateType.EarlierThisMonth;
                }
                var lastMonth = monthBeginning.AddMonths(-1);
                if (time > lastMonth)
                {
                    return OmniDueDateType.LastMonth;
                }
                return OmniDueDateType.Older;
            }

            // Times from midnight today onward reach this point, so a time earlier today that has
            // already passed is Today here rather than OverDue as in CalculateFutureDateType; with
            // no Tomorrow bucket, tomorrow is ThisWeek or Later.
            var tomorrow = toDay.AddDays(1);
            if (time < tomorrow)
            {
                return OmniDueDateType.Today;
            }
            var nextSunday = toDay.AddDays(7 - thisDayOfWeek);
            if (time < nextSunday)
            {
                return OmniDueDateType.ThisWeek;
            }

            return OmniDueDateType.Later;
        }

        /// <summary>
        /// Validates whether an <see cref="AgoType"/> exceeds a given restriction.
        /// </summary>
        /// <param name="agoType">The AgoType object to be tested.</param>
        /// <param name="PCLTimerestriction">The restriction.</param>
        /// <returns>A sign of whether the AgoType exceeds the restriction.</returns>
        public bool AgoTypeExceedRestriction(AgoType agoType, string PCLTimerestriction)
        {
            // Unrecognized strings and "older" both give Older; matching ignores case through
            // ToLower, and a null string throws.
            AgoType restriction = AgoType.Older;
            switch (PCLTimerestriction.ToLower())
            {
                case "future":
                    restriction = AgoType.Future;
                    break;
                case "today":
                    restriction = AgoType.Today;
                    break;
                case "thisweek":
                    restriction = AgoType.ThisWeek;
                    break;
                case "lastweek":
                    restriction = AgoType.LastWeek;
                    break;
                case "twoweeksago":
                    restriction = AgoType.TwoWeeksAgo;
                    break;
                case "threeweeksago":
                    restriction = AgoType.ThreeWeeksAgo;
                    break;
                case "lastmonth":
                    restriction = AgoType.LastMonth;
                    break;
                case "older":
                default:
                    restriction = AgoType.Older;
                    break;
            }

            // Compares the underlying enum values, so the result depends on the declaration order
            // of the AgoType members and is true only when agoType ranks strictly above the
            // restriction.
            return agoType > restriction;
        }

        /// <summary>
        /// Expects values already converted into TimeZone. The minute and hour forms apply only to
        /// times after midnight today, so 30 minutes ago across midnight reads as yesterday.
        /// </summary>
        private string _CalculateDetailTime(DateTime baseline, DateTime timeToCal)
        {
            DateTime todayStart = new DateTime(baseline.Year, baseline.Month, baseline.Day);

            if (baseline < timeToCal)
            {
                return Resources.Strings.UI_TIME_FUTURE;
            }
            if (baseline - timeToCal < new TimeSpan(0, 1, 0) && timeToCal > todayStart)
            {
                return Resources.Strings.UI_TIME_LESS_THAN_ONE_MIN;
            }

            if (baseline - timeToCal < new TimeSpan(1, 0, 0) && timeToCal > todayStart)
            {
                // Minutes is a component, but with a gap under an hour it equals whole minutes
                // elapsed; 59 min 50 s gives 59.
                return string.Format(Resources.Strings.UI_TIME_AGO_STR, (baseline - timeToCal).Minutes, Resources.Strings.UI_MINUTES);
            }

            if (baseline - timeToCal < new TimeSpan(24, 0, 0) && timeToCal > todayStart)
            {
                // Example: Baseline 10:30 and time 09:05 give a gap of 1 h 25 min, so Hours yields
                // 1.
                return string.Format(Resources.Strings.UI_TIME_AGO_STR, (baseline - timeToCal).Hours, Resources.Strings.UI_HOURS);
            }

            if (timeToCal <= todayStart && timeToCal > todayStart.AddDays(-1))
            {
                return Resources.Strings.UI_TIME_YESTERDAY;
            }

            // Days are counted from midnight today plus one, so a time 3 days 2 hours before
            // midnight reads as 4 days.
            if (todayStart - timeToCal < new TimeSpan(31, 0, 0, 0))
            {
                return string.Format(Resources.Strings.UI_TIME_AGO_STR, (todayStart - timeToCal).Days + 1, Resources.Strings.UI_DAYS);
            }

            if (todayStart - timeToCal < new TimeSpan(365, 0, 0, 0))
            {
                // Months are taken as 31-day blocks with integer division: 40 days gives 41 / 31 =
                // 1.
                return string.Format(Resources.Strings.UI_TIME_AGO_STR, ((todayStart - timeToCal).Days + 1) / 31, Resources.Strings.UI_TIME_UNIT_MONTHS);
            }

            // Years are taken as 365-day blocks: 400 days gives 401 / 365 = 1.
            return string.Format(Resources.Strings.UI_TIME_AGO_STR, ((todayStart - timeToCal).Days + 1) / 365, Resources.Strings.UI_TIME_UNIT_YEARS);
        }
    }

    /// <summary>
    /// Describes a time.
    /// </summary>
    public class Ago
    {
        /// <summary>
        /// Relative bucket chosen by CalculateAgoTypeOfUtcTime.
        /// </summary>
        public AgoType AgoType { get; set; }

        /// <summary>
        /// Localized text from _CalculateDetailTime, which CalculateAgoTypeOfUtcTime always sets.
        /// </summary>
        public string AgoDetail { get; set; }
    }
}
