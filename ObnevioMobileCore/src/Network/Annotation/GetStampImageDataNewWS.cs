/*
 * Sends a GetStampImageRequest as JSON to the stamp handler's WriteStampData endpoint and expects
 * a text reply.
 */
namespace Obnevio.Mobile.Core.Network.Annotation
{
	[RelativePath("WebAccessMobile/WebAccessMobileService/StampImageHandler.ashx/WriteStampData")]
	[RwsHandlerIdAttribute(1048606)]
	public class GetStampImageDataNewWS : JsonWebService<GetStampImageRequest>
	{
		public override bool ExpectTextResponse
		{
			get { return true; }
		}
	};
}
