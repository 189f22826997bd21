// Part of the repository server stand-in: Listing.ashx, entry rows, folder pages, starred and
// recent entries.
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Network;

namespace RepositoryServer
{
    public class ListingArea : IArea
    {
        public void Register(Server server)
        {
            server.Mobile("Listing.ashx/GetEntryInfo", call =>
            {
                var repository = call.Session.Repository;
                var rows = call.Arg<List<int>>("entryIds", new List<int>()).Select(id => repository.Get(id).ToRow()).ToList();
                return new GetListingPageResponse { Total = rows.Count, Rows = rows };
            });
            server.Mobile("Listing.ashx/GetFolderListingPage", call =>
            {
                var request = call.ArgsAs<GetFolderListingPageRequest>();
                var repository = call.Session.Repository;
                var folder = repository.Get(request.folderId);
                var children = Sort(repository.Children(folder.Id)
                    .Where(e => e.IsFolder ? request.showFolder : request.showDocument), request.lsort).ToList();
                return new GetFolderListingPageResponse
                {
                    Total = children.Count,
                    RowCount = children.Count,
                    Rows = Page(children, request.pageIndex, request.pageSize).Select(e => e.ToRow()).ToList(),
                    FolderName = folder.Id == 1 ? "\\" : folder.Name,
                    PermissionsString = "",
                    DefaultVolumeID = 1,
                    DefaultVolumeName = "DEFAULT",
                    NewFolderNameSuggestion = FreeName(repository, folder.Id, "New Folder"),
                    NewDocumentnameSuggestion = FreeName(repository, folder.Id, "New Document"),
                    Ancestors = new GetListingPageResponse { Rows = repository.Ancestors(folder).Select(a => a.ToRow()).ToList() },
                };
            });
            server.Mobile("Listing.ashx/GetStarredEntryIds", call => LiveOf(call.Session.Repository, call.Session.Repository.StarredOf(call.Session.User)).Select(e => e.Id).ToList());
            server.Mobile("Listing.ashx/GetStarredListingPage", call => ListPage(call, LiveOf(call.Session.Repository, call.Session.Repository.StarredOf(call.Session.User))));
            server.Mobile("Listing.ashx/GetRecentListingPage", call => ListPage(call, LiveOf(call.Session.Repository, call.Session.Repository.RecentOf(call.Session.User))));
        }

        /// <summary>The live entries of the ids, in their order.</summary>
        public static IEnumerable<Entry> LiveOf(Repository repository, IEnumerable<int> ids)
        {
            return ids.Where(id => repository.Entries.TryGetValue(id, out var e) && !e.IsDeleted).Select(id => repository.Entries[id]);
        }

        /// <summary>A page of the entries (pageIndex, pageSize, showDocument, showFolder): Total and Rows.</summary>
        private static GetListingPageResponse ListPage(Call call, IEnumerable<Entry> entries)
        {
            var shown = entries.Where(e => e.IsFolder ? call.Arg("showFolder", true) : call.Arg("showDocument", true)).ToList();
            return new GetListingPageResponse { Total = shown.Count, Rows = Page(shown, call.Arg<int>("pageIndex"), call.Arg<int>("pageSize")).Select(e => e.ToRow()).ToList() };
        }

        /// <summary>
        /// Sorts by the client's lsort: 0/1 name, 2/3 modified, 4/5 created, 6/7 template (up/down);
        /// folders come first.
        /// </summary>
        public static IEnumerable<Entry> Sort(IEnumerable<Entry> entries, int lsort)
        {
            Func<Entry, object> key = (lsort / 2) switch
            {
                1 => e => e.Modified,
                2 => e => e.Created,
                _ => e => e.Name,
            };
            var folders = entries.OrderBy(e => e.IsFolder ? 0 : 1);
            return lsort % 2 == 1 && lsort < 8 ? folders.ThenByDescending(key, Comparer<object>.Create(CompareKeys)) : folders.ThenBy(key, Comparer<object>.Create(CompareKeys));
        }

        private static int CompareKeys(object a, object b)
        {
            return a is string x && b is string y ? string.Compare(x, y, StringComparison.OrdinalIgnoreCase) : Comparer<object>.Default.Compare(a, b);
        }

        /// <summary>The rows of a page; a page size of 0 means all rows.</summary>
        public static IEnumerable<T> Page<T>(IEnumerable<T> rows, int pageIndex, int pageSize)
        {
            return pageSize <= 0 ? rows : rows.Skip(pageIndex * pageSize).Take(pageSize);
        }

        /// <summary>The name, or "Name (n)" with the first n no entry in the folder has.</summary>
        public static string FreeName(Repository repository, int folderId, string name)
        {
            var taken = new HashSet<string>(repository.Children(folderId).Select(e => e.Name), StringComparer.OrdinalIgnoreCase);
            if (!taken.Contains(name))
                return name;
            int n = 2;
            while (taken.Contains(name + " (" + n + ")"))
                n++;
            return name + " (" + n + ")";
        }
    }

    public partial class Repository
    {
        private readonly Dictionary<string, List<int>> _starred = new Dictionary<string, List<int>>();
        private readonly Dictionary<string, List<int>> _recent = new Dictionary<string, List<int>>();

        /// <summary>The ids the user starred, in the order starred.</summary>
        public List<int> StarredOf(User user)
        {
            return _starred.TryGetValue(user.Name, out var ids) ? ids : _starred[user.Name] = new List<int>();
        }

        /// <summary>The ids the user opened, newest first.</summary>
        public List<int> RecentOf(User user)
        {
            return _recent.TryGetValue(user.Name, out var ids) ? ids : _recent[user.Name] = new List<int>();
        }
    }
}
