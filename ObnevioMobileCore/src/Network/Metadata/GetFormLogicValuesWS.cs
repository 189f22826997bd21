/*
 * Sends an entry id, a template id and a set of field changes identified by field name, and gets
 * back a map from integer keys to lists of strings.
 */
namespace Obnevio.Mobile.Core.Network.Metadata
{
    using System.Collections.Generic;

    public class GetFormLogicValuesRequest
    {
        public int entryId { get; set; }

        public int templateId { get; set; }

        public List<FieldChange> fieldChanges { get; set; }

        public class FieldChange
        {
            public string name { get; set; }

            public List<string> value { get; set; }
        }
    }

    /// <summary>
    /// Adds no members; deriving from the dictionary lets callers index the result directly by its
    /// int key.
    /// </summary>
    public class GetFormLogicValuesResponse : Dictionary<int, List<string>>
    {
    }

    [RwsHandlerId(2424872)]
    [RelativePath("WebAccessMobile/WebAccessMobileService/Metadata.ashx/GetFormLogicValues")]
    public class GetFormLogicValuesWS : JsonWebService<GetFormLogicValuesRequest, GetFormLogicValuesResponse>
    {
    }
}
