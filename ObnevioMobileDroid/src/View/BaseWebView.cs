/*
 * A fragment base that shows a WebViewModel in an Android WebView. It gives the view model a way
 * to run JavaScript and to build local asset URLs. For view model types marked UseLocalWebPage,
 * WebViews live in a static per-type cache and are reused by any fragment whose WebView has no
 * parent. Each cached WebView loads www/index.html once and exposes a TInjected object to page
 * script. Other types use a CallbackWebView set before OnViewModelSet, which loads the view
 * model's InitialUrl. Navigations go first to the view model's ParseAndExecuteCallback, and the
 * view model's InitScripts queue is drained when a page finishes or straight away.
 */
using Android;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Preferences;
using Android.Util;
using Android.Views;
using Android.Webkit;
using AndroidX.AppCompat.App;
using Java.Interop;
using Java.Net;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Obnevio.Mobile.Droid.View
{
    /// <summary>
    /// TInjected needs a parameterless constructor because NewEntry creates one for each cached
    /// WebView.
    /// </summary>
    public class BaseWebView<T, TInjected> : BaseFragment<T> where T : WebViewModel where TInjected : JS2CS, new()
    {
        /// <summary>
        /// A static cache of Android.Webkit.WebViews accessible to WebViewModels
        /// </summary>
        protected static readonly Dictionary<Type, List<WebViewEntry>> WebViewCache = new Dictionary<Type, List<WebViewEntry>>();
        /// <summary>
        /// IsLoaded records whether the index.html load has been started, so a WebView reused from
        /// the cache is not reloaded.
        /// </summary>
        protected class WebViewEntry
        {
            public WebView WebView { get; set; }
            public JS2CS InjectedObject { get; set; }
            public bool IsLoaded { get; set; }
        }
        /// <summary>
        /// This comes from the cache entry when one exists. Otherwise it must already be set when
        /// OnViewModelSet runs, or nothing is configured and RunJavascriptAction drops its scripts.
        /// </summary>
        protected WebView CallbackWebView;
        /// <summary>
        /// In the non-cached path, this value is exposed to the page under the name Android, as it
        /// stands when OnViewModelSet runs.
        /// </summary>
        protected TInjected InjectedObj;

        /// <summary>
        /// Logs each page console message with its source and line. Returning true marks the
        /// message as handled by this client.
        /// </summary>
        class CallbackWebChromeClient : WebChromeClient
        {
            public override bool OnConsoleMessage(ConsoleMessage consoleMessage)
            {
                Log.Info("WebView", "{0}({1}): {2}", consoleMessage.SourceId(), consoleMessage.LineNumber(), consoleMessage.Message());
                return true;
            }
        }

        /// <summary>
        /// One client is bound to a single view model, so callbacks and queued scripts go to
        /// whichever view model last called OnViewModelSet.
        /// </summary>
        class CallbackWebViewClient : WebViewClient
        {
            private readonly WebViewModel _viewModel;

            public CallbackWebViewClient(WebViewModel viewModel)
            {
                _viewModel = viewModel;
            }

#pragma warning disable CS0672 // Member overrides obsolete member
            /// <summary>
            /// Returning true cancels the navigation. The URL goes to the WebView only when the
            /// view model does not treat it as a callback.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                return _viewModel.ParseAndExecuteCallback(request.Url.ToString()) || base.ShouldOverrideUrlLoading(view, request);
            }
#pragma warning restore CS0672 // Member overrides obsolete member

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                // Dequeues every pending script and runs each as a javascript: URL, in queue
                // order, after each page load finishes.
                while (_viewModel.InitScripts.Count > 0)
                {
                    view.LoadUrl($"javascript:{_viewModel.InitScripts.Dequeue()}");
                }
            }

            /// <summary>
            /// The pre-API-24 overload applies the same callback rule to the plain URL string.
            /// </summary>
            [Obsolete("This method has been deprecated in API level 24, use below method instead.")]
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                return _viewModel.ParseAndExecuteCallback(url) || base.ShouldOverrideUrlLoading(view, url);
            }

            /// <summary>
            /// The error is logged only if an INLogUtil is registered in the IoC container;
            /// otherwise it is ignored here.
            /// </summary>
            public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
            {
                base.OnReceivedError(view, request, error);

                if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                {
                    Mvx.IoCProvider.Resolve<INLogUtil>().Error($"Web View Error: {error.Description}");
                }
            }

            /// <summary>
            /// The pre-API-24 error overload logs the description under the same registration
            /// check.
            /// </summary>
            [Obsolete("This method has been deprecated in API level 24, use above method instead, remove once min API level is higher than 24.")]
            public override void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
            {
                base.OnReceivedError(view, errorCode, description, failingUrl);

                if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                {
                    Mvx.IoCProvider.Resolve<INLogUtil>().Error($"Web View Error: {description}");
                }
            }
        }

        /// <summary>
        /// Initializes this a WebView for this view model type if it has the UseLocalWebPage attribute.
        /// </summary>
        public static void Initialize()
        {
            // GetEntry itself creates, caches and returns a new entry when the type has
            // UseLocalWebPage and no free entry exists, so preloading happens through this call.
            if (GetEntry(typeof(T)) != null)
            {
                return;
            }
            var entry = NewEntry();
            if (entry != null)
            {
                //Add a new cache instance if the view model doesn't already have one and if it has the appropriate attribute.
                WebViewCache.Add(typeof(T), new List<WebViewEntry>() { entry });
            }
        }

        /// <summary>
        /// Looks up the cache for this fragment's own view model type.
        /// </summary>
        protected WebViewEntry GetEntry()
        {
            return GetEntry(typeof(T));
        }

        /// <summary>
        /// Tries to get the Android.Webkit.WebView entry with the associated JS2CS object.
        /// </summary>
        /// <returns>The Android.Webkit.WebView and JS2CS object with the given WebViewModel type, null if no cached WebViewModel was found and the WebViewModel type has no UseLocalWebPage attribute.</returns>
        protected static WebViewEntry GetEntry(Type type)
        {
            // A type that has no list yet gets an empty one first. Later calls therefore find the
            // key even when the type has no attribute.
            if (WebViewCache.ContainsKey(type))
            {
                // An entry is free when its WebView has no parent, meaning no fragment currently
                // shows it. With two fragments of one type on screen, the second finds none free
                // and a new entry is appended.
                var avail = WebViewCache[type].FirstOrDefault((w) => { return w.WebView.Parent == null; });
                if (avail != null)
                {
                    return avail;
                }
            }
            else
            {
                WebViewCache.Add(type, new List<WebViewEntry>());
            }
            var entry = NewEntry();
            if (entry != null)
            {
                WebViewCache[type].Add(entry);
            }
            return entry;
        }

        /// <summary>
        /// Generates a new webview and associated JS2CS object if the WebViewModel type shares the UseLocalWebPage attribute.
        /// </summary>
        /// <returns>The Android.Webkit.WebView and JS2CS object with the given WebViewModel type, null if the WebViewModel type shares the UseLocalWebPage attribute.</returns>
        protected static WebViewEntry NewEntry()
        {
            // The attribute is always read from T, whatever type GetEntry was given.
            var attr = (UseLocalWebPage)Attribute.GetCustomAttribute(typeof(T), typeof(UseLocalWebPage));
            if (attr == null)
            {
                return null;
            }
            // The WebView is built on the application context, so it is not tied to any one
            // activity and can be moved between fragments.
            var webview = new WebView(Android.App.Application.Context)
            {
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
            };
            // The InitialView from the attribute is handed to the page through getInitialView.
            var injected = new TInjected
            {
                InitialView = attr.InitialView
            };
            webview.Settings.JavaScriptEnabled = true;
            webview.Settings.SetRenderPriority(WebSettings.RenderPriority.High);
            // Page script reaches this object under the name Mobile.
            webview.AddJavascriptInterface(injected, "Mobile");
            webview.SetWebChromeClient(new CallbackWebChromeClient());
            // IsLoaded starts false, so the first OnViewModelSet that takes this entry starts the
            // page load.
            return new WebViewEntry
            {
                WebView = webview,
                InjectedObject = injected,
                IsLoaded = false
            };
        }

        /// <summary>
        /// Wires the view model's JavaScript and URL delegates, then attaches either a cached
        /// WebView or the fragment's own one.
        /// </summary>
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            // WebView calls must run on the UI thread, so each script is posted there. A script is
            // silently dropped when there is no WebView.
            ViewModel.RunJavascriptAction = (s) =>
            {
                if (CallbackWebView != null)
                {
                    Activity.RunOnUiThread(() =>
                    {
                        CallbackWebView.LoadUrl($"javascript:{s}");
                    });
                }
            };
            ViewModel.GetLocalFullUrl = (s) =>
            {
                return $"file:///android_asset/{s}";
            };
            var entry = GetEntry();
            var pendingLoad = false;
            if (entry != null)
            {
                CallbackWebView = entry.WebView;
                InjectedObj = (TInjected)entry.InjectedObject;
                // The local page is loaded only once per cached WebView. pendingLoad defers the
                // queued scripts to OnPageFinished so they don't run before the page exists.
                if (!entry.IsLoaded)
                {
                    CallbackWebView.LoadUrl("file:///android_asset/www/index.html");
                    entry.IsLoaded = true;
                    pendingLoad = true;
                }
                // The client is replaced on every reuse so that callbacks reach the current view
                // model, not the one that first used this WebView.
                CallbackWebView.SetWebViewClient(new CallbackWebViewClient(ViewModel));
            }
            else if (CallbackWebView != null)
            {
                // This is the non-cached path, which configures the fragment-provided WebView here
                // instead of in NewEntry.
                CallbackWebView.SetBackgroundColor(Color.Transparent);
                CallbackWebView.Settings.JavaScriptEnabled = true;
                CallbackWebView.Settings.SetRenderPriority(WebSettings.RenderPriority.High);
                CallbackWebView.AddJavascriptInterface(InjectedObj, "Android");
                CallbackWebView.SetWebChromeClient(new CallbackWebChromeClient());
                CallbackWebView.SetWebViewClient(new CallbackWebViewClient(ViewModel));
                // With no InitialUrl, nothing is loaded. With a non-empty post string, the page is
                // requested by POST with that string as the body; otherwise it is a GET with an
                // extra User-Agent header.
                string postString = ViewModel.InitialPostString;
                if (!string.IsNullOrWhiteSpace(ViewModel.InitialUrl))
                {
                    if (string.IsNullOrEmpty(postString))
                    {
                        CallbackWebView.LoadUrl(ViewModel.InitialUrl, (new Dictionary<string, string>() { { "User-Agent", "GalmeLioDroid" } }));
                    }
                    else
                    {
                        CallbackWebView.PostUrl(ViewModel.InitialUrl, Encoding.Default.GetBytes(postString));
                    }
                }
            }

            // Scripts queued by the view model before a WebView existed are run here, or once the
            // local page has finished loading when its load was just started.
            while (!pendingLoad && ViewModel.InitScripts.Count > 0)
            {
                // Each script is already dequeued, so one dropped by RunJavascriptAction for lack
                // of a WebView is lost.
                ViewModel.RunJavascriptAction(ViewModel.InitScripts.Dequeue());
            }
        }
    }

    /// <summary>
    /// Uses the plain JS2CS as the injected object.
    /// </summary>
    public class BaseWebView<T> : BaseWebView<T, JS2CS> where T : WebViewModel
    {
    }

    /// <summary>
    /// Derives from Java.Lang.Object so it can be passed to AddJavascriptInterface. Script calls
    /// the exported name getInitialView.
    /// </summary>
    public class JS2CS : Java.Lang.Object
    {
        public string InitialView { get; set; }

        public JS2CS()
        {
            // Starts empty rather than null, so getInitialView returns an empty string when no
            // attribute value is set.
            this.InitialView = string.Empty;
        }

        /// <summary>
        /// Returns the name of the first view.
        /// </summary>
        /// <returns>The view name.</returns>
        [Export("getInitialView")]
        public string GetInitialView()
        {
            return this.InitialView;
        }
    }
}
