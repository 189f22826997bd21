// Stands in for Mono.Android's Android.Webkit.WebView, WebSettings, WebViewClient, WebChromeClient and
// their helper types (an embedded browser). No page is rendered. Loading a URL or data records it
// in the history, loads the page as WebPage does (the client may intercept it or take a redirect
// over) once the caller has returned, as a device does, runs its scripts (PageScript, when the
// settings enable JavaScript) with the script bridges added before the load, and tells the clients
// that the page started and finished (or the error); a script evaluation (or a javascript: URL)
// runs in the shown page, its value handed to the callback as JSON. TypeIntoPage and SubmitPage
// are what a user does on the page's form; a submit listener of the page may cancel the submit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
    [Register ("android/webkit/ValueCallback", "", "Android.Webkit.IValueCallbackInvoker")]
    public interface IValueCallback : IJavaObject
    {
        void OnReceiveValue (Java.Lang.Object value);
    }

    [Register ("android/webkit/DownloadListener", "", "Android.Webkit.IDownloadListenerInvoker")]
    public interface IDownloadListener : IJavaObject
    {
        void OnDownloadStart (string url, string userAgent, string contentDisposition, string mimetype, long contentLength);
    }

    /// <summary>Marks a method a page's script may call through AddJavascriptInterface.</summary>
    [AttributeUsage (AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class JavascriptInterfaceAttribute : Attribute
    {
    }

    public enum CacheModes
    {
        Default = -1,
        Normal = 0,
        CacheElseNetwork = 1,
        NoCache = 2,
        CacheOnly = 3,
    }

    public enum ClientError
    {
        Unknown = -1,
        HostLookup = -2,
        UnsupportedAuthScheme = -3,
        Authentication = -4,
        ProxyAuthentication = -5,
        Connect = -6,
        Io = -7,
        Timeout = -8,
        RedirectLoop = -9,
        UnsupportedScheme = -10,
        FailedSslHandshake = -11,
        BadUrl = -12,
        File = -13,
        FileNotFound = -14,
        TooManyRequests = -15,
    }

    [Register ("android/webkit/WebResourceRequest", "", "Android.Webkit.IWebResourceRequestInvoker")]
    public interface IWebResourceRequest : IJavaObject
    {
        Android.Net.Uri Url { get; }
        bool IsForMainFrame { get; }
        bool HasGesture { get; }
        string Method { get; }
        IDictionary<string, string> RequestHeaders { get; }
        bool IsRedirect { get; }
    }

    /// <summary>A request the web view reports to its client.</summary>
    internal sealed class PlainWebResourceRequest : Java.Lang.Object, IWebResourceRequest
    {
        public PlainWebResourceRequest (string url, bool mainFrame, string method = "GET", bool redirect = false)
        {
            // HasGesture is always false and RequestHeaders always empty here, even for headers
            // passed to LoadUrl; Android reports the real gesture and headers.
            Url = Android.Net.Uri.Parse (url);
            IsForMainFrame = mainFrame;
            Method = method;
            IsRedirect = redirect;
        }

        public Android.Net.Uri Url { get; }
        public bool IsForMainFrame { get; }
        public bool HasGesture => false;
        public string Method { get; }
        public IDictionary<string, string> RequestHeaders { get; } = new Dictionary<string, string> ();
        public bool IsRedirect { get; }
    }

    [Register ("android/webkit/WebResourceError", DoNotGenerateAcw = true)]
    public abstract class WebResourceError : Java.Lang.Object
    {
        public abstract ClientError ErrorCode { get; }
        public abstract Java.Lang.ICharSequence DescriptionFormatted { get; }
        public string Description => DescriptionFormatted?.ToString ();
    }

    [Register ("android/webkit/WebResourceResponse", DoNotGenerateAcw = true)]
    public class WebResourceResponse : Java.Lang.Object
    {
        public WebResourceResponse (string mimeType, string encoding, Stream data)
        {
            MimeType = mimeType;
            Encoding = encoding;
            Data = data;
        }

        public WebResourceResponse (string mimeType, string encoding, int statusCode, string reasonPhrase, IDictionary<string, string> responseHeaders, Stream data)
            : this (mimeType, encoding, data)
        {
            StatusCode = statusCode;
            ReasonPhrase = reasonPhrase;
            ResponseHeaders = responseHeaders;
        }

        public string MimeType { get; set; }
        public string Encoding { get; set; }
        public Stream Data { get; set; }
        public int StatusCode { get; private set; } = 200;
        public string ReasonPhrase { get; private set; } = "OK";
        public IDictionary<string, string> ResponseHeaders { get; set; }
        public void SetStatusCodeAndReasonPhrase (int statusCode, string reasonPhrase) { StatusCode = statusCode; ReasonPhrase = reasonPhrase; }
    }

    [Register ("android/webkit/SslErrorHandler", DoNotGenerateAcw = true)]
    public class SslErrorHandler : Android.OS.Handler
    {
        public bool Proceeded { get; private set; }
        public bool Cancelled { get; private set; }
        /// <summary>
        /// Only records the choice here; on Android Proceed goes on with the load and Cancel stops
        /// it.
        /// </summary>
        public virtual void Proceed () => Proceeded = true;
        public virtual void Cancel () => Cancelled = true;
    }

    [Register ("android/webkit/HttpAuthHandler", DoNotGenerateAcw = true)]
    public class HttpAuthHandler : Android.OS.Handler
    {
        /// <summary>
        /// Always false, and Proceed and Cancel do nothing here; on Android they answer the
        /// server's credentials challenge.
        /// </summary>
        public bool UseHttpAuthUsernamePassword () => false;
        public virtual void Cancel () { }
        public virtual void Proceed (string username, string password) { }
    }

    [Register ("android/webkit/ConsoleMessage", DoNotGenerateAcw = true)]
    public class ConsoleMessage : Java.Lang.Object
    {
        readonly string message, sourceId;
        readonly int lineNumber;

        public ConsoleMessage (string message, string sourceId, int lineNumber, MessageLevel messageLevel)
        {
            this.message = message;
            this.sourceId = sourceId;
            this.lineNumber = lineNumber;
            Level = messageLevel;
        }

        public MessageLevel Level { get; }
        public string Message () => message;
        public string SourceId () => sourceId;
        public int LineNumber () => lineNumber;

        public enum MessageLevel
        {
            Tip, Log, Warning, Error, Debug,
        }
    }

    [Register ("android/webkit/GeolocationPermissions", DoNotGenerateAcw = true)]
    public class GeolocationPermissions : Java.Lang.Object
    {
        [Register ("android/webkit/GeolocationPermissions$Callback", "", "Android.Webkit.GeolocationPermissions/ICallbackInvoker")]
        public interface ICallback : IJavaObject
        {
            void Invoke (string origin, bool allow, bool retain);
        }
    }

    [Register ("android/webkit/WebSettings", DoNotGenerateAcw = true)]
    public class WebSettings : Java.Lang.Object
    {
        internal WebSettings ()
        {
        }

        public bool JavaScriptEnabled { get; set; }
        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool DatabaseEnabled { get; set; }
        public bool AllowFileAccess { get; set; } = true;
        public bool AllowContentAccess { get; set; } = true;
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public bool SaveFormData { get; set; } = true;
        public bool SavePassword { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; } = true;
        public bool UseWideViewPort { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool LoadsImagesAutomatically { get; set; } = true;
        public bool BlockNetworkImage { get; set; }
        public bool MediaPlaybackRequiresUserGesture { get; set; } = true;
        public CacheModes CacheMode { get; set; } = CacheModes.Default;
        public string UserAgentString { get; set; } = "Mozilla/5.0 (Linux; Android 10; Headless) AppleWebKit/537.36 (KHTML, like Gecko) Version/4.0 Chrome/80.0 Mobile Safari/537.36";
        public int TextZoom { get; set; } = 100;
        public int DefaultFontSize { get; set; } = 16;
        public MixedContentHandling MixedContentMode { get; set; }
        internal RenderPriority Priority { get; private set; }
        internal PluginState Plugins { get; private set; } = PluginState.Off;
        public bool SupportZoom { get; private set; } = true;
        public bool AppCacheEnabled { get; private set; }
        public bool GeolocationEnabled { get; private set; } = true;

        public void SetRenderPriority (RenderPriority priority) => Priority = priority;
        public void SetPluginState (PluginState state) => Plugins = state;
        public PluginState GetPluginState () => Plugins;

        public enum RenderPriority
        {
            Normal = 0,
            High = 1,
            Low = 2,
        }

        public enum PluginState
        {
            On = 0,
            OnDemand = 1,
            Off = 2,
        }
        public void SetSupportZoom (bool support) => SupportZoom = support;
        public void SetAppCacheEnabled (bool flag) => AppCacheEnabled = flag;
        public void SetAppCacheMaxSize (long appCacheMaxSize) { }
        public void SetAppCachePath (string appCachePath) { }
        public void SetGeolocationEnabled (bool flag) => GeolocationEnabled = flag;
        public void SetGeolocationDatabasePath (string databasePath) { }
        public void SetSupportMultipleWindows (bool support) { }
        public void SetLayoutAlgorithm (LayoutAlgorithm l) { }

        /// <summary>
        /// Ignores the context and returns this stub's fixed agent string; Android returns the
        /// device's real default agent.
        /// </summary>
        public static string GetDefaultUserAgent (Context context) => new WebSettings ().UserAgentString;

        public enum LayoutAlgorithm
        {
            Normal, SingleColumn, NarrowColumns, TextAutosizing,
        }
    }

    public enum MixedContentHandling
    {
        AlwaysAllow = 0,
        NeverAllow = 1,
        CompatibilityMode = 2,
    }

    [Register ("android/webkit/WebViewClient", DoNotGenerateAcw = true)]
    public class WebViewClient : Java.Lang.Object
    {
        public WebViewClient ()
        {
        }

        protected WebViewClient (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        public virtual bool ShouldOverrideUrlLoading (WebView view, string url) => false;
        public virtual bool ShouldOverrideUrlLoading (WebView view, IWebResourceRequest request) => ShouldOverrideUrlLoading (view, request?.Url?.ToString ());
        public virtual void OnPageStarted (WebView view, string url, Bitmap favicon) { }
        public virtual void OnPageFinished (WebView view, string url) { }
        public virtual void OnLoadResource (WebView view, string url) { }
        public virtual WebResourceResponse ShouldInterceptRequest (WebView view, string url) => null;
        public virtual WebResourceResponse ShouldInterceptRequest (WebView view, IWebResourceRequest request) => ShouldInterceptRequest (view, request?.Url?.ToString ());
        public virtual void OnReceivedError (WebView view, [GeneratedEnum] ClientError errorCode, string description, string failingUrl) { }
        /// <summary>
        /// Empty here; on Android the default passes main-frame errors to the older four-argument
        /// overload, so a client overriding only that overload hears no errors in this stub.
        /// </summary>
        public virtual void OnReceivedError (WebView view, IWebResourceRequest request, WebResourceError error) { }
        public virtual void OnReceivedHttpError (WebView view, IWebResourceRequest request, WebResourceResponse errorResponse) { }
        public virtual void OnReceivedSslError (WebView view, SslErrorHandler handler, Android.Net.Http.SslError error) => handler?.Cancel ();
        public virtual void OnReceivedHttpAuthRequest (WebView view, HttpAuthHandler handler, string host, string realm) => handler?.Cancel ();
        public virtual void DoUpdateVisitedHistory (WebView view, string url, bool isReload) { }
        public virtual void OnScaleChanged (WebView view, float oldScale, float newScale) { }
    }

    [Register ("android/webkit/WebChromeClient", DoNotGenerateAcw = true)]
    public class WebChromeClient : Java.Lang.Object
    {
        public WebChromeClient ()
        {
        }

        protected WebChromeClient (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        public virtual void OnProgressChanged (WebView view, int newProgress) { }
        public virtual void OnReceivedTitle (WebView view, string title) { }
        public virtual bool OnConsoleMessage (ConsoleMessage consoleMessage) => false;
        public virtual bool OnJsAlert (WebView view, string url, string message, JsResult result) => false;
        public virtual bool OnJsConfirm (WebView view, string url, string message, JsResult result) => false;
        public virtual bool OnShowFileChooser (WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;
        public virtual void OnGeolocationPermissionsShowPrompt (string origin, GeolocationPermissions.ICallback callback) { }
        public virtual void OnGeolocationPermissionsHidePrompt () { }
        public virtual void OnPermissionRequest (PermissionRequest request) => request?.Deny ();
        public virtual bool OnCreateWindow (WebView view, bool isDialog, bool isUserGesture, Android.OS.Message resultMsg) => false;
        public virtual void OnCloseWindow (WebView window) { }
        public virtual void OnShowCustomView (View view, ICustomViewCallback callback) { }
        public virtual void OnHideCustomView () { }

        [Register ("android/webkit/WebChromeClient$CustomViewCallback", "", "Android.Webkit.WebChromeClient/ICustomViewCallbackInvoker")]
        public interface ICustomViewCallback : IJavaObject
        {
            void OnCustomViewHidden ();
        }

        [Register ("android/webkit/WebChromeClient$FileChooserParams", DoNotGenerateAcw = true)]
        public abstract class FileChooserParams : Java.Lang.Object
        {
            public abstract string[] GetAcceptTypes ();
            public abstract bool IsCaptureEnabled { get; }
            public abstract ChromeFileChooserMode Mode { get; }
            public abstract Java.Lang.ICharSequence TitleFormatted { get; }
            public abstract string FilenameHint { get; }
            public abstract Intent CreateIntent ();
            /// <summary>
            /// Ignores resultCode here; Android returns null unless the result is OK.
            /// </summary>
            public static Android.Net.Uri[] ParseResult (int resultCode, Intent data) => data?.Data == null ? null : new [] { data.Data };
        }
    }

    public enum ChromeFileChooserMode
    {
        Open = 0,
        OpenMultiple = 1,
        OpenFolder = 2,
        Save = 3,
    }

    [Register ("android/webkit/JsResult", DoNotGenerateAcw = true)]
    public class JsResult : Java.Lang.Object
    {
        /// <summary>
        /// Both do nothing here; on Android they answer the page's alert or confirm dialog.
        /// </summary>
        public void Cancel () { }
        public void Confirm () { }
    }

    [Register ("android/webkit/PermissionRequest", DoNotGenerateAcw = true)]
    public abstract class PermissionRequest : Java.Lang.Object
    {
        public abstract string[] GetResources ();
        public abstract Android.Net.Uri Origin { get; }
        public abstract void Grant (string[] resources);
        public abstract void Deny ();
    }

    [Register ("android/webkit/WebView", DoNotGenerateAcw = true)]
    public class WebView : Android.Widget.AbsoluteLayout
    {
        readonly List<string> history = new List<string> ();
        readonly Dictionary<string, Java.Lang.Object> bridges = new Dictionary<string, Java.Lang.Object> ();
        int current = -1;
        WebViewClient client;
        WebChromeClient chromeClient;
        /// <summary>
        /// Stored but never called here; Android calls it when a load turns out to be a download.
        /// </summary>
        IDownloadListener downloadListener;

        public WebView (Context context) : base (context) { }
        public WebView (Context context, IAttributeSet attrs) : base (context, attrs) { }
        public WebView (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }
        protected WebView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public WebSettings Settings { get; } = new WebSettings ();
        public string Url => current >= 0 ? history [current] : null;
        public string OriginalUrl => Url;
        public string Title { get; private set; }
        public int Progress { get; private set; }
        /// <summary>
        /// Fixed values here; Android reports the page's real scale, content height and icon.
        /// </summary>
        public float Scale => 1f;
        public int ContentHeight => 0;
        public Bitmap Favicon => null;
        public WebViewClient WebViewClient => client ??= new WebViewClient ();
        public WebChromeClient WebChromeClient => chromeClient;
        internal IReadOnlyDictionary<string, Java.Lang.Object> JavascriptInterfaces => bridges;

        public static void SetWebContentsDebuggingEnabled (bool enabled) { }

        public void SetWebViewClient (WebViewClient client) => this.client = client;
        public void SetWebChromeClient (WebChromeClient client) => chromeClient = client;
        public void SetDownloadListener (IDownloadListener listener) => downloadListener = listener;
        public void AddJavascriptInterface (Java.Lang.Object @object, string name) => bridges [name] = @object;
        public void RemoveJavascriptInterface (string name) => bridges.Remove (name);

        public void LoadUrl (string url) => Navigate (url, null, null);
        public void LoadUrl (string url, IDictionary<string, string> additionalHttpHeaders) => Navigate (url, null, additionalHttpHeaders);
        public void PostUrl (string url, byte[] postData) => Navigate (url, new ByteArrayContent (postData ?? new byte [0]), null);
        /// <summary>
        /// Encoding is ignored here, so "base64" data is used undecoded, while Android decodes it.
        /// </summary>
        public void LoadData (string data, string mimeType, string encoding) => Navigate ("data:" + mimeType + "," + data, null, null, data);
        /// <summary>
        /// With no historyUrl this stub records baseUrl, where Android records about:blank.
        /// </summary>
        public void LoadDataWithBaseURL (string baseUrl, string data, string mimeType, string encoding, string historyUrl) => Navigate (historyUrl ?? baseUrl ?? "about:blank", null, null, data);

        WebPage page;
        PageScript script;
        int loads;

        void Navigate (string url, HttpContent post, IDictionary<string, string> headers, string data = null)
        {
            if (url != null && url.StartsWith ("javascript:", StringComparison.OrdinalIgnoreCase)) {
                script?.Run (url.Substring ("javascript:".Length));
                return;
            }
            if (current < history.Count - 1)
                history.RemoveRange (current + 1, history.Count - current - 1);
            history.Add (url);
            current = history.Count - 1;
            Load (url, post, headers, data);
        }

        /// <summary>Loads the page once the caller has returned; a newer load drops this one's result.</summary>
        void Load (string url, HttpContent post, IDictionary<string, string> headers, string data = null)
        {
            // The counter stands for Android dropping a pending load when a new one starts: the
            // posted work returns early unless its number is still the latest, e.g. two quick
            // LoadUrl calls get 1 and 2 and only load 2 reaches the clients.
            int load = System.Threading.Interlocked.Increment (ref loads);
            int entry = current;
            new Android.OS.Handler ().PostDelayed (() => {
                WebPage loaded;
                try {
                    loaded = data != null ? WebPage.Of (url, data) : WebPage.Load (this, url, post, headers);
                } catch (WebPageException e) {
                    if (load != loads)
                        return;
                    // The error reaches the client before OnPageStarted here; on Android the page
                    // starts before the error is reported.
                    WebViewClient.OnReceivedError (this, e.Request, e.Error);
                    ReportLoad (url);
                    return;
                }
                if (load != loads)
                    return;
                if (loaded == null) {
                    // The client took the load over: it leaves no history entry.
                    if (entry == current && entry == history.Count - 1) {
                        history.RemoveAt (entry);
                        current--;
                    }
                    return;
                }
                if (entry < history.Count)
                    history [entry] = loaded.Url;
                page = loaded;
                script = Settings.JavaScriptEnabled ? new PageScript (this, loaded) : null;
                script?.RunPageScripts ();
                Title = loaded.Title;
                ReportLoad (loaded.Url);
            }, 50);
        }

        /// <summary>
        /// Start, progress and finish are reported together once the load is done, progress only as
        /// 100; Android reports the start as the load begins and progress as it goes, and also
        /// calls OnReceivedTitle and DoUpdateVisitedHistory, which this stub never does.
        /// </summary>
        void ReportLoad (string url)
        {
            Progress = 0;
            WebViewClient.OnPageStarted (this, url, null);
            Progress = 100;
            chromeClient?.OnProgressChanged (this, 100);
            WebViewClient.OnPageFinished (this, url);
        }

        /// <summary>The host's part (not Android's): the text of the shown page, as a user reads it; null while it shows none.</summary>
        public string PageText => page?.Text;

        /// <summary>The host's part (not Android's): sets an input of the shown page's form, as a user typing into it does.</summary>
        public void TypeIntoPage (string input, string text)
        {
            (page ?? throw new ArgumentException ("The web view shows no page")).Type (input, text);
        }

        /// <summary>
        /// The host's part (not Android's): taps a file input of the shown page, as a user does; as
        /// in a browser with no script, the web view asks its chrome client for the file
        /// (OnShowFileChooser), and a file the client hands back is the input's, sent with the form.
        /// </summary>
        public void TapFileInput (string input)
        {
            var shown = page ?? throw new ArgumentException ("The web view shows no page");
            shown.CheckFileInput (input);
            if (chromeClient == null || !chromeClient.OnShowFileChooser (this, new ChosenFile (path => shown.Type (input, path)), null))
                throw new ArgumentException ("The web view's client offers no file chooser");
        }

        sealed class ChosenFile : Java.Lang.Object, IValueCallback
        {
            readonly Action<string> chosen;

            public ChosenFile (Action<string> chosen) => this.chosen = chosen;

            public void OnReceiveValue (Java.Lang.Object value)
            {
                // Android's chooser callback takes a Uri array; this one also takes a single Uri,
                // uses only the first, and ignores one that isn't a file URI, such as a content
                // URI.
                var uri = ((value as Android.Runtime.JavaObjectArray)?.Items ?? new [] { value }).OfType<Android.Net.Uri> ().FirstOrDefault ();
                if (uri != null && uri.Scheme == "file")
                    chosen (uri.Path);
            }
        }

        /// <summary>
        /// The host's part (not Android's): submits the shown page's form, as a user pressing its
        /// submit button does: the page's submit listeners run first; unless one cancelled it, the
        /// reply loads here. Null when cancelled, else the URL submitted to.
        /// </summary>
        public string SubmitPage ()
        {
            var shown = page ?? throw new ArgumentException ("The web view shows no page");
            var form = shown.SubmittedForm ();
            if (script != null && !script.Submitting (form, shown.DefaultButton (form)))
                return null;
            var (url, post) = shown.Submission ();
            Navigate (url, post, null);
            return url;
        }

        /// <summary>Runs the script in the shown page; its value (JSON, "null" for none) reaches the callback once the caller has returned.</summary>
        public void EvaluateJavascript (string script, IValueCallback resultCallback)
        {
            // Runs the script at once on the caller's thread and posts only the callback; Android
            // runs it in the page asynchronously.
            string result = this.script?.Evaluate (script) ?? "null";
            if (resultCallback != null)
                new Android.OS.Handler ().Post (() => resultCallback.OnReceiveValue (new Java.Lang.String (result)));
        }

        public bool CanGoBack () => current > 0;
        public bool CanGoForward () => current < history.Count - 1;
        public bool CanGoBackOrForward (int steps) => current + steps >= 0 && current + steps < history.Count;
        public void GoBack () { if (CanGoBack ()) Load (history [--current], null, null); }
        public void GoForward () { if (CanGoForward ()) Load (history [++current], null, null); }
        public void Reload () { if (current >= 0) Load (history [current], null, null); }
        /// <summary>
        /// Does nothing here, so a posted load still completes and reports; Android stops it.
        /// </summary>
        public void StopLoading () { }
        public void ClearHistory () { if (current >= 0) { string url = history [current]; history.Clear (); history.Add (url); current = 0; } }
        public void ClearCache (bool includeDiskFiles) { }
        public void ClearFormData () { }
        public void ClearSslPreferences () { }
        public void ClearMatches () { }
        public void OnPause () { }
        public void OnResume () { }
        public void PauseTimers () { }
        public void ResumeTimers () { }
        /// <summary>
        /// Does nothing here, so pending loads still call the clients after Destroy.
        /// </summary>
        public void Destroy () { }
        /// <summary>
        /// Always false here; Android zooms and returns true when it can.
        /// </summary>
        public bool ZoomIn () => false;
        public bool ZoomOut () => false;
        public void SetInitialScale (int scaleInPercent) { }
        public void SetFindListener (Java.Lang.Object listener) { }
        public void FindAllAsync (string find) { }
    }
}

namespace Android.Net.Http
{
    public enum SslErrorType
    {
        Notyetvalid = 0,
        Expired = 1,
        Idmismatch = 2,
        Untrusted = 3,
        DateInvalid = 4,
        Invalid = 5,
    }

    [Register ("android/net/http/SslError", DoNotGenerateAcw = true)]
    public class SslError : Java.Lang.Object
    {
        public SslError (SslErrorType error, SslCertificate certificate, string url)
        {
            PrimaryError = error;
            Certificate = certificate;
            Url = url;
        }

        public SslErrorType PrimaryError { get; }
        public SslCertificate Certificate { get; }
        public string Url { get; }
        /// <summary>
        /// Compares only the primary error here; on Android an SslError can hold several errors and
        /// this checks each of them.
        /// </summary>
        public bool HasError (SslErrorType error) => PrimaryError == error;
    }

    [Register ("android/net/http/SslCertificate", DoNotGenerateAcw = true)]
    public class SslCertificate : Java.Lang.Object
    {
        public SslCertificate (Java.Security.Cert.X509Certificate certificate)
        {
            X509Certificate = certificate;
        }

        public Java.Security.Cert.X509Certificate X509Certificate { get; }
    }
}
