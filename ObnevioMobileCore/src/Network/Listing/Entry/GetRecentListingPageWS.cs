/*
 * Fetches one page of recently used entries and stores it as that page of the recent listing
 * through the listing manager, with the total count and the document and folder filters.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Listing.Entry;
using MvvmCross;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Listing.Entry
{
    public class GetRecentListingPageRequest : GetListingPageRequest
    {
        /// <summary>
        /// Read from user settings when the request is created, so the settings manager must be
        /// registered by then.
        /// </summary>
        public string repository { get; set; } = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName;
        public bool showDocument { get; set; } = true;
        public bool showFolder { get; set; } = true;
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Listing.ashx/GetRecentListingPage")]
    [RwsHandlerId(1572874)]
    public class GetRecentListingPageWS : GetEntryListingPageWS<GetRecentListingPageRequest, GetListingPageResponse>
    {
        protected override void UpdatePage(List<int> entryIds)
        {
            Mvx.IoCProvider.Resolve<IEntryListingManager>()
                .UpdateListingPage<RecentListing>(RecentListing.ListingId, RequestData.pageIndex, ResponseData.Total, entryIds, RequestData.showDocument, RequestData.showFolder);
        }
    }
}
