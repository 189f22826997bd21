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
        public int Limit = -1;
        public List<int> TeamFilter;
        public int Offset;
        public string Sort;
        /// <summary>
        /// Builds the query string; each text filter is sent only when set, so a null field is left
        /// out rather than sent empty.
        /// </summary>
        public override Dictionary<string, object> GetQueryParameters()
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            bool flag = Mode != null;
            if (flag)
            {
                dictionary["mode"] = Mode;
            }
            bool flag2 = UserFields != null;
            if (flag2)
            {
                dictionary["user_fields"] = UserFields;
            }
            bool flag3 = DraftMode != null;
            if (flag3)
            {
                dictionary["draftMode"] = DraftMode;
            }
            bool flag4 = DraftFields != null;
            if (flag4)
            {
                dictionary["draft_fields"] = DraftFields;
            }
            bool flag5 = DraftSort != null;
            if (flag5)
            {
                dictionary["draft_sort"] = DraftSort;
            }
            bool flag6 = TeamMode != null;
            if (flag6)
            {
                dictionary["teamMode"] = TeamMode;
            }
            bool flag7 = TeamFields != null;
            if (flag7)
            {
                dictionary["team_fields"] = TeamFields;
            }
            bool flag8 = Filter != null;
            if (flag8)
            {
                dictionary["filter"] = Filter;
            }
            bool flag9 = UserTypeFilter != null;
            if (flag9)
            {
                dictionary["userTypeFilter"] = UserTypeFilter;
            }
            bool flag10 = WorkerResumeMode != null;
            if (flag10)
            {
                dictionary["workerResumeMode"] = WorkerResumeMode;
            }
            bool flag11 = WorkerResumeFields != null;
            if (flag11)
            {
                dictionary["workerResume_fields"] = WorkerResumeFields;
            }
            bool flag12 = TeamFilter != null;
            if (flag12)
            {
                // Team ids go as one comma-joined value, e.g. [3, 7] becomes "3,7"; an empty list
                // still sends an empty string.
                dictionary["teamFilter"] = string.Join(",", TeamFilter);
            }
            bool flag13 = Sort != null;
            if (flag13)
            {
                dictionary["sort"] = Sort;
            }
            // Limit and offset are always sent; the default limit of -1 goes out as is whenever
            // the caller leaves it unset.
            dictionary["limit"] = Limit;
            dictionary["offset"] = Offset;
            return dictionary;
        }
        /// <summary>
        /// Marks this request as a call to the forms API.
        /// </summary>
        public override bool IsFormsApiCall => true;
    }
}
