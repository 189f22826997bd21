/*
 * Deletes several entries at once. One route is an async Entry.ashx call with an RWS handler ID
 * that returns a string; the other is DeleteMultiEntries, which returns a Boolean. Both requests
 * carry entry IDs, optional pages, a folder flag, a listing ID, an audit reason and comment, and a
 * sort value.
 */
using Obnevio.Mobile.Core.Network.Rest;
using System;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Entry.Delete
{
    public class DeleteMultiEntriesAsyncRequest
    {
        public List<int> entryIDs { get; set; }

        public List<int> entryPages { get; set; } = null;

        public int isFolder { get; set; }
        public string listingID { get; set; }
        public int auditReasonID { get; set; }
        public string auditComment { get; set; }
        public int lsort { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/DeleteMultiEntriesAsync")]
    [RwsHandlerId((int)RwsHandlerIdEnum.DeleteMultiEntriesAsyncRequest)]
    public class DeleteMultiEntriesAsyncWS : JsonWebService<DeleteMultiEntriesAsyncRequest, String>
    {

    }

    /// <summary>
    /// Matches DeleteMultiEntriesAsyncRequest field for field but is a separate type, so a change
    /// to one does not carry over to the other.
    /// </summary>
    public class DeleteMultiEntriesRequest
    {
        public List<int> entryIDs { get; set; }

        public List<int> entryPages { get; set; } = null;

        public int isFolder { get; set; }
        public string listingID { get; set; }
        public int auditReasonID { get; set; }
        public string auditComment { get; set; }
        public int lsort { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/DeleteMultiEntries")]
    public class DeleteMultiEntriesWS : JsonWebService<DeleteMultiEntriesRequest, Boolean>
    {
    }


}
