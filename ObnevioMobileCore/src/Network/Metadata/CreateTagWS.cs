/*
 * Two metadata calls: creating a tag, answered with the stored tag as a tag-list item, and
 * deleting tags by their ID strings, answered with a string.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;

namespace Obnevio.Mobile.Core.Network.Metadata
{
    public class CreateTagRequest
    {
        /// <summary>
        /// The tag travels wrapped under a webTag key.
        /// </summary>
        public WebTag webTag { get; set; }
    }

    /// <summary>
    /// Public fields rather than properties carry the tag settings.
    /// </summary>
    public class WebTag
    {
        public int ID;
        public bool IsSecure;
        public string Name;
        public string Description;
        public bool CanChange;
        public string WatermarkText;
    }

    /// <summary>
    /// The ids member holds the tags to delete and serializes under that name.
    /// </summary>
    public class DeleteTagsRequest
    {
        public string[] ids { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Metadata.ashx/CreateTag")]
    [RwsHandlerId(2621456)]
    public class CreateTagWS : JsonWebService<CreateTagRequest, GetGetAllTagsListWSResponseItem>
    {
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Metadata.ashx/DeleteTags")]
    public class DeleteTagsWS : JsonWebService<DeleteTagsRequest, string>
    {
    }
}
