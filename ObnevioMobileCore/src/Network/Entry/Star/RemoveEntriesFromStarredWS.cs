using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Rest;
using MvvmCross;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Entry.Star
{
    public class RemoveEntriesFromStarredRequest
    {
        /// <summary>
        /// Repo id
        /// </summary>
        public string repository { get; set; } = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName;
        /// <summary>
        /// Selected entry IDs to remove from starred
        /// </summary>
        public List<int> entryIDs { get; set; }
        /// <summary>
        /// Selected entry pages to remove from starred
        /// </summary>
        public List<int> entryPages { get; set; }
    }

    public class RemoveEntriesFromStarredResponse
    {
        /// <summary>
        /// The amount of entries being successfully removed
        /// </summary>
        public int NumOfEntries { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/RemoveEntriesFromStarred")]
    [RwsHandlerId(1966085)]
    public class RemoveEntriesFromStarredWS : JsonWebService<RemoveEntriesFromStarredRequest, RemoveEntriesFromStarredResponse>
    {
    }
}
