/*
 * Base fragment that gives each view model type a WebView and wires calls in both directions. The
 * web view is either taken from a static cache keyed by that type or configured on a web view the
 * fragment already holds. Page JavaScript reaches C# through the injected object, and C# reaches
 * the page through RunJavascriptAction, which loads javascript: URLs on the UI thread. Navigation
 * URLs go to the view model's ParseAndExecuteCallback before default handling. The view model's
 * InitScripts queue is drained right away or once the local page has finished loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross;
using MvvmCross.Exceptions;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Droid.View.Metadata
{
    public class WebViewFragment<T, TInjected> : BaseFragment<T>
        where T : WebViewModel
        where TInjected : JS2CS, new()
    {
        #region Helper Classes
        /// <summary>
        /// Writes page console messages to the Android log as source(line): message; returning true
        /// marks them as handled.
        /// </summary>
        class CallbackWebChromeClient : WebChromeClient
        {
            public override bool OnConsoleMessage(ConsoleMessage consoleMessage)
            {
                Log.Info("WebView", "{0}({1}): {2}", consoleMessage.SourceId(), consoleMessage.LineNumber(), consoleMessage.Message());
                return true;
            }
        }

        class CallbackWebViewClient : WebViewClient
        {
            private readonly WebViewModel _viewModel;

            public CallbackWebViewClient(WebViewModel viewModel)
            {
                _viewModel = viewModel;
            }

            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                // When the view model handles the URL, true stops the web view from navigating;
                // otherwise the base client decides.
                return _viewModel.ParseAndExecuteCallback(request.Url.ToString()) || base.ShouldOverrideUrlLoading(view, request);
            }

            [Obsolete("This method has been deprecated in API level 24, use above method instead, remove once min API level is higher than 24.")]
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                return _viewModel.ParseAndExecuteCallback(url)
                       || base.ShouldOverrideUrlLoading(view, url);
            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                // Runs the queued init scripts in order as javascript: URLs; these include scripts
                // held back because the fragment had just issued the first page load. It runs on
                // every page finish, so scripts queued later also go out on the next one.
                while (_viewModel.InitScripts.Count > 0)
                {
                    view.LoadUrl("javascript:" + _viewModel.InitScripts.Dequeue());
                }
            }

            public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
            {
                base.OnReceivedError(view, request, error);
                // Logging happens only when an INLogUtil is registered, so a missing logger does
                // not throw.
                if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                {
                    Mvx.IoCProvider.Resolve<INLogUtil>().Error( string.Format("Web View Error: {0}", error.Description), "");
                }                
            }

            [Obsolete("This method has been deprecated in API level 24, use above method instead, remove once min API level is higher than 24.")]
            public override void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
            {
                base.OnReceivedError(view, errorCode, description, failingUrl);
                if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                {
                    Mvx.IoCProvider.Resolve<INLogUtil>().Error(  string.Format("Web View Error: {0}", description), "");
                }
            }
        }
        #endregion

        #region Init

        /// <summary>
        /// The fragment's web view, taken from the cache entry when there is one; subclasses add it
        /// to their own layout.
        /// </summary>
        protected WebView CallbackWebView;
        protected TInjected InjectedObj;

        /// <summary>
        /// Static fields of a generic class are separate for each T and TInjected pair. Each list
        /// can hold several web views, and one whose Parent is null is treated as free.
        /// </summary>
        protected static readonly Dictionary<Type, List<WebViewEntry>> WebViewCache = new Dictionary<Type, List<WebViewEntry>>();
        protected class WebViewEntry
        {
            public WebView WebView { get; set; }
            public JS2CS InjectedObject { get; set; }
            /// <summary>
            /// Records that index.html has been loaded into this web view, so a reused web view
            /// keeps its page instead of reloading.
            /// </summary>
            public bool IsLoaded { get; set; }
        }

        /// <summary>
        /// Creates a cached web view for T ahead of time: GetEntry returns a free entry or creates
        /// and stores one. No entry is made when T lacks UseLocalWebPage.
        /// </summary>
        public static void Initialize()
        {
            if (GetEntry(typeof(T)) != null)
            {
                return;
            }
            WebViewEntry entry = NewEntry();
            if (entry != null)
            {
                WebViewCache.Add(typeof(T), new List<WebViewEntry> { entry });
            }
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // Skips scripts once the web view or activity is gone and moves the load onto the UI
            // thread, which WebView requires.
            ViewModel.RunJavascriptAction = s =>
            {
                if (CallbackWebView != null && Activity != null)
                {
                    this.Activity.RunOnUiThread(() =>
                    {
                        CallbackWebView.LoadUrl("javascript:" + s);
                    });
                }
            };

            ViewModel.GetLocalFullUrl = s => "file:///android_asset/" + s;


            // Use a previously hosted web view if available
            WebViewEntry entry = this.GetEntry();
            // True only when this call has just issued the first load of a cached web view's page;
            // the loop below then leaves InitScripts to OnPageFinished.
            bool pendingLoad = false;
            if (entry != null)
            {
                // A cached web view already has its interface and chrome client from NewEntry;
                // only the WebViewClient is replaced, so callbacks and page-finished events go to
                // this fragment's view model.
                CallbackWebView = entry.WebView;
                InjectedObj = (TInjected)entry.InjectedObject;
                if (!entry.IsLoaded)
                {
                    CallbackWebView.LoadUrl("file:///android_asset/www/index.html");
                    entry.IsLoaded = true;
                    pendingLoad = true;
                }
                CallbackWebView.SetWebViewClient(new CallbackWebViewClient(ViewModel));
            }
            else if (CallbackWebView != null)
            {
                // Used only when no cache entry exists and CallbackWebView is already set; this
                // web view exposes InjectedObj under the name Android rather than Mobile.
                CallbackWebView.SetBackgroundColor(Color.Transparent);
                CallbackWebView.Settings.JavaScriptEnabled = true;
                CallbackWebView.Settings.SetRenderPriority(WebSettings.RenderPriority.High);
                CallbackWebView.AddJavascriptInterface(InjectedObj, "Android");
                CallbackWebView.SetWebChromeClient(new CallbackWebChromeClient());
                CallbackWebView.SetWebViewClient(new CallbackWebViewClient(ViewModel));

                string postString = ViewModel.InitialPostString;

                // A blank InitialUrl loads nothing. With a post string the body is sent as a POST
                // in Encoding.Default; otherwise a GET is sent with a User-Agent header of
                // LFMobile.
                if (!string.IsNullOrWhiteSpace(ViewModel.InitialUrl))
                {
                    if (string.IsNullOrEmpty(postString))
                    {
                        CallbackWebView.LoadUrl(ViewModel.InitialUrl, new Dictionary<string, string> { { "User-Agent", "LFMobile" } });
                    }
                    else
                    {
                        CallbackWebView.PostUrl(ViewModel.InitialUrl, Encoding.Default.GetBytes(postString));
                    }
                }
            }

            // Scripts queued before the web view was ready run now, in queue order, or once the
            // local page has finished loading when its load was just issued.
            while (!pendingLoad && ViewModel.InitScripts.Count > 0)
            {
                string s = ViewModel.InitScripts.Dequeue();
                ViewModel.RunJavascriptAction(s);
            }
        }

        protected WebViewEntry GetEntry()
        {
            return GetEntry(typeof(T));
        }

        /// <summary>
        /// Returns the first free web view for the type or else creates, stores and returns a new
        /// one, so there is one web view per fragment attached at the same time. It gives null when
        /// T lacks UseLocalWebPage.
        /// </summary>
        protected static WebViewEntry GetEntry(Type type)
        {
            if (WebViewCache.ContainsKey(type))
            {
                WebViewEntry entry = WebViewCache[type].FirstOrDefault(w => w.WebView.Parent == null);
                if (entry != null)
                {
                    return entry;
                }
            }
            else
            {
                WebViewCache.Add(typeof(T), new List<WebViewEntry>());
            }
            WebViewEntry entryNew = NewEntry();
            if (entryNew != null)
            {
                WebViewCache[type].Add(entryNew);
            }
            return entryNew;
        }

        protected static WebViewEntry NewEntry()
        {
            // Gives null when T has no UseLocalWebPage attribute, so only those view models get
            // cached web views.
            var useLocalWebPage = (UseLocalWebPage)Attribute.GetCustomAttribute(typeof(T), typeof(UseLocalWebPage));
            if (useLocalWebPage == null)
            {
                return null;
            }
            // Built on the application context so it can outlive an activity, and sized to fill
            // whatever parent it is added to.
            var webView = new WebView(Application.Context) { LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)  };
            var injectedObject = new TInjected { InitialView = useLocalWebPage.InitialView };
            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.SetRenderPriority(WebSettings.RenderPriority.High);
            // Exposes the injected object to JavaScript as Mobile. No WebViewClient is set here,
            // because each fragment sets its own on reuse.
            webView.AddJavascriptInterface(injectedObject, "Mobile");
            webView.SetWebChromeClient(new CallbackWebChromeClient());
            return new WebViewEntry { WebView = webView, InjectedObject = injectedObject, IsLoaded = false };
        }

        #endregion
    }
}
