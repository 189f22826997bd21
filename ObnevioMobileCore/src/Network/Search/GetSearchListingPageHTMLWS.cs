/*
 * Reuses the search listing page service wholesale, posting to the HTML endpoint.
 */
namespace Obnevio.Mobile.Core.Network.Search
{
    [RelativePath("WebAccessMobile/WebAccessMobileService/Listing.ashx/GetSearchListingPageHTML")]
    public class GetSearchListingPageHTMLWS : GetSearchListingPageWS
    {
    }
}
