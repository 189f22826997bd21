/*
 * Holds the field definitions returned by GetAllFieldsList, with access flags and identity at the
 * top and type details nested in ResponseFieldInfo. The service class has an empty body, so its
 * behavior comes from its base type and its two attributes, and it sends EmptyRequest.
 */
namespace Obnevio.Mobile.Core.Network.Metadata
{
    using System.Collections.Generic;

    public class GetAllFieldsListResponseItem
    {
        public bool CanReadField { get; set; }

        public bool CanWriteField { get; set; }

        public bool CanWriteOnceField { get; set; }

        public int ID { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Type { get; set; }

        /// <summary>
        /// Type details sit in this nested object, unlike GetFieldDefinitionsResponseItem, where
        /// the same members lie flat.
        /// </summary>
        public ResponseFieldInfo FieldInfo { get; set; }

        public class ResponseFieldInfo
        {
            public bool MultiValued { get; set; }

            public string DefaultValue { get; set; }

            /// <summary>
            /// Sent beside ListValues; GetFieldDefinitionsResponseItem has no counterpart for it.
            /// </summary>
            public bool ListValuesCapped { get; set; }

            public List<string> ListValues { get; set; }

            public int Width { get; set; }

            public bool Required { get; set; }

            public string Constraint { get; set; }

            public string ConstraintErrorMsg { get; set; }
        }
    }

    [RwsHandlerId(2424844)]
    [RelativePath("WebAccessMobile/WebAccessMobileService/Metadata.ashx/GetAllFieldsList")]
    public class GetAllFieldsListWS : JsonWebService<EmptyRequest, List<GetAllFieldsListResponseItem>>
    {
    }
}
