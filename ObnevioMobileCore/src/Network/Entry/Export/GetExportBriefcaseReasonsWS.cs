/*
 * Fetches the audit reasons offered for briefcase export from
 * Entry.ashx/GetExportBriefcaseReasons, with an RWS handler ID and an empty request.
 */
using Obnevio.Mobile.Core.Network.Rest;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Entry.Export
{
    public class GetExportBriefcaseReasonsResponse
    {
        public List<AuditReason> Reasons { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/GetExportBriefcaseReasons")]
    [RwsHandlerId((int)RwsHandlerIdEnum.GetExportBriefcaseReasons)]
    public class GetExportBriefcaseReasonsWS : JsonWebService<EmptyRequest, GetExportBriefcaseReasonsResponse>
    {

    }
}
