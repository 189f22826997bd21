/*
 * Requests the list of libraries with an empty request object; the reply is read as a list of raw
 * row dictionaries.
 */
using static Obnevio.Mobile.Core.Network.BaseWebService;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network
{
    public class GetLibraryListRequest
    {
    }

    public class GetLibraryListResponse
    {
        public List<Dictionary<string, object>> Rows { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Listing.ashx/GetLibraryList")]
    public class GetLibraryListWS : GetLibraryListWS<GetLibraryListRequest, GetLibraryListResponse>
    {
    }

    /// <summary>
    /// The generic form lets derived request and response types reuse this service; it adds no
    /// behavior over JsonWebService.
    /// </summary>
    public class GetLibraryListWS<TRequest, TResponse> : JsonWebService<TRequest, TResponse> 
        where TRequest : GetLibraryListRequest
        where TResponse : GetLibraryListResponse
    {

    }
}
