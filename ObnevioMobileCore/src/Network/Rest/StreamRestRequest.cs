/*
 * Defaults to POST, and the body is whatever the caller's stream action writes. With no action
 * set, NeedsRequestStream is false and BaseRestClient sends the request without a body.
 */
using System;
using System.IO;

namespace Obnevio.Mobile.Core.Network.Rest
{
	public class StreamRestRequest : RestRequest
	{
		public StreamRestRequest (
			string url,
			Action<Stream> streamAction = null,
			string verb = "POST",
			string accept = "application/json",
			string tag = null) : base (url, verb, accept, tag)
		{
			BodyHandler = streamAction;
		}

		public StreamRestRequest (
			Uri uri,
			Action<Stream> streamAction = null,
			string verb = "POST",
			string accept = "application/json",
			string tag = null) : base (uri, verb, accept, tag)
		{
			BodyHandler = streamAction;
		}

		public override bool NeedsRequestStream {
			get {
				return (BodyHandler != null);
			}
		}

		public Action<Stream> BodyHandler {
			get;
			set;
		}

		public override void ProcessRequestStream (Stream stream)
		{
			// BaseRestClient reaches this only after checking NeedsRequestStream, so a null
			// handler is not invoked from there.
			BodyHandler (stream);
		}
	}
}
