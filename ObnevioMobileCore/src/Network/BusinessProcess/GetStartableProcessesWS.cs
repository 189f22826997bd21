/*
 * Asks which business processes can start for the given entries, pages, folder value and listing,
 * optionally including retired favorites, and returns BusinessProcess models.
 */
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.BusinessProcess
{
	public class GetStartableProcessesRequest
	{
		public List<int> entryIDs { get; set; }
		public List<int> entryPages { get; set; }
		public int isFolder { get; set; }
		public string listingID { get; set; }
		public bool includeRetiredFavorites { get; set; }
	}
	[RelativePath("WebAccessMobile/WebAccessMobileService/BusinessProcess.ashx/GetStartableProcesses")]
    public class GetStartableProcessesWS : JsonWebService<GetStartableProcessesRequest, List<Model.BusinessLayer.BusinessProcess.BusinessProcess>>
	{
	}
}
