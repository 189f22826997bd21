/*
 * Posts entry ids, entry pages, a library id and lsort to remove entries from a library, and reads
 * back a NumOfEntries count.
 */
using static Obnevio.Mobile.Core.Network.BaseWebService;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network
{
    public class RemoveEntriesFromLibraryRequest
    {
        public List<int> entryIDs { get; set; }
        public List<int> entryPages { get; set; }
        public int libraryID { get; set; }
        public int lsort { get; set; }
    }

    public class RemoveEntriesFromLibraryResponse
    {
        public int NumOfEntries { get; set; }
    }

    /// <summary>
    /// Uses the two-type JsonWebService, so the body shape is chosen when the request object is
    /// built.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/RemoveEntriesFromLibrary")]
    public class RemoveEntriesFromLibraryWS : JsonWebService<RemoveEntriesFromLibraryRequest, RemoveEntriesFromLibraryResponse>
    {

    }
}
