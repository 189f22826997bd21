/*
 * Fetches the tag list with an EmptyRequest; each item gives a tag's id, name, description and an
 * IsSecurity flag, and the service class has no body of its own.
 */
namespace Obnevio.Mobile.Core.Network.Metadata
{
    using System.Collections.Generic;

    public class GetGetAllTagsListWSResponseItem
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsSecurity { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Metadata.ashx/GetAllTagsList")]
    [RwsHandlerId(2424846)]
    public class GetAllTagsListWS : JsonWebService<EmptyRequest, List<GetGetAllTagsListWSResponseItem>>
    {
    }
}
