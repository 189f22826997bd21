/*
 * Requests listing rows for a list of entry ids; because it derives from GetEntryListingWS, the
 * parsed rows are pushed into the entry manager.
 */
using static Obnevio.Mobile.Core.Network.BaseWebService;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network
{
    public class GetEntryInfoRequest
    {
        public List<int> entryIds
        {
            get;
            set;
        }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Listing.ashx/GetEntryInfo")]
    [RwsHandlerId(1572868)]
    public class GetEntryInfoWS : GetEntryListingWS<GetEntryInfoRequest, GetListingPageResponse>
    {

    }
}
