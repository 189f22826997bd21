/*
 * Builds the query for a user request to webapi/v1/user, whose mode and field options choose which
 * user, draft, team and worker resume data come back. An optional setting is sent only when it is
 * set, and paging values are always sent.
 */
using System.Collections.Generic;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Network.Forms
{
    [BaseWebService.RelativePath("webapi/v1/user")]
    public class GetUsersWS : BaseWebService<GetUsersResponse>
    {
        public string Mode;
        public string UserFields;
        public string DraftMode;
        public string DraftFields;
        public string DraftSort;
        public string TeamMode;
        public string TeamFields;
        public string Filter;
        public string UserTypeFilter;
        public string WorkerResumeMode;
        public string WorkerResumeFields;
        /// <summary>
        /// Defaults to -1, and that value is sent as the limit when no caller sets one; Offset
        /// defaults to 0.
        /// </summary>
        public int Limit = -1;
        public List<int> TeamFilter;
        public int Offset;
        public string Sort;
        /// <summary>
        /// Adds each string option under its server key only when it is non-null, so an empty
        /// string is still sent. Key styles are mixed, with camel case such as draftMode and
        /// underscored names such as user_fields.
        /// </summary>
        public override Dictionary<string, object> GetQueryParameters()
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            if (Mode != null)
            {
                dictionary["mode"] = Mode;
            }
            if (UserFields != null)
            {
                dictionary["user_fields"] = UserFields;
            }
            if (DraftMode != null)
            {
                dictionary["draftMode"] = DraftMode;
            }
            if (DraftFields != null)
            {
                dictionary["draft_fields"] = DraftFields;
            }
            if (DraftSort != null)
            {
                dictionary["draft_sort"] = DraftSort;
            }
            if (TeamMode != null)
            {
                dictionary["teamMode"] = TeamMode;
            }
            if (TeamFields != null)
            {
                dictionary["team_fields"] = TeamFields;
            }
            if (Filter != null)
            {
                dictionary["filter"] = Filter;
            }
            if (UserTypeFilter != null)
            {
                dictionary["userTypeFilter"] = UserTypeFilter;
            }
            if (WorkerResumeMode != null)
            {
                dictionary["workerResumeMode"] = WorkerResumeMode;
            }
            if (WorkerResumeFields != null)
            {
                dictionary["workerResume_fields"] = WorkerResumeFields;
            }
            if (TeamFilter != null)
            {
                // Joins the ids with commas, so [3, 7] becomes "3,7". An empty list that is not
                // null is sent as an empty string.
                dictionary["teamFilter"] = string.Join(",", TeamFilter);
            }
            if (Sort != null)
            {
                dictionary["sort"] = Sort;
            }
            // Limit and offset are written every time, so a default request carries limit -1 and
            // offset 0.
            dictionary["limit"] = Limit;
            dictionary["offset"] = Offset;
            return dictionary;
        }
        public override bool IsFormsApiCall => true;
    }
}
