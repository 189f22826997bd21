namespace Obnevio.Mobile.Core.Network.Session
{
	/// <summary>
	/// Get the version information of the WebAccessMobile web services. Also get the  
	/// information from the session's repository. Use the json protocol to make this call.
	/// </summary>
	[BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Connection.ashx/GetServerInfo")]
	public class GetServerInfoWS : JsonWebService<EmptyRequest, GetServerInfoResponse> 
    {
        /// <summary>
        /// Only this call opts into following an HTTP redirect.
        /// </summary>
        protected override bool ShouldTryHttpRedirect { get { return true; } }
    }

	public class GetServerInfoResponse
	{
		public string WSVersion { get; set; }
		public string SegmentAccessKey { get; set; }
	}
}
