/*
 * Fetches a server-defined search layout for a repository and a searchType. The layout holds an
 * optional template with prefilled fields, a field list, and display flags for a map, its radius
 * and the search menu. The location and people services derive from this one.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.Network.Search
{
    public class GetPreconfiguredSearchRequest : BaseRepositoryRequest
    {
        public string searchType { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/CreateSearch.ashx/GetPreConfiguredSearch")]
    public class GetPreconfiguredSearchWS : JsonWebService<GetPreconfiguredSearchRequest, PreconfiguredSearch>
    {
    }

    public class PreconfiguredSearch
    {
        public PreconfiguredSearchTemplate Template { get; set; }
        public bool ShowMap { get; set; }
        /// <summary>
        /// Nullable, so a missing or null radius stays null instead of becoming zero.
        /// </summary>
        public int? Radius { get; set; }
        public List<PreconfiguredSearchField> FieldList { get; set; }
        public bool ShowSearchMenu { get; set; }
    }

    public class PreconfiguredSearchTemplate
    {
        public string TemplateName { get; set; }
        public List<PreconfiguredSearchField> Fields { get; set; }
    }

    public class PreconfiguredSearchField
    {
        public string FieldName { get; set; }
        public string FieldValue { get; set; }
    }
}
