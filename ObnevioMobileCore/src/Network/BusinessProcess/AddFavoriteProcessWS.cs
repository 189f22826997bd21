/*
 * Sends a process id to the AddFavoriteProcess endpoint for a boolean reply;
 * RemoveFavoriteProcessWS reuses this request type.
 */
namespace Obnevio.Mobile.Core.Network.BusinessProcess
{
	public class FavoriteProcessRequest
	{
		public int processId { get; set; }
	}
	[RelativePath("WebAccessMobile/WebAccessMobileService/BusinessProcess.ashx/AddFavoriteProcess")]
	public class AddFavoriteProcessWS : JsonWebService<FavoriteProcessRequest, bool>
	{ }
}
