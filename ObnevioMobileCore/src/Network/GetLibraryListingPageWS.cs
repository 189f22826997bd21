/*
 * Fetches a page of a library's folder listing. It reuses the entry listing parse, so the rows go
 * to the entry manager and their ids reach UpdatePage, which records them as a LibraryListing page
 * keyed by the library id and the page index.
 */
using static Obnevio.Mobile.Core.Network.BaseWebService;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network
{
    public class GetLibraryListingPageRequest : GetListingPageRequest
    {
        public int libraryID { get; set; }

        public bool showDocument { get; set; }

        public bool showFolder { get; set; }
    }

    public class GetLibraryListingPageResponse : GetListingPageResponse
    {
        public string FolderName { get; set; }
        public bool IsLibraryRoot { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Listing.ashx/GetLibraryFolderListingPage")]
    public class GetLibraryListingPageWS : GetEntryListingPageWS<GetLibraryListingPageRequest, GetLibraryListingPageResponse>
    {
        /// <summary>
        /// No PreProcessRows override sets ParentID here, so the rows reach the entry manager as
        /// deserialized.
        /// </summary>
        protected override void UpdatePage(List<int> entryIds)
        {
            Mvx.IoCProvider.Resolve<IEntryListingManager>().UpdateListingPage<LibraryListing>(LibraryListing.GetListingID(RequestData.libraryID), RequestData.pageIndex, ResponseData.Total, entryIds, RequestData.showDocument, RequestData.showFolder);
        }
    }
}
