/*
 * Sends a token to the annotation handler's DeleteAttachmentFileByToken endpoint as JSON and reads
 * a boolean result.
 */
namespace Obnevio.Mobile.Core.Network.Annotation
{
	public class DeleteAttachmentFileByTokenRequest
	{
		public string token { get; set; }
	}
    [RelativePath("WebAccessMobile/WebAccessMobileService/Annotation.ashx/DeleteAttachmentFileByToken")]
    [RwsHandlerIdAttribute(1048602)]
    public class DeleteAttachmentFileByTokenWS : JsonWebService<DeleteAttachmentFileByTokenRequest, bool>
	{
	}
}
