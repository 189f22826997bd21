/*
 * Request and response of copying entries into a target folder. The generic service lets the
 * position-returning variant reuse it with derived types, and the plain service posts to
 * CopyEntries.
 */
using System.Collections.Generic;
namespace Obnevio.Mobile.Core.Network
{
    #region Request
    public class CopyEntriesRequest
    {
        public bool allowAutoRename { get; set; }

        public List<int> entryIDs { get; set; }

        public int tgtFolderID { get; set; }
    }
    #endregion

    #region Response
    public class CopyEntriesResponse
    {
        public bool Success { get; set; }

        public List<int> TgtLocIDs { get; set; }

        public List<string> TgtLocNames { get; set; }
    }
    #endregion

    /// <summary>
    /// Carries no logic of its own; the constraints only tie both type arguments to the copy
    /// request and response.
    /// </summary>
    public class CopyEntriesWS<TRequest, TResponse> : JsonWebService<TRequest, TResponse>
        where TRequest : CopyEntriesRequest
        where TResponse : CopyEntriesResponse
    {

    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/CopyEntries")]
    public class CopyEntriesWS : CopyEntriesWS<CopyEntriesRequest, CopyEntriesResponse>
    {

    }
}
