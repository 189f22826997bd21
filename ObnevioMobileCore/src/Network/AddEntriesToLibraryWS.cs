/*
 * Declares the request and reply shapes for adding entries to a library and binds them to the
 * endpoint named in the attribute, using JsonWebService, which picks the body shape when the
 * request is built.
 */
using static Obnevio.Mobile.Core.Network.BaseWebService;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network
{
    public class AddEntriesToLibraryRequest
    {
        public int libraryID { get; set; }
        public List<int> entryIDs { get; set; }
        public List<int> entryPages { get; set; }
        public int isFolder { get; set; }
        public string listingID { get; set; }
        public int lsort { get; set; }
    }

    public class AddEntriesToLibraryResponse
    {
        /// <summary>
        /// Count sent back by the server, filled in when the reply JSON is parsed.
        /// </summary>
        public int NumOfEntries { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/AddEntriesToLibrary")]
    public class AddEntriesToLibraryWS : JsonWebService<AddEntriesToLibraryRequest, AddEntriesToLibraryResponse>
    {
    }
}
