/*
 * Turns enum values for sort order, task priority, instance status and age bucket into display
 * text from the Strings resources. Each method is a switch with an empty-string default, so an
 * enum member not listed shows as blank until a case is added for it. Only sort labels are changed
 * further: on every platform but iOS they are upper-cased. Priorities, statuses and age buckets
 * come back as the resource text unchanged.
 */
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Network.Forms.PaForms;
using Obnevio.Mobile.Core.ViewModel.Forms;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms
{
    /// <summary>
    /// Maps enum values to localized display text; values not listed give an empty string.
    /// </summary>
    public static class MainInstanceEnumExtenstions
    {
        /// <summary>
        /// Ascending and descending variants share one label, because the text names the sort
        /// field, not its direction.
        /// </summary>
        public static string ToFriendlyString(this SortType type)
        {
            // Every case below assigns this variable and the default returns early, so it is
            // always set by the time the upper-casing runs.
            string returnString;

            switch (type)
            {
                case SortType.Date:
                    returnString = Strings.UI_DATE_ASSIGNED;
                    break;
                case SortType.DateAsc:
                    returnString = Strings.UI_DATE_ASSIGNED;
                    break;
                case SortType.DateDes:
                    returnString = Strings.UI_DATE_ASSIGNED;
                    break;
                case SortType.Priority:
                    returnString = Strings.UI_PRIORITY;
                    break;
                case SortType.Process:
                    returnString = Strings.UI_PROCESS;
                    break;
                // Initiator is labelled with the started-by text, not with a text of its own name.
                case SortType.Initiator:
                    returnString = Strings.UI_STARTED_BY;
                    break;
                case SortType.InstanceStatus:
                    returnString = Strings.UI_INSTANCE_STATUS;
                    break;
                case SortType.DateIActed:
                    returnString = Strings.UI_ACTION_DATE;
                    break;
                case SortType.DateCompletedDes:
                    returnString = Strings.UI_DATE_COMPLETED;
                    break;
                case SortType.DateCompletedAsc:
                    returnString = Strings.UI_DATE_COMPLETED;
                    break;
                case SortType.DueDate:
                    returnString = Strings.UI_DUE_DATE;
                    break;
                case SortType.DueDateDes:
                    returnString = Strings.UI_DUE_DATE;
                    break;
                case SortType.Team:
                    returnString = Strings.UI_TEAM;
                    break;
                case SortType.StartDate:
                    returnString = Strings.UI_START_DATE;
                    break;
                case SortType.CreationDateDes:
                    returnString = Strings.UI_PROPERTY_CREATED;
                    break;
                case SortType.CreationDateAsc:
                    returnString = Strings.UI_PROPERTY_CREATED;
                    break;
                // Values ending in _Repo form a separate set of repository sorts with their own
                // labels. Each ascending and descending pair again shares one label.
                case SortType.Name_Asc_Repo:
                    returnString = Strings.UI_SORT_NAME;
                    break;
                case SortType.Name_Desc_Repo:
                    returnString = Strings.UI_SORT_NAME;
                    break;
                case SortType.CreationDate_Asc_Repo:
                    returnString = Strings.UI_SORT_CREATION;
                    break;
                case SortType.CreationDate_Desc_Repo:
                    returnString = Strings.UI_SORT_CREATION;
                    break;
                case SortType.TemplateName_Asc_Repo:
                    returnString = Strings.UI_SEARCH_TEMPLATE;
                    break;
                case SortType.TemplateName_Desc_Repo:
                    returnString = Strings.UI_SEARCH_TEMPLATE;
                    break;
                case SortType.LastModified_Asc_Repo:
                    returnString = Strings.UI_PROPERTY_LASTMODIFIED;
                    break;
                case SortType.LastModified_Desc_Repo:
                    returnString = Strings.UI_PROPERTY_LASTMODIFIED;
                    break;
                case SortType.DateDeleted_Desc_Repo:
                    returnString = Strings.UI_DATE_DELETED;
                    break;
                // TaskOwner uses the assigned-to resource, whose key is spelled as it stands.
                case SortType.TaskOwner:
                    returnString = Strings.UI_ASSINGED_TO;
                    break;
                case SortType.CompletedBy:
                    returnString = Strings.UI_COMPLETED_BY;
                    break;
                case SortType.TaskName:
                    returnString = Strings.UI_TASK;
                    break;
                // DraftName reuses the name label of the repository sorts, so both lists show the
                // same text.
                case SortType.DraftName:
                    returnString = Strings.UI_SORT_NAME;
                    break;
                default:
                    // Returns early so the empty result skips the case change below.
                    return string.Empty;
            }
            //For Android, we would display all sort options in upper case
            if (BaseApp.Platform != PlatformType.iOS)
            {
                // ToUpper uses the current culture, so the result can depend on the device
                // language. A label "Due date" would show as "DUE DATE" on any platform other than
                // iOS and stay as written on iOS.
                returnString = returnString.ToUpper();
            }

            return returnString;
        }

        /// <summary>
        /// No platform-specific casing is applied here, unlike sort labels.
        /// </summary>
        public static string ToFriendlyString(this TaskPriority priority)
        {
            // Values other than these four fall through to the empty default.
            switch (priority)
            {
                case TaskPriority.No:
                    return Strings.UI_TASK_NO_PRIORITY;
                case TaskPriority.Medium:
                    return Strings.UI_TASK_MEDIUM_PRIORITY;
                case TaskPriority.High:
                    return Strings.UI_TASK_HIGH_PRIORITY;
                case TaskPriority.Urgent:
                    return Strings.UI_TASK_URGENT_PRIORITY;
                // Unlisted values, including ones cast from integers, give an empty string instead
                // of throwing.
                default: return string.Empty;
            }
        }

        public static string ToFriendlyString(this MainInstanceStatus status)
        {
            switch (status)
            {
                // Unsyc maps to the unsynced label; the member name is used as it stands.
                case MainInstanceStatus.Unsyc:
                    return Strings.UI_INSTANCE_STATUS_UNSYNC;
                case MainInstanceStatus.Running:
                    return Strings.UI_INSTANCE_STATUS_RUNNING;
                case MainInstanceStatus.Complete:
                    return Strings.UI_INSTANCE_STATUS_COMPLETE;
                case MainInstanceStatus.Canceled:
                    return Strings.UI_INSTANCE_STATUS_CANCELED;
                case MainInstanceStatus.TerminatedByError:
                    return Strings.UI_INSTANCE_STATUS_TERMINATEDBYERROR;
                case MainInstanceStatus.Archived:
                    return Strings.UI_INSTANCE_STATUS_ARCHIVED;
                default: return string.Empty;
            }
        }
        /// <summary>
        /// Gives one label per time bucket, from Future through Older. The bucket is chosen
        /// elsewhere; this method only names it.
        /// </summary>
        public static string ToFriendlyString(this AgoType ago)
        {
            switch (ago)
            {
                case AgoType.Future:
                    return Strings.UI_INSTANCE_AGOTYPE_FUTURE;
                case AgoType.Today:
                    return Strings.UI_INSTANCE_AGOTYPE_TODAY;
                case AgoType.ThisWeek:
                    return Strings.UI_INSTANCE_AGOTYPE_THISWEEK;
                case AgoType.LastWeek:
                    return Strings.UI_INSTANCE_AGOTYPE_LASTWEEK;
                case AgoType.TwoWeeksAgo:
                    return Strings.UI_INSTANCE_AGOTYPE_TWOWEEKSAGO;
                case AgoType.ThreeWeeksAgo:
                    return Strings.UI_INSTANCE_AGOTYPE_THREEWEEKSAGO;
                case AgoType.LastMonth:
                    return Strings.UI_INSTANCE_AGOTYPE_LASTMONTH;
                case AgoType.Older:
                    return Strings.UI_INSTANCE_AGOTYPE_OLDER;
                default: return string.Empty;
            }
        }
    }

}
