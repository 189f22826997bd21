using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.DataLayer;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Exceptions;
using MvvmCross.Plugin.Network.Rest;
using NetUri=System.Uri;

namespace Obnevio.Mobile.Core.Network.Rest
{
	public class BaseRestClient : IHttpService
	{
		/// <summary>
		/// One process-wide cookie store shared by every client instance, so cookies received by
		/// one request are sent by all later ones.
		/// </summary>
		static readonly CookieContainer CookieJar = new CookieContainer ();
		/// <summary>
		/// Tracks requests in flight so Cancel can find the HttpWebRequest. A RestRequest is the
		/// key, so one instance can be in flight only once; a second Add throws and reaches the
		/// error action.
		/// </summary>
		readonly Dictionary<RestRequest, HttpWebRequest> _requestMap = new Dictionary<RestRequest, HttpWebRequest> ();

		/// <summary>
		/// Routes any exception from the action to the error callback instead of letting it escape,
		/// which matters inside async callbacks.
		/// </summary>
		protected static void TryCatch (Action toTry, Action<Exception> errorAction)
		{
			try {
				toTry ();
			} catch (Exception exp) {
				errorAction (exp);
			}
		}

		/// <summary>
		/// Platform-specific properties are applied last, so an override sees every other setting
		/// already in place.
		/// </summary>
		protected virtual HttpWebRequest BuildHttpRequest (RestRequest restRequest)
		{
			var httpRequest = CreateHttpWebRequest (restRequest);

			SetMethod (restRequest, httpRequest);

			SetContentType (restRequest, httpRequest);

			SetUserAgent (restRequest, httpRequest);

			SetAccept (restRequest, httpRequest);

			SetCookieContainer (restRequest, httpRequest);

			SetCredentials (restRequest, httpRequest);

			SetCustomHeaders (restRequest, httpRequest);

			SetPlatformSpecificProperties (restRequest, httpRequest);

			return httpRequest;
		}

		/// <summary>
		/// Referer must go through the typed property, and it is removed from the RestRequest
		/// itself, so the header is gone from that request after it is built once.
		/// </summary>
		static void SetCustomHeaders (RestRequest restRequest, HttpWebRequest httpRequest)
		{
			//Have to use HttpWebRequest's property for referer. Adding it to headers will cause "System.InvalidOperationException" exception.
			if (restRequest.Headers.ContainsKey ("Referer")) {
				httpRequest.Referer = restRequest.Headers ["Referer"];

				//We need to remove "referer" from headers since the header setting implementation will throw exception as well.
				restRequest.Headers.Remove ("Referer");
			}

			//Copy user set request headers to http request.
			if (restRequest.Headers != null) {
				// Values go through the header indexer, so a key set twice keeps the last value.
				foreach (var header in restRequest.Headers) {
					//Have to use this syntax because the Request indexer is not exposed directly!
					httpRequest.Headers [header.Key] = header.Value;
				}
			}
		}

		protected virtual void SetCredentials (RestRequest restRequest, HttpWebRequest httpRequest)
		{
			if (restRequest.Credentials != null)
				httpRequest.Credentials = restRequest.Credentials;
		}

		protected virtual void SetCookieContainer (RestRequest restRequest, HttpWebRequest httpRequest)
		{
			try {
				if (restRequest.CookieContainer != null) {
					httpRequest.CookieContainer = restRequest.CookieContainer;
				}
			} catch (Exception e) {
				// sometimes the cookieCollection from the responses is causing invalid cookie exception. Coming from bad ASP.NET side. We catch it but still keep it in the log to see how often it 
				// is happening.
				if (Mvx.IoCProvider.CanResolve<INLogUtil> ()) {
					// The bad cookie is dropped and the request continues. The failure is logged
					// only if a logger is registered; otherwise it is discarded silently.
					var util = Mvx.IoCProvider.Resolve<INLogUtil> ();
					util.Warn ($"Error masked during Rest call - cookie creation - {e.ToLongString ()}");
				}
			}
		}

		protected virtual void SetAccept (RestRequest restRequest, HttpWebRequest httpRequest)
		{
			if (!string.IsNullOrEmpty (restRequest.Accept))
				httpRequest.Accept = restRequest.Accept;
		}

		protected virtual void SetUserAgent (RestRequest restRequest, HttpWebRequest httpRequest)
		{
			if (!string.IsNullOrEmpty (restRequest.UserAgent))
				httpRequest.UserAgent = restRequest.UserAgent;
		}

		protected virtual void SetContentType (RestRequest restRequest, HttpWebRequest httpRequest)
		{
			if (!string.IsNullOrEmpty (restRequest.ContentType))
				httpRequest.ContentType = restRequest.ContentType;
		}

		protected virtual void SetMethod (RestRequest restRequest, HttpWebRequest httpRequest)
		{
			httpRequest.Method = restRequest.Verb;
		}


		protected virtual HttpWebRequest CreateHttpWebRequest (RestRequest restRequest)
		{
			return (HttpWebRequest)WebRequest.Create (restRequest.Uri);
		}

		protected virtual void SetPlatformSpecificProperties (RestRequest restRequest, HttpWebRequest httpRequest)
		{
		}

		/// <summary>
		/// Any failure, including one thrown by successAction, reaches errorAction after
		/// GetWrappedException maps it.
		/// </summary>
		public virtual void MakeRequest (RestRequest restRequest, Action<RestResponse> successAction, Action<Exception> errorAction, Action<DownloadProgressChangedEventArgs> downloadProgressAction)
		{
			// wrap all the possible exceptions thrown.
			Action<Exception> newErrorAction = exp => {
				Exception newException = GetWrappedException (exp);
				errorAction?.Invoke (newException);
			};

			TryCatch (() => {
				// Any container set on the request by the caller is replaced by the shared jar.
				restRequest.CookieContainer = CookieJar;
				var httpRequest = BuildHttpRequest (restRequest);
				// A non-English culture falls back to English, so "de-DE" sends "de-DE,en;q=0.8"
				// and "en-US" sends just "en-US".
				if (!CultureInfo.CurrentCulture.Name.StartsWith ("en", StringComparison.Ordinal)) {
					httpRequest.Headers ["Accept-Language"] = string.Format ("{0},en;q=0.8", CultureInfo.CurrentCulture.Name);
				} else {
					httpRequest.Headers ["Accept-Language"] = string.Format ("{0}", CultureInfo.CurrentCulture.Name);
				}

				// The AccountId header is sent only when the server context holds a non-blank
				// account id.
				if (!string.IsNullOrWhiteSpace (Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IContextManager> ().ServerContext.AccountId)) {
					httpRequest.Headers ["AccountId"] = Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IContextManager> ().ServerContext.AccountId;
				}

				// The entry is registered before the body or response starts, so Cancel can abort
				// during either phase.
				lock (_requestMap) {
					_requestMap.Add (restRequest, httpRequest);
				}

				Action continueAction = () => {
					ProcessResponse (restRequest, httpRequest, successAction, newErrorAction);
				};
				// Only requests that report a body open a request stream; the response is read
				// after the body is written.
				if (restRequest.NeedsRequestStream) {
					// if POST set body
					Action<Exception> requestErrorAction = exp => {
						lock (_requestMap) {
							_requestMap.Remove (restRequest);
						}
						newErrorAction (exp);
					};
					TryCatch (() => ProcessRequestThen (restRequest, httpRequest, continueAction, requestErrorAction), requestErrorAction);
				} else {
					continueAction ();
				}
			}, newErrorAction);
		}

		/// <summary>
		/// The body is written and flushed before continueAction starts reading the response.
		/// </summary>
		protected virtual void ProcessRequestThen (RestRequest restRequest, HttpWebRequest httpRequest, Action continueAction, Action<Exception> errorAction)
		{
			// in a POST this completes with a request stream object
			// see: http://msdn.microsoft.com/en-us/library/2dash5w6(v=vs.110).aspx

			httpRequest.BeginGetRequestStream (result => {
				TryCatch (() => {
					// when we get back the request stream to write to, write the body to this stream
					using (var body = httpRequest.EndGetRequestStream (result)) {
						restRequest.ProcessRequestStream (body);
						body.Flush ();
					}
					// continue after our processing
					continueAction ();
				}, errorAction);
			}, null);
		}

		/// <summary>
		/// On success the entry is removed from the request map before EndGetResponse, so Cancel no
		/// longer finds it from that point.
		/// </summary>
		protected virtual void ProcessResponse (RestRequest restRequest, HttpWebRequest httpRequest, Action<RestResponse> successAction, Action<Exception> errorAction)
		{
			AsyncCallback getResponseCallback = (IAsyncResult result) => {
				TryCatch (() => {
					BaseApp.EnsureCurrentCulture ();
					lock (_requestMap) {
						_requestMap.Remove (restRequest);
					}

					// HttpWebResponse class can be used to read the status code
					// and refine the behaviour based on the statuscode
					var httpResponse = (HttpWebResponse)httpRequest.EndGetResponse (result);
					HttpStatusCode statusCode = httpResponse.StatusCode;

					var contentDispositionHeader = httpResponse.Headers ["Content-Disposition"];
					if (!string.IsNullOrWhiteSpace (contentDispositionHeader)) {
						// filename*=UTF-8''r%C3%A9sum%C3%A9.pdf gives "résumé.pdf"; the capture
						// runs to the end of the header.
						var fileNameToken = Regex.Match (contentDispositionHeader, @"filename\*=UTF-8''(.+)$"); // RFC 5987
						if (fileNameToken.Success) {
							contentDispositionHeader = Uri.UnescapeDataString (fileNameToken.Groups [1].Value);
						} else {
							// attachment; filename="a.pdf" gives "a.pdf". With no match,
							// SuggestedFilename is empty; with no header, it stays null.
							fileNameToken = Regex.Match (contentDispositionHeader, @"filename=\""(.+)\""$"); // RFC 2183
							if (fileNameToken.Success) {
								contentDispositionHeader = fileNameToken.Groups [1].Value;
							} else {
								contentDispositionHeader = "";
							}
						}
					}

					// Cookies whose path differs from BaseUri's path are copied under
					// BaseUri.LocalPath, so a cookie set for /a is also stored for /b/ in the jar.
					if (httpResponse.Cookies != null && httpResponse.Cookies.Count > 0 && restRequest.BaseUri != null) {
						// Create a new collection since we can't modify the cookies from the response
						var updatedCookies = new CookieCollection ();
						foreach (Cookie cookie in httpResponse.Cookies) {
							if (cookie.Path != restRequest.BaseUri.LocalPath) {
								var newCookie = new Cookie (cookie.Name, cookie.Value, restRequest.BaseUri.LocalPath, cookie.Domain) {
									Expires = cookie.Expires,
									Expired = cookie.Expired,
									HttpOnly = cookie.HttpOnly,
									Secure = cookie.Secure,
									Version = cookie.Version
								};
								updatedCookies.Add (newCookie);

								// expire the original cookie
								cookie.Expired = true;

								//Handling ASP.NET session cookie has been pointing to its own path
								//Adding more cookie with longer lifetime (API access mobile, ASHX or other cookie path) so next time we sync up the session cookie from web access
								CookieJar.Add (restRequest.BaseUri, newCookie);
							} else {
								// Cookies already on BaseUri's path pass through unchanged.
								updatedCookies.Add (cookie);
							}
						}
						httpResponse.Cookies = updatedCookies;
					}

					// check the response headers to see if the content is encoded in any way
					// for example, gzip encoding uses this header
					var encoding = httpResponse.Headers ["Content-Encoding"];

					// get the decoded stream, do this first to have a valid Content-Length
					using (var responseStream = GetDecodedResponseStream (httpResponse.GetResponseStream (), encoding)) {
						// The stream is disposed once successAction returns, so the response body
						// must be read before the callback ends.
						var restResponse = new RestResponse () {
							CookieCollection = httpResponse.Cookies,
							Stream = responseStream,
							Tag = restRequest.Tag,
							StatusCode = statusCode,
							ContentType = httpResponse.ContentType,
							SuggestedFilename = contentDispositionHeader,
							ContentLength = httpResponse.ContentLength,
						};

						// "application/json; charset=utf-8" becomes "application/json".
						if (restResponse.ContentType != null && restResponse.ContentType.Contains (";"))
							restResponse.ContentType = restResponse.ContentType.Substring (0, restResponse.ContentType.IndexOf (";"));

						// RedirectedUri is set only when the final URI text differs from the
						// requested one.
						if (httpResponse.ResponseUri.ToString () != restRequest.Uri.ToString ())
							restResponse.RedirectedUri = httpResponse.ResponseUri;

						successAction (restResponse);
					}
				}, errorAction);
			};

			httpRequest.BeginGetResponse (getResponseCallback, null);
		}

		public void TrustHost (string host)
		{
			// nothing to do - this is for debugging only
		}

		public void ResetTrustHost ()
		{
			// nothing to do - this is for debugging only
		}

		/// <summary>
		/// Maps WebException and NetworkStream disposal to LfWebException with a typed status;
		/// anything else is returned unchanged.
		/// </summary>
		Exception GetWrappedException (Exception ex)
		{
			Exception newException = ex;
			if (ex is WebException) {
				var innerestException = ex;
				innerestException = innerestException.GetInnerestException ();
				var webException = ex as WebException;
				// An HTTP error keeps its status code and a delegate that can read the error body
				// later.
				if (webException.Status.ToString () == "ProtocolError" && webException.Response is HttpWebResponse) {
					var httpWebResponse = webException.Response as HttpWebResponse;
					newException = new LfWebException (ex.Message, ex) {
						ExceptionStatus = LfWebExceptionStatus.HttpErrorStatusCode,
						HttpStatusCode = (int)httpWebResponse.StatusCode,
						ContentType = webException.Response?.ContentType,
						HasContent = webException.Response?.ContentLength > 0,
						GetResponseStream = webException.Response.GetResponseStream
					};
				} else if (webException.Status.ToString () == "NameResolutionFailure") {
					newException = new LfWebException (ex.Message, ex) {
						ExceptionStatus = LfWebExceptionStatus.DnsFailure
					};
				} else if (webException.Status.ToString () == "TrustFailure" || (webException.Status == WebExceptionStatus.SendFailure && ((!string.IsNullOrWhiteSpace (innerestException?.Message) && innerestException.Message.Contains ("authentication or decryption has failed")) || (innerestException != null && innerestException.GetType ().Name.Contains (@"TlsException"))))) {
					// This check comes before the general SendFailure branch, so a send failure
					// with a TLS-looking inner exception counts as a certificate failure.
					newException = new LfWebException (ex.Message, ex) {
						ExceptionStatus = LfWebExceptionStatus.UntrustedCertificate
					};
				} else if (webException.Status == WebExceptionStatus.RequestCanceled) {
					newException = new LfWebException (ex.Message, ex) {
						ExceptionStatus = LfWebExceptionStatus.Canceled
					};
				} else if (webException.Status == WebExceptionStatus.ConnectFailure || webException.Status.ToString () == "ReceiveFailure" || webException.Status == WebExceptionStatus.SendFailure) {
					newException = new LfWebException (ex.Message, ex) {
						ExceptionStatus = LfWebExceptionStatus.GeneralConnectionFailure
					};
				}
			} else if (ex is ObjectDisposedException && (ex as ObjectDisposedException).ObjectName == typeof (System.Net.Sockets.NetworkStream).FullName) {
				// A disposed network stream is reported as a cancellation.
				newException = new LfWebException (ex.Message, ex) {
					ExceptionStatus = LfWebExceptionStatus.Canceled
				};
			}
			return newException;
		}

		/// <summary>
		/// With no Content-Encoding the raw stream is returned as-is. Otherwise the whole decoded
		/// body is buffered in memory and returned at position 0.
		/// </summary>
		Stream GetDecodedResponseStream (Stream responsStream, string encoding)
		{
			if (string.IsNullOrWhiteSpace (encoding))
				return responsStream;

			Stream pack = null;
			try {
				// System.IO.Compression.GzipStream doesn't allow the stream to seek and HttpClient requires the stream to support seeking (for validation I believe)
				// So we'll need to copy the decoded stream into a seek-able stream before returning it

				// Note: object should disposed by the caller!
				switch (encoding.ToLower ()) {
				// The encoding match is case-insensitive; "GZIP" is handled the same as "gzip".
				case "gzip":
					pack = Mvx.IoCProvider.Resolve<IStreamUtil> ().DecompressGzipStream (responsStream);
					break;
				case "deflate":
					pack = Mvx.IoCProvider.Resolve<IStreamUtil> ().DecompressDeflateStream (responsStream);
					break;
				default:
					// Any other encoding throws, which the response callback passes to the error
					// action.
					throw new Exception (BaseApp.GetString ("MSG_UNSUPPORTED_ENCODING"));
				}

				// Note: object should disposed by the caller!
				var ms = new MemoryStream ();
				pack.CopyTo (ms);
				ms.Seek (0, SeekOrigin.Begin);
				return ms;
			} finally {
				// Only the decompressor is disposed here; the returned MemoryStream belongs to the
				// caller.
				if (pack != null)
					pack.Dispose ();
			}
		}

		#region req/resp events

		public event Action<HttpProgress> Progress {
			add {
				_progressAction += value;
			}
			remove {
				_progressAction -= value;
			}
		}
		Action<HttpProgress> _progressAction;

		/// <summary>
		/// Does nothing for a null request or one not in the map. An aborted request fails with
		/// RequestCanceled, which maps to Canceled.
		/// </summary>
		public virtual void Cancel (RestRequest restRequest)
		{
			lock (_requestMap) {
				if ((restRequest != null) && _requestMap.ContainsKey (restRequest)) {
					var httpRequest = _requestMap [restRequest];
					if (httpRequest != null) {
						if (Mvx.IoCProvider.CanResolve<INLogUtil> ()) {
							var util = Mvx.IoCProvider.Resolve<INLogUtil> ();
							util.Trace ($"Aborted {httpRequest.RequestUri}");
						}
						httpRequest.Abort (); // silently catches Exception
					}
				}
			}
		}
		#endregion

		public void SetCookie (NetUri uri, string name, string value)
		{
			CookieJar.Add (uri, new Cookie (name.Trim (), value.Trim ()) {
				Domain = uri.Host,
				Path = uri.LocalPath,
			});
		}
		/// <summary>
		/// If the cookie doesn't exist for the name, return null. Not to be 
		/// mistook with empty value.
		/// </summary>
		/// <returns>The cookie.</returns>
		/// <param name="name">Name.</param>
		public string GetCookie (NetUri uri, string name)
		{
			// The name match ignores case, and the first match wins.
			foreach (Cookie cookie in CookieJar.GetCookies (uri)) {
				if (cookie.Name.Equals (name, StringComparison.InvariantCultureIgnoreCase)) {
					return cookie.Value;
				}
			}

			return null;
		}

		/// <summary>
		/// Gets all cookies for given URI, separated by semicoln so it can be used as
		/// cookies header when sending rest requests
		/// </summary>
		/// <returns>The cookies.</returns>
		/// <param name="uri">URI.</param>
		public string GetCookies (NetUri uri)
		{
			return CookieJar.GetCookieHeader (uri);
		}

		public void SetCookies (NetUri uri, string cookieHeader)
		{
			CookieJar.SetCookies (uri, cookieHeader);
		}

		public void SyncASPSessionCookie ()
		{
		}
	}
}
