/*
 * Asks for the size, name and reasons dictionary of an entry's electronic document at a given
 * version. In cloud mode the call goes to the RWS handler when it is available.
 */
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network
{
    #region Request
    public class GetEdocInfoRequest
    {
        public int entryId { get; set; }
        public int version { get; set; }
    }
    #endregion

    #region Response
    public class GetEdocInfoResponse
    {
        public long size { get; set; }
        public string Name { get; set; }
        public Dictionary<string, object> reasons { get; set; }
    }
    #endregion

    [RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/GetEdocInfo")]
	[RwsHandlerId(2162753)]
    public class GetEdocInfoWS : JsonWebService<GetEdocInfoRequest, GetEdocInfoResponse>
    {
    }
}
