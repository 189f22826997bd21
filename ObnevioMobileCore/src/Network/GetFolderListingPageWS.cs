/*
 * Fetches one page of a folder's contents and updates three stores from the reply. The inherited
 * parse first deserializes it, the PreProcessRows override stamps each child row with the
 * requested folder id as ParentID before the entry manager sees the rows, and the UpdatePage
 * override records the page's ids under the folder's listing id. This class then builds an entry
 * for the folder itself from the requested id and the reply's volume, name and permissions fields,
 * and finally pushes the ancestor rows.
 */
using static Obnevio.Mobile.Core.Network.BaseWebService;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using System.Collections.Generic;
using System.Linq;
using MvvmCross;

namespace Obnevio.Mobile.Core.Network
{
    public class GetFolderListingPageRequest : GetListingPageRequest
    {
        public int folderId { get; set; }

        public bool showDocument { get; set; }

        public bool showFolder { get; set; }
    }

    public class GetFolderListingPageResponse : GetListingPageResponse
    {
        public int DefaultVolumeID { get; set; }
        public string DefaultVolumeName { get; set; }
        public string FolderName { get; set; }
        public string NewDocumentnameSuggestion { get; set; }
        public string NewFolderNameSuggestion { get; set; }
        public string PermissionsString { get; set; }
        public GetListingPageResponse Ancestors { get; set; }
        public int RowCount { get; set; }
    }


    [RelativePath("WebAccessMobile/WebAccessMobileService/Listing.ashx/GetFolderListingPage")]
    [RwsHandlerId(1572867)]
    public class GetFolderListingPageWS : GetEntryListingPageWS<GetFolderListingPageRequest, GetFolderListingPageResponse>
    {
        protected override void ParseResponseJsonData(string jsonString)
        {
            // Runs the whole inherited chain first, so the child rows and the listing page are
            // stored before the folder's own entry is updated.
            base.ParseResponseJsonData(jsonString);

            // Update self
            System.Collections.Generic.Dictionary<string, object> selfDictionary = new System.Collections.Generic.Dictionary<string, object>()
            {
                { "ID", RequestData.folderId },
                { "VolumeID", ResponseData.DefaultVolumeID },
                { "VolumeName", ResponseData.DefaultVolumeName },
                { "Name", ResponseData.FolderName },
                { "PermissionsString", ResponseData.PermissionsString },
            };

            // The ID of the last ancestor row becomes ParentID, e.g. ancestor rows with IDs 1 then
            // 7 give 7; when the rows are null or empty, no ParentID key is set.
            if (ResponseData.Ancestors.Rows != null && ResponseData.Ancestors.Rows.Count > 0)
                selfDictionary["ParentID"] = ResponseData.Ancestors.Rows.Last()["ID"];

            Mvx.IoCProvider.Resolve<IEntryManager>().UpdateEntryUsingDictionary(selfDictionary);

            //Update ancestors
            Mvx.IoCProvider.Resolve<IEntryManager>().UpdateAncestorsUsingDictionary(ResponseData.Ancestors.Rows);

        }

        protected override void PreProcessRows()
        {
            base.PreProcessRows();
            foreach (var row in ResponseData.Rows)
            {
                // Overwrites any ParentID already in the row with the requested folderId.
                row["ParentID"] = RequestData.folderId;
            }
        }

        protected override void UpdatePage(List<int> entryIds)
        {
            // Keys the page by the folder's listing id and the requested pageIndex, and passes the
            // server Total, the ids in row order and both show flags.
            Mvx.IoCProvider.Resolve<IEntryListingManager>().UpdateListingPage<FolderListing>(FolderListing.GetListingID(RequestData.folderId), RequestData.pageIndex, ResponseData.Total, entryIds, RequestData.showDocument, RequestData.showFolder);
        }
    }
}
