/*
 * Paged task-list query shared by the open, draft, completed and unassigned task services, which
 * change only the path. The response is a page of TaskView items plus the total that matched.
 */
namespace Obnevio.Mobile.Core.Network.PAForms
{
    using Model.BusinessLayer;
    using Rest;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    public class GetPATaskListWS : PABaseWebService<TaskResults>
    {
        public int limit { get; set; }

        public int offset { get; set; }

        public string sort { get; set; }

        public string teamnames { get; set; }

        public string quickQuery { get; set; }

        public override Dictionary<string, object> GetQueryParameters()
        {
            var queryParameters = base.GetQueryParameters();
            // Limit and offset are always sent, even when zero. For limit 25, offset 50 and an
            // empty sort, the query holds only limit=25 and offset=50. Add throws if the base
            // already holds either key.
            queryParameters.Add("limit", limit);
            queryParameters.Add("offset", offset);

            if (!string.IsNullOrEmpty(sort))
            {
                queryParameters.Add("sort", sort);
            }
            
            if (!string.IsNullOrEmpty(teamnames))
            {
                queryParameters.Add("teamnames", teamnames);
            }

            if (!string.IsNullOrEmpty(quickQuery))
            {
                queryParameters.Add("quickQuery", quickQuery);
            }

            return queryParameters;
        }
    }

    public class TaskResults
    {
        [DataMember(Name = "tasks")]
        public IList<TaskView> Tasks { get; set; }

        [DataMember(Name = "queryTotal")]
        public int QueryTotal { get; set; }
    }
}
