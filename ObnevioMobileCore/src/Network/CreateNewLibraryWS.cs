/*
 * Declares the request for creating a library from a set of entries and the reply it expects,
 * bound through JsonWebService to the endpoint named in the attribute.
 */
using static Obnevio.Mobile.Core.Network.BaseWebService;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network
{
    public class CreateNewLibraryRequest
    {
        public string newLibraryName { get; set; }
        public bool autoRename { get; set; }
        public List<int> entryIDs { get; set; }
        public List<int> entryPages { get; set; }
        public int isFolder { get; set; }
        public string listingID { get; set; }
    }

    /// <summary>
    /// Besides NumOfEntries, the reply maps Code, Message, StackTrace and Type from the JSON; each
    /// keeps its C# default (0 or null) unless the parsed JSON sets it.
    /// </summary>
    public class CreateNewLibraryResponse
    {
        public int NumOfEntries { get; set; }
        public int Code { get; set; }
        public string Message { get; set; }
        public string StackTrace { get; set; }
        public string Type { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/CreateNewLibrary")]
    public class CreateNewLibraryWS : JsonWebService<CreateNewLibraryRequest, CreateNewLibraryResponse>
    {
    }
}
