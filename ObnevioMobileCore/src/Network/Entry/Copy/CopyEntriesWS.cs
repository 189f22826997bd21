/*
 * Starts server-side copies of entries into a target folder. A generic base restricts the request
 * to CopyEntriesAsyncRequest or a subtype. The plain form sends IDs, target folder and auto-rename
 * flag. The positional form adds pages, a folder flag, a listing ID and sort, and has an RWS
 * handler ID.
 */
using Obnevio.Mobile.Core.Network.Rest;
using MvvmCross;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.Network.Entry.Copy
{
    public class CopyEntriesAsyncRequest
    {
        /// <summary>
        /// Unless set, these serialize as a null list, folder 0 and no auto-rename.
        /// </summary>
        public List<int> entryIDs { get; set; } = null;

        public int tgtFolderID { get; set; } = 0;
        public bool allowAutoRename { get; set; } = false;
    }

    /// <summary>
    /// The second type parameter is named String, so inside this class it shadows System.String.
    /// Here it is only passed through to JsonWebService as the response type.
    /// </summary>
    public class CopyEntriesAsyncWS<TRequest, String> : JsonWebService<TRequest, String>
        where TRequest :  CopyEntriesAsyncRequest
    {
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/CopyEntriesAsync")]
    public class CopyEntriesAsyncWS : CopyEntriesAsyncWS<CopyEntriesAsyncRequest, string>
    {
    }

    public class CopyEntriesGetPositionAsyncRequest : CopyEntriesAsyncRequest
    {
        /// <summary>
        /// EntryPage is required for versions
        /// </summary>
        public List<int> entryPages { get; set; } = null;

        public int isFolder { get; set; } = 0;
        public string listingID { get; set; } = null;
        public int lsort { get; set; } = 0;
    }


    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/CopyEntriesGetIndexAsync")]
    [RwsHandlerId((int)RwsHandlerIdEnum.CopyEntriesGetPositionAsyncRequest)]
    public class CopyEntriesGetPositionAsyncWS : CopyEntriesAsyncWS<CopyEntriesGetPositionAsyncRequest, string>
    {
    }

}
