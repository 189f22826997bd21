/*
 * Fetches the audit reasons offered for deletion from Entry.ashx/GetDeleteReasons, with an RWS
 * handler ID and no request parameters.
 */
using Obnevio.Mobile.Core.Network.Rest;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Entry.Delete
{
    public class GetDeleteReasonsResponse
    {
        public List<AuditReason> Reasons { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/GetDeleteReasons")]
    [RwsHandlerId((int)RwsHandlerIdEnum.GetDeleteReasonsRequest)]
    public class GetDeleteReasonsWS : JsonWebService<EmptyRequest, GetDeleteReasonsResponse>
    {

    }
}
