/*
 * Posts a document id to the PrepareAppendingImages path and reads back a boolean; the id field is
 * lowercase docId.
 */
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Network.Upload
{
    public class PrepareAppendingImagesRequest
    {
        public int docId { get; set; }
    }
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/PrepareAppendingImages")]
    public class PrepareAppendingImagesWS : JsonWebService<PrepareAppendingImagesRequest, bool>
    {

    }
}
