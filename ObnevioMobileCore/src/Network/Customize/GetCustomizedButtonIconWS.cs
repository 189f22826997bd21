/*
 * Downloads a landing-page button icon from GetButtonIcon, accepting any content type, with the
 * icon chosen by an optional id query parameter.
 */
using Obnevio.Mobile.Core.Network.Rest;
using System;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Customize
{
	[RelativePath("WebAccessMobile/WebAccessMobileService/AppLandingPageHandler.ashx/GetButtonIcon")]
	public class GetCustomizedButtonIconWS : BaseWebService
	{
		public string Id { get; set; }
		public override Dictionary<string, object> GetQueryParameters()
		{
			var qs = new Dictionary<string, object>();

			// A null, empty or whitespace Id sends no id parameter, and no base parameters are
			// merged.
			if (!string.IsNullOrWhiteSpace(Id))
			{
				qs.Add("id", Id);
			}

			return qs;
		}
		protected override RestRequest CreateRequestObject(Uri url)
		{
			var request = base.CreateRequestObject(url);
			request.Accept = "*/*";
			request.RequestType = RequestType.DownloadResponseBody;
			return request;
		}
	}
}
