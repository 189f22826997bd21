/*
 * Reuses the preconfigured-search request and response but declares its own endpoint path.
 */
using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.Network.Search
{
    [RelativePath("WebAccessMobile/WebAccessMobileService/CreateSearch.ashx/GetLocationSearch")]
    public class GetLocationSearchWS : GetPreconfiguredSearchWS
    {
    }
}
