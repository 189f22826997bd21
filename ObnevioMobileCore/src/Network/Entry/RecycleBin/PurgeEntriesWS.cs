using Obnevio.Mobile.Core.Network.Rest;
using System.Collections.Generic;


namespace Obnevio.Mobile.Core.Network.Entry.RecycleBin
{
    public class PurgeEntriesRequest : BaseRepositoryRequest
    {
        /// <summary>
        /// Entry IDs to erase from the recycle bin
        /// </summary>
        public List<int> entryIDs { get; set; }
    }

    public class PurgeEntriesResponse
    {
        /// <summary>
        /// Method status.
        /// </summary>
        public bool Succeed { get; set; }
        /// <summary>
        /// IDs of entries that could not be erased; Succeed can be false while this list is empty
        /// or null.
        /// </summary>
        public List<int> FailedList { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/PurgeEntriesFromRecycleBin")]
    public class PurgeEntriesWS : JsonWebService<PurgeEntriesRequest, PurgeEntriesResponse>
    { }
}
