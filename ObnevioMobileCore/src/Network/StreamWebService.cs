/*
 * Two web service types that send a POST whose body is written straight into the request stream.
 * The content type falls back to application/octet-stream when ContentType is null.
 */
using System;
using System.IO;
using System.Linq;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Network
{
	public class StreamWebService : BaseWebService
	{
		public string ContentType { get; set; }
		public byte[] RequestBody;

		protected override RestRequest CreateRequestObject (Uri url)
		{
			return new StreamRestRequest (url, stream => stream.Write (RequestBody, 0, RequestBody.Count ()), "POST") { ContentType = ContentType ?? "application/octet-stream" };
		}
	}

	public class StreamWebService<TResponse> : BaseWebService<TResponse>
	{
		public string ContentType { get; set; }
		public byte[] RequestBody; 
		public Action<Stream> StreamHandler;

		protected override RestRequest CreateRequestObject (Uri url)
		{
			// StreamHandler takes precedence over RequestBody when both are set. With neither set,
			// the callback writes nothing to the stream.
			return new StreamRestRequest (url, 
				stream => {
					if (StreamHandler != null) {
						StreamHandler(stream);
					}	else if (RequestBody != null) {
						stream.Write (RequestBody, 0, RequestBody.Count ());
					}
				}, 
				"POST") { ContentType = ContentType ?? "application/octet-stream"} ;
		}
	}
}
