/*
 * Fetches the lookup rules and fields of one form from the forms API and reads them into the two
 * lists of GetLookupResponse.
 */
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms
{
    public class GetLookupResponse
    {
        [DataMember(Name = "lookups")]
        public List<LookupRule> Lookups
        {
            get;
            set;
        }

        [DataMember(Name = "fields")]
        public List<FieldDC> Fields
        {
            get;
            set;
        }
    }

    [BaseWebService.RelativePath("api/lookup/lookup")]
    public class GetLookupRulesWS : BaseWebService<GetLookupResponse>
    {
        public override bool IsFormsApiCall
        {
            get
            {
                return true;
            }
        }

        public int FormId
        {
            get;
            set;
        }

        public override Dictionary<string, object> GetQueryParameters()
        {
            // FormId is always sent as formId, so an unset id goes out as 0 rather than being left
            // off.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "formId", FormId },
            };
            return parameters;
        }
    }
}
