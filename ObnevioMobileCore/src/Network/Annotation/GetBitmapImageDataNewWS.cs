/*
 * Sends a GetBitmapImageRequest as JSON to the bitmap handler's WriteBitmapData endpoint.
 */
namespace Obnevio.Mobile.Core.Network.Annotation
{
	[RelativePath("WebAccessMobile/WebAccessMobileService/BitmapImageHandler.ashx/WriteBitmapData")]
	public class GetBitmapImageDataNewWS : JsonWebService<GetBitmapImageRequest>
	{
	};
}
