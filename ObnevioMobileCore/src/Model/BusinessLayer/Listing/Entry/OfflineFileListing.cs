/*
 * Builds a one-page listing of the offline files under a given parent, read from the
 * IOfflineFileManager resolved when the listing is created. Refresh clears the listing and wraps
 * each file entity. It stores the files both as page 0 and in Files keyed by entity id, then
 * raises the refreshed event.
 */
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Offline;
using MvvmCross;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry
{
    /// <summary>
    /// This class represents a listing of only the offline files that were downloaded via Server or Cloud login.
    /// </summary>
    public class OfflineFileListing: BaseEntryListing<Model.BusinessLayer.Offline.File, FileEntity>
    {
        private readonly IOfflineFileManager _fileManager = Mvx.IoCProvider.Resolve<IOfflineFileManager>();

        public Dictionary<int, Model.BusinessLayer.Offline.File> Files { get; private set; }

        public void Refresh(int parentId)
        {
            Initialized = false;
            ClearListing(true);
            // If the manager returns null, the listing stays cleared and Files keeps its previous
            // map, but the refreshed event still fires.
            List<FileEntity> files = _fileManager.GetFiles(parentId);
            if (files != null)
            {
                var items = files.Select(e => new Model.BusinessLayer.Offline.File(e)).ToList();
                // ToDictionary throws if two files share an entity id.
                Files = items.ToDictionary(f => f.Entity.Id);
                UpdateSinglePage(0, new ListingPage<Model.BusinessLayer.Offline.File>(items) { IsLoading = false });
                TotalRows = items.Count;
            }
            OnRefreshed();
        }

        public override int PageSize => TotalRows;
    }
}
