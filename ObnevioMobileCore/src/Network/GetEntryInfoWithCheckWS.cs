/*
 * Sends the same entry-id request as GetEntryInfoWS to a checking endpoint, whose reply adds an
 * Error list of strings alongside the usual Total and Rows.
 */
using static Obnevio.Mobile.Core.Network.BaseWebService;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network
{
    public class GetEntryInfoWithCheckResponse : GetListingPageResponse
    {
        public List<string> Error { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Listing.ashx/GetEntryInfoWithCheck")]
    [RwsHandlerId(1572869)]
    public class GetEntryInfoWithCheckWS : GetEntryListingWS<GetEntryInfoRequest, GetEntryInfoWithCheckResponse> { }
}
