/*
 * Turns three date-bucket enums into localized labels taken from the Strings resources.
 * OmniDueDateType covers both past and future buckets, so it reuses the same labels as the other
 * two enums. Any value without its own case falls to the default label.
 */
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Resources;
using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms
{
	public static class EnumTypeExtension
	{
		/// <summary>
		/// A future date bucket gets its label here, and OverDue is treated as one of these
		/// buckets. Example: Tomorrow gives Strings.UI_TOMORROW.
		/// </summary>
		public static string ToFriendlyString(this FutureDateType type)
		{
			switch(type)
			{
				case FutureDateType.OverDue:
					return Strings.UI_OVERDUE;
				case FutureDateType.Today:
					return Strings.UI_TODAY;
				case FutureDateType.Tomorrow:
					return Strings.UI_TOMORROW;
				case FutureDateType.ThisWeek:
					return Strings.UI_LATER_THIS_WEEK;
				case FutureDateType.Later:
					return Strings.UI_DUE_LATER;
				// Any FutureDateType value not listed above, including a cast integer outside the
				// enum, is labelled as having no due date.
				default:
					return Strings.UI_NO_DUE_DATE;
			}
		}

		public static string ToFriendlyString(this PastDateType type)
		{
			switch(type)
			{
				case PastDateType.Today:
					return Strings.UI_TODAY;
				case PastDateType.Yesterday:
					return Strings.UI_YESTERDAY;
				case PastDateType.ThisWeek:
					return Strings.UI_EARLIER_THIS_WEEK;
				case PastDateType.LastWeek:
					return Strings.UI_LASTWEEK;
				case PastDateType.ThisMonth:
					return Strings.UI_EARLIER_THIS_MONTH;
				case PastDateType.LastMonth:
					return Strings.UI_LAST_MONTH;
				// Any PastDateType value not listed above, such as older dates or out-of-range
				// casts, is labelled as before last month.
				default:
					return Strings.UI_BEFORE_LAST_MONTH;
			}
		}

		public static string ToFriendlyString(this OmniDueDateType type)
		{
			switch(type)
			{
				case OmniDueDateType.Older:
					return Strings.UI_BEFORE_LAST_MONTH;
				case OmniDueDateType.LastMonth:
					return Strings.UI_LAST_MONTH;
				case OmniDueDateType.EarlierThisMonth:
					return Strings.UI_EARLIER_THIS_MONTH;
				case OmniDueDateType.LastWeek:
					return Strings.UI_LASTWEEK;
				case OmniDueDateType.EarlierThisWeek:
					return Strings.UI_EARLIER_THIS_WEEK;
				case OmniDueDateType.Yesterday:
					return Strings.UI_YESTERDAY;
				case OmniDueDateType.Today:
					return Strings.UI_TODAY;
				case OmniDueDateType.Tomorrow:
					return Strings.UI_TOMORROW;
				case OmniDueDateType.ThisWeek:
					return Strings.UI_LATER_THIS_WEEK;
				case OmniDueDateType.Later:
					return Strings.UI_DUE_LATER;
				// Any OmniDueDateType value not listed above is labelled as having no due date,
				// the same as FutureDateType's default.
				default:
					return Strings.UI_NO_DUE_DATE;
			}
		}
	}
}
