/*
 * Adds entries to the recent list via Entry.ashx/AddEntriesToRecent, with an RWS handler ID, and
 * reads back a count.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Rest;
using MvvmCross;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Entry.Recent
{
    public class AddEntriesToRecentRequest
    {
        public List<int> entryIDs { get; set; }
        /// <summary>
        /// The initializer resolves IUserSettingsManager each time a request is constructed.
        /// IUserSettingsManager must therefore be registered before any request is created, and the
        /// repository name is captured at that moment.
        /// </summary>
        public string repository { get; set; } = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName;
        public List<int> entryPages { get; set; }
        public int isFolder { get; set; }
        public string listingID { get; set; }
        public int lsort { get; set; }
    }

    public class AddEntriesToRecentResponse
    {
        public int NumOfEntries { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/AddEntriesToRecent")]
    [RwsHandlerId((int)RwsHandlerIdEnum.AddEntriesToRecentRequest)]
    public class AddEntriesToRecentWS : JsonWebService<AddEntriesToRecentRequest, AddEntriesToRecentResponse>
    {
    }
}
