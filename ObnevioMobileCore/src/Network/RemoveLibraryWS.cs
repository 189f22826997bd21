/*
 * Posts a library id to remove that library; the reply class has no members, so no reply fields
 * are mapped onto it.
 */
using static Obnevio.Mobile.Core.Network.BaseWebService;

namespace Obnevio.Mobile.Core.Network
{
    public class RemoveLibraryRequest
    {
        public int libraryID { get; set; }
    }

    public class RemoveLibraryResponse
    {
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/RemoveLibrary")]
    public class RemoveLibraryWS : JsonWebService<RemoveLibraryRequest, RemoveLibraryResponse>
    {
    }
}
