// Part of the repository server stand-in: the recycle bin (deleted entries, restore, purge).
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Network.Entry.RecycleBin;
using Obnevio.Mobile.Core.Network.Listing;

namespace RepositoryServer
{
    /// <summary>
    /// A deleted entry stays in the repository, marked deleted with what it held; the recycle bin
    /// lists the entries deleted themselves, with their old parent's path and the time.
    /// </summary>
    public class RecycleBinArea : IArea
    {
        public void Register(Server server)
        {
            server.Mobile("Listing.ashx/GetRecycleBinFolderListing", call =>
            {
                var recycled = call.Session.Repository.Entries.Values.Where(e => e.IsDeleted && e.Recycled != null).OrderByDescending(e => e.Recycled).ThenBy(e => e.Id).ToList();
                return new GetRecycleBinFolderResponse
                {
                    TotalRows = recycled.Count,
                    Data = ListingArea.Page(recycled, call.Arg<int>("pageIndex"), call.Arg<int>("pageSize")).Select(e => new RecycleBinDC
                    {
                        EntryId = e.Id,
                        Name = e.Name,
                        IsFolder = e.IsFolder,
                        Extension = e.Extension ?? "",
                        OldParentPath = e.OldParentPath,
                        Created = e.Created,
                        Deleted = e.Recycled.Value,
                        PageCount = e.Pages.Count,
                        Type = e.Kind.ToString(),
                        FileId = e.Id,
                        ObjectType = RecycleBinObjectType.DeletedEntry,
                    }).ToList(),
                };
            });
            server.Mobile("Entry.ashx/RestoreEntriesFromRecycleBin", call =>
            {
                var repository = call.Session.Repository;
                var recreate = call.Arg<bool>("NeedRestoreOriginalLocation");
                var reply = new RestoreEntriesResponse { OriginalLocationNotExistEntryIds = new List<int>(), OriginalLocationNotAccessibleEntryIds = new List<int>(), FailedList = new List<int>(), succeedParentIds = new List<int>() };
                foreach (var item in call.Arg<List<ItemToRestore>>("itemList", new List<ItemToRestore>()))
                {
                    if (!repository.Entries.TryGetValue(item.EntryId, out var entry) || entry.Recycled == null)
                    {
                        reply.FailedList.Add(item.EntryId);
                        continue;
                    }
                    var folder = Folder(repository, item.TargetParentPath ?? entry.OldParentPath, recreate);
                    if (folder == null)
                    {
                        reply.OriginalLocationNotExistEntryIds.Add(entry.Id);
                        continue;
                    }
                    Restore(entry, folder, string.IsNullOrWhiteSpace(item.TargetName) ? entry.Name : item.TargetName.Trim());
                    if (!reply.succeedParentIds.Contains(folder.Id))
                        reply.succeedParentIds.Add(folder.Id);
                }
                reply.Succeed = reply.FailedList.Count == 0 && reply.OriginalLocationNotExistEntryIds.Count == 0;
                return reply;
            });
            server.Mobile("Entry.ashx/PurgeEntriesFromRecycleBinWithFileIds", call =>
            {
                var repository = call.Session.Repository;
                var failed = new List<RecycledRow>();
                foreach (var row in call.Arg<List<RecycledRow>>("rows", new List<RecycledRow>()))
                {
                    if (repository.Entries.TryGetValue(row.EntryId, out var entry) && entry.Recycled != null)
                    {
                        foreach (var gone in repository.Entries.Values.Where(e => e.RecycledWith == entry.Id).ToList())
                            repository.Entries.Remove(gone.Id);
                    }
                    else
                    {
                        failed.Add(row);
                    }
                }
                return new PurgeEntriesWithFileIdsResponse { Succeed = failed.Count == 0, FailedRecycledRow = failed };
            });
        }

        /// <summary>Deletes the entry and all it holds into the recycle bin.</summary>
        public static void Recycle(Entry entry, string user)
        {
            var repository = entry.Repository;
            entry.OldParentPath = repository.PathOf(repository.Entries[entry.ParentId]);
            entry.Recycled = DateTime.UtcNow;
            entry.RecycledBy = user;
            var stack = new Stack<Entry>(new[] { entry });
            while (stack.Count > 0)
            {
                var next = stack.Pop();
                foreach (var child in repository.Children(next.Id))
                    stack.Push(child);
                next.IsDeleted = true;
                next.RecycledWith = entry.Id;
            }
        }

        /// <summary>Brings the entry and what was deleted with it back into the folder, under a free name.</summary>
        private static void Restore(Entry entry, Entry folder, string name)
        {
            var free = ListingArea.FreeName(entry.Repository, folder.Id, name);
            foreach (var back in entry.Repository.Entries.Values.Where(e => e.RecycledWith == entry.Id))
            {
                back.IsDeleted = false;
                back.RecycledWith = 0;
            }
            entry.ParentId = folder.Id;
            entry.Name = free;
            entry.Recycled = null;
        }

        /// <summary>
        /// The live folder at a path ("\A\B", "A\B", or the client's picker path that starts with the
        /// repository's name); missing folders are made when asked, else null.
        /// </summary>
        private static Entry Folder(Repository repository, string path, bool make)
        {
            var names = (path ?? "").Split('\\', StringSplitOptions.RemoveEmptyEntries).ToList();
            if (names.Count > 0 && string.Equals(names[0], repository.Name, StringComparison.OrdinalIgnoreCase) && !repository.Children(1).Any(e => e.IsFolder && string.Equals(e.Name, names[0], StringComparison.OrdinalIgnoreCase)))
                names.RemoveAt(0);
            var folder = repository.Root;
            foreach (var name in names)
            {
                var next = repository.Children(folder.Id).FirstOrDefault(e => e.IsFolder && string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));
                if (next == null)
                {
                    if (!make)
                        return null;
                    next = repository.Add(new Entry { Name = name, Kind = EntryKind.Folder, ParentId = folder.Id });
                }
                folder = next;
            }
            return folder;
        }
    }

    public partial class Entry
    {
        /// <summary>When the entry was deleted itself (null when live or deleted with its folder).</summary>
        public DateTime? Recycled { get; set; }
        public string RecycledBy { get; set; }
        /// <summary>The path of the folder the entry was deleted from.</summary>
        public string OldParentPath { get; set; }
        /// <summary>The id of the entry whose deletion took this one along (its own id when deleted itself).</summary>
        public int RecycledWith { get; set; }
    }
}
