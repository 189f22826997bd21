namespace Obnevio.Mobile.Core.Network.BusinessProcess
{
	/// <summary>
	/// Names the process engine instance by its id.
	/// </summary>
	public class GetBpeHistoryRequest
	{
		public long bpeid { get; set; }
	}
    /// <summary>
    /// Retrieves an existing Business Process Engine's history.
    /// </summary>
	[RelativePath("WebAccessMobile/WebAccessMobileService/BusinessProcess.ashx/GetBpeHistory")]
    public class GetBpeHistoryWS : JsonWebService<GetBpeHistoryRequest, Obnevio.Mobile.Core.Model.BusinessLayer.BusinessProcess.BpeInfo>
	{
	}
}
