/*
 * After the base parse fills ResponseData, this lets subclasses edit rows through PreProcessRows
 * and then hands every row to the resolved IEntryManager, so edits made in the hook reach the
 * manager.
 */
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;

namespace Obnevio.Mobile.Core.Network
{
    public class GetEntryListingWS<TRequest, TResponse> : GetListingPageWS<TRequest, TResponse>
        where TRequest : class
        where TResponse : GetListingPageResponse
    {
        protected override void ParseResponseJsonData(string jsonString)
        {
            base.ParseResponseJsonData(jsonString);
            PreProcessRows();
            Mvx.IoCProvider.Resolve<IEntryManager>().UpdateEntriesUsingDictionary(ResponseData.Rows);
        }

        protected virtual void PreProcessRows()
        {
        }
    }
}
