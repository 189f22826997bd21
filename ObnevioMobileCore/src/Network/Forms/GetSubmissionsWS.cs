/*
 * Lists submissions from the forms API one page at a time, with optional sorting, name filters and
 * a team filter. GetQueryParameters copies the public fields into query parameters. The reply is
 * read into SubmissionDCListResponse, which pairs the page of submissions with an optional total
 * count.
 */
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms
{
    [DataContract(Name = "submissionsResponse", Namespace = "")]
    public class SubmissionDCListResponse
    {
        /// <summary>
        /// Nullable, so a reply without totalCount can be told apart from a count of zero.
        /// </summary>
        [DataMember(Name = "totalCount")]
        public int? TotalCount
        {
            get;
            set;
        }

        [DataMember(Name = "submissions")]
        public List<SubmissionDC> SubmissionsDCList
        {
            get;
            set;
        }
    }

    [BaseWebService.RelativePath("webapi/v1/submission")]
    public class GetSubmissionsWS : BaseWebService<SubmissionDCListResponse>
    {
        /// <summary>
        /// <see cref="SubmissionDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string SubmissionFields;

        public int? Limit;

        public int? Offset;

        public string Sort;

        public string SortThenBy;

        /// <summary>
        /// Several ids are joined into one query value, so ids 3 and 7 become "3,7".
        /// </summary>
        public List<int> TeamIds;

        public string FilterByStepName;
        public string FilterByBPName;
        public string FilterByInstanceName;
        public string FilterByInitiatorName;
        public string FilterBySubmitterName;
        public string FilterByTeamName;

        /// <summary>
        /// Sent under the capitalized key FilterOr, unlike the camel-case keys of the other
        /// filters.
        /// </summary>
        public bool? FilterOr;

        public override bool IsFormsApiCall
        {
            get
            {
                return true;
            }
        }

        public override Dictionary<string, object> GetQueryParameters()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            AddStringParameter(parameters, "submission_fields", SubmissionFields);

            AddIntegerParameter(parameters, "limit", Limit);
            AddIntegerParameter(parameters, "offset", Offset);

            AddStringParameter(parameters, "sort", Sort);
            AddStringParameter(parameters, "sortThenBy", SortThenBy);

            AddStringParameter(parameters, "filterByStepName", FilterByStepName);
            AddStringParameter(parameters, "filterByBPName", FilterByBPName);
            AddStringParameter(parameters, "filterByInstanceName", FilterByInstanceName);
            AddStringParameter(parameters, "filterByInitiatorName", FilterByInitiatorName);
            AddStringParameter(parameters, "filterBySubmitterName", FilterBySubmitterName);
            AddStringParameter(parameters, "filterByTeamName", FilterByTeamName);
            
            AddBoolParameter(parameters, "FilterOr", FilterOr);

            // Added only when there is at least one id, so a null or empty list sends no teamIds
            // key at all.
            if (TeamIds != null && TeamIds.Count > 0)
            {
                parameters.Add("teamIds", string.Join(",", TeamIds));
            }

            return parameters;
        }
    }
}
