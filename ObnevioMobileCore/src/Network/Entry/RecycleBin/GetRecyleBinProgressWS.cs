/*
 * Declares the request and response shapes for polling a recycle-bin operation's progress by
 * token. The service class adds nothing to its JsonWebService base and is addressed by a numeric
 * handler ID, not a relative path.
 */
using Obnevio.Mobile.Core.Network.Rest;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Entry.RecycleBin
{
    public class GetRecycleBinProgressRequest
    {
        public string token { get; set; }
    }

    public class GetRecycleBinProgressResponse
    {
        public int BaseState { get; set; }

        public int Percent { get; set; }

        public int State { get; set; }

        public string errorMessage { get; set; }

        public int errorCode { get; set; }

        public List<int> entries { get; set; }

        public List<int> folders { get; set; }
    }

    [RwsHandlerId(2686978)]
    public class GetRecycleBinOperationProgress : JsonWebService<GetRecycleBinProgressRequest, GetRecycleBinProgressResponse>
    {
    }
}
