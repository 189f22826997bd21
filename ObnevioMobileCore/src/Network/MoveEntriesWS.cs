/*
 * Request and response of moving entries into a target folder. The generic service accepts derived
 * types for the position variant, and the plain service posts to MoveEntries.
 */
using System.Collections.Generic;
namespace Obnevio.Mobile.Core.Network
{
    #region Request
    public class MoveEntriesRequest
    {
        public bool allowAutoRename { get; set; }

        public List<int> entryIDs { get; set; }

        public int tgtFolderID { get; set; }
    }
    #endregion

    #region Response
    public class MoveEntriesResponse
    {
        public bool Success { get; set; }

        public List<string> TgtLocNames { get; set; }
    }
    #endregion

    public class MoveEntriesWS<TRequest, TResponse> : JsonWebService<TRequest, TResponse>
        where TRequest : MoveEntriesRequest
        where TResponse : MoveEntriesResponse
    {

    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/MoveEntries")]
    public class MoveEntriesWS : MoveEntriesWS<MoveEntriesRequest, MoveEntriesResponse>
    {

    }
}
