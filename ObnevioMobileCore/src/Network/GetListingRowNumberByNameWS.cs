/*
 * Asks for the row number of a named entry within a listing, passing a rowHint and lsort.
 */
using static Obnevio.Mobile.Core.Network.BaseWebService;

namespace Obnevio.Mobile.Core.Network
{
    public class GetListingRowNumberByNameWSRequest
    {
        public string listingId
        {
            get;
            set;
        }

        public string entryName
        {
            get;
            set;
        }

        public int rowHint
        {
            get;
            set;
        }
        public int lsort 
        { 
            get; 
            set; 
        }
    }

    /// <summary>
    /// The response type is int, so the whole reply is read as a single number.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Listing.ashx/GetListingRowNumberByName")]
    [RwsHandlerId(1572877)]
    public class GetListingRowNumberByNameWS : JsonWebService<GetListingRowNumberByNameWSRequest, int> { }
}
