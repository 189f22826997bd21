/*
 * Defines the quick-search request and the service that posts it and expects a string back. The
 * request is a set of flags choosing what to match searchString against, plus optional folder and
 * template limits.
 */
using Newtonsoft.Json;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;

namespace Obnevio.Mobile.Core.Network.Search
{
    public class CreateQuickSearchRequest : CreateSearchRequest
    {
        public bool searchText { get; set; }
        public bool searchNames { get; set; }
        public bool searchFields { get; set; }
        public bool searchAnnotations { get; set; }
        public bool searchCurrentFolder { get; set; }
        public string currentFolderString { get; set; }
        public string searchString { get; set; }
        public string templateSearchName { get; set; }
        /// <summary>
        /// Defaults to true, unlike the JSON advanced search request, so quick searches ask for
        /// streamed results unless the caller clears it.
        /// </summary>
        public bool supportStreamedSearch { get; set; } = true;
        public bool notemplateassigned { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/CreateSearch.ashx/CreateQuickSearch")]
    public class CreateQuickSearchWS : CreateSearchWS<CreateQuickSearchRequest>
    {
    }
}
