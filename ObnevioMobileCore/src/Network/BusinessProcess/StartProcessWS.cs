/*
 * Sends entry ids, pages, folder value, listing id and a process id to the StartProcess endpoint
 * and reads back a string.
 */
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.BusinessProcess
{
	public class StartProcessRequest
	{
		public List<int> entryIDs { get; set; }
		public List<int> entryPages { get; set; }
		public int isFolder { get; set; }
		public string listingID { get; set; }
		public int processId { get; set; }
	}
	[RelativePath("WebAccessMobile/WebAccessMobileService/BusinessProcess.ashx/StartProcess")]
    public class StartProcessWS : JsonWebService<StartProcessRequest, string>
	{
	}
}
