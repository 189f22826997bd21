/*
 * Runs a created search by id and reads back a cache id, a status string, and flags for an empty
 * result and for streamed delivery.
 */
using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.Network.Search
{
    public class RunSearchRequest
    {
        public string searchId { get; set; }
    }

    public class RunSearchResponse
    {
        public string SearchCacheId { get; set; }
        public bool NoResultsFound { get; set; }
        public string Status { get; set; }
        public bool Streamed { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/RunSearch.ashx/RunSearch")]
    public class RunSearchWS : JsonWebService<RunSearchRequest, RunSearchResponse>
    {
    }
}
