// Part of the repository server stand-in: the entry checks of the uploads list and of offline
// copies, and what an offline copy reads that no other area serves: the whole folder listing, the
// page sizes of older servers and the text of all pages.
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Document;
using Obnevio.Mobile.Core.Network.Listing.Entry;

namespace RepositoryServer
{
    public class OfflineArea : IArea
    {
        public void Register(Server server)
        {
            server.Mobile("Listing.ashx/GetEntryInfoWithCheck", call =>
            {
                var repository = call.Session.Repository;
                var ids = call.Arg<List<int>>("entryIds", new List<int>());
                var live = ids.Where(id => repository.Entries.TryGetValue(id, out var e) && !e.IsDeleted).ToList();
                return new GetEntryInfoWithCheckResponse
                {
                    Total = live.Count,
                    Rows = live.Select(id => repository.Entries[id].ToRow()).ToList(),
                    Error = ids.Except(live).Select(id => "Entry not found. [9001] (" + id + ")").ToList(),
                };
            });
            server.Mobile("Document.ashx/GetImageDimensions", call => call.Session.Repository.Get(call.Arg<int>("docID")).Pages
                .Select(p => new GetImageDimensionResponse { IsEmpty = p.Image == null, Width = p.Rotation % 180 == 0 ? p.Width : p.Height, Height = p.Rotation % 180 == 0 ? p.Height : p.Width })
                .ToList());
            server.Mobile("Document.ashx/GetAllPagesText", call => string.Join("\n", call.Session.Repository.Get(call.Arg<int>("docID")).Pages.Select(p => p.Text ?? "")));
            server.Mobile("Listing.ashx/GetFolderListing", call =>
            {
                var request = call.ArgsAs<GetFolderListingRequest>();
                var repository = call.Session.Repository;
                var folder = repository.Get(request.folderID);
                if (!folder.IsFolder)
                    throw new ServerException("The entry is not a folder. [9020]", 9020);
                var children = ListingArea.Sort(Descendants(repository, folder.Id, request.recursive), request.lsort).ToList();
                return new GetFolderListingResponse
                {
                    Total = children.Count,
                    RowCount = children.Count,
                    Rows = ListingArea.Page(children, request.pageIndex, request.pageSize).Select(e => e.ToRow()).ToList(),
                    FolderName = folder.Id == 1 ? "\\" : folder.Name,
                    PermissionsString = "",
                    DefaultVolumeID = 1,
                    DefaultVolumeName = "DEFAULT",
                    NewFolderNameSuggestion = ListingArea.FreeName(repository, folder.Id, "New Folder"),
                    NewDocumentnameSuggestion = ListingArea.FreeName(repository, folder.Id, "New Document"),
                    Ancestors = new GetListingPageResponse { Rows = repository.Ancestors(folder).Select(a => a.ToRow()).ToList() },
                };
            });
        }

        /// <summary>The folder's entries, and with recursive those of its subfolders too.</summary>
        private static IEnumerable<Entry> Descendants(Repository repository, int folderId, bool recursive)
        {
            foreach (var entry in repository.Children(folderId).ToList())
            {
                yield return entry;
                if (recursive && entry.IsFolder)
                {
                    foreach (var inner in Descendants(repository, entry.Id, true))
                        yield return inner;
                }
            }
        }
    }
}
