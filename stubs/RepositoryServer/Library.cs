// Part of the repository server stand-in: libraries, a user's named lists of entries.
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Network;

namespace RepositoryServer
{
    public class LibraryArea : IArea
    {
        public void Register(Server server)
        {
            server.Mobile("Listing.ashx/GetLibraryList", call => new GetLibraryListResponse
            {
                Rows = LibrariesOf(call).OrderBy(l => l.Name, StringComparer.OrdinalIgnoreCase).Select(l => new Dictionary<string, object> { ["ID"] = l.Id, ["Name"] = l.Name }).ToList(),
            });
            server.Mobile("Entry.ashx/CreateNewLibrary", call =>
            {
                var name = (call.Arg<string>("newLibraryName") ?? "").Trim();
                if (name.Length == 0)
                    throw new ServerException("The name is not valid. [9006]", 9006);
                if (Named(call, name, 0) != null)
                    return new CreateNewLibraryResponse { Code = 9002, Message = "A library named \"" + name + "\" already exists. [9002]" };
                var library = new Library { Id = call.Session.Repository.NextLibraryId++, Name = name, Owner = call.Session.User.Name };
                call.Session.Repository.Libraries.Add(library);
                return new CreateNewLibraryResponse { NumOfEntries = Add(call, library) };
            });
            server.Mobile("Entry.ashx/RenameLibrary", call =>
            {
                var library = Find(call);
                var name = (call.Arg<string>("newLibraryName") ?? "").Trim();
                if (name.Length == 0)
                    throw new ServerException("The name is not valid. [9006]", 9006);
                if (Named(call, name, library.Id) != null)
                    throw new ServerException("A library named \"" + name + "\" already exists. [9002]", 9002);
                library.Name = name;
                return new RenameLibraryResponse();
            });
            server.Mobile("Entry.ashx/RemoveLibrary", call =>
            {
                call.Session.Repository.Libraries.Remove(Find(call));
                return new RemoveLibraryResponse();
            });
            server.Mobile("Entry.ashx/AddEntriesToLibrary", call => new AddEntriesToLibraryResponse { NumOfEntries = Add(call, Find(call)) });
            server.Mobile("Entry.ashx/RemoveEntriesFromLibrary", call => new RemoveEntriesFromLibraryResponse { NumOfEntries = Find(call).EntryIds.RemoveAll(call.Arg<List<int>>("entryIDs", new List<int>()).Contains) });
            server.Mobile("Listing.ashx/GetLibraryFolderListingPage", call =>
            {
                var library = Find(call);
                var entries = ListingArea.Sort(ListingArea.LiveOf(call.Session.Repository, library.EntryIds)
                    .Where(e => e.IsFolder ? call.Arg("showFolder", true) : call.Arg("showDocument", true)), call.Arg<int>("lsort")).ToList();
                return new GetLibraryListingPageResponse
                {
                    Total = entries.Count,
                    Rows = ListingArea.Page(entries, call.Arg<int>("pageIndex"), call.Arg<int>("pageSize")).Select(e => e.ToRow()).ToList(),
                    FolderName = library.Name,
                    IsLibraryRoot = true,
                };
            });
        }

        private static IEnumerable<Library> LibrariesOf(Call call)
        {
            return call.Session.Repository.Libraries.Where(l => l.Owner == call.Session.User.Name);
        }

        private static Library Named(Call call, string name, int exceptId)
        {
            return LibrariesOf(call).FirstOrDefault(l => l.Id != exceptId && string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The user's library named by libraryID, or a 9001 error.</summary>
        private static Library Find(Call call)
        {
            var id = call.Arg<int>("libraryID");
            return LibrariesOf(call).FirstOrDefault(l => l.Id == id) ?? throw new ServerException("The library was not found. [9001]", 9001);
        }

        /// <summary>Adds the live entries of entryIDs the library does not hold yet; returns how many.</summary>
        private static int Add(Call call, Library library)
        {
            var ids = call.Arg<List<int>>("entryIDs", new List<int>()).Distinct().Where(id => !library.EntryIds.Contains(id)).Select(id => call.Session.Repository.Get(id).Id).ToList();
            library.EntryIds.AddRange(ids);
            return ids.Count;
        }
    }

    /// <summary>A user's library: references to entries, which stay where they are.</summary>
    public class Library
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Owner { get; set; }
        public List<int> EntryIds { get; } = new List<int>();
    }

    public partial class Repository
    {
        public List<Library> Libraries { get; } = new List<Library>();
        public int NextLibraryId { get; set; } = 1;
    }
}
