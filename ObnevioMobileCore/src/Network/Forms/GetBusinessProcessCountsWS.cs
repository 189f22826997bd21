using System.Collections.Generic;
using Obnevio.Mobile.Core.Network.Forms.DataContract;

namespace Obnevio.Mobile.Core.Network.Forms
{
    /// <summary>
    /// Counts the business processes GetBusinessProcessesWS lists for the same filter, so the
    /// listing can lay out its rows before the pages arrive.
    /// </summary>
    [BaseWebService.RelativePath("webapi/v1/businessprocess/count")]
    public class GetBusinessProcessCountsWS : BaseWebService<BusinessProcessCountsDC>
    {
        public string AccessRight { get; set; }

        public string Filter { get; set; }

        public override bool IsFormsApiCall => true;

        public override Dictionary<string, object> GetQueryParameters()
        {
            var parameters = new Dictionary<string, object>();
            AddStringParameter(parameters, "accessRight", AccessRight);
            AddStringParameter(parameters, "filter", Filter);
            return parameters;
        }
    }
}
