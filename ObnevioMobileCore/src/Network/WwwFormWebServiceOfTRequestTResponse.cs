/*
 * Builds a form-encoded POST. It starts from InputCollection, or an empty collection when none is
 * set, and appends each entry from the subclass's ParseRequestData as a string value.
 */
using System;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Network
{
	public abstract class WwwFormWebService<TRequest, TResponse> : BaseWebService<TResponse> {
		protected abstract Dictionary<string, object> ParseRequestData ();

		public TRequest RequestData { get; set; }

		public HttpValueCollection InputCollection { get; set; }

		protected override RestRequest CreateRequestObject (Uri url)
		{
			var queryString = InputCollection ?? new HttpValueCollection ();

			var parsedRequest = ParseRequestData ();
			if (parsedRequest != null) {
				foreach (var kvp in parsedRequest) {
					// Each value is converted with ToString, so a null value throws
					// NullReferenceException.
					queryString.Add (new HttpValue (kvp.Key, kvp.Value.ToString ()));
				}
			}

			return new WwwFormRestRequest (url, "POST", "application/json") {
				Parameters = queryString
			};
		}
	}
}
