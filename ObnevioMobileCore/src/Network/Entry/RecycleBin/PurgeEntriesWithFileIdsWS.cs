/*
 * Defines a purge request carrying recycled rows and two services that send it. One is addressed
 * by relative path and returns a typed response listing the rows that failed; the other is
 * addressed by handler ID and keeps its response as a raw string.
 */
using Obnevio.Mobile.Core.Network.Listing;
using Obnevio.Mobile.Core.Network.Rest;
using System.Collections.Generic;


namespace Obnevio.Mobile.Core.Network.Entry.RecycleBin
{
    public class PurgeEntriesWithFileIdsRequest : BaseRepositoryRequest
    {
        public List<RecycledRow> rows { get; set; }
    }

    public class PurgeEntriesWithFileIdsResponse
    {
        public bool Succeed { get; set; }

        public List<RecycledRow> FailedRecycledRow { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/PurgeEntriesFromRecycleBinWithFileIds")]
    public class PurgeEntriesWithFileIdsWS : JsonWebService<PurgeEntriesWithFileIdsRequest, PurgeEntriesWithFileIdsResponse>
    {
    }

    [RwsHandlerId(2686985)]
    public class PurgeEntriesRWS : JsonWebService<PurgeEntriesWithFileIdsRequest, string>
    {
    }
}
