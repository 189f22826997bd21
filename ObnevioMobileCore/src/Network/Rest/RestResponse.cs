using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using MvvmCross.Plugin.Network.Rest;

namespace Obnevio.Mobile.Core.Network.Rest
{
	public class RestResponse : MvxStreamRestResponse
	{
		public string ContentType {
			get;
			set;
		}

		public string SuggestedFilename {
			get;
			set;
		}

		public long ContentLength {
			get;
			set;
		}

		public Uri RedirectedUri {
			get;
			set;
		}

		public string DownloadTempFilePath {
			get;
			set;
		}

		/// <summary>
		/// Response headers which should not be lost when the stream body has been disposed.
		/// </summary>
		/// <value>The response headers.</value>
		public IRestResponseHeaders ResponseHeaders { get; set; }
	}


	/// <summary>
	/// Response headers whicn should not be lost when the stream body has been disposed.
	/// </summary>
	public class RestResponseHeaders : IRestResponseHeaders
	{
		HttpResponseHeaders _headers;

		/// <summary>
		/// Keeps the header object so Location and ETag remain readable after the body stream is
		/// disposed.
		/// </summary>
		public RestResponseHeaders (HttpResponseHeaders headers)
		{
			_headers = headers;
		}

		public Uri Location {
			get { return _headers.Location; }
		}

		/// <summary>
		/// The quotes are stripped from the first ETag value, so "\"abc\"" becomes "abc".
		/// </summary>
		public String ETag {
			get {
				IEnumerable<string> values;
				if (!_headers.TryGetValues ("ETag", out values))
					return null;
				var value = values.FirstOrDefault ();
				return value == null ? null : value.Replace ("\"", "");
			}
		}
	}
}
