/*
 * Turns the date and number search option enums into localized labels from the Strings resources
 * for display. Each method maps one enum value to one resource string. Any value it does not list
 * falls back to an empty string.
 */
using Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
    public static class SearchOptionExtension
    {
        /// <summary>
        /// None has its own label, so only values outside the listed cases give an empty string.
        /// </summary>
        public static string ToFriendlyString(this DateFieldSearchOption option)
        {
            switch (option)
            {
                case DateFieldSearchOption.None:
                    return Strings.UI_SEARCH_OPTION_DATE_NONE;
                case DateFieldSearchOption.On:
                    return Strings.UI_SEARCH_OPTION_DATE_ON;
                case DateFieldSearchOption.Before:
                    return Strings.UI_SEARCH_OPTION_DATE_BEFORE;
                case DateFieldSearchOption.After:
                    return Strings.UI_SEARCH_OPTION_DATE_AFTER;
                case DateFieldSearchOption.Between:
                    return Strings.UI_SEARCH_OPTION_DATE_BETWEEN;
                case DateFieldSearchOption.Past:
                    return Strings.UI_SEARCH_OPTION_DATE_PAST;
                case DateFieldSearchOption.Coming:
                    return Strings.UI_SEARCH_OPTION_DATE_COMING;
                // Unlisted values return an empty string rather than throwing, so a caller that
                // shows the result gets a blank label.
                default:
                    return "";
            }
        }

        /// <summary>
        /// Labels for the time unit; only Days, Weeks, Months and Years have a resource string
        /// here.
        /// </summary>
        public static string ToFriendlyString(this DateFieldSearchUnit unit)
        {
            switch (unit)
            {
                case DateFieldSearchUnit.Days:
                    return Strings.UI_SEARCH_OPTION_DATE_UNIT_DAYS;
                case DateFieldSearchUnit.Weeks:
                    return Strings.UI_SEARCH_OPTION_DATE_UNIT_WEEKS;
                case DateFieldSearchUnit.Months:
                    return Strings.UI_SEARCH_OPTION_DATE_UNIT_MONTHS;
                case DateFieldSearchUnit.Years:
                    return Strings.UI_SEARCH_OPTION_DATE_UNIT_YEARS;
                default:
                    return "";
            }
        }

        public static string ToFriendlyString(this NumberFieldSearchOption option)
        {
            switch (option)
            {
                case NumberFieldSearchOption.Exactly:
                    return Strings.UI_SEARCH_OPTION_NUMBER_EXACTLY;
                case NumberFieldSearchOption.GreaterThan:
                    // GreaterThan and LessThan use the MORETHAN and LESSTHAN resource keys, so
                    // their label text must be looked up under those names.
                    return Strings.UI_SEARCH_OPTION_NUMBER_MORETHAN;
                case NumberFieldSearchOption.LessThan:
                    return Strings.UI_SEARCH_OPTION_NUMBER_LESSTHAN;
                case NumberFieldSearchOption.Between:
                    return Strings.UI_SEARCH_OPTION_NUMBER_BETWEEN;
                default:
                    return "";
            }
        }
    }
}
