/*
 * Creation response that adds a RowNum field; the generic service requires every response to carry
 * it.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;

namespace Obnevio.Mobile.Core.Network
{
    public class CreateNewEntryGetPostionResponse : CreateNewEntryResponse
    {
        public int RowNum;
    }

    public class CreateNewEntryGetPositionWS<TRequest, TResponse> : CreateNewEntryWS<TRequest, TResponse>
        where TRequest : CreateNewEntryRequest
        where TResponse : CreateNewEntryGetPostionResponse
    {
    }
}
