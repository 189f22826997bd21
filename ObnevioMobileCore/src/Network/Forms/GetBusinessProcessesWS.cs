/*
 * Describes a query to the forms server's business process endpoint and the shape of its reply.
 * Each set property becomes one query parameter, and the reply is read into
 * BusinessProcessDCListResponse.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Obnevio.Mobile.Core.Network.Forms.DataContract;

namespace Obnevio.Mobile.Core.Network.Forms
{
    /// <summary>
    /// Paged list of business processes.
    /// </summary>
    [DataContract(Name = "businessProcessResponse", Namespace = "")]
    public class BusinessProcessDCListResponse
    {
        /// <summary>
        /// Nullable, so a reply without totalCount leaves it null rather than zero; together with
        /// Offset and Limit, it lets a caller tell whether more pages remain.
        /// </summary>
        [DataMember(Name = "totalCount")]
        public int? TotalCount { get; set; }

        [DataMember(Name = "businessProcesses")]
        public List<BusinessProcessDC> BusinessProcessDCList { get; set; }
    }

    /// <summary>
    /// Get the business processes (forms) of the forms server that the user may see.
    /// </summary>
    [BaseWebService.RelativePath("webapi/v1/businessprocess")]
    public class GetBusinessProcessesWS : BaseWebService<BusinessProcessDCListResponse>
    {
        public string AccessRight { get; set; }

        public string Category { get; set; }

        public string Filter { get; set; }

        public string InstanceSummary { get; set; }

        /// <summary>
        /// Flags such as IsActivated and Offline are strings and are passed as given, not converted
        /// from booleans.
        /// </summary>
        public string IsActivated { get; set; }

        public string Offline { get; set; }

        /// <summary>
        /// Offset and Limit are nullable so a caller can leave paging unset; they go through
        /// AddIntegerParameter, while the rest are strings.
        /// </summary>
        public int? Offset { get; set; }

        /// <summary>
        /// -1 asks for every process.
        /// </summary>
        public int? Limit { get; set; }

        public string Processes { get; set; }

        public string Sort { get; set; }

        public string ThenSortBy { get; set; }

        public string RoutingObjects { get; set; }

        /// <summary>
        /// <see cref="StepDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string StepFields { get; set; }

        public override bool IsFormsApiCall => true;

        public override Dictionary<string, object> GetQueryParameters()
        {
            // The dictionary keys are the names the endpoint reads. Because step_fields uses a
            // different naming style from the rest, keys must be kept exactly as written.
            var parameters = new Dictionary<string, object>();
            AddStringParameter(parameters, "accessRight", AccessRight);
            AddStringParameter(parameters, "category", Category);
            AddStringParameter(parameters, "filter", Filter);
            AddStringParameter(parameters, "instanceSummary", InstanceSummary);
            AddStringParameter(parameters, "isActivated", IsActivated);
            AddStringParameter(parameters, "offline", Offline);
            AddIntegerParameter(parameters, "offset", Offset);
            AddIntegerParameter(parameters, "limit", Limit);
            AddStringParameter(parameters, "processes", Processes);
            AddStringParameter(parameters, "sort", Sort);
            AddStringParameter(parameters, "thenSortBy", ThenSortBy);
            AddStringParameter(parameters, "routingObjects", RoutingObjects);
            AddStringParameter(parameters, "step_fields", StepFields);
            return parameters;
        }
    }
}
