/*
 * Restores entries from the recycle bin in one of two ways, both taking RestoreEntriesRequest. One
 * goes through Entry.ashx and reads a RestoreEntriesResponse; the other has only an RWS handler ID
 * and reads a string.
 */
using Obnevio.Mobile.Core.Network.Rest;

namespace Obnevio.Mobile.Core.Network.Entry.RecycleBin
{
    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/RestoreEntriesFromRecycleBin")]
    public class RestoreEntriesWS : JsonWebService<RestoreEntriesRequest, RestoreEntriesResponse>
    {
    }

    [RwsHandlerId((int)RwsHandlerIdEnum.RestoreEntriesRequest)]
    public class RestoreEntriesRWS : JsonWebService<RestoreEntriesRequest, string>
    {
    }
}
