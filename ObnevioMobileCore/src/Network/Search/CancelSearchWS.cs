/*
 * Describes the call that cancels a running search: the request carries the search's id, and the
 * service, typed through JsonWebService, expects a bool back.
 */
using Newtonsoft.Json;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Search;

namespace Obnevio.Mobile.Core.Network.Search
{
    public class CancelSearchRequest
    {
        public string searchId { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/CreateSearch.ashx/CancelSearch")]
    public class CancelSearchWS : JsonWebService<CancelSearchRequest, bool>
    {
    }
}
