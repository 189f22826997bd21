/*
 * Shows help documentation in a WebView inside a fragment. The page starts at the view model's
 * initial URL and then keeps its own browsing history. HandleGoBack steps back through that
 * history first, and only falls back to the base behaviour once there is no earlier page. The
 * on-screen back button uses the same path and runs the view model's back command when the WebView
 * cannot go back.
 */
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;

using MvvmCross.Platforms.Android.Binding.BindingContext;

using Obnevio.Mobile.Core.ViewModel.Help;
using Obnevio.Mobile.Droid.View.Base;

namespace Obnevio.Mobile.Droid.View.Help
{
    public class DocumentationView : BaseFragment<DocumentationViewModel>
    {
        ImageButton _backbutton;
        private WebView _webView;

        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            return this.BindingInflate(Resource.Layout.DocumentationView, null);
        }

        public override void OnStart()
        {
            base.OnStart();

            _webView = View.FindViewById<WebView>(Resource.Id.HelpWebView);

            // Url is null only before the first load, so a restarted fragment keeps the page the
            // user had reached.
            if (_webView.Url == null)
            {
                _webView.LoadUrl(ViewModel.InitialUrl);
            }
            _webView.Settings.JavaScriptEnabled = true;
            _webView.Settings.SetRenderPriority(WebSettings.RenderPriority.High);
            _webView.SetWebChromeClient(new WebChromeClient());
            _webView.SetWebViewClient(new WebViewClient());

            var backbutton = View.FindViewById<ImageButton>(Resource.Id.backButton);
            // OnStart can run many times; finding the same button means its click handler is
            // already attached, and attaching it again would run the back action twice per tap.
            if (backbutton == _backbutton)
            {
                return;
            }
            _backbutton = backbutton;
            _backbutton.Click += (sender, args) =>
            {
                // HandleGoBack returns true when the WebView went back a page; otherwise the view
                // model's back command leaves the screen.
                if (!HandleGoBack()) {
                  ViewModel.BackCommand.Execute();
                }
            };
        }

        public override bool HandleGoBack()
        {
            // WebView history is used first, so back stays inside the documentation until its
            // first page.
            if (_webView.CanGoBack())
            {
                _webView.GoBack();
                return true;
            }
            else
            {
                return base.HandleGoBack();
            }
        }
    }
}
