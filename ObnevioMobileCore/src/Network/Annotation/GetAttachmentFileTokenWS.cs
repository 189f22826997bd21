/*
 * Asks the annotation handler for an attachment token for one annotation on a document page; the
 * reply carries the token and two checksum flags.
 */
namespace Obnevio.Mobile.Core.Network.Annotation
{

    public class GetAttachmentFileTokenRequest : BaseRepositoryRequest
	{
		public int documentId { get; set; }

		public string strPageId { get; set; }

		public int annotationId { get; set; }
	}

	public class GetAttachmentFileTokenResponse
	{
		public bool ChecksumInvalid { get; set; }

		public string Token { get; set; }

		public bool IgnoreBadAttachChecksum { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Annotation.ashx/GetAttachmentFileToken")]
    [RwsHandlerIdAttribute(1048603)]
    public class GetAttachmentFileTokenWS : JsonWebService<GetAttachmentFileTokenRequest, GetAttachmentFileTokenResponse>
	{
	}
}
