/*
 * Resolves a path string to an integer entry ID via Entry.ashx/GetEntryIdFromPath, with an RWS
 * handler ID. The path is null unless set.
 */
using Obnevio.Mobile.Core.Network.Rest;

namespace Obnevio.Mobile.Core.Network.Entry.Path
{
    public class GetEntryIdFromPathRequest
    {
        public string path { get; set; } = null;
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/GetEntryIdFromPath")]
    [RwsHandlerId((int)RwsHandlerIdEnum.GetEntryIdFromPathRequest)]
    public class GetEntryIdFromPathWS : JsonWebService<GetEntryIdFromPathRequest, int>
    {
    }
}
