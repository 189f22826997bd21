/*
 * Removes entries from the recent list via Entry.ashx/RemoveEntriesFromRecent and reads back a
 * count. Unlike the add call, it has no RWS handler ID and no folder, listing or sort fields.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Rest;
using MvvmCross;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Entry.Recent
{
    public class RemoveEntriesFromRecentRequest
    {
        public List<int> entryIDs { get; set; }
        /// <summary>
        /// As with adding, the repository name is read from IUserSettingsManager when the request
        /// is constructed.
        /// </summary>
        public string repository { get; set; } = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName;
        public List<int> entryPages { get; set; }
    }

    public class RemoveEntriesFromRecentResponse
    {
        public int NumOfEntries { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/RemoveEntriesFromRecent")]
    public class RemoveEntriesFromRecentWS : JsonWebService<RemoveEntriesFromRecentRequest, RemoveEntriesFromRecentResponse>
    {
    }
}
