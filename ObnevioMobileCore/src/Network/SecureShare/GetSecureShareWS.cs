/*
 * Lists the secure shares for one account. The constructor captures the account id, and
 * GetQueryParameters sends it. The response is a list of share records giving recipient, sender,
 * files, times, expiry and status.
 */
using System;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Newtonsoft.Json;
using MvvmCross;

namespace Obnevio.Mobile.Core.Network.SecureShare
{
    public class FileInfo
    {
        public string Name { get; set; }
        public int EntryId { get; set; }
    }

    public class SharedListingInfo
    {
        public string Recipient { get; set; }
        public IList<FileInfo> FileInfos { get; set; }
        public string Sender { get; set; }
        /// <summary>
        /// Each time comes both as a DateTime and as a preformatted string.
        /// </summary>
        public DateTime SharedTime { get; set; }
        public string SharedTimeString { get; set; }
        public DateTime ExpirationTime { get; set; }
        public string ExpirationTimeString { get; set; }
        public string FilesDownloadedString { get; set; }
        public bool IsExpired { get; set; }
        public string ShareId { get; set; }
        public string Status { get; set; }
    }


    [IgnoreSessionTimeout]
    [RelativePath("WebAccessMobile/WebAccessMobileService/SecureShare.ashx/GetShareListing")]
    [RwsHandlerId(2621546)]
    public class GetShareListingWS : JsonWebService<EmptyRequest, IList<SharedListingInfo>>
    {
        private string _accountId;

        public GetShareListingWS(string accountId)
        {
            _accountId = accountId;
        }

        /// <summary>
        /// Builds a new dictionary holding only accountid, instead of extending the base parameters
        /// as the revoke and share-files services do.
        /// </summary>
        public override Dictionary<string, object> GetQueryParameters()
        {
            return new Dictionary<string, object>(){
                {"accountid", _accountId},
            };
        }

        protected override void ParseResponseJsonData(string jsonString)
        {
            base.ParseResponseJsonData(jsonString);
        }
    }
}
