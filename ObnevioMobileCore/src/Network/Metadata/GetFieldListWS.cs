/*
 * Sends one integer id and gets back a plain array of strings; the service class body is empty.
 */
namespace Obnevio.Mobile.Core.Network.Metadata
{
    public class GetFieldListRequest
    {
        public int id { get; set; }
    }

    [RwsHandlerId(2424869)]
    [RelativePath("WebAccessMobile/WebAccessMobileService/Metadata.ashx/GetFieldList")]
    public class GetFieldListWS : JsonWebService<GetFieldListRequest, string[]>
    {
    }
}
