/*
 * Fetches one page of a search's result listing, keyed by the search handle. The request adds the
 * handle and two lookup flags to the base listing request. The response adds a Streamed flag that
 * decides whether UpdatePage records the page.
 */
using System.Collections.Generic;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;

namespace Obnevio.Mobile.Core.Network.Search
{
    public class GetSearchListingPageRequest : GetListingPageRequest
    {
        public string searchHandle { get; set; }
        public bool preventExtraEntryLookup { get; set; } = true;
        public bool preventRefresh { get; set; }
    }

    public class GetSearchListingPageResponse : GetListingPageResponse
    {
        public bool Streamed { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Listing.ashx/GetSearchListingPage")]
    [RwsHandlerId(1900548)]
    public class GetSearchListingPageWS : GetEntryListingPageWS<GetSearchListingPageRequest, GetSearchListingPageResponse>
    {
        /// <summary>
        /// A streamed response returns without touching the listing manager. Otherwise the entry
        /// ids go under the listing id built from searchHandle, at the requested pageIndex, with
        /// the server's Total.
        /// </summary>
        protected override void UpdatePage(List<int> entryIds)
        {
            if (!ResponseData.Streamed)
            {
                Mvx.IoCProvider.Resolve<IEntryListingManager>().UpdateListingPage<SearchListing>(
                    SearchListing.GetListingID(RequestData.searchHandle), RequestData.pageIndex, ResponseData.Total, entryIds, true, true, null);
            }
        }
    }
}
