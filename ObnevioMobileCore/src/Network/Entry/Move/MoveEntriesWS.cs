/*
 * Starts server-side moves of entries into a target folder. Both services derive from a generic
 * base whose request must be MoveEntriesAsyncRequest or a subtype. The plain form reads a
 * MoveEntriesResponse. The positional form adds pages, a folder flag, a listing ID and sort,
 * carries an RWS handler ID and reads a string.
 */
using Obnevio.Mobile.Core.Network.Rest;
using MvvmCross;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.Network.Entry.Move
{
    public class MoveEntriesAsyncRequest
    {
        /// <summary>
        /// Unless set, these serialize as a null list, folder 0 and, below, no auto-rename.
        /// </summary>
        public List<int> entryIDs { get; set; } = null;

        public int tgtFolderID { get; set; } = 0;
        /// <summary>
        /// Indicate whether move/copy operation should check 
        /// target file or folder name to generate unique(unoccupied) name
        /// </summary>
        public bool allowAutoRename { get; set; } = false;
    }

    /// <summary>
    /// The second type parameter is named String and shadows System.String inside the class. It is
    /// the response type: MoveEntriesResponse for MoveEntriesAsyncWS and string for the positional
    /// form.
    /// </summary>
    public class MoveEntriesAsyncWS<TRequest, String> : JsonWebService<TRequest, String>
        where TRequest :  MoveEntriesAsyncRequest
    {
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/MoveEntriesAsync")]
    public class MoveEntriesAsyncWS : MoveEntriesAsyncWS<MoveEntriesAsyncRequest, MoveEntriesResponse>
    {
    }

    public class MoveEntriesGetPositionAsyncRequest : MoveEntriesAsyncRequest
    {
        /// <summary>
        /// EntryPage is required for move/copy versions
        /// </summary>
        public List<int> entryPages { get; set; } = null;

        public int isFolder { get; set; } = 0;
        public string listingID { get; set; } = null;
        public int lsort { get; set; } = 0;
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/MoveEntriesGetIndexAsync")]
    [RwsHandlerId((int)RwsHandlerIdEnum.MoveEntriesGetPositionAsyncRequest)]
    public class MoveEntriesGetPositionAsyncWS : MoveEntriesAsyncWS<MoveEntriesGetPositionAsyncRequest, string>
    {
    }
}
