/*
 * Fetches one page of starred entries, marks every returned entry as starred, then stores the page
 * under the starred listing with its index, total and type filters.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Listing.Entry;
using MvvmCross;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Listing.Entry
{
    public class GetStarredListingPageRequest : GetListingPageRequest
    {
        /// <summary>
        /// Read from user settings when the request is created.
        /// </summary>
        public string repository { get; set; } = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName;
        public bool showDocument { get; set; } = true;
        public bool showFolder { get; set; } = true;
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Listing.ashx/GetStarredListingPage")]
    [RwsHandlerId(1572873)]
    public class GetStarredListingPageWS : GetEntryListingPageWS<GetStarredListingPageRequest, GetListingPageResponse>
    {
        protected override void UpdatePage(List<int> entryIds)
        {
            // Starring runs before the page update, so each listed entry is already flagged when
            // the page is written.
            Mvx.IoCProvider.Resolve<IEntryManager>().AddStarredEntries(entryIds.ToArray());
            Mvx.IoCProvider.Resolve<IEntryListingManager>()
                .UpdateListingPage<StarredListing>(StarredListing.ListingId, RequestData.pageIndex, ResponseData.Total, entryIds, RequestData.showDocument, RequestData.showFolder);
        }
    }
}
