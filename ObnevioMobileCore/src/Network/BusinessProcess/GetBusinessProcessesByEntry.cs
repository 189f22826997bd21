using Obnevio.Mobile.Core.Model.BusinessLayer.BusinessProcess;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.BusinessProcess
{
	/// <summary>
	/// Names the repository entry whose processes are listed.
	/// </summary>
	public class GetBusinessProcessesByEntryRequest
	{
		public int entryId { get; set; }
	}
    /// <summary>
    /// Retrieves a list of the business processes to which a specific entry has been assigned.
    /// </summary>
	[RelativePath("WebAccessMobile/WebAccessMobileService/BusinessProcess.ashx/GetBusinessProcessesByEntry")]
    public class GetBusinessProcessesByEntryWS : JsonWebService<GetBusinessProcessesByEntryRequest, List<BpEntity>>
	{
	}
}
