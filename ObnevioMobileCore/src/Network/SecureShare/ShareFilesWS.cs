/*
 * Shares documents by id with a list of recipient emails, an expiry in days, an optional password,
 * email text, and an audit reason id with comments. The customer id passed to the constructor
 * travels as the accountId query parameter, and the server answers with a bool.
 */
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Newtonsoft.Json;
using MvvmCross;

namespace Obnevio.Mobile.Core.Network.SecureShare
{
    public class ShareFileRequest
    {
        public int[] docIds { get; set; }
        public int expirationInDays { get; set; }
        public string senderEmail { get; set; }
        public string[] recipientEmails { get; set; }
        public string password { get; set; }
        public string emailSubject { get; set; }
        public string emailBody { get; set; }
        public int auditReasonId { get; set; }
        public string auditComments { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/SecureShare.ashx/ShareFiles")]
    [RwsHandlerId(1507330)]
    public class ShareFilesWS : JsonWebService<ShareFileRequest, bool>
    {
        private string _customerId;

        public ShareFilesWS(string customerID)
        {
            _customerId = customerID;
        }

        public override global::System.Collections.Generic.Dictionary<string, object> GetQueryParameters()
        {
            // Keeps the base parameters, using an empty dictionary if the base returns null; the
            // indexer overwrites any accountId already present.
            var queryParams = base.GetQueryParameters() ?? new Dictionary<string, object>();
            queryParams["accountId"] = _customerId;
            return queryParams;
        }

        protected override void ParseResponseJsonData(string jsonString)
        {
            base.ParseResponseJsonData(jsonString);
        }
    }
}
