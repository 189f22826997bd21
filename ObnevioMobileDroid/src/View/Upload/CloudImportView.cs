/*
 * Fragment that shows HTML from CloudImportViewModel in a WebView, with a progress bar visible
 * while a page loads. OnActivityCreated configures the WebView, installs MyWebViewClient and sets
 * LoadHtmlAction, so the view model can push HTML only after that point. The client catches
 * navigation to CloudImportViewModel.ReturnLink and ends the flow through ViewModel.Finish. On
 * destroy, both WebView clients are detached.
 */
using Android.App;
using Android.Graphics;
using Android.Net.Http;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Obnevio.Mobile.Droid.View.Base;
using Obnevio.Mobile.Core.ViewModel.Upload;
using System;

namespace Obnevio.Mobile.Droid.View.Upload
{
    public class CloudImportView : BaseFragment<CloudImportViewModel>, IFullScreenModalFragment
    {
        private ProgressBar _progressBar;
        private WebView _webView;

        protected void AppearTransition()
        {
            this.Activity.OverridePendingTransition(Resource.Animation.AppearTransitionFragment, Resource.Animation.ZTransition);
        }

        protected void DisappearTransition()
        {
            this.Activity.OverridePendingTransition(Resource.Animation.ZTransition, Resource.Animation.DisappearTransitionFragment);
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // The layout is inflated through MvvmCross binding, without a parent.
            return this.BindingInflate(Resource.Layout.view_cloud_import, null);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // Without a view model nothing is set up: no WebView settings, no client and no
            // LoadHtmlAction.
            if (this.ViewModel == null)
                return;
            // Cookie syncing starts here, and MyWebViewClient syncs again after each page
            // finishes.
            CookieSyncManager.Instance.StartSync();
            this._progressBar = this.View.FindViewById<ProgressBar>(Resource.Id.progress);
            this._webView = this.View.FindViewById<WebView>(Resource.Id.webView);
            // No form data is saved and caching is off (NoCache, with the app cache disabled at
            // size 0), while JavaScript, DOM storage and databases are enabled for the loaded
            // pages.
            this._webView.Settings.SaveFormData = false;
            this._webView.Settings.JavaScriptEnabled = true;
            this._webView.Settings.DomStorageEnabled = true;
            this._webView.Settings.AllowFileAccess = true;
            this._webView.Settings.SetAppCacheEnabled(false);
            this._webView.Settings.SetAppCacheMaxSize(0L);
            this._webView.Settings.SetGeolocationEnabled(true);
            this._webView.Settings.DatabaseEnabled = true;
            this._webView.Settings.CacheMode = CacheModes.NoCache;
            // The client holds the progress bar and the view model, so it is installed before any
            // page can load.
            this._webView.SetWebViewClient(new CloudImportView.MyWebViewClient()
            {
                Progress = this._progressBar,
                ViewModel = this.ViewModel
            });
            // The view model pushes raw HTML here; it is loaded as-is, without URL decoding.
            this.ViewModel.LoadHtmlAction = str => {
                this._webView.LoadDataWithBaseURL(null, str, "text/html", "utf-8", null);
            };
        }

        public override void OnDestroy()
        {
            if (this._webView != null)
            {
                // Detaching both clients stops later WebView callbacks from reaching the progress
                // bar and the view model.
                this._webView.SetWebChromeClient(null);
                this._webView.SetWebViewClient(null);
            }
            base.OnDestroy();
        }

        public class MyWebViewClient : WebViewClient
        {
            public ProgressBar Progress
            {
                get;
                set;
            }

            public CloudImportViewModel ViewModel
            {
                get;
                set;
            }

            [Obsolete("This method has been deprecated in API level 24, use below method instead, remove once min API level is higher than 24.")]
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                // Empty or whitespace URLs get the default handling.
                if (string.IsNullOrWhiteSpace(url))
                    return base.ShouldOverrideUrlLoading(view, url);
                // Only an exact match with ReturnLink is intercepted; returning true keeps the
                // WebView from loading it after Finish is called.
                if (url == CloudImportViewModel.ReturnLink)
                {
                    this.ViewModel.Finish();
                    return true;
                }
                return base.ShouldOverrideUrlLoading(view, url);
            }

            public override bool ShouldOverrideUrlLoading(
              WebView view,
              Android.Webkit.IWebResourceRequest request)
            {
                // The same rule applies on API 24 and later; the URL is compared as a whole
                // string, so ReturnLink with an added query does not match.
                if (request.Url.ToString() == CloudImportViewModel.ReturnLink)
                {
                    this.ViewModel.Finish();
                    return true;
                }
                return base.ShouldOverrideUrlLoading(view, request);
            }

            public override void OnPageStarted(WebView view, string url, Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
                // The bar is shown at each page start and hidden again on finish or on error.
                this.Progress.Visibility = ViewStates.Visible;
            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                CookieSyncManager.Instance.Sync();
                this.Progress.Visibility = ViewStates.Gone;
            }

            public override void OnReceivedError(WebView view, Android.Webkit.IWebResourceRequest request, Android.Webkit.WebResourceError error)
            {
                this.Progress.Visibility = ViewStates.Gone;
                base.OnReceivedError(view, request, error);
            }

            public override void OnReceivedSslError(WebView view, Android.Webkit.SslErrorHandler handler, SslError error)
            {
                // Any certificate error cancels the load.
                handler.Cancel();
            }
        }
    }
}
