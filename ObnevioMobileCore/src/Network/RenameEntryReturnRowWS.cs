/*
 * Renames an entry and gets back its new row. The returned rows are pushed into the entry manager,
 * and the call can go to an RWS handler.
 */
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;

namespace Obnevio.Mobile.Core.Network
{
    #region Response
    public class RenameEntryReturnRowResponse
    {
        public string Name { get; set; }

        public int RowNum { get; set; }

        public int Total { get; set; }

        public List<Dictionary<string, object>> Rows {get; set; }
    }
    #endregion

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/RenameEntryReturnRow")]
    [RwsHandlerId(2162700)]
    public class RenameEntryReturnRowWS : JsonWebService<RenameEntryRequest, RenameEntryReturnRowResponse>
    {
        public int OldRowNumber { get; set; }

        protected override void ParseResponseJsonData(string jsonString)
        {
            base.ParseResponseJsonData(jsonString);

            // Rows must be non-null; the whole list updates the entry manager in one call.
            Mvx.IoCProvider.Resolve<IEntryManager>().UpdateEntriesUsingDictionary(ResponseData.Rows, null);
        }
    }
}
