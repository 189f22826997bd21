/*
 * Fetches the RWS handlers map from id to path, and whether that list is a whitelist, from the RWS
 * base address.
 */
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network
{

    #region response
    public class RWSAvailableHandlersResponse
    {
        public bool IsWhiteList { get; set; }

        public Dictionary<int, string> list { get; set; }
    }
    #endregion

    [RelativePath("BlueGreen/GetAvalibleHandlers")]
    public class GetRwsAvailableHandlersWS : BaseRwsWebService<EmptyRequest, RWSAvailableHandlersResponse>
    {
        public string CustomerId;

        public override bool IsRwsApiCall => true;
    }
}
