/*
 * Extends entry listing parsing so that once the rows reach the entry manager, their ids are
 * gathered in row order and passed to UpdatePage, which page services override.
 */
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Mobile.Core.Network
{
    public class GetEntryListingPageWS<TRequest, TResponse> : GetEntryListingWS<TRequest, TResponse>
        where TRequest : GetListingPageRequest
        where TResponse : GetListingPageResponse
    {
        protected override void ParseResponseJsonData(string jsonString)
        {
            base.ParseResponseJsonData(jsonString);

            var entryIds = ResponseData.Rows.Select((row) => {
                                // The id is read from "ID" as a boxed long, or else from "Id" by
                                // parsing its text, e.g. "Id" = "42" gives 42.
                                return row.ContainsKey("ID") ? (int) (long)row["ID"] : int.Parse((row["Id"]).ToString());
            }).ToList();
            UpdatePage(entryIds);
        }

        protected virtual void UpdatePage(List<int> entryIds)
        {
        }
    }

    public class GetEntryListingPageWS : GetEntryListingPageWS<GetListingPageRequest, GetListingPageResponse>
    {
    }

}
