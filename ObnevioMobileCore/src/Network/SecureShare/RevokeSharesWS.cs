/*
 * Revokes shares in one request, each named by share id and recipient email. The repository given
 * to the constructor is added to the query parameters, and the server answers with a bool.
 */
using System;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Newtonsoft.Json;
using MvvmCross;

namespace Obnevio.Mobile.Core.Network.SecureShare
{
    public class ShareRecipient
    {
        public String ShareId { get; set; }
        public String RecipientEmail { get; set; }
    }

    public class RevokeSharesRequest
    {
        public ShareRecipient[] Recipients { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/SecureShare.ashx/RevokeShares")]
    [RwsHandlerId(1507329)]
    public class RevokeSharesWS : JsonWebService<RevokeSharesRequest, bool>
    {
        private string _repository;

        public RevokeSharesWS(string repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// Keeps any base parameters and adds the repository the shares belong to.
        /// </summary>
        public override Dictionary<string, object> GetQueryParameters()
        {
            // A null base result falls back to an empty dictionary, and the indexer replaces any
            // repository entry the base already set.
            var queryParams = base.GetQueryParameters() ?? new Dictionary<string, object>();
            queryParams["repository"] = _repository;
            return queryParams;
        }

        protected override void ParseResponseJsonData(string jsonString)
        {
            base.ParseResponseJsonData(jsonString);
        }
    }
}
