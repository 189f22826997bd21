/*
 * Builds a paged, sortable and searchable query for the simple process list at
 * api/forms/simpleprocess, extending the parameters its base class supplies.
 */
using System.Collections.Generic;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract.PAForms;

namespace Obnevio.Mobile.Core.Network.Forms.PaForms
{
    [BaseWebService.RelativePath("api/forms/simpleprocess")]
    [BaseWebService.IgnoreSessionTimeout]
    public class GetPAProcessListWS : PABaseWebService<SimpleProcessResults>
    {
        public int limit { get; set; }

        public int offset { get; set; }

        public string sort { get; set; }

        public bool onlystartable { get; set; }

        public string query { get; set; }

        public string resourceContext { get; set; }

        public override bool IsPAContainerApiCall => true;

        /// <summary>
        /// Uses Add, which throws if the base dictionary already holds any of these keys. All six
        /// keys are sent even when unset, so the defaults go out as limit 0, offset 0,
        /// onlystartable false and null strings.
        /// </summary>
        public override Dictionary<string, object> GetQueryParameters()
        {
            Dictionary<string, object> dictionary = base.GetQueryParameters();
            dictionary.Add("limit", limit);
            dictionary.Add("offset", offset);
            dictionary.Add("sort", sort);
            dictionary.Add("onlystartable", onlystartable);
            dictionary.Add("query", query);
            dictionary.Add("resourceContext", resourceContext);
            return dictionary;
        }
    }
}
