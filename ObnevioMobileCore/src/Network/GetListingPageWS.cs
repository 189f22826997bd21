/*
 * Defines the paging request fields and the response shape that the listing services share, plus
 * an abstract base that ties both to JsonWebService.
 */
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network
{
    public class GetListingPageRequest
    {
        public int pageIndex
        {
            get;
            set;
        }

        public int lsort
        {
            get;
            set;
        }

        public int pageSize
        {
            get;
            set;
        }
    }

    public class GetListingPageResponse
    {
        List<Dictionary<string, object>> _rows;
        public int Total { get; set; }
        public List<Dictionary<string, object>> Rows
        {
            // Falls back to result whenever no Rows value is set, e.g. JSON carrying only result
            // yields Rows equal to result; setting Rows to null brings the fallback back.
            get =>_rows ?? result;
            set => _rows = value;
        }
        public List<Dictionary<string, object>> result { get; set; }
    }
    
    public abstract class GetListingPageWS<TRequest, TResponse> : JsonWebService<TRequest, TResponse>
        where TRequest : class
        where TResponse : GetListingPageResponse
    {

    }
}
