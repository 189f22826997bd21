/*
 * Sends REST requests through an Android HTTP stack and reports each outcome through success and
 * error callbacks instead of return values. A request is turned into an HttpRequestMessage, sent
 * on one of two clients that differ only in whether they follow redirects, and the response
 * headers, file name, content type and body stream are copied into a RestResponse. Failures are
 * mapped to LfWebException statuses; SSL chain failures leave the server's certificate pending per
 * host until TrustHost adds it to a list both handlers share. Hostname checks during the TLS
 * handshake go through certificate pinning before the platform's default verifier.
 */
using Android.Runtime;
using Android.Webkit;
using Java.Net;
using Java.Security;
using Java.Security.Cert;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Plugin.Network.Rest;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Javax.Net.Ssl;
using Obnevio.Mobile.Droid.Util;
using Xamarin.Android.Net;

namespace Obnevio.Mobile.Core.Network.Rest
{
    public class HttpRestClient : IHttpService
    {
        /// <summary>
        /// Matched as substrings of a certificate's first DNS subject alternative name by
        /// IsObnevioDomainCert, as are the two constants below.
        /// </summary>
        public const string US_CLOUD_DOMAIN = "cloud-us.example";

        public const string CA_CLOUD_DOMAIN = "cloud-ca.example";

        public const string AWS_S3_DOMAIN = "amazonaws.com";

        /// <summary>
        /// The X.509 GeneralName tag for a dNSName entry, compared with the first element of each
        /// subject alternative name pair.
        /// </summary>
        private const int ALT_DNS_NAME = 2;

        public HttpRestClient()
        {
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'AndroidClientHandler.AndroidClientHandler()' is unsupported on: 'android'
            // Connect and read limits of 3 minutes apply per socket step, while the 5-minute
            // HttpClient timeout below caps the whole request; either one ending the request
            // surfaces as a TaskCanceledException.
            _handler = new CustomAndroidClientHandler
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'AndroidClientHandler.AndroidClientHandler()' is unsupported on: 'android'
            {
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
            };
            ((CustomAndroidClientHandler)_handler).ConnectTimeout = TimeSpan.FromMinutes(3);
            ((CustomAndroidClientHandler)_handler).ReadTimeout = TimeSpan.FromMinutes(3);

            _client = new HttpClient(_handler);
            _client.Timeout = TimeSpan.FromMinutes(5);

            // A request that must not follow redirects goes through a second handler made the same
            // way with redirects off, since a handler's setting holds for every request in flight on
            // it; the two share the cookies.
            _noRedirectHandler = new CustomAndroidClientHandler
            {
                AutomaticDecompression = _handler.AutomaticDecompression,
                CookieContainer = _handler.CookieContainer,
                AllowAutoRedirect = false,
                ConnectTimeout = TimeSpan.FromMinutes(3),
                ReadTimeout = TimeSpan.FromMinutes(3)
            };
            _noRedirectClient = new HttpClient(_noRedirectHandler);
            _noRedirectClient.Timeout = _client.Timeout;

            // The same User-Agent goes on both clients so a request looks alike whichever one
            // sends it; any other platform sends no custom User-Agent.
            if (BaseApp.Platform == PlatformType.Mobile)
            {
                _client.DefaultRequestHeaders.Add("User-Agent", "LFMobileTouch");
                _noRedirectClient.DefaultRequestHeaders.Add("User-Agent", "LFMobileTouch");
            }
            else if (BaseApp.Platform == PlatformType.Droid)
            {
                _client.DefaultRequestHeaders.Add("User-Agent", "LFMobileDroid");
                _noRedirectClient.DefaultRequestHeaders.Add("User-Agent", "LFMobileDroid");
            }
        }

        private void InitBackgroundSessions()
        {
        }

        private HttpClient _client;
        private HttpClientHandler _handler;
        private HttpClient _noRedirectClient;
        private CustomAndroidClientHandler _noRedirectHandler;
        /// <summary>
        /// Keyed by the RestRequest instance so Cancel can find the token of a request in flight;
        /// guarded by a lock because completion and Cancel can run on different threads.
        /// </summary>
        private readonly Dictionary<RestRequest, CancellationTokenSource> _cancellationTokenSources = new Dictionary<RestRequest, CancellationTokenSource>();

#pragma warning disable CA1416 // CL 64 maintains support for API 23 and CertPathValidatorException is now supported from API 24
        /// <summary>
        /// Holds, per lowercased host, the first certificate of a chain that failed validation,
        /// written by WrapException and taken out by TrustHost.
        /// </summary>
        private ConcurrentDictionary<string, Java.Security.Cert.Certificate> _pendingCertificates = new ConcurrentDictionary<string, Java.Security.Cert.Certificate>();
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'CertPathValidatorException' is unsupported on: 'android'

        public event Action<HttpProgress> Progress;

        /// <summary>
        /// Runs toTry and hands any exception it throws to errorAction; an exception thrown by
        /// errorAction itself is not caught.
        /// </summary>
        protected static void TryCatch(Action toTry, Action<Exception> errorAction)
        {
            try
            {
                toTry();
            }
            catch (Exception e)
            {
                errorAction(e);
            }
        }

        /// <summary>
        /// Builds a fresh message on each call from the request's verb, URI, headers, body and
        /// Accept value.
        /// </summary>
        public virtual HttpRequestMessage BuildHttpRequestMessage(RestRequest restRequest)
        {
            // Setup message GET/POST and URL
            var requestMessage = new HttpRequestMessage(new HttpMethod(restRequest.Verb), restRequest.Uri);
            // For example, culture "fr-FR" sends "fr-FR,en;q=0.8", while "en-GB" sends only
            // "en-GB".
            if (!CultureInfo.CurrentCulture.Name.StartsWith("en"))
            {
                // English is added as a fallback language only when the current locale is not English.
                requestMessage.Headers.AcceptLanguage.ParseAdd(CultureInfo.CurrentCulture.Name + ",en;q=0.8");
            }
            else
            {
                requestMessage.Headers.AcceptLanguage.ParseAdd(CultureInfo.CurrentCulture.Name);
            }
            // The account header is added only when the current server context has a non-blank
            // AccountId.
            if (!string.IsNullOrWhiteSpace(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AccountId))
            {
                requestMessage.Headers.Add("AccountId", Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AccountId);
            }
            foreach (var header in restRequest.Headers)
            {
                // Referer is set through the typed property, so its value has to parse as an
                // absolute URI or the Uri constructor throws.
                if (header.Key == "Referer")
                    requestMessage.Headers.Referrer = new Uri(header.Value);
                else
                    requestMessage.Headers.Add(header.Key, header.Value);
            }

            // Add the field data if this is a put or post
            if (restRequest.NeedsRequestStream)
            {
                if (restRequest is MultiPartFormRestRequest)
                {
                    MultiPartFormRestRequest multiPartRequest = restRequest as MultiPartFormRestRequest;
                    requestMessage.Content = CreateHttpContentFromMultiPartFormRestRequest(multiPartRequest);
                }
                else
                {
                    // The request writes its body into a memory buffer whose bytes are copied into
                    // the content, so the stream can be disposed when this block ends.
                    using var ms = new MemoryStream();
                    restRequest.ProcessRequestStream(ms);
                    ms.Seek(0, SeekOrigin.Begin);
                    ms.Flush();
                    requestMessage.Content = new ByteArrayContent(ms.ToArray());
                    requestMessage.Content.Headers.ContentType = new MediaTypeHeaderValue(restRequest.ContentType);
                }
            }

            // Add the accept header if it was specified
            if (!String.IsNullOrEmpty(restRequest.Accept))
            {
                requestMessage.Headers.Accept.ParseAdd(restRequest.Accept);
            }

            return requestMessage;
        }

        /// <summary>
        /// Maps a multipart request onto MultipartFormDataContent: text fields become string parts,
        /// and each stream becomes a file part named by its field and file name.
        /// </summary>
        private HttpContent CreateHttpContentFromMultiPartFormRestRequest(MultiPartFormRestRequest multiPartRequest)
        {
            var multipartContent = new MultipartFormDataContent(multiPartRequest.Boundary);
            var boundaryParam = multipartContent.Headers.ContentType.Parameters.First(o => o.Name == "boundary");
            // The framework quotes the boundary in the Content-Type header; stripping the quotes
            // turns boundary="abc123" into boundary=abc123.
            boundaryParam.Value = boundaryParam.Value.Replace("\"", string.Empty);

            if (multiPartRequest.FieldsToSend != null)
            {
                foreach (var keyValue in multiPartRequest.FieldsToSend)
                {
                    multipartContent.Add(new StringContent(keyValue.Value), keyValue.Key);
                }
            }

            if (multiPartRequest.StreamsToSend != null)
            {
                foreach (var streamToSend in multiPartRequest.StreamsToSend)
                {
                    var streamContent = new StreamContent(streamToSend.GetReadStream());
                    if (!string.IsNullOrWhiteSpace(streamToSend.ContentType))
                    {
                        // A content type that fails to parse is dropped, so that part is sent
                        // without a Content-Type header instead of failing the whole request.
                        try
                        {
                            streamContent.Headers.ContentType = new MediaTypeHeaderValue(streamToSend.ContentType);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    multipartContent.Add(streamContent, streamToSend.FieldName, streamToSend.FileName);
                }
            }
            return multipartContent;
        }

        /// <summary>
        /// Being async void, this returns to the caller at its first await, and results reach the
        /// caller only through successAction or errorAction.
        /// </summary>
        public async void MakeRequest(RestRequest restRequest, Action<RestResponse> successAction, Action<Exception> errorAction, Action<DownloadProgressChangedEventArgs> progressAction)
        {
            if (BaseApp.Platform == PlatformType.Mobile && (restRequest.RequestType.HasFlag(RequestType.BackgroundToFile) || restRequest.RequestType.HasFlag(RequestType.ForegroundToFile)))
            {
                Mvx.IoCProvider.Resolve<INLogUtil>().Debug("MakeUrlSessionRequest restRequest : " + restRequest.GetType()?.ToString(), "");
                await MakeUrlSessionRequest(restRequest, successAction, errorAction, progressAction);
            }
            else
            {
                // Every request not sent to file on the Mobile platform takes this path.
                Mvx.IoCProvider.Resolve<INLogUtil>().Debug("MakeRequestAsync restRequest : " + restRequest.Uri.ToString(), "");
                await MakeRequestAsync(restRequest, successAction, errorAction).ConfigureAwait(false);
            }
        }

        private async Task MakeUrlSessionRequest(RestRequest restRequest, Action<RestResponse> successAction, Action<Exception> errorAction, Action<DownloadProgressChangedEventArgs> progressAction)
        {
        }

        /// <summary>
        /// Sends one request and ends in exactly one callback, successAction or errorAction, unless
        /// successAction itself throws, in which case its exception is also routed to errorAction.
        /// </summary>
        private async Task MakeRequestAsync(RestRequest restRequest, Action<RestResponse> successAction, Action<Exception> errorAction)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            HttpRequestMessage requestMessage = null;
            try
            {
                lock (_cancellationTokenSources)
                {
                    // Dictionary.Add throws if the same RestRequest instance is already in flight;
                    // that exception is reported through errorAction unchanged, and the finally
                    // block leaves the other call's entry in place.
                    _cancellationTokenSources.Add(restRequest, cancellationTokenSource);
                }

                requestMessage = BuildHttpRequestMessage(restRequest);
                // The client is chosen per request, so redirect behaviour never changes for other
                // requests sharing a handler.
                var client = restRequest.AllowClientToRedirect ? _client : _noRedirectClient;
                var responseMessage = await client.SendAsync(requestMessage, cancellationTokenSource.Token).ConfigureAwait(false);
                RestResponse restResponse = new RestResponse();
                restResponse.ResponseHeaders = new Core.Network.Rest.RestResponseHeaders(responseMessage.Headers);

                // The URI on the response's request message is compared with the one asked for;
                // any difference is kept as RedirectedUri.
                if (responseMessage.RequestMessage.RequestUri != restRequest.Uri)
                {
                    // for 302 redirects, the redirected URI will be requested automatically, but need to keep track of this for iteration to work
                    restResponse.RedirectedUri = responseMessage.RequestMessage.RequestUri;
                }

                // A 302 that reaches this point, as it does on the no-redirect client, becomes an
                // error unless the request asked to ignore it; the exception keeps a way to read
                // the body later.
                if (!responseMessage.IsSuccessStatusCode && responseMessage.StatusCode == HttpStatusCode.Redirect && !restRequest.ShouldIgnoreRedirectError)
                {
                    LfWebException lfRestException = new LfWebException(responseMessage.ReasonPhrase)
                    {
                        ExceptionStatus = LfWebExceptionStatus.TooManyRedirects,
                        HttpStatusCode = (int)responseMessage.StatusCode
                    };
                    lfRestException.ContentType = responseMessage.Content?.Headers.ContentType?.MediaType;
                    lfRestException.HasContent = responseMessage.Content?.Headers.ContentLength != null && responseMessage.Content.Headers.ContentLength > 0;
                    lfRestException.GetResponseStream = () =>
                    {
                        return responseMessage.Content.ReadAsStreamAsync().Result;
                    };
                    throw lfRestException;
                }

                if (responseMessage.Content != null)
                {
                    // An unknown length is reported as -1.
                    restResponse.ContentLength = responseMessage.Content.Headers.ContentLength ?? -1;
                    if (responseMessage.Content.Headers.ContentDisposition != null)
                    {
                        // The RFC 5987 filename* value is preferred, and the plain filename is
                        // used only when it is blank.
                        string contentFileName = responseMessage.Content.Headers.ContentDisposition.FileNameStar;
                        if (string.IsNullOrWhiteSpace(contentFileName))
                        {
                            contentFileName = responseMessage.Content.Headers.ContentDisposition.FileName;
                        }
                        restResponse.SuggestedFilename = contentFileName;
                    }
                    else if (responseMessage.Content.Headers.Contains("Content-Disposition"))
                    {
                        try
                        {
                            string contentDispositionString = responseMessage.Content.Headers.GetValues("Content-Disposition").FirstOrDefault();
                            contentDispositionString = GetFileNameFromContentDisposition(contentDispositionString);
                            if (!string.IsNullOrWhiteSpace(contentDispositionString))
                            {
                                restResponse.SuggestedFilename = contentDispositionString;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(restResponse.SuggestedFilename))
                    {
                        // Non-ASCII runs are removed, so "résumé.pdf" becomes "rsum.pdf".
                        restResponse.SuggestedFilename = Regex.Replace(restResponse.SuggestedFilename, @"[^\u0000-\u007F]+", string.Empty);
                    }
                    if (responseMessage.Content.Headers.ContentType != null)
                    {
                        restResponse.ContentType = responseMessage.Content.Headers.ContentType.MediaType;
                    }
                    // The body stream is handed to successAction as is; nothing here disposes it
                    // or the response message.
                    restResponse.Stream = await responseMessage.Content.ReadAsStreamAsync().ConfigureAwait(false);
                }
                successAction?.Invoke(restResponse);
            }
            catch (Exception ex)
            {
                Exception exception = ex;
                // Both the 5-minute timeout and a call to Cancel end up here and are reported as
                // ServerNotReachable.
                if (ex is TaskCanceledException)
                {
                    exception = new LfWebException()
                    {
                        ExceptionStatus = LfWebExceptionStatus.ServerNotReachable,
                    };
                }
                else if (ex is OutOfMemoryException)
                {
                    exception = ex;
                }
                else if (!(ex is LfWebException))
                {
                    // The request's own URI is used when building the message failed before
                    // requestMessage was set.
                    exception = WrapException(ex, requestMessage?.RequestUri ?? restRequest.Uri);
                }
                errorAction?.Invoke(exception);
            }
            finally
            {
                lock (_cancellationTokenSources)
                {
                    // Removes the entry only if it still holds this call's token source, so a
                    // later call registered under the same request is not dropped.
                    if (_cancellationTokenSources.TryGetValue(restRequest, out var registeredSource) && registeredSource == cancellationTokenSource)
                    {
                        _cancellationTokenSources.Remove(restRequest);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the text after filename*=UTF-8'' up to the end of the string, else a quoted
        /// filename that closes the string, else an empty string; null or blank input comes back
        /// unchanged.
        /// </summary>
        public static string GetFileNameFromContentDisposition(string contentDisposition)
        {
            if (!string.IsNullOrWhiteSpace(contentDisposition))
            {
                // For example, "attachment; filename*=UTF-8''report%20a.pdf" yields
                // "report%20a.pdf", still percent-encoded, and "attachment; filename=\"a.txt\""
                // yields "a.txt", while an unquoted filename=a.txt yields "".
                Match match = Regex.Match(contentDisposition, @"filename\*=UTF-8''(.+)$");
                if (match.Success)
                {
                    contentDisposition = match.Groups[1].Value;
                }
                else
                {
                    match = Regex.Match(contentDisposition, @"filename=\""(.+)\""$");
                    if (match.Success)
                    {
                        contentDisposition = match.Groups[1].Value;
                    }
                    else
                    {
                        contentDisposition = "";
                    }
                }
            }

            return contentDisposition;
        }

        /// <summary>
        /// Acts only when WrapException has stored a pending certificate for the host; the lookup
        /// is case-insensitive because keys are lowercased, so "Example.COM" matches "example.com".
        /// </summary>
        public void TrustHost(string host)
        {
            if (_pendingCertificates.ContainsKey(host.ToLower()))
            {
                // Trust the certificates during request.
                var handler = _handler as AndroidClientHandler;

                if (handler != null)
                {
                    // The list is created on first use and the same instance is given to the
                    // no-redirect handler, so trust added below applies to both clients.
                    if (handler.TrustedCerts == null)
                    {
                        handler.TrustedCerts = new List<Java.Security.Cert.Certificate>();
                        _noRedirectHandler.TrustedCerts = handler.TrustedCerts;
                    }

                    // Certificates added here stay trusted for every later request on either
                    // handler (they share the list) until ResetTrustHost clears it.
                    handler.TrustedCerts.Add(_pendingCertificates[host.ToLower()]);
                    _pendingCertificates.TryRemove(host.ToLower(), out _);
                }
            }
        }

        /// <summary>
        /// Clears the certificates every TrustHost call added; when nothing was trusted yet, the
        /// list is null and nothing changes.
        /// </summary>
        public void ResetTrustHost()
        {
            var handler = _handler as AndroidClientHandler;

            if (handler != null)
            {
                if (handler.TrustedCerts != null)
                {
                    handler.TrustedCerts.Clear();
                    // Setting the list back to null, not only emptying it, returns the handlers to
                    // their state before any host was trusted.
                    handler.TrustedCerts = null;
                    _noRedirectHandler.TrustedCerts = null;
                }
            }
        }

        /// <summary>
        /// Replaces the default hostname verifier with the pinning check below for every HTTPS
        /// connection made through this handler.
        /// </summary>
        public class CustomAndroidClientHandler : AndroidClientHandler
        {
            protected override IHostnameVerifier GetSSLHostnameVerifier(HttpsURLConnection connection)
            {
                return new HostNameVerifier();
            }
        }

        public class HostNameVerifier : DefaultHostNameVerifier
        {
            /// <summary>
            /// Decides on the leaf certificate: pinning failures for cloud or on-premise hosts
            /// reject, a pin match accepts, a self-signed certificate passes only for a host the
            /// user trusted, and every other result, including a self-signed certificate on an
            /// untrusted host, falls back to the default verifier.
            /// </summary>
            public override bool Verify(string hostname, ISSLSession session)
            {
                var certs = session.GetPeerCertificates();
                string thumbprint = SecurityUtil.GetThumbPrint(certs[0] as Java.Security.Cert.X509Certificate);
                bool isLatmosDomain = HttpRestClient.IsObnevioDomainCert(certs[0] as Java.Security.Cert.X509Certificate);

                var appConfigUtil = Mvx.IoCProvider.Resolve<IAppConfigUtil>();
                CertPinningResult certPinningResult = appConfigUtil.CheckCertificate(thumbprint, isLatmosDomain);
                if (certPinningResult == CertPinningResult.SelfSignedCertCannotPass &&
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsServerHostTrusted(hostname))
                {
                    // if host is explicitly trusted, let it by regardless of thumbprint
                    return true;
                }
                else if (certPinningResult == CertPinningResult.PinPass)
                {
                    return true;
                }
                else if (certPinningResult == CertPinningResult.CloudDomainFail || certPinningResult == CertPinningResult.OnPremisePinFail)
                {
                    return false;
                }

                return base.Verify(hostname, session);
            }
        }

        /// <summary>
        /// Subject alternative names arrive as [type, value] pairs, and the type may be a .NET int
        /// or a Java Integer, so both are checked.
        /// </summary>
        private static bool IsObnevioDomainCert(Java.Security.Cert.X509Certificate certificate)
        {
            var subjectAlternativeNamesList = certificate.SubjectAlternativeNames;
            if (subjectAlternativeNamesList != null)
            {
                foreach (var subjectAlternativeName in subjectAlternativeNamesList)
                {
                    if (subjectAlternativeName != null && subjectAlternativeName.Count >= 2)
                    {
                        var v = subjectAlternativeName[0];
                        if (v != null)
                        {
                            if ((v.GetType() == typeof(Int32) && (int)v == ALT_DNS_NAME)
                               || (v.GetType() == typeof(Java.Lang.Integer) && ((Java.Lang.Integer)v).IntValue() == ALT_DNS_NAME)
                            )
                            {
                                var value = (string)subjectAlternativeName[1];
                                // Only the first DNS entry decides: with SANs "other.test" then
                                // "x.cloud-us.example", the result is false;
                                // "bucket.s3.amazonaws.com" as the first DNS entry gives true.
                                return value.ToLower().Contains(HttpRestClient.US_CLOUD_DOMAIN) || value.ToLower().Contains(HttpRestClient.CA_CLOUD_DOMAIN) || value.ToLower().Contains(HttpRestClient.AWS_S3_DOMAIN);
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Maps platform exceptions to LfWebException statuses and returns any other exception
        /// unchanged.
        /// </summary>
        protected virtual Exception WrapException(Exception ex, Uri url)
        {
            Exception returnException = ex;
            // Java's SSLException, EOFException and UnknownHostException all extend IOException,
            // so they must be checked before the IOException branch or they would be classed as
            // it.
            if (ex is Javax.Net.Ssl.SSLException)
            {
                var isHostTrustException = false;
                // trustmanager exceptions are buried in nested exception
                if (ex.InnerException is CertificateException && ex.InnerException.InnerException is CertPathValidatorException)
                {
                    Java.Security.Cert.Certificate certInChain = (ex.InnerException.InnerException as CertPathValidatorException).CertPath.Certificates.FirstOrDefault();
                    // Store the cert for later in case user elects to trust it.
                    if (certInChain != null && !string.IsNullOrEmpty(url.Host))
                    {
                        // Later failures for the same host replace the stored certificate.
                        _pendingCertificates[url.Host.ToLower()] = certInChain;
                    }

                    string thumbprint = "";
                    if (certInChain is Java.Security.Cert.X509Certificate)
                    {
                        thumbprint = SecurityUtil.GetThumbPrint(certInChain as Java.Security.Cert.X509Certificate);
                    }

                    bool isLatmosDomain = HttpRestClient.IsObnevioDomainCert(certInChain as Java.Security.Cert.X509Certificate);

                    var appConfigUtil = Mvx.IoCProvider.Resolve<IAppConfigUtil>();
                    CertPinningResult certPinningResult = appConfigUtil.CheckCertificate(thumbprint, isLatmosDomain);
                    // A certificate that matches a pin is trusted for the host straight away and
                    // reported as SslUnknownTrustError; any other result is reported as SslError,
                    // with the certificate left pending for TrustHost.
                    if (certPinningResult == CertPinningResult.PinPass)
                    {
                        isHostTrustException = true;
                        TrustHost(url.Host.ToLower());
                    }
                }
                returnException = new LfWebException(ex.Message, ex)
                {
                    ExceptionStatus = isHostTrustException ? LfWebExceptionStatus.SslUnknownTrustError : LfWebExceptionStatus.SslError
                };
            }
            else if (ex is Java.IO.EOFException)
            {
                returnException = new LfWebException(ex.Message, ex)
                {
                    ExceptionStatus = LfWebExceptionStatus.ServerNotReachable
                };
            }
            else if (ex is UnknownHostException)
            {
                returnException = new LfWebException(ex.Message, ex)
                {
                    ExceptionStatus = LfWebExceptionStatus.UnkownHostname
                };
            }
            else if (ex is Java.IO.IOException)
            {
                // An IOException whose message starts with "hostname", in any case, is treated as
                // an SSL failure; every other IOException is UnRecognized.
                if (ex.Message.ToLower().StartsWith("hostname"))
                {
                    returnException = new LfWebException(ex.Message, ex)
                    {
                        ExceptionStatus = LfWebExceptionStatus.SslError,
                    };
                }
                else
                {
                    returnException = new LfWebException(ex.Message, ex)
                    {
                        ExceptionStatus = LfWebExceptionStatus.UnRecognized
                    };
                }
            }

            return returnException;
        }


        /// <summary>
        /// Cancelling a request that is null, finished or never sent does nothing; a request in
        /// flight ends through errorAction as ServerNotReachable.
        /// </summary>
        public virtual void Cancel(RestRequest restRequest)
        {
            lock (_cancellationTokenSources)
            {
                if (restRequest != null && _cancellationTokenSources.ContainsKey(restRequest))
                {
                    _cancellationTokenSources[restRequest].Cancel();
                }
            }
        }

        public void SetCookie(Uri uri, string name, string value)
        {
            _handler.CookieContainer.Add(uri, new Cookie(name.Trim(), value.Trim()) { Domain = uri.Host, Path = uri.LocalPath });
        }

        public string GetCookie(Uri uri, string name)
        {
            // The name match ignores case, the first matching cookie wins, and its value is
            // URL-decoded; null is returned when none matches.
            foreach (Cookie cook in _handler.CookieContainer.GetCookies(uri))
            {
                if (cook.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return Mvx.IoCProvider.Resolve<IStringUtil>().UrlDecode(cook.Value);
                }
            }
            return null;
        }

        public void SetCookies(Uri uri, string cookieHeader)
        {
            // Writes to the container shared by both handlers, so the cookies go out on requests
            // from either client.
            _handler.CookieContainer.SetCookies(uri, cookieHeader);

        }

        public string GetCookies(Uri uri)
        {
            return _handler.CookieContainer.GetCookieHeader(uri);
        }

        public void SyncASPSessionCookie()
        {
        }
    }
}
