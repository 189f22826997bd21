/*
 * Asks the server to discard the listing held for a search id, answered with a bool.
 */
using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.Network.Search
{
    public class DestroySearchListingRequest
    {
        public string searchId { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/CreateSearch.ashx/DestroySearchListing")]
    [RwsHandlerId(1900549)]
    public class DestroySearchListingWS : JsonWebService<DestroySearchListingRequest, bool>
    {
    }
}
