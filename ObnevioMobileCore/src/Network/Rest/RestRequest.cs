using System;
using MvvmCross.Plugin.Network.Rest;

namespace Obnevio.Mobile.Core.Network.Rest
{
	/// <summary>
	/// Carries app-specific request options; the verb defaults to GET and Accept defaults to JSON.
	/// </summary>
	public class RestRequest : MvxRestRequest
	{
		/// <summary>
		/// DEFAULT = true
		/// Whether the client should allow auto-redirect.
		/// Should query the Location header for the redirect url and get file instead of following the redirect in lfstorage.
		/// </summary>
		public bool AllowClientToRedirect {
			get;
			set;
		} = true;

		public RequestType RequestType {
			get;
			set;
		} = RequestType.Genernal;

		public RestRequest (string url, string verb = "GET", string accept = "application/json", string tag = null) : base (url, verb, accept, tag)
		{
		}

		public RestRequest (Uri uri, string verb = "GET", string accept = "application/json", string tag = null) : base (uri, verb, accept, tag)
		{
		}

		/// <summary>
		/// Should the request to follow redirect if the response is redirect.
		/// </summary>
		/// <value><c>true</c> if should follow direct; otherwise, <c>false</c>.</value>
		public bool ShouldIgnoreRedirectError { get; set; }

		/// <summary>
		/// This is used to compare the redirect uri from the server response with the 
		/// sending request's URI. If equal, do not follow redirect.
		/// </summary>
		/// <value>The base URI.</value>
		public Uri BaseUri { get; set; }

		/// <summary>
		/// The base request has no body object; subclasses may supply one.
		/// </summary>
		public virtual object GetRequestBody ()
		{
			return null;
		}

		public string UploadFilePath { get; set; }
	}
}
