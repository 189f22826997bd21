/*
 * Sends a FavoriteProcessRequest to the RemoveFavoriteProcess endpoint and reads a boolean reply.
 */
namespace Obnevio.Mobile.Core.Network.BusinessProcess
{
	[RelativePath("WebAccessMobile/WebAccessMobileService/BusinessProcess.ashx/RemoveFavoriteProcess")]
	public class RemoveFavoriteProcessWS : JsonWebService<FavoriteProcessRequest, bool>
	{ }
}
