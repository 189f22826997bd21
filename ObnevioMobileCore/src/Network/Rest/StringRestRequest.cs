/*
 * Sends a string as the body of a POST request by default. When the body is null or empty,
 * NeedsRequestStream is false, so BaseRestClient never opens the request stream and no body is
 * written.
 */
using System;
using System.IO;

namespace Obnevio.Mobile.Core.Network.Rest
{
	public class StringRestRequest : TextBasedRestRequest
	{
		public StringRestRequest (
			string url,
			string body = null,
			string verb = "POST",
			string accept = "application/json",
			string tag = null) : base (url, verb, accept, tag)
		{
			Body = body;
		}

		public StringRestRequest (
			Uri uri,
			string body = null,
			string verb = "POST",
			string accept = "application/json",
			string tag = null) : base (uri, verb, accept, tag)
		{
			Body = body;
		}

		public override bool NeedsRequestStream {
			get {
				return !string.IsNullOrEmpty (Body);
			}
		}

		/// <summary>
		/// The text body of the request
		/// </summary>
		public string Body {
			get;
			set;
		}

		public override void ProcessRequestStream (Stream stream)
		{
			// The string is encoded as UTF-8 by the shared helper in TextBasedRestRequest.
			WriteTextToStream (stream, Body);
		}
	}
}
