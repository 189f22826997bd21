/*
 * Posts a library id with a new name to rename that library; the reply class is empty, so nothing
 * from the reply is mapped onto it.
 */
using static Obnevio.Mobile.Core.Network.BaseWebService;

namespace Obnevio.Mobile.Core.Network
{
    public class RenameLibraryRequest
    {
        public int libraryID { get; set; }
        public string newLibraryName { get; set; }
    }

    public class RenameLibraryResponse
    {
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/RenameLibrary")]
    public class RenameLibraryWS : JsonWebService<RenameLibraryRequest, RenameLibraryResponse>
    {
    }
}
