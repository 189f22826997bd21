/*
 * Gets an entry's path as a bare string unwrapped from "d"; the call can go to the RWS handler.
 */
namespace Obnevio.Mobile.Core.Network
{
    #region Request
    public class GetEntryPathRequest
    {
        public int entryID { get; set; }
    }
    #endregion

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/GetEntryPath")]
	[RwsHandlerId(2162734)]
    public class GetEntryPathWS : JsonWebService<GetEntryPathRequest, string>
    {
    }
}
