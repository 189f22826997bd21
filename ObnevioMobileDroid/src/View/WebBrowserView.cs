using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;
using Java.Net;

namespace Obnevio.Mobile.Droid.View
{
    public class WebBrowserView : BaseFragment<WebBrowserViewModel>, IFullScreenModalFragment
    {
        private WebView _webView;
        private MyWebViewClient _webViewClient;

        protected void AppearTransition()
        {
            Activity.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_popup_enter);
        }

        protected void DisappearTransition()
        {
            Activity.OverridePendingTransition(Resource.Animation.abc_popup_enter, Resource.Animation.abc_fade_out);
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.WebBrowserView, null);
            _webView = view.FindViewById<WebView>(Resource.Id.WebBrowserView_webView);
            _webView.Settings.JavaScriptEnabled = true;
            _webView.Settings.SetRenderPriority(WebSettings.RenderPriority.High);
            _webView.Settings.DomStorageEnabled = true;
            _webView.Settings.AllowFileAccess = true;
            _webView.Settings.SetAppCacheEnabled(true);
            _webView.Settings.SetAppCacheMaxSize(5 * 1024 * 1024);
            _webView.SetWebChromeClient(new WebChromeClient());
            _webViewClient = new MyWebViewClient
            {
                ViewModel = ViewModel
            };
            _webView.SetWebViewClient(_webViewClient);
            LoadWebPage();
            return view;
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                //https://stackoverflow.com/questions/44140962/android-webview-default-disable-cookies
                global::Android.Webkit.CookieManager.Instance.Flush();
            }
            ViewModel.GoBackAction = () =>
            {
                if (_webView.CanGoBack())
                {
                    _webView.GoBack();
                }
            };
            ViewModel.GoForwardAction = () =>
            {
                if (_webView.CanGoForward())
                {
                    _webView.GoForward();
                }
            };
            ViewModel.LoadAction = LoadWebPage;
        }

        protected void LoadWebPage()
        {
            if (string.IsNullOrWhiteSpace(ViewModel.Url))
            {
                return;
            }
            if (!ViewModel.Url.StartsWith("http"))
            {
                if (ViewModel.Url.Contains(" "))
                {
                    //Not a URL, make a google search request
                    _webView.LoadUrl($"https://www.google.com/search?q={(global::Java.Net.URLEncoder.Encode(ViewModel.Url, "UTF_8"))}");
                }
                else
                {
                    //Add http:// to the beginning of url without a protocol
                    _webViewClient.SearchFallback = ViewModel.Url;
                    _webView.LoadUrl($"http://{ViewModel.Url}");
                }
                return;
            }
            _webView.LoadUrl(ViewModel.Url);
        }

        public class MyWebViewClient : WebViewClient
        {
            public WebBrowserViewModel ViewModel { get; set; }

            internal string SearchFallback { get; set; }

            public override void OnPageStarted(WebView view, string url, global::Android.Graphics.Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
                ViewModel.Url = url;
                ViewModel.IsLoading = true;
            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                SearchFallback = null;
                ViewModel.Title = view.Title;
                ViewModel.Url = url;
                ViewModel.IsLoading = false;

                //Share cookies of webpage with HttpClient
                var httpService = Mvx.IoCProvider.Resolve<IHttpService>();
                var uri = new Uri(url);
                var cookies = global::Android.Webkit.CookieManager.Instance.GetCookie(url);
                if (cookies != null)
                {
                    foreach (var cookie in cookies.Split(';'))
                    {
                        var parts = cookie.Split(new[] { '=' }, 2);
                        var name = parts[0].Trim();
                        var value = parts.Length > 1 ? parts[1] : string.Empty;
                        try
                        {
                            httpService.SetCookie(uri, name, value);
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
                ViewModel.CanGoBack = view.CanGoBack();
                ViewModel.CanGoForward = view.CanGoForward();
            }

            public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
            {
                if (!request.IsForMainFrame)
                {
                    base.OnReceivedError(view, request, error);
                    return;
                }
                ViewModel.IsLoading = false;
                //HostLookup
                if (error.ErrorCode == global::Android.Webkit.ClientError.HostLookup && SearchFallback != null)
                {
                    var query = SearchFallback;
                    SearchFallback = null;
                    view.LoadUrl($"https://www.google.com/search?q={URLEncoder.Encode(query, "UTF_8")}");
                    return;
                }
                base.OnReceivedError(view, request, error);
                ViewModel.ShowError(error.Description, null);
            }

        }
    }
}
