using System.Collections.Generic;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;

namespace Obnevio.Mobile.Core.Network.Metadata
{
    ///Since these classes are used for JSON serialization do not change member names.
    ///If member names are changed it is important to still preserve the original names
    ///by using the JSON serialization settings (example [DataMemberAttribute(Name = "getCheckedOutEntriesRequest")]
    [RelativePathAttribute("WebAccessMobile/WebAccessMobileService/Metadata.ashx/GetTemplateDefinitions")]
    [RwsHandlerId(2424870)]
    public class GetTemplateDefinitionsWS : JsonWebService<GetTemplateDefinitionsRequest, List<GetTemplateDefinitionsResponseItem>>
    {
    }

    /// <summary>
    /// One entry per template the server returns for the repository; the list is the whole response
    /// body, with no wrapper object.
    /// </summary>
    public class GetTemplateDefinitionsResponseItem
    {
        public int ID { get; set; }

        public bool CanReadTemplate { get; set; }

        public int? Color { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Keyed by an int with a list of ints per key; the shown code does not say what either
        /// side holds, so keep both as ints to match the server.
        /// </summary>
        public Dictionary<int, List<int>> Rules { get; set; }

        public List<int> FieldIDs { get; set; }

        /// <summary>
        /// A separate list from FieldIDs, so a field can appear in FieldIDs without being required
        /// here.
        /// </summary>
        public List<int> FieldIDsRequiredForThisTemplate { get; set; }

        public List<TemplateGroupEntry> Groups { get; set; }
    }

    /// <summary>
    /// Groups a subset of the template's field ids under one group id.
    /// </summary>
    public class TemplateGroupEntry 
    {
        public int GroupId { get; set; }

        public List<int> FieldIds { get; set; }
    }
}
