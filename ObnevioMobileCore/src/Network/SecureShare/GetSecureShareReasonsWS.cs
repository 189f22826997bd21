/*
 * Requests the audit reasons a repository offers for a given audit event type, and the response
 * holds them as a dictionary of raw values.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;

namespace Obnevio.Mobile.Core.Network.SecureShare
{
    public class GetSecureShareReasonsRequest
    {
        public string repository { get; set; }
        public int auditEventType { get; set; }
    }

    public class GetSecureShareReasonsResponse
    {
        /// <summary>
        /// Starts empty, so a response without a reasons key still yields a usable dictionary.
        /// </summary>
        public Dictionary<string, object> reasons { get; set; } = new Dictionary<string, object>();
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/AuditReasons.ashx/GetAuditReasons")]
    [RwsHandlerId(1507331)]
    public class GetSecureShareReasonsWS : JsonWebService<GetSecureShareReasonsRequest, GetSecureShareReasonsResponse>
    {
    }
}
