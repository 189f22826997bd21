/*
 * Request, response and row types for listing the current repository's recycle bin, plus row
 * shapes naming recycled items and items to restore. The listing call adds no parsing of its own:
 * the JSON body maps onto a list of deleted-item rows and a total row count.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;
using System;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Listing
{
    public class GetRecycleBinFolderRequest : GetListingPageRequest
    {
        /// <summary>
        /// Read from user settings when the request is created, so the settings manager must be
        /// registered by then.
        /// </summary>
        public string repository { get; set; } = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName;
    }

    public class GetRecycleBinFolderResponse
    {
        public List<RecycleBinDC> Data { get; set; }

        /// <summary>
        /// Total across all pages, so it can exceed Data.Count when one page is returned.
        /// </summary>
        public int TotalRows { get; set; }
    }

    public class RecycleBinDC
    {
        public string Name { get; set; }

        public int EntryId { get; set; }

        public DateTime Deleted { get; set; }

        public bool IsFolder { get; set; }

        public bool IsRecordSeries { get; set; }

        public string Extension { get; set; }

        public string OldParentPath { get; set; }

        public DateTime Created { get; set; }

        public int PageCount { get; set; }

        public string Type { get; set; }

        public long FileId { get; set; }

        public RecycleBinObjectType ObjectType { get; set; }
    }

    /// <summary>
    /// Carries only the three identifying members of a RecycleBinDC row.
    /// </summary>
    public class RecycledRow
    {
        public int EntryId { get; set; }

        public long FileId { get; set; }

        public RecycleBinObjectType ObjectType { get; set; }
    }

    /// <summary>
    /// Same three identifiers plus the target parent path and name.
    /// </summary>
    public class ItemToRestore
    {
        public int EntryId { get; set; }

        public long FileId { get; set; }

        public RecycleBinObjectType ObjectType { get; set; }

        public string TargetParentPath { get; set; }

        public string TargetName { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Listing.ashx/GetRecycleBinFolderListing")]
    [RwsHandlerId(1572875)]
    public class GetRecycleBinFolderListingWS
        : JsonWebService<GetRecycleBinFolderRequest, GetRecycleBinFolderResponse>
    {
    }
}
