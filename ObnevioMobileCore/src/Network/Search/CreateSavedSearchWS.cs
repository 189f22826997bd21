/*
 * Starts a search from a stored definition and expects a string back, like the other create-search
 * services. The definition is identified by its name and GUID string, together with a type, a
 * group sid and a global flag.
 */
using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.Network.Search
{
    public class CreateSavedSearchRequest : CreateSearchRequest
    {
        public string searchName { get; set; }
        public string searchGuidString { get; set; }
        public int type { get; set; }
        public string groupSid { get; set; }
        public bool isGlobal { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/CreateSearch.ashx/CreateSavedSearch")]
    [RwsHandlerId(1900562)]
    public class CreateSavedSearchWS : CreateSearchWS<CreateSavedSearchRequest>
    {
    }
}
