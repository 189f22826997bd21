/*
 * Request and response shapes for fetching one entry's metadata. The request names the entry and a
 * version, along with flags and a verbose switch. The response gathers fields, properties, tags,
 * links, a version count, checkout details and signatures in one object. Links, CheckoutDetails
 * and DigitalSignatures reuse the types from DataContracts.cs. Field data nests two levels deep,
 * so template fields and supplemental fields share one item type.
 */
namespace Obnevio.Mobile.Core.Network.Metadata
{
    using System.Collections.Generic;
    using Mobile.Core.Model.BusinessLayer.Metadata;

    public class GetEntryMetadataRequest
    {
        public int entryID { get; set; }

        public int flags { get; set; }

        public bool verbose { get; set; }

        public int version { get; set; }
    }

    public class GetEntryMetadataResponse
    {
        public bool CanEdit { get; set; }

        public EntryFieldData Fields { get; set; }

        public PropertyInfo Properties { get; set; }

        public List<TagInfo> Tags { get; set; }

        public List<EntryLinkInfo> Links { get; set; }

        /// <summary>
        /// Nullable, so a response without a version count stays distinct from a count of zero.
        /// </summary>
        public int? Versions { get; set; }

        public CheckOutDetailInfo CheckoutDetails { get; set; }

        public SignatureSummaryInfo DigitalSignatures { get; set; }

        public class EntryFieldData
        {
            public int TemplateID { get; set; }

            public string TemplateName { get; set; }

            /// <summary>
            /// Nullable like Versions, so a missing color stays distinct from a color of 0.
            /// </summary>
            public int? TemplateColor { get; set; }

            /// <summary>
            /// Maps an int key to a list of ints; nothing in this class reads or checks the pairs.
            /// </summary>
            public Dictionary<int, List<int>> Rules { get; set; }

            public bool EntryRightsWriteFields { get; set; }

            public bool EntryRightsWriteFieldsOnce { get; set; }

            public bool AllowTemplateChange { get; set; }

            public List<FieldDataItem> TemplateFields { get; set; }

            public List<FieldDataItem> SupplementalFields { get; set; }

            public class FieldDataItem
            {
                public bool CanReadField { get; set; }

                public bool CanWriteField { get; set; }

                public bool CanWriteOnceField { get; set; }

                public int FieldID { get; set; }

                public string FieldName { get; set; }

                public string FieldDisplayName { get; set; }

                public string FieldType { get; set; }

                public bool MultiValued { get; set; }

                public List<string> ListValues { get; set; }

                public int Width { get; set; }

                public bool Required { get; set; }

                /// <summary>
                /// Nullable and separate from Required, so a response can leave this value unset
                /// while Required still holds true or false.
                /// </summary>
                public bool? RequiredByTemplate { get; set; }

                public string Constraint { get; set; }

                public string ConstraintErrorMsg { get; set; }

                /// <summary>
                /// Values are a list of strings whatever FieldType says, so MultiValued fields fit
                /// the same shape. RowNumbers is a second list sent beside it.
                /// </summary>
                public List<string> Value { get; set; }

                public List<int> RowNumbers { get; set; }

                public int GroupId { get; set; }
            }
        }
    }

    [RwsHandlerId(2424873)]
    [RelativePath("WebAccessMobile/WebAccessMobileService/Metadata.ashx/GetEntryMetadata")]
    public class GetEntryMetadataWS : JsonWebService<GetEntryMetadataRequest, GetEntryMetadataResponse>
    {
    }
}
