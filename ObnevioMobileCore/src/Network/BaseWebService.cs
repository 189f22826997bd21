using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json.Linq;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Operation.SessionOperation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Network
{
    /// <summary>
    /// One request to a server. The address is built from the base address the call kind picks
    /// (mobile server, forms server, RWS, PA, ACS, cloud import, Google or an absolute URL) and
    /// the [RelativePath] of the class; the request goes out through the registered IHttpService,
    /// and the reply is read in HandleStream. Callbacks run on success and on failure alike; the
    /// error alert is raised after them, so a callback can turn it off with ShouldShowAlert.
    /// </summary>
    public class BaseWebService : IWebService
    {
        #region Attributes

        /// <summary>
        /// The path of the service relative to its base address.
        /// </summary>
        [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
        public class RelativePathAttribute : Attribute
        {
            public string Path { get; private set; }

            public RelativePathAttribute(string path)
            {
                Path = path;
            }
        }

        /// <summary>
        /// The RWS handler that serves the same call; in cloud mode, when the handler list holds
        /// this id, the call goes to the RWS handler instead of the relative path.
        /// </summary>
        [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
        public class RwsHandlerIdAttribute : Attribute
        {
            public int Id { get; private set; }

            public RwsHandlerIdAttribute(int id)
            {
                Id = id;
            }
        }

        /// <summary>
        /// A failure of this call that reads as a timed-out session is reported as is, and the
        /// call is not queued for the session timeout login.
        /// </summary>
        [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
        public class IgnoreSessionTimeout : Attribute
        {
            public IgnoreSessionTimeout()
            {
            }
        }

        /// <summary>
        /// Marks a demo service: the body is sent bare and the reply is not wrapped in "d".
        /// </summary>
        [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
        public class DemoApiService : Attribute
        {
            public DemoApiService()
            {
            }
        }

        #endregion Attributes

        #region Static

        /// <summary>
        /// The mobile server every call without another call kind goes to.
        /// </summary>
        public static Uri ServerUri { get; set; }

        /// <summary>
        /// The forms server of the forms calls.
        /// </summary>
        public static Uri FormsServerUri { get; set; }

        /// <summary>
        /// The cloud import service.
        /// </summary>
        public static Uri CloudImportServiceUri { get; set; }

        /// <summary>
        /// Calls that failed because the session timed out, waiting for the session timeout
        /// login to send them again.
        /// </summary>
        static readonly List<BaseWebService> FailedRequests = new List<BaseWebService>();

        /// <summary>
        /// Drops the calls waiting for the session timeout login. Each one completes with its
        /// error, without an alert, so nothing waits on it any longer.
        /// </summary>
        public static void ClearFailedRequest()
        {
            List<BaseWebService> requests;
            lock (FailedRequests)
            {
                requests = FailedRequests.ToList();
                FailedRequests.Clear();
            }
            foreach (var request in requests)
            {
                request.ShouldShowAlert = false;
                request.Complete(false);
            }
        }

        /// <summary>
        /// Sends again the calls that failed while the session was timed out; their callbacks
        /// run when the new replies arrive.
        /// </summary>
        public static void ResendFailedRequest()
        {
            List<BaseWebService> requests;
            lock (FailedRequests)
            {
                requests = FailedRequests.ToList();
                FailedRequests.Clear();
            }
            foreach (var request in requests)
            {
                request.Retry();
            }
        }

        /// <summary>
        /// Joins the parameters as "a=1&amp;b=x%20y"; a null value gives "a=", booleans are sent
        /// as "true"/"false". Returns an empty string for no parameters.
        /// </summary>
        public static string MakeQueryString(Dictionary<string, object> parameters)
        {
            if (parameters == null || parameters.Count == 0)
                return string.Empty;

            var sb = new StringBuilder();
            foreach (var kvp in parameters)
            {
                if (sb.Length > 0)
                    sb.Append('&');
                sb.Append(Uri.EscapeDataString(kvp.Key));
                sb.Append('=');
                string value;
                if (kvp.Value == null)
                    value = string.Empty;
                else if (kvp.Value is bool)
                    value = ((bool)kvp.Value) ? "true" : "false";
                else if (kvp.Value is IFormattable)
                    value = ((IFormattable)kvp.Value).ToString(null, System.Globalization.CultureInfo.InvariantCulture);
                else
                    value = kvp.Value.ToString();
                sb.Append(Uri.EscapeDataString(value));
            }
            return sb.ToString();
        }

        #endregion Static

        #region Fields

        ResponseCallBack _callback;
        readonly List<IWebServiceIndicator> _indicators = new List<IWebServiceIndicator>();
        RestRequest _restRequest;
        Uri _realServerUri;
        MvxSubscriptionToken _logoutToken;
        int _sendCount;

        #endregion Fields

        public BaseWebService()
        {
            ShouldUseAsync = true;
            ShouldShowAlert = true;
            ShouldShowIndicator = true;
        }

        #region Options

        public bool ShouldUseAsync { get; set; }

        public bool ShouldShowAlert { get; set; }

        public bool ShouldShowIndicator { get; set; }

        /// <summary>
        /// Lets a session call (login, logout, server info) that carries an RWS handler id go to
        /// that handler; other calls with a handler id go there whenever the handler is available.
        /// </summary>
        public bool CallLFMS { get; set; }

        #endregion Options

        #region State and response

        public bool IsCompleted { get; protected set; }

        public bool IsAborted { get; protected set; }

        public bool HasError { get; set; }

        public Error Error { get; set; }

        /// <summary>
        /// The reply as text: the JSON of the call, or the text of a text reply.
        /// </summary>
        public virtual string ResponseData { get; set; }

        public byte[] ResponseBody { get; protected set; }

        public string ResponseContentType { get; protected set; }

        public string ResponseSuggestedFilename { get; protected set; }

        public string DownloadTempFilePath { get; protected set; }

        public event DownloadProgressChangedEventHandler DownloadProgressChanged;

        /// <summary>
        /// Set while a Send waits in SendAsync; completed with HasError.
        /// </summary>
        protected TaskCompletionSource<bool> SendTask { get; set; }

        protected IMvxJsonConverter JsonConverter
        {
            get { return Mvx.IoCProvider.Resolve<IMvxJsonConverter>(); }
        }

        #endregion State and response

        #region Address

        /// <summary>
        /// The [RelativePath] of the class, or null when it has none.
        /// </summary>
        public virtual string ServiceRelativePath
        {
            get
            {
                return GetType().GetTypeInfo().GetCustomAttribute<RelativePathAttribute>()?.Path;
            }
        }

        /// <summary>
        /// An absolute address that replaces the built one (downloads by link, WOPI).
        /// </summary>
        public string AbsoluteUrl { get; set; }

        /// <summary>
        /// The base address of this call. Unless set, the one the call kind picks.
        /// </summary>
        public Uri RealServerUri
        {
            get { return _realServerUri ?? DefaultServerUri(); }
            set { _realServerUri = value; }
        }

        public virtual bool IsFormsApiCall { get { return false; } }

        /// <summary>
        /// True for calls sent to the RWS handler of their [RwsHandlerId].
        /// </summary>
        public virtual bool IsRwsApiCall { get { return IsRoutedToRwsHandler; } }

        public virtual bool IsPAContainerApiCall { get { return false; } }

        public virtual bool IsPAApiCall { get { return false; } }

        public virtual bool IsAcsApiCall { get { return false; } }

        public virtual bool IsCloudImportServiceApiCall { get { return false; } }

        public virtual bool IsGoolgeApiCall { get { return false; } }

        public virtual bool IsWOPICall { get { return false; } }

        /// <summary>
        /// Whether the reply is text to keep as is rather than a file.
        /// </summary>
        public virtual bool ExpectTextResponse { get { return false; } }

        /// <summary>
        /// Whether a redirect of the mobile server moves ServerUri to the redirected server.
        /// </summary>
        protected virtual bool ShouldTryHttpRedirect { get { return false; } }

        /// <summary>
        /// The handler id of [RwsHandlerId], or null.
        /// </summary>
        int? RwsHandlerId
        {
            get { return GetType().GetTypeInfo().GetCustomAttribute<RwsHandlerIdAttribute>()?.Id; }
        }

        /// <summary>
        /// In cloud mode a call with an available handler id goes to RWS; session calls only when
        /// CallLFMS asks for it.
        /// </summary>
        bool IsRoutedToRwsHandler
        {
            get
            {
                var id = RwsHandlerId;
                if (id == null || !Mvx.IoCProvider.CanResolve<IRwsManager>())
                    return false;
                if (GetType().GetTypeInfo().GetCustomAttribute<IgnoreSessionTimeout>() != null && !CallLFMS)
                    return false;
                var rwsManager = Mvx.IoCProvider.Resolve<IRwsManager>();
                return rwsManager.IsRwsOn && rwsManager.IsRwsHandlerAvailable(id.Value);
            }
        }

        static ServerContext Context
        {
            get { return Mvx.IoCProvider.Resolve<IContextManager>().ServerContext; }
        }

        static Uri ToUri(string url)
        {
            return string.IsNullOrWhiteSpace(url) ? null : new Uri(url);
        }

        /// <summary>
        /// The base address the call kind picks.
        /// </summary>
        Uri DefaultServerUri()
        {
            if (IsWOPICall)
                return ToUri(AbsoluteUrl);
            if (IsGoolgeApiCall)
                return new Uri("https://maps.googleapis.com/maps/api/");
            if (IsCloudImportServiceApiCall)
                return CloudImportServiceUri;
            if (IsFormsApiCall)
                return FormsServerUri;
            if (IsPAContainerApiCall)
                return ToUri(Context.PAContainerUrl);
            if (IsPAApiCall)
                return ToUri(Context.PAUrl);
            if (IsAcsApiCall)
                return ToUri(Context.ACSBaseUrl);
            if (IsRwsApiCall)
                return ToUri(Context.RwsBaseUrl);
            return ServerUri;
        }

        /// <summary>
        /// A base address with a trailing slash, so the relative path is added after it.
        /// </summary>
        static Uri AsBase(Uri uri)
        {
            var text = uri.GetComponents(UriComponents.SchemeAndServer | UriComponents.Path, UriFormat.UriEscaped);
            return text.EndsWith("/") ? new Uri(text) : new Uri(text + "/");
        }

        /// <summary>
        /// The address of the call without its query parameters: AbsoluteUrl when set, the RWS
        /// handler path when the call is routed there, else the base address plus the relative
        /// path. Null when no base address is known.
        /// </summary>
        public virtual Uri BuildServerUri()
        {
            if (!string.IsNullOrWhiteSpace(AbsoluteUrl))
                return new Uri(AbsoluteUrl);

            if (IsRoutedToRwsHandler)
            {
                var rwsBase = ToUri(Context.RwsBaseUrl);
                var handlerPath = Mvx.IoCProvider.Resolve<IRwsManager>().RwsRelativePath(RwsHandlerId.Value);
                if (rwsBase != null && handlerPath != null)
                    return new Uri(AsBase(rwsBase), handlerPath);
            }

            var baseUri = RealServerUri;
            if (baseUri == null)
                return null;
            var path = ServiceRelativePath;
            if (string.IsNullOrEmpty(path))
                return baseUri;
            path = path.TrimStart('/');
            if (_realServerUri != null || baseUri == ServerUri)
                MapToVirtualDirectory(ref baseUri, ref path);
            return new Uri(AsBase(baseUri), path);
        }

        /// <summary>
        /// The first segment of the mobile server paths names the default virtual directory
        /// ("WebAccessMobile/…"); a server configured under another one ("https://host/mobile/")
        /// serves them under that one instead: "https://host/mobile/WebAccessMobileService/…". So
        /// does a mobile server the call is sent to by address (RealServerUri: the app logs' server).
        /// </summary>
        static void MapToVirtualDirectory(ref Uri baseUri, ref string path)
        {
            if (!path.StartsWith(DefaultVirtualDirectory + "/", StringComparison.OrdinalIgnoreCase))
                return;
            var virtualDirectory = baseUri.GetVirtualDirectory();
            if (string.IsNullOrEmpty(virtualDirectory))
                return;
            baseUri = baseUri.ReplaceVirtualDirectory(virtualDirectory);
            path = path.Substring(DefaultVirtualDirectory.Length + 1);
        }

        const string DefaultVirtualDirectory = "WebAccessMobile";

        /// <summary>
        /// Query parameters added to the address; null for none.
        /// </summary>
        public virtual Dictionary<string, object> GetQueryParameters()
        {
            return null;
        }

        protected void AddStringParameter(Dictionary<string, object> parameters, string key, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
                parameters[key] = value;
        }

        protected void AddIntegerParameter(Dictionary<string, object> parameters, string key, int? value)
        {
            if (value.HasValue)
                parameters[key] = value.Value;
        }

        protected void AddBoolParameter(Dictionary<string, object> parameters, string key, bool? value)
        {
            if (value.HasValue)
                parameters[key] = value.Value;
        }

        #endregion Address

        #region Request

        /// <summary>
        /// The request of this call; the default is a GET that reads the reply.
        /// </summary>
        protected virtual RestRequest CreateRequestObject(Uri url)
        {
            return new RestRequest(url, "GET", "*/*");
        }

        /// <summary>
        /// Builds the address with its query string and the request for it.
        /// </summary>
        public virtual RestRequest BuildRequest()
        {
            var url = BuildServerUri();
            if (url == null)
                throw new ErrorException(new Error(Strings.MSG_SERVER_URL_INVALID));

            var query = MakeQueryString(GetQueryParameters());
            if (!string.IsNullOrEmpty(query))
            {
                var text = url.AbsoluteUri;
                url = new Uri(text + (string.IsNullOrEmpty(url.Query) ? "?" : (text.EndsWith("?") || text.EndsWith("&") ? "" : "&")) + query);
            }

            var request = CreateRequestObject(url);
            request.BaseUri = RealServerUri;
            return request;
        }

        #endregion Request

        #region Callbacks and indicators

        public virtual void AddResponseCallback(ResponseCallBack callback)
        {
            _callback += callback;
        }

        public virtual void RemoveResponseCallback(ResponseCallBack callback)
        {
            _callback -= callback;
        }

        public ResponseCallBack GetResponseCallBack()
        {
            return _callback;
        }

        public void AddIndicator(IWebServiceIndicator indicator)
        {
            lock (_indicators)
            {
                if (indicator != null && !_indicators.Contains(indicator))
                    _indicators.Add(indicator);
            }
        }

        public void RemoveIndicator(IWebServiceIndicator indicator)
        {
            lock (_indicators)
            {
                _indicators.Remove(indicator);
            }
        }

        void ForEachIndicator(Action<IWebServiceIndicator> action)
        {
            if (!ShouldShowIndicator)
                return;
            List<IWebServiceIndicator> indicators;
            lock (_indicators)
            {
                indicators = _indicators.ToList();
            }
            foreach (var indicator in indicators)
            {
                try
                {
                    action(indicator);
                }
                catch (Exception e)
                {
                    Log(e);
                }
            }
        }

        /// <summary>
        /// Runs the callbacks added to this call, then completes SendTask with HasError.
        /// </summary>
        protected virtual void ExecuteCallBack()
        {
            IsCompleted = true;
            try
            {
                _callback?.Invoke(this);
            }
            catch (Exception e)
            {
                Log(e);
            }
            if (SendTask != null)
            {
                var task = SendTask;
                SendTask = null;
                task.TrySetResult(HasError);
            }
        }

        static void Log(Exception e)
        {
            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                Mvx.IoCProvider.Resolve<INLogUtil>().Error(e.Message, "");
        }

        #endregion Callbacks and indicators

        #region Messages

        /// <summary>
        /// Subscribes to the logout message while the call is in flight, so a logout cancels it.
        /// </summary>
        protected virtual void SubscribeMessage()
        {
            if (_logoutToken == null && Mvx.IoCProvider.CanResolve<IMvxMessenger>())
                _logoutToken = Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<LogoutMessage>(OnLogout);
        }

        protected virtual void UnsubscribeMessage()
        {
            var token = _logoutToken;
            _logoutToken = null;
            token?.Dispose();
        }

        void OnLogout(LogoutMessage message)
        {
            if (message.Sender != this && !IsCompleted)
                Cancel();
        }

        #endregion Messages

        #region Send

        /// <summary>
        /// Sends the call; the result comes through the callbacks. With ShouldUseAsync the
        /// request is built and handed on from a worker thread.
        /// </summary>
        public virtual void Send()
        {
            if (ShouldUseAsync)
                Task.Run(() => SendRequest());
            else
                SendRequest();
        }

        /// <summary>
        /// Sends the call and completes with HasError once the callbacks have run (true means
        /// error).
        /// </summary>
        public Task<bool> SendAsync()
        {
            var task = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            SendTask = task;
            Send();
            return task.Task;
        }

        /// <summary>
        /// Sends the same call again, with the same callbacks.
        /// </summary>
        protected void Retry()
        {
            Send();
        }

        public virtual void Cancel()
        {
            if (IsCompleted)
                return;
            IsAborted = true;
            var request = _restRequest;
            if (request != null && Mvx.IoCProvider.CanResolve<IHttpService>())
                Mvx.IoCProvider.Resolve<IHttpService>().Cancel(request);
        }

        void SendRequest()
        {
            int sendNumber;
            lock (_indicators)
            {
                sendNumber = ++_sendCount;
            }
            IsCompleted = false;
            IsAborted = false;
            HasError = false;
            Error = null;
            ResponseBody = null;
            DownloadTempFilePath = null;

            SubscribeMessage();
            ForEachIndicator(indicator => indicator.StartIndicating(this));

            RestRequest request;
            try
            {
                request = BuildRequest();
                _restRequest = request;
            }
            catch (Exception e)
            {
                OnError(sendNumber, e);
                return;
            }

            try
            {
                Mvx.IoCProvider.Resolve<IHttpService>().MakeRequest(request,
                    response => OnResponse(sendNumber, response),
                    exception => OnError(sendNumber, exception),
                    OnDownloadProgress);
            }
            catch (Exception e)
            {
                OnError(sendNumber, e);
            }
        }

        bool IsCurrent(int sendNumber)
        {
            lock (_indicators)
            {
                return sendNumber == _sendCount;
            }
        }

        void OnDownloadProgress(DownloadProgressChangedEventArgs e)
        {
            DownloadProgressChanged?.Invoke(e);
        }

        void OnResponse(int sendNumber, RestResponse response)
        {
            if (!IsCurrent(sendNumber))
                return;
            if (IsAborted)
            {
                SetCanceled();
                Complete();
                return;
            }
            try
            {
                // Set before HandleStream, so overrides can check the reply type before reading it.
                ResponseContentType = response.ContentType;
                ResponseSuggestedFilename = response.SuggestedFilename;
                FollowRedirect(response);
                HandleStream(response);
            }
            catch (ErrorException e)
            {
                HasError = true;
                Error = e.Error;
            }
            catch (Exception e)
            {
                HasError = true;
                Error = new Error(Strings.MSG_UNEXPECTED_ERROR) { Exp = e, StackTrace = e.StackTrace };
                Log(e);
            }
            // A Retry from the parse (a dispatched demo server) sends again; that send completes.
            if (!IsCurrent(sendNumber))
                return;
            Complete();
        }

        async void OnError(int sendNumber, Exception exception)
        {
            if (!IsCurrent(sendNumber))
                return;
            try
            {
                if (IsAborted)
                    SetCanceled();
                else
                    await HandleErrorAsync(exception);
            }
            catch (Exception e)
            {
                HasError = true;
                Error = new Error(e);
            }
            if (!IsCurrent(sendNumber))
                return;
            Complete();
        }

        void SetCanceled()
        {
            HasError = true;
            Error = new Error(Strings.UI_CANCELED);
            ShouldShowAlert = false;
        }

        /// <summary>
        /// When the mobile server answered from another address and the call may follow
        /// redirects, ServerUri moves to the redirected server.
        /// </summary>
        void FollowRedirect(RestResponse response)
        {
            if (!ShouldTryHttpRedirect || response.RedirectedUri == null || _realServerUri != null || !string.IsNullOrWhiteSpace(AbsoluteUrl))
                return;
            var path = ServiceRelativePath;
            if (string.IsNullOrEmpty(path) || ServerUri == null)
                return;
            var baseUri = ServerUri;
            path = path.TrimStart('/');
            MapToVirtualDirectory(ref baseUri, ref path);
            var redirected = response.RedirectedUri.GetComponents(UriComponents.SchemeAndServer | UriComponents.Path, UriFormat.UriEscaped);
            if (redirected.EndsWith(path, StringComparison.OrdinalIgnoreCase))
                ServerUri = new Uri(redirected.Substring(0, redirected.Length - path.Length));
        }

        /// <summary>
        /// Ends the call: a timed-out session queues it for the session timeout login, otherwise
        /// the callbacks run and then the alert is raised.
        /// </summary>
        void Complete(bool queueOnSessionTimeout = true)
        {
            UnsubscribeMessage();

            if (queueOnSessionTimeout && HasError && !IsAborted && IsSessionTimeout(Error) &&
                GetType().GetTypeInfo().GetCustomAttribute<IgnoreSessionTimeout>() == null)
            {
                bool first;
                lock (FailedRequests)
                {
                    if (FailedRequests.Contains(this))
                        return;
                    FailedRequests.Add(this);
                    first = FailedRequests.Count == 1;
                }
                ForEachIndicator(indicator => indicator.StopIndicating(this));
                if (first)
                {
                    try
                    {
                        SessionTimeoutOperation.HandleSesionTimeout();
                    }
                    catch (Exception e)
                    {
                        Log(e);
                    }
                }
                return;
            }

            ExecuteCallBack();
            ForEachIndicator(indicator => indicator.StopIndicating(this));

            if (HasError && ShouldShowAlert && Error != null && Mvx.IoCProvider.CanResolve<IErrorReporter>())
            {
                try
                {
                    Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(Error, null);
                }
                catch (Exception e)
                {
                    Log(e);
                }
            }
        }

        /// <summary>
        /// A session that timed out is reported as code 9 from the add-on, or by the server's
        /// session messages.
        /// </summary>
        static bool IsSessionTimeout(Error error)
        {
            if (error == null)
                return false;
            if (error.Source == ErrorSource.AddOn && error.Code == 9)
                return true;
            var message = error.Message ?? "";
            return message.Contains("Session timeout") || message.Contains("The current session has been terminated");
        }

        #endregion Send

        #region Response

        /// <summary>
        /// Reads the reply: a Download goes to a temp file (and ResponseBody), DownloadResponseBody to ResponseBody
        /// (and text to ResponseData when the call expects text), anything else is read whole; text replies go to ResponseData and JSON replies through
        /// ParseResponseJsonData.
        /// </summary>
        protected virtual void HandleStream(RestResponse restResponse)
        {
            ResponseContentType = restResponse.ContentType;
            ResponseSuggestedFilename = restResponse.SuggestedFilename;

            var requestType = _restRequest?.RequestType ?? RequestType.Genernal;
            if (requestType == RequestType.Download || requestType.HasFlag(RequestType.BackgroundToFile) || requestType.HasFlag(RequestType.ForegroundToFile))
            {
                SaveToTempFile(restResponse);
                // A plain download's body is kept too: Android's briefcase export writes ResponseBody.
                if (requestType == RequestType.Download)
                    ResponseBody = File.ReadAllBytes(DownloadTempFilePath);
                return;
            }

            byte[] body = restResponse.Stream == null ? new byte[0] : ReadAll(restResponse.Stream, restResponse.ContentLength);
            ResponseBody = body;
            if (requestType == RequestType.DownloadResponseBody)
            {
                // A page or script fetched whole for a text-reading caller (the offline form
                // download) is also kept as text.
                if (ExpectTextResponse && IsText(restResponse.ContentType))
                    ResponseData = Encoding.UTF8.GetString(body, 0, body.Length);
                return;
            }

            bool isJson = IsJson(restResponse.ContentType, body);
            bool typed = IsTypedService;
            if (ExpectTextResponse || isJson || IsText(restResponse.ContentType) || typed)
            {
                var text = Encoding.UTF8.GetString(body, 0, body.Length);
                if (IsFormsApiCall && IsHtmlError(restResponse.ContentType, text))
                {
                    HandleFormError(text, false, (int)restResponse.StatusCode);
                    return;
                }
                if (isJson && IsServerError(text))
                    throw new ErrorException(ParseError(text, null));
                if (isJson)
                {
                    ParseResponseJsonData(text);
                }
                else if (typed && !ExpectTextResponse && !string.IsNullOrWhiteSpace(text))
                {
                    // A typed call answered with an HTML page got the server's error or sign-in
                    // page; any other text is a bare JSON value ("abc", true, 12) and is parsed.
                    if (IsHtml(restResponse.ContentType, text))
                        throw new ErrorException(new Error(HtmlTitle(text) ?? Strings.MSG_UNEXPECTED_ERROR));
                    ParseResponseJsonData(text);
                }
                else
                {
                    ResponseData = text;
                }
            }
        }

        /// <summary>
        /// Whether the class derives from BaseWebService&lt;T&gt;, whose replies are JSON objects.
        /// </summary>
        bool IsTypedService
        {
            get
            {
                for (var type = GetType(); type != null; type = type.GetTypeInfo().BaseType)
                {
                    if (type.GetTypeInfo().IsGenericType && type.GetGenericTypeDefinition() == typeof(BaseWebService<>))
                        return true;
                }
                return false;
            }
        }

        static bool IsHtml(string contentType, string text)
        {
            if (!string.IsNullOrEmpty(contentType) && contentType.IndexOf("html", StringComparison.OrdinalIgnoreCase) >= 0)
                return true;
            var start = text.TrimStart();
            return start.StartsWith("<!DOCTYPE html", StringComparison.OrdinalIgnoreCase) || start.StartsWith("<html", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The title of an HTML page, or null.
        /// </summary>
        static string HtmlTitle(string html)
        {
            var match = System.Text.RegularExpressions.Regex.Match(html ?? "", "<title>(.*?)</title>", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
            if (!match.Success)
                return null;
            var title = System.Net.WebUtility.HtmlDecode(match.Groups[1].Value).Trim();
            return string.IsNullOrWhiteSpace(title) ? null : title;
        }

        /// <summary>
        /// Keeps the JSON text of the reply; typed services turn it into their response object.
        /// </summary>
        protected virtual void ParseResponseJsonData(string jsonString)
        {
            ResponseData = jsonString;
        }

        void SaveToTempFile(RestResponse restResponse)
        {
            var path = !string.IsNullOrEmpty(restResponse.DownloadTempFilePath) ? restResponse.DownloadTempFilePath : null;
            if (path == null || !File.Exists(path))
            {
                var name = Guid.NewGuid().ToString();
                path = Mvx.IoCProvider.CanResolve<IOfflineFileManager>()
                    ? Mvx.IoCProvider.Resolve<IOfflineFileManager>().GetTempFilePath(name)
                    : Path.Combine(Path.GetTempPath(), name);
                var folder = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(folder))
                    Directory.CreateDirectory(folder);
                using (var file = File.Create(path))
                {
                    if (restResponse.Stream != null)
                    {
                        var buffer = new byte[81920];
                        long received = 0;
                        int read;
                        while ((read = restResponse.Stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            if (IsAborted)
                                throw new LfWebException(Strings.UI_CANCELED) { ExceptionStatus = LfWebExceptionStatus.Canceled };
                            file.Write(buffer, 0, read);
                            received += read;
                            OnDownloadProgress(new DownloadProgressChangedEventArgs(restResponse.ContentLength, received));
                        }
                    }
                }
            }
            DownloadTempFilePath = path;
        }

        static byte[] ReadAll(Stream stream, long length)
        {
            using (var ms = length > 0 && length < int.MaxValue ? new MemoryStream((int)length) : new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        static bool IsJson(string contentType, byte[] body)
        {
            if (!string.IsNullOrEmpty(contentType) && contentType.IndexOf("json", StringComparison.OrdinalIgnoreCase) >= 0)
                return true;
            if (!string.IsNullOrEmpty(contentType) && !contentType.StartsWith("text/", StringComparison.OrdinalIgnoreCase))
                return false;
            foreach (var b in body)
            {
                if (b == ' ' || b == '\r' || b == '\n' || b == '\t' || b == 0xEF || b == 0xBB || b == 0xBF)
                    continue;
                return b == '{' || b == '[';
            }
            return false;
        }

        static bool IsText(string contentType)
        {
            return !string.IsNullOrEmpty(contentType) &&
                   (contentType.StartsWith("text/", StringComparison.OrdinalIgnoreCase) ||
                    contentType.IndexOf("xml", StringComparison.OrdinalIgnoreCase) >= 0 ||
                    contentType.IndexOf("javascript", StringComparison.OrdinalIgnoreCase) >= 0);
        }

        static bool IsHtmlError(string contentType, string text)
        {
            return !string.IsNullOrEmpty(contentType) && contentType.IndexOf("text/html", StringComparison.OrdinalIgnoreCase) >= 0
                && text.IndexOf("<title>Error", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// A mobile server reply without "d" that carries an error object (Message with a Code,
        /// Source or exception details) is a failure.
        /// </summary>
        bool IsServerError(string json)
        {
            if (IsFormsApiCall || IsPAContainerApiCall || IsPAApiCall || IsAcsApiCall || IsWOPICall || IsGoolgeApiCall || IsCloudImportServiceApiCall)
                return false;
            try
            {
                var token = JToken.Parse(json) as JObject;
                if (token == null || token.Property("d") != null)
                    return false;
                return token.Property("Message") != null &&
                       (token.Property("Code") != null || token.Property("CodeString") != null ||
                        token.Property("Source") != null || token.Property("ExceptionType") != null ||
                        token.Property("StackTrace") != null);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads an Error from an error reply (bare or wrapped in "d"); the fallback message is
        /// used when the text holds none.
        /// </summary>
        Error ParseError(string text, string fallbackMessage)
        {
            Error error = null;
            try
            {
                var token = JToken.Parse(text);
                if (token is JObject obj)
                {
                    var inner = obj.Property("d")?.Value as JObject ?? obj;
                    error = inner.ToObject<Error>();
                    if (string.IsNullOrEmpty(error?.Message))
                        error.Message = (string)(inner.GetValue("message", StringComparison.OrdinalIgnoreCase) ?? inner.GetValue("error", StringComparison.OrdinalIgnoreCase));
                }
            }
            catch (Exception)
            {
                error = null;
            }
            if (error == null || string.IsNullOrEmpty(error.Message))
            {
                error = new Error(fallbackMessage ?? (string.IsNullOrWhiteSpace(text) ? Strings.MSG_UNEXPECTED_ERROR : text));
            }
            return error;
        }

        #endregion Response

        #region Errors

        /// <summary>
        /// Turns a failure into Error: transport failures get a message for their kind, an HTTP
        /// error reply is read for the server's error (forms replies through HandleFormError).
        /// </summary>
        protected virtual async Task HandleErrorAsync(Exception e)
        {
            HasError = true;
            if (e is ErrorException)
            {
                Error = ((ErrorException)e).Error;
                return;
            }

            var webException = e as LfWebException;
            if (webException == null)
            {
                Error = new Error(e.Message) { Exp = e, StackTrace = e.StackTrace };
                return;
            }

            switch (webException.ExceptionStatus)
            {
                case LfWebExceptionStatus.Canceled:
                    SetCanceled();
                    return;
                case LfWebExceptionStatus.DnsFailure:
                case LfWebExceptionStatus.UnkownHostname:
                case LfWebExceptionStatus.ServerNotReachable:
                    Error = new Error(IsFormsApiCall ? Strings.MSG_ERROR_FORM_UNREACHABLE : Strings.MSG_SERVER_NOT_FOUND) { Exp = e };
                    return;
                case LfWebExceptionStatus.UntrustedCertificate:
                case LfWebExceptionStatus.SslError:
                case LfWebExceptionStatus.SslUnknownTrustError:
                    Error = new Error(Strings.MSG_CERTIFICATE_INVALID) { Exp = e };
                    return;
                case LfWebExceptionStatus.GeneralConnectionFailure:
                case LfWebExceptionStatus.NeedRetry:
                    Error = new Error(Strings.MSG_NETWORK_FAILURE) { Exp = e };
                    return;
            }

            string body = null;
            if (webException.GetResponseStream != null)
            {
                try
                {
                    body = await Task.Run(() =>
                    {
                        using (var stream = webException.GetResponseStream())
                        using (var reader = new StreamReader(stream))
                        {
                            return reader.ReadToEnd();
                        }
                    });
                }
                catch (Exception)
                {
                    body = null;
                }
            }

            bool isJson = !string.IsNullOrEmpty(webException.ContentType) && webException.ContentType.IndexOf("json", StringComparison.OrdinalIgnoreCase) >= 0;
            if (IsFormsApiCall)
            {
                HandleFormError(body ?? "", isJson, webException.HttpStatusCode);
                return;
            }

            if (!string.IsNullOrWhiteSpace(body) && (isJson || body.TrimStart().StartsWith("{")))
                Error = ParseError(body, e.Message);
            else
                Error = new Error(e.Message) { Exp = e };
            if (Error.Code == 0 && webException.HttpStatusCode != 0 && string.IsNullOrEmpty(Error.CodeString))
                Error.CodeString = webException.HttpStatusCode.ToString();
        }

        /// <summary>
        /// Turns a forms server error reply into Error: a JSON reply gives its message, an HTML
        /// page its title. Returns true when the reply held a message.
        /// </summary>
        protected virtual bool HandleFormError(string responseString, bool isJson = false, int httpStatusCode = 0)
        {
            HasError = true;
            string message = null;
            if (!string.IsNullOrWhiteSpace(responseString))
            {
                if (isJson || responseString.TrimStart().StartsWith("{"))
                {
                    try
                    {
                        var obj = JToken.Parse(responseString) as JObject;
                        var token = obj?.GetValue("message", StringComparison.OrdinalIgnoreCase)
                                    ?? obj?.GetValue("errorMessage", StringComparison.OrdinalIgnoreCase)
                                    ?? obj?.GetValue("error", StringComparison.OrdinalIgnoreCase);
                        if (token is JObject inner)
                            token = inner.GetValue("message", StringComparison.OrdinalIgnoreCase);
                        message = token?.Type == JTokenType.String ? (string)token : token?.ToString();
                    }
                    catch (Exception)
                    {
                        message = null;
                    }
                }
                else
                {
                    message = HtmlTitle(responseString);
                }
            }

            Error = new Error(string.IsNullOrWhiteSpace(message) ? Strings.MSG_UNEXPECTED_FORMS_ERROR : message)
            {
                Source = ErrorSource.Forms,
                Code = httpStatusCode,
            };
            return !string.IsNullOrWhiteSpace(message);
        }

        #endregion Errors
    }
}
