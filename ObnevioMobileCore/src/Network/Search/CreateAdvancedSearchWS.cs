/*
 * Posts an advanced search given as a raw query string in searchQuery and, like every
 * create-search service, expects a string back.
 */
using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.Network.Search
{
    public class CreateAdvancedSearchRequest : CreateSearchRequest
    {
        public string searchQuery { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/CreateSearch.ashx/CreateAdvancedSearch")]
    public class CreateAdvancedSearchWS : CreateSearchWS<CreateAdvancedSearchRequest>
    {
    }
}
