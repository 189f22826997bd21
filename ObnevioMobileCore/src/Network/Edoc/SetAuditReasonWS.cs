/*
 * Posts an audit reason ID and two comments, tied to a token, to Export/SetAuditReason as an RWS
 * API call and gets back a Boolean.
 */
using System;

namespace Obnevio.Mobile.Core.Network.Edoc
{
    public class SetAuditReasonParams
    {
        public string Token { get; set; }
        public int auditReasonId { get; set; }

        public string auditReasonComment { get; set; }
        public string reasonComment { get; set; }

    }
    [RelativePath("Export/SetAuditReason")]
    public class SetAuditReasonWS : JsonWebService<SetAuditReasonParams, Boolean>
    {
        public override bool IsRwsApiCall { get { return true; } }

    }
}
