/*
 * Fetches the IDs of every starred entry in the repository and passes the array to the entry
 * manager to sync local starred state.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;

namespace Obnevio.Mobile.Core.Network.Listing
{
    public class GetStarredEntryIdsRequest : BaseRepositoryRequest
    {
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Listing.ashx/GetStarredEntryIds")]
    [RwsHandlerId(1966086)]
    public class GetStarredEntryIdsWS : JsonWebService<GetStarredEntryIdsRequest, int[]>
    {
        protected override void ParseResponseJsonData(string jsonString)
        {
            base.ParseResponseJsonData(jsonString);
            // Skipped when the body parses to null, leaving local starred state as it was.
            if (ResponseData != null)
            {
                Mvx.IoCProvider.Resolve<IEntryManager>().SyncStarredEntries(ResponseData);
            }
        }
    }
}
