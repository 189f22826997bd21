/*
 * Loads every entry of one folder and records it through the entry managers. After base parsing,
 * the folder's own ID, volume, name and permissions and its ancestor rows are written to the entry
 * manager; rows without a ParentID get the requested folder as parent, and no listing page is
 * updated.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Listing.Entry;
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Listing.Entry
{
    public class GetFolderListingRequest : GetListingPageRequest
    {
        /// <summary>
        /// Set high so one request normally returns the whole folder in a single page; a folder of
        /// 250 entries, for example, fits in one page.
        /// </summary>
        public int pageSize { get; set; } = 99999;
        public int folderID { get; set; }
        public bool recursive { get; set; }
    }

    public class GetFolderListingResponse : GetListingPageResponse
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

    [RelativePath("WebAccessMobile/WebAccessMobileService/Listing.ashx/GetFolderListing")]
    [RwsHandlerId(1572866)]
    public class GetFolderListingWS : GetEntryListingPageWS<GetFolderListingRequest, GetFolderListingResponse>
    {
        protected override void ParseResponseJsonData(string jsonString)
        {
            // Runs first so ResponseData is filled before its fields are read.
            base.ParseResponseJsonData(jsonString);

            //parse info about the currently visible folder
            var folderData = new Dictionary<string, object>
            {
                { "ID", RequestData.folderID },
                { "VolumeID", ResponseData.DefaultVolumeID },
                { "VolumeName", ResponseData.DefaultVolumeName },
                { "Name", ResponseData.FolderName },
                {"PermissionsString", ResponseData.PermissionsString},
            };
            // The folder ID is taken from the request because the response type carries no ID of
            // its own.
            Mvx.IoCProvider.Resolve<IEntryManager>().UpdateEntryUsingDictionary(folderData);
            // Null-conditional access passes null when the response or its Ancestors is missing.
            Mvx.IoCProvider.Resolve<IEntryManager>().UpdateAncestorsUsingDictionary(ResponseData?.Ancestors?.Rows);
        }

        protected override void PreProcessRows()
        {
            base.PreProcessRows();
            foreach (var entryInfo in ResponseData.Rows)
            {
                // A ParentID already sent by the server is kept; only rows lacking it get the
                // requested folder.
                if (!entryInfo.ContainsKey("ParentID"))
                {
                    entryInfo["ParentID"] = RequestData.folderID;
                }
            }
        }

        protected override void UpdatePage(List<int> entryIds)
        {
            //Using Rows in the client instead of the page since the parent folder
            //will have already updated the page.
        }
    }
}
