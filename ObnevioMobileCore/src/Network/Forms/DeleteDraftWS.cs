/*
 * Deletes a FORMS draft. The request is sent to the submission endpoint with the draft's Id as the
 * "id" query parameter, and BuildRequest changes the base request's verb to DELETE.
 */
using System.Collections.Generic;
using Obnevio.Mobile.Core.Network.Rest;

namespace Obnevio.Mobile.Core.Network.Forms
{
    /// <summary>
    /// Implements submitting the "DELETE" action against the FORMS server for a draft.
    /// </summary>
    public class DeleteDraftWS : StringWebService
    {
        /// <summary>
        /// If Id is never set, the request is sent with id=0.
        /// </summary>
        public int Id { get; set; }
        public override bool IsFormsApiCall => true;
        public override string ServiceRelativePath { get { return "webapi/v1/submission"; } }

        public override Dictionary<string, object> GetQueryParameters()
        {
            return new Dictionary<string, object>() { { "id", Id } };
        }
        
        public override RestRequest BuildRequest()
        {
            RestRequest req = base.BuildRequest();
            req.Verb = "DELETE";
            return req;
        }
    }
}
