/*
 * Sends HTTP requests through HttpWebRequest with asynchronous Begin/End callbacks and reports
 * each outcome to a success or an error delegate. MakeRequest attaches a static cookie jar and
 * builds the request through a chain of overridable setters. It adds Accept-Language and AccountId
 * headers and records the request in a map so Cancel can abort it. It then optionally writes the
 * body before waiting for the response. ProcessResponse removes the map entry, extracts a filename
 * from Content-Disposition, moves cookies to the base URI's path and decompresses gzip or deflate
 * bodies before building a RestResponse. Errors from MakeRequest's steps pass through
 * GetWrappedException before reaching the caller.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Linq;
using Obnevio.Mobile.Core.Network;
using System.Collections.Generic;
using MvvmCross.Plugin.Network.Rest;
using Obnevio.Mobile.Core.Util;
using System.Net.Http;
using MvvmCross;
using MvvmCross.Exceptions;
using System.Text.RegularExpressions;
using System.Globalization;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;

namespace Obnevio.Mobile.Core.Network.Rest
{
	public partial class BaseRestClient : IHttpService
	{
		/// <summary>
		/// Routes any exception from toTry to errorAction instead of letting it escape, so throws
		/// inside asynchronous callbacks still reach the caller's error delegate.
		/// </summary>
		protected static void TryCatch(Action toTry, Action<Exception> errorAction)
		{
			try
			{
				toTry();
			}
			catch (Exception exc)
			{
				errorAction(exc);
			}
		}

		protected virtual HttpWebRequest BuildHttpRequest(RestRequest restRequest)
		{
			var httpRequest = CreateHttpWebRequest(restRequest);

			SetMethod(restRequest, httpRequest);
			SetContentType(restRequest, httpRequest);
			SetUserAgent(restRequest, httpRequest);
			SetAccept(restRequest, httpRequest);
			SetCookieContainer(restRequest, httpRequest);
			SetCredentials(restRequest, httpRequest);
			SetCustomHeaders(restRequest, httpRequest);
			// Runs last, so a platform subclass sees every value set above and can replace any of
			// them.
			SetPlatformSpecificProperties(restRequest, httpRequest);
			return httpRequest;
		}

		/// <summary>
		/// Referer is a restricted header that HttpWebRequest rejects through its Headers indexer,
		/// so it goes to the Referer property and is removed from the request's own dictionary
		/// before the loop below.
		/// </summary>
		private static void SetCustomHeaders(RestRequest restRequest, HttpWebRequest httpRequest)
		{
			if (restRequest.Headers != null && restRequest.Headers.ContainsKey("Referer"))
			{
				httpRequest.Referer = restRequest.Headers["Referer"];
				restRequest.Headers.Remove("Referer");
			}

			if (restRequest.Headers != null)
			{
				// Any other restricted header left in the dictionary makes the indexer throw, and
				// MakeRequest's handler reports that as an error.
				foreach (KeyValuePair<string, string> h in restRequest.Headers)
					httpRequest.Headers[h.Key] = h.Value;
			}
		}

		protected virtual void SetCredentials(RestRequest restRequest, HttpWebRequest httpRequest)
		{
			if (restRequest.Credentials != null)
			{
				httpRequest.Credentials = restRequest.Credentials;
			}
		}

		protected virtual void SetCookieContainer(RestRequest restRequest, HttpWebRequest httpRequest)
		{
			// A failure here is logged as a warning and swallowed, so the request still goes out,
			// only without cookies.
			try
			{
				if (restRequest.CookieContainer != null)
				{
					// Setting CookieContainer could cause exception
					httpRequest.CookieContainer = restRequest.CookieContainer;
				}
			}
			catch (Exception exc)
			{
				// Checked first so that a missing logger registration does not turn the swallowed
				// error into a new one.
				if (Mvx.IoCProvider.CanResolve<INLogUtil>())
				{
					Mvx.IoCProvider.Resolve<INLogUtil>().Warn($"Error masked during Rest call - cookie creation - {exc.ToLongString()}", "");
				}
			}
		}

		protected virtual void SetAccept(RestRequest restRequest, HttpWebRequest httpRequest)
		{
			if (!String.IsNullOrEmpty(restRequest.Accept))
			{
				httpRequest.Accept = restRequest.Accept;
			}
		}

		protected virtual void SetUserAgent(RestRequest restRequest, HttpWebRequest httpRequest)
		{
			if (!String.IsNullOrEmpty(restRequest.UserAgent))
			{
				httpRequest.UserAgent = restRequest.UserAgent;
			}
		}

		protected virtual void SetContentType(RestRequest restRequest, HttpWebRequest httpRequest)
		{
			if (!String.IsNullOrEmpty(restRequest.ContentType))
			{
				httpRequest.ContentType = restRequest.ContentType;
			}
		}

		protected virtual void SetMethod(RestRequest restRequest, HttpWebRequest httpRequest)
		{
			httpRequest.Method = restRequest.Verb;
		}

		protected virtual HttpWebRequest CreateHttpWebRequest(RestRequest restRequest)
		{
			// The cast throws for a URI whose scheme does not yield an HttpWebRequest, and that
			// throw reaches the error delegate.
			return (HttpWebRequest)WebRequest.Create(restRequest.Uri);
		}

		protected virtual void SetPlatformSpecificProperties(RestRequest restRequest, HttpWebRequest httpRequest)
		{
		}

		/// <summary>
		/// Holds each in-flight request so Cancel can abort it; all access locks the map because
		/// response callbacks run on other threads.
		/// </summary>
		private readonly Dictionary<RestRequest, HttpWebRequest> _requestMap = new Dictionary<RestRequest, HttpWebRequest>();

		public virtual void MakeRequest(
			RestRequest restRequest,
			Action<RestResponse> successAction,
			Action<Exception> errorAction,
			Action<DownloadProgressChangedEventArgs> downloadProgressAction)
		{
			Action<Exception> newErrorAction = exp 
				=> 
			{ 
				Exception newException = GetWrappedException(exp); 
				errorAction?.Invoke(newException);
			};

			TryCatch(() => {
				// Replaces any container on the request with the static jar, so cookies carry over
				// between calls and client instances.
				restRequest.CookieContainer = CookieJar;

				var httpRequest = BuildHttpRequest(restRequest);

                // For example, culture "de-DE" sends "de-DE,en;q=0.8", while "en-US" sends just
                // "en-US".
                if (!CultureInfo.CurrentCulture.Name.StartsWith("en"))
                {
                    httpRequest.Headers["Accept-Language"] = $"{CultureInfo.CurrentCulture.Name},en;q=0.8";
                }
                else
                {
                    httpRequest.Headers["Accept-Language"] = $"{CultureInfo.CurrentCulture.Name}";
                }

                if (!String.IsNullOrWhiteSpace(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AccountId))
                {
                    httpRequest.Headers["AccountId"] = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AccountId;
                }

                lock (_requestMap)
				{
					// Added before any network call so Cancel can find it at once; Add throws if
					// the same RestRequest is still in flight, and that goes to the error
					// delegate.
					_requestMap.Add(restRequest, httpRequest);
				}

                Action endStreamAction = () => {
                    ProcessResponse(restRequest, httpRequest, successAction, newErrorAction);
                };
				if (restRequest.NeedsRequestStream)
				{
					// ProcessResponse, which normally removes the map entry, never runs when
					// writing the body fails, so this path removes it.
					Action<Exception> streamErrorAction = exp =>
					{
						lock (_requestMap)
						{
							_requestMap.Remove(restRequest);
						}
						newErrorAction(exp);
					};
					// The outer TryCatch also covers a synchronous throw from
					// BeginGetRequestStream.
					TryCatch(() => ProcessRequestThen(restRequest, httpRequest, endStreamAction, streamErrorAction), streamErrorAction);
				}
				else
                {
                    endStreamAction();
                }
			}, newErrorAction);
		}

        /// <summary>
        /// The body stream is written, flushed and disposed before continueAction asks for the
        /// response, so the response phase starts only after the body is complete.
        /// </summary>
        protected virtual void ProcessRequestThen(RestRequest restRequest, HttpWebRequest httpRequest, Action continueAction, Action<Exception> errorAction)
		{
            AsyncCallback ar = result =>
            {
                TryCatch(() =>
                {
                    using (Stream s = httpRequest.EndGetRequestStream(result))
                    {
                        restRequest.ProcessRequestStream(s);
                        s.Flush();
                    }
                    continueAction();
                }, errorAction);
            };
			httpRequest.BeginGetRequestStream(ar, null);
		}

		protected virtual void ProcessResponse(RestRequest restRequest, HttpWebRequest httpRequest, Action<RestResponse> successAction, Action<Exception> errorAction)
		{
            AsyncCallback ar = result =>
            {
                TryCatch(() =>
                {
                    Obnevio.Mobile.Core.BaseApp.EnsureCurrentCulture();

                    lock (_requestMap)
                    {
                        // Removed before EndGetResponse, which throws for error status codes and
                        // aborted requests, so the entry is gone either way.
                        _requestMap.Remove(restRequest);
                    }

                    var httpResponse = (HttpWebResponse) httpRequest.EndGetResponse(result);

                    var statusCode = httpResponse.StatusCode;

                    var disposition = httpResponse.Headers["Content-Disposition"];

                    // With filename*=UTF-8''r%C3%A9sum%C3%A9.pdf it yields "résumé.pdf"; with
                    // filename="report.pdf" it yields "report.pdf". Both patterns must reach the
                    // end of the header, no match gives an empty string, and an absent header
                    // leaves null.
                    if (!string.IsNullOrWhiteSpace(disposition))
                    {
                        var matchUtf = Regex.Match(disposition, "filename\\*=UTF-8''(.+)$");

                        if(matchUtf.Success)
						{
                            disposition = Uri.UnescapeDataString(matchUtf.Groups[1].Value);
                        }
                        else
                        {
                            var matchPlain = Regex.Match(disposition, "filename=\\\"(.+)\\\"$");
                            if (matchPlain.Success)
                                disposition = matchPlain.Groups[1].Value;
                            else
                                disposition = string.Empty;
                        }

                    }

                    //covers the scenario where the rest server uses a relative path for cookie paths
                    if (httpResponse.Cookies != null && httpResponse.Cookies.Count > 0 && restRequest.BaseUri != null)
                    {
                        var cookies = new CookieCollection();
                        foreach (Cookie cookie in httpResponse.Cookies)
                        {
                            // For BaseUri path "/app/" and a cookie with Path "/", a copy with
                            // Path "/app/" is stored in the jar and returned while the original is
                            // marked expired. Cookies already on that path pass through unchanged.
                            if (cookie.Path != restRequest.BaseUri.LocalPath)
                            {
                                var newCookie = new Cookie(cookie.Name, cookie.Value, restRequest.BaseUri.LocalPath, cookie.Domain)
                                {
                                    Expires = cookie.Expires,
                                    Expired = cookie.Expired,
                                    HttpOnly = cookie.HttpOnly,
                                    Secure = cookie.Secure,
                                    Version = cookie.Version,
                                };
                                cookies.Add(newCookie);

                                cookie.Expired = true;
                                CookieJar.Add(restRequest.BaseUri, newCookie);
                            }
                            else
                            {
                                cookies.Add(cookie);
                            }
                        }
                        httpResponse.Cookies = cookies;
                    }

                    var encoding = httpResponse.Headers["Content-Encoding"];
                    // The using disposes the stream as soon as successAction returns, so
                    // successAction must read Stream before returning.
                    using (var decoded = GetDecodedResponseStream(httpResponse.GetResponseStream(), encoding))
                    {
                        var restResponse = new RestResponse
                        {
                            CookieCollection = httpResponse.Cookies,
                            Stream = decoded,
                            Tag = restRequest.Tag,
                            StatusCode = statusCode,
                            ContentType = httpResponse.ContentType,
                            SuggestedFilename = disposition,
                            ContentLength = httpResponse.ContentLength
                        };

                        if (restResponse.ContentType != null
                            && restResponse.ContentType.Contains(";"))
                        {
                            // "application/json; charset=utf-8" becomes "application/json".
                            restResponse.ContentType = restResponse.ContentType.Substring(0, restResponse.ContentType.IndexOf(";"));
                        }

                        // RedirectedUri is set only when the final URI's text differs from the
                        // requested one.
                        if (httpResponse.ResponseUri.ToString() != restRequest.Uri.ToString())
                        {
                            restResponse.RedirectedUri = httpResponse.ResponseUri;
                        }

                        successAction(restResponse);
                    }
                }, errorAction);
            };
            httpRequest.BeginGetResponse(ar, null);
        }

        /// <summary>
        /// Neither trust method has any effect in this class.
        /// </summary>
        public void TrustHost(string host)
        {
        }

        public void ResetTrustHost()
        {
        }

		/// <summary>
		/// No Content-Encoding returns the raw stream. Otherwise "gzip" or "deflate", in any letter
		/// case, is decompressed fully into a MemoryStream rewound to 0, and any other value
		/// throws, which reaches the error delegate.
		/// </summary>
		private Stream GetDecodedResponseStream(Stream responsStream, string encoding)
		{
			if (string.IsNullOrWhiteSpace(encoding))
				return responsStream;

			Stream decodingStream = null;
			try
			{
				switch (encoding.ToLower())
				{
					case "gzip":
						decodingStream = Mvx.IoCProvider.Resolve<IStreamUtil>().DecompressGzipStream(responsStream);
						break;
					case "deflate":
						decodingStream = Mvx.IoCProvider.Resolve<IStreamUtil>().DecompressDeflateStream(responsStream);
						break;
					default:
						throw new Exception(BaseApp.GetString("MSG_UNSUPPORTED_ENCODING"));
				}
				var result = new MemoryStream();
				decodingStream.CopyTo(result);
				result.Seek(0, SeekOrigin.Begin);
				return result;
			}
			finally
			{
				// Disposed only after the copy, since the MemoryStream returned holds all the data
				// it needs.
				if (decodingStream != null)
					decodingStream.Dispose();
			}
		}

		private Action<HttpProgress> _progressAction;

		public event Action<HttpProgress> Progress
		{
			add
			{
				_progressAction += value;
			}
			remove
			{
				_progressAction -= value;
			}
		}

		/// <summary>
		/// Static, so every client instance and every helper below read and write one shared jar.
		/// </summary>
		private static readonly CookieContainer CookieJar = new CookieContainer();

		public virtual void Cancel(RestRequest restRequest)
		{
			lock (_requestMap)
			{
				// A null request, or one not in flight, is ignored. Aborting makes the pending End
				// call throw, so the caller's error delegate runs.
				if (restRequest != null && _requestMap.ContainsKey(restRequest))
				{
					HttpWebRequest req = _requestMap[restRequest];

					if (req != null)
					{
						if (Mvx.IoCProvider.CanResolve<INLogUtil>())
						{
							Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"Aborted {req.RequestUri.ToString()}");
						}

						req.Abort();
					}
				}
			}
		}

		public void SetCookie(Uri uri, string name, string value)
		{
			// Name and value are trimmed; Domain is the host and Path the URI's path, so a URI
			// ending in /app/login gives Path "/app/login".
			CookieJar.Add(uri, new Cookie(name.Trim(), value.Trim()) { Domain = uri.Host, Path = uri.LocalPath });
		}

		public string GetCookie(Uri uri, string name)
		{
			foreach (Cookie cookie in CookieJar.GetCookies(uri))
			{
				// Names are compared ignoring case and the first match wins; null means no cookie
				// of that name applies to the URI.
				if (cookie.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					return cookie.Value;
				}
			}

			return null;
		}

		public string GetCookies(Uri uri)
		{
			// Returns the jar's cookies for the URI in request-header form, as "a=1; b=2".
			return CookieJar.GetCookieHeader(uri);
		}

		public void SetCookies(Uri uri, string cookieHeader)
		{
			CookieJar.SetCookies(uri, cookieHeader);
		}

		public void SyncASPSessionCookie()
		{
		}
	}
}
