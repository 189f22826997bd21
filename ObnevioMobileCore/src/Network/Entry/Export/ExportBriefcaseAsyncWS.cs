/*
 * Posts a briefcase export to Document.ashx/ExportBriefCase and returns a string. Query parameters
 * fall back to an empty dictionary when the base returns null.
 */
using Obnevio.Mobile.Core.Network.Rest;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Entry.Export
{
    [RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/ExportBriefCase")]
    class ExportBriefcaseAsyncWS : JsonWebService<ExportBriefCaseRequest , string > {

        public override Dictionary<string, object> GetQueryParameters()
        {
            return base.GetQueryParameters() ?? new Dictionary<string, object>();
        }
    }
}
