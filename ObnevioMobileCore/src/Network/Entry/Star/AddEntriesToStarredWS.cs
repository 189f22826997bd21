using Obnevio.Mobile.Core.Network.Rest;
using MvvmCross;
using System.Collections.Generic;


namespace Obnevio.Mobile.Core.Network.Entry.Star
{
    public class AddEntriesToStarredRequest : BaseRepositoryRequest
    {
        /// <summary>
        /// Selected entry IDs to add to starred
        /// </summary>
        public List<int> entryIDs { get; set; }
        /// <summary>
        /// Selected entry pages to add to starred
        /// </summary>
        public List<int> entryPages { get; set; }
        /// <summary>
        /// Each entry’s flag isFolder corresponding to the entryIDs and entryPages
        /// </summary>
        public int isFolder { get; set; }
        /// <summary>
        /// listing ID of the page that the selected entry is from.
        /// </summary>
        public string listingID { get; set; }
        /// <summary>
        /// Sorting method, pass 1
        /// </summary>
        public int lsort { get; set; }
    }

    public class AddEntriesToStarredResponse
    {
        /// <summary>
        /// The number of entries which successfully add to starrred
        /// </summary>
        public int NumOfEntries { get; set; }
    }

    /// <summary>
    /// Both the relative path and the handler ID identify the endpoint; either must match the
    /// server.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/AddEntriesToStarred")]
    [RwsHandlerId(1966084)]
    public class AddEntriesToStarredWS : JsonWebService<AddEntriesToStarredRequest, AddEntriesToStarredResponse>
    {
    }
}
