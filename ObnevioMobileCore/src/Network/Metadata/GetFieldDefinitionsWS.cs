/*
 * Fetches definitions for the field ids listed in the request. Each response item carries the same
 * access flags and type details as GetAllFieldsListResponseItem, but flat rather than nested, and
 * without ListValuesCapped. The service class has an empty body.
 */
namespace Obnevio.Mobile.Core.Network.Metadata
{
    using System.Collections.Generic;

    public class GetFieldDefinitionsRequest
    {
        /// <summary>
        /// An empty or null list is passed on as it is, with no check in this class.
        /// </summary>
        public List<int> fieldIDs { get; set; }
    }

    public class GetFieldDefinitionsResponseItem
    {
        public bool CanReadField { get; set; }

        public bool CanWriteField { get; set; }

        public bool CanWriteOnceField { get; set; }

        public int ID { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Type { get; set; }

        public bool MultiValued { get; set; }

        public string DefaultValue { get; set; }

        public List<string> ListValues { get; set; }

        public int Width { get; set; }

        public bool Required { get; set; }

        public string Constraint { get; set; }

        public string ConstraintErrorMsg { get; set; }
    }

    [RwsHandlerId(2424858)]
    [RelativePath("WebAccessMobile/WebAccessMobileService/Metadata.ashx/GetFieldDefinitions")]
    public class GetFieldDefinitionsWS : JsonWebService<GetFieldDefinitionsRequest, List<GetFieldDefinitionsResponseItem>>
    {
    }
}
