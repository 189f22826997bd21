/*
 * Request and response shapes for restoring recycled entries; no service class is declared here.
 * The response reports entry IDs whose original location is missing or not accessible, a failure
 * list, and the parent IDs of successful restores.
 */
using Obnevio.Mobile.Core.Network.Listing;
using Obnevio.Mobile.Core.Network.Rest;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Entry.RecycleBin
{
    public class RestoreEntriesRequest : BaseRepositoryRequest
    {
        public List<ItemToRestore> itemList { get; set; }

        public bool NeedRestoreOriginalLocation { get; set; }
    }

    public class RestoreEntriesResponse
    {
        public bool Succeed { get; set; }

        public List<int> OriginalLocationNotExistEntryIds { get; set; }

        public List<int> OriginalLocationNotAccessibleEntryIds { get; set; }

        public List<int> FailedList { get; set; }

        public List<int> succeedParentIds { get; set; }
    }
}
