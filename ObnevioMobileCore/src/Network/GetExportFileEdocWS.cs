/*
 * Downloads an entry's exported electronic document from a page on the mobile server. The entry
 * id, the optional audit reason and a positive version go into the query string, and the audit
 * comment forms the body. The Download request type makes HandleStream save the reply to a temp
 * file and then also keep its bytes in ResponseBody.
 */
using System.Collections.Generic;
using Obnevio.Mobile.Core.Network.Rest;

namespace Obnevio.Mobile.Core.Network
{
    public class GetExportFileEdocRequest
    {
        public int EntryId { get; set; }
        public int AuditReasonId { get; set; }
        public bool HasAuditReason { get; set; }
        public string AuditComments { get; set; }
        public int Version { get; set; }
    }

    [RelativePath("WebAccessMobile/GetExportFileEdoc.aspx")]
    public class GetExportFileEdocWS : StringWebService
    {
        public override bool ExpectTextResponse => true;

        /// <summary>
        /// Must be set before sending; BuildRequest reads it for the query and the body.
        /// </summary>
        public GetExportFileEdocRequest RequestData { get; set; }

        public override Dictionary<string, object> GetQueryParameters()
        {
            var parameters = base.GetQueryParameters() ?? new Dictionary<string, object>();

            // Example: EntryId 7, HasAuditReason true, AuditReasonId 3 and Version 0 give
            // "id=7&r=3", since a version of 0 is left out.
            parameters["id"] = RequestData.EntryId;
            if (RequestData.HasAuditReason)
                parameters["r"] = RequestData.AuditReasonId;
			if(RequestData.Version > 0)
				parameters["version"] = RequestData.Version;
			
            return parameters;
        }

        protected override string BodyString
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(RequestData.AuditComments))
                    return RequestData.AuditComments;
                // When no audit comment is provided, a single space " " is posted.
                return " ";
            }
        }

        public override RestRequest BuildRequest()
        {
            var request = base.BuildRequest();
            // Set after the base builds the request, so it overrides whatever type that request
            // had.
            request.RequestType = RequestType.Download;
            return request;
        }
    }
}
