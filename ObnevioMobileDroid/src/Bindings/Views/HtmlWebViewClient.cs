using MvvmCross;
using MvvmCross.Platforms.Android;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net.Http;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Droid.View;
using Uri = Android.Net.Uri;
using Android.Net;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    class HtmlWebViewClient : WebViewClient, IDownloadListener, Android.Views.View.IOnTouchListener
    {
        /// <summary>
        /// Set when a print-view link is sent out; nothing here clears it.
        /// </summary>
        public bool _isLoadingPrint { get; set; }
        /// <summary>
        /// Chooses between WOPI routing and lfmobile custom-url routing in both overrides.
        /// </summary>
        public bool UseWopi { get; set; }
        /// <summary>
        /// Must be set whenever UseWopi is true, since it supplies the file id and the post HTML.
        /// </summary>
        public Edoc Edoc { get; set; }

        public HtmlWebViewClient()
        {
        }

        /// <summary>
        /// Opens the download url in an external viewer instead of downloading it inside the
        /// WebView.
        /// </summary>
        public void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength)
        {
            // Hosts already under obnevio.com pass through unchanged.
            if (!url.Contains("obnevio.com"))
            {
                //For wopi domains
                var match = Regex.Match(url, @"//[A-Za-z0-9_\-]*/");
                if (match.Success)
                {
                    // Strips the leading "//" and trailing "/" from the match, so "//abc/" gives
                    // "abc" and the url becomes "abc.obnevio.com". Replace acts on every
                    // occurrence of that text in the url.
                    string site = match.Groups[0].Value.Substring(2, match.Groups[0].Value.Length - 3);
                    url = url.Replace(site, site + ".obnevio.com");
                }
            }
            var intent = new Intent(Intent.ActionView);
            // The type is always text/html, whatever the mimetype argument says.
            intent.SetDataAndType(Uri.Parse(url), "text/html");
            // The current top activity is resolved at call time and starts the intent.
            MvvmCross.Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.StartActivity(intent);
        }

        public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
        {
            Uri uri = request.Url;
            string url = uri.ToString();

            if (UseWopi)
            {
                // Scheme and host are compared without regard to case.
                if (uri.Scheme.Equals("lfmobile", StringComparison.InvariantCultureIgnoreCase) && uri.Host.Equals("WOPIHost", StringComparison.InvariantCultureIgnoreCase))
                {
                    var segments = uri.PathSegments;
                    if (segments[segments.Count - 1].Equals(Edoc.WOPIFileId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        string action = segments[segments.Count - 2];
                        if (action == "view" || action == "edit" || action == "embedview")
                        {
                            // Any other action loads nothing, but the link is still consumed by
                            // the return below.
                            view.LoadDataWithBaseURL(null, Edoc.GetWOPIDocPostHTML(action), "text/html", "UTF-8", null);
                        }
                    }
                    // Every WOPIHost link is consumed, whether or not it matched.
                    return true;
                }
                else if (url.Contains("xlprintview.aspx"))
                {
                    // Print-view pages leave the WebView and open through the top activity.
                    _isLoadingPrint = true;
                    var intent = new Intent(Intent.ActionView);
                    intent.SetDataAndType(Uri.Parse(url), "text/html");
                    MvvmCross.Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.StartActivity(intent);
                    return true;
                }
                else
                    return false;
            }

            // This prefix check is case-sensitive, unlike the scheme comparison in WOPI mode.
            if (!url.StartsWith("lfmobile"))
                return base.ShouldOverrideUrlLoading(view, request);

            // The view model is created before the callbacks, so the deferred chain uses this same
            // instance.
            var vm = new UrlViewModel();
            if (MainActivity.InstanceMainActivity != null)
            {
                // IF instance main activity shows (not current top activity) close all dialogs, then close the right panel, then process custom url
                MainActivity.InstanceMainActivity.CloseAllDialogsThen(() =>
                {
                    MainActivity.InstanceMainActivity.CloseRightPanelThen(() =>
                    {
                        vm.ProcessCustomUrl(url);
                    });
                });
            }
            else
            {
                vm.ProcessCustomUrl(url);
            }
            // Returns true at once, even when processing waits until the dialogs and panel have
            // closed.
            return true;
        }

        [Obsolete("This method has been deprecated in API level 24, use above method instead, remove once min API level is higher than 24.")]
        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            if (UseWopi)
            {
                // System.Uri throws for a relative or malformed url.
                var uri = new System.Uri(url);
                if (uri.Scheme.Equals("lfmobile", StringComparison.InvariantCultureIgnoreCase) && uri.Host.Equals("WOPIHost", StringComparison.InvariantCultureIgnoreCase))
                {
                    var segments = uri.Segments;
                    // System.Uri.Segments keeps each segment's trailing slash, as in "edit/", so
                    // both segments are trimmed before comparing.
                    if (segments[segments.Length - 1].Trim('/').Equals(Edoc.WOPIFileId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        string action = segments[segments.Length - 2].Trim('/');
                        if (action == "view" || action == "edit" || action == "embedview")
                        {
                            view.LoadDataWithBaseURL(null, Edoc.GetWOPIDocPostHTML(action), "text/html", "UTF-8", null);
                        }
                    }
                    return true;
                }
                else if (url.Contains("xlprintview.aspx"))
                {
                    _isLoadingPrint = true;
                    var intent = new Intent(Intent.ActionView);
                    intent.SetDataAndType(Uri.Parse(url), "text/html");
                    MvvmCross.Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.StartActivity(intent);
                    return true;
                }
                else
                    return false;
            }

            if (!url.StartsWith("lfmobile"))
                return base.ShouldOverrideUrlLoading(view, url);

            var vm = new UrlViewModel();
            if (MainActivity.InstanceMainActivity != null)
            {
                // IF instance main activity shows (not current top activity) close all dialogs, then close the right panel, then process custom url
                MainActivity.InstanceMainActivity.CloseAllDialogsThen(() =>
                {
                    MainActivity.InstanceMainActivity.CloseRightPanelThen(() =>
                    {
                        vm.ProcessCustomUrl(url);
                    });
                });
            }
            else
            {
                vm.ProcessCustomUrl(url);
            }
            return true;
        }

        [Obsolete("This method has been deprecated in API level 24, use below method instead.")]
        public override void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
        {
            // Logs only when an INLogUtil is registered; the base handler runs either way.
            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
            {
                Mvx.IoCProvider.Resolve<INLogUtil>().Error(string.Format("Web View Error: {0}", description), "");
            }
            base.OnReceivedError(view, errorCode, description, failingUrl);
        }

        public override void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error)
        {
            // Cancels the load on every SSL error, so the page is not shown. The error is then
            // logged if a logger is registered.
            handler.Cancel();

            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
            {
                Mvx.IoCProvider.Resolve<INLogUtil>().Error(string.Format("Web View SSL Error: {0}", error.ToString()), "");
            }
        }

        public bool OnTouch(Android.Views.View v, MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                case MotionEventActions.Up:
                    // Gives the touched view focus on press and on release if it does not already
                    // have it.
                    if (!v.HasFocus)
                    {
                        v.RequestFocus();
                    }
                    break;
            }

            // Returning false leaves the event to the view's own handling, so taps and scrolling
            // still reach it.
            return false;
        }
    }
}
