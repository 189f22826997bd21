/*
 * Renames an entry. The reply holds only the final name, which can differ from the requested one
 * under autoRename. The entry manager then gets one row that pairs the request's entryID with that
 * returned name.
 */
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;

namespace Obnevio.Mobile.Core.Network
{
    #region Request
    public class RenameEntryRequest
    {
        public int entryID { get; set; }

        public string newName { get; set; }

        public bool autoRename { get; set; }

        public int lsort { get; set; }
    }
    #endregion

    #region Response
    public class RenameEntryResponse
    {
        public string EntryName { get; set; }
    }
    #endregion

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/RenameEntry")]
    public class RenameEntryWS : JsonWebService<RenameEntryRequest, RenameEntryResponse>
    {
        protected override void ParseResponseJsonData(string jsonString)
        {
            base.ParseResponseJsonData(jsonString);

            // The ID comes from RequestData, since the reply carries no ID.
            Mvx.IoCProvider.Resolve<IEntryManager>().UpdateEntriesUsingDictionary(new List<Dictionary<string, object>>()
            {
                new Dictionary<string, object>(){
                    { "ID", RequestData.entryID},
                    { "Name", ResponseData.EntryName},
                }
            }, null);
        }
    }
}
