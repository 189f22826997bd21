/*
 * Runs the login WebView through directory (LFDS) and cloud (ACS) sign-in, with each hook
 * branching on ViewModel.CurrentStage. Navigation hooks copy cookies from the Android
 * CookieManager into the shared ServerContext. Once every directory cookie is present, they are
 * pushed to the forms server and the cloud session key is set. When a page finishes in the ACS
 * stage, the session key is read either from the page's pre element or from window variables on
 * the callback page, and the flow then loads the PA forms URL or resets the web view. ViewModel
 * and Progress must be assigned before the first page loads, because the hooks dereference them.
 */
using System;

namespace Obnevio.Mobile.Droid.View.Login
{
    public class MyWebViewClient : Android.Webkit.WebViewClient
    {
        /// <summary>
        /// Hidden when a page finishes or a load error is received.
        /// </summary>
        public Android.Widget.ProgressBar Progress { get; set; }
        public Core.ViewModel.Login.OnBoardingViewModel ViewModel { get; set; }
        /// <summary>
        /// Set once a cloud session key has been captured; OnPageFinished then clears the WebView
        /// cookies and stores the PA forms cookies. ExtractWindowValues sets it back to false when
        /// the key it reads is empty or "null".
        /// </summary>
        private bool _findSessionKey;
        /// <summary>
        /// Set by ExtractWindowValues when a non-empty SAML token was read.
        /// </summary>
        private bool _findSaml;
        /// <summary>
        /// Set by ExtractWindowValues when non-empty service endpoints were read.
        /// </summary>
        private bool _findServiceEndpoints;
        /// <summary>
        /// Host of the page that last fired the biometric prompt, so the prompt fires once per host
        /// and again only after the host changes.
        /// </summary>
        private string _currDomain;

        /// <summary>
        /// Returns true only for the biometric handler URL, which stops the WebView loading it. Any
        /// other URL goes to the base class.
        /// </summary>
        public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, Android.Webkit.IWebResourceRequest request)
        {
            var serverContext = MvvmCross.Mvx.IoCProvider.Resolve<Core.Model.BusinessLayer.Managers.Interfaces.IContextManager>().ServerContext;

            // On the directory sign-in stages (with their forgot-password and forgot-username
            // pages), cookies for each navigated URL are recorded so they can later be copied to
            // the forms server.
            if (ViewModel.CurrentStage is Core.ViewModel.Login.OnBoardingViewModel.LoginInterfaceStage.LFDSWebView or Core.ViewModel.Login.OnBoardingViewModel.LoginInterfaceStage.LFDSWebViewForms or Core.ViewModel.Login.OnBoardingViewModel.LoginInterfaceStage.LFDSWebViewRepo)
            {
                var uri = new Uri(request.Url.ToString());

                var cookie = Android.Webkit.CookieManager.Instance.GetCookie(request.Url.ToString());

                StoreLFDSCookies(serverContext, cookie);
            }

            // Runs on every navigation in any stage; SetLFDSCookies acts only once, after all
            // directory cookies have been collected.
            SetLFDSCookies(view, serverContext);

            // In the cloud stage the cookies go to PAFormsCookies instead.
            if (ViewModel.CurrentStage == Core.ViewModel.Login.OnBoardingViewModel.LoginInterfaceStage.ACSWebView)
            {
                var uri = new Uri(request.Url.ToString());

                var cookie = Android.Webkit.CookieManager.Instance.GetCookie(request.Url.ToString());

                StorePAFormsCookies(serverContext, cookie);
            }

            // The biometric handler URL is a signal, not a page: the cloud biometrics are reset
            // and the navigation is cancelled.
            if (request.Url != null && request.Url.ToString() == ViewModel.BiometricEventHandlerUrl)
            {
                ViewModel.ResetBiometricsCloud();
                return true;
            }

            return base.ShouldOverrideUrlLoading(view, request);
        }

        /// <summary>
        /// Acts only when LFDSCookies.FoundAllCookies is true and HasSetSessionKey is still false.
        /// Setting HasSetSessionKey makes this run once. The five cookies are copied to the forms
        /// server only when the first selected forms server uses SSO, while the session key is
        /// always taken from STSAuth. The page is then blanked.
        /// </summary>
        private void SetLFDSCookies(Android.Webkit.WebView view, Core.Model.BusinessLayer.Managers.ServerContext context)
        {
            if (context.LFDSCookies.FoundAllCookies
            && !context.HasSetSessionKey)
            {
                // The Count check comes first so that index 0 exists before UseSSO is read.
                if (context.SelectedFormServers.Count > 0
                    && Core.Network.BaseWebService.FormsServerUri != null
                    && context.SelectedFormServers[0].UseSSO)
                {
                    ViewModel.SetCookie(Core.Network.BaseWebService.FormsServerUri.ToString(), "STSAuth", context.LFDSCookies.STSAuth);

                    ViewModel.SetCookie(Core.Network.BaseWebService.FormsServerUri.ToString(), "ASP.NET_SessionId", context.LFDSCookies.ASPNetSessionId);

                    ViewModel.SetCookie(Core.Network.BaseWebService.FormsServerUri.ToString(), ".LFFORMSAUTH", context.LFDSCookies.LFFormsAuth);

                    ViewModel.SetCookie(Core.Network.BaseWebService.FormsServerUri.ToString(), ".ASPXAUTH", context.LFDSCookies.ASPXAuth);

                    ViewModel.SetCookie(Core.Network.BaseWebService.FormsServerUri.ToString(), "LMAuth", context.LFDSCookies.LMAuth);
                }
                ViewModel.SetCloudSessionKey(context.LFDSCookies.STSAuth);
                context.HasSetSessionKey = true;
                // Leaves the sign-in page by loading a blank page, sending the app's own
                // User-Agent header.
                view.LoadUrl("about:blank", new System.Collections.Generic.Dictionary<string, string> { { "User-Agent", "LFMobileDroid" } });
            }
        }

        /// <summary>
        /// Parses a "name=value; name=value" cookie string. For "STSAuth=abc; LMAuth=x=y", the
        /// split on ';' gives " LMAuth=x=y", and the split with limit 2 gives the key " LMAuth"
        /// (trimmed before matching) and the value "x=y". Entries without '=' and unknown names are
        /// skipped. A null string does nothing, and a later duplicate overwrites an earlier one.
        /// </summary>
        private static void StoreLFDSCookies(Core.Model.BusinessLayer.Managers.ServerContext context, string cookies)
        {
            if (cookies != null)
            {
                var cookieList = cookies.Split(';');
                foreach (var item in cookieList)
                {
                    var cookie = item.Split(new char[] { '=' }, 2);
                    if (cookie.Length > 1)
                    {
                        var key = cookie[0];
                        var val = cookie[1];
                        switch (key.Trim())
                        {
                            case "STSAuth":
                                context.LFDSCookies.STSAuth = val;
                                break;
                            case "ASP.NET_SessionId":
                                context.LFDSCookies.ASPNetSessionId = val;
                                break;
                            case ".LFFORMSAUTH":
                                context.LFDSCookies.LFFormsAuth = val;
                                break;
                            case ".ASPXAUTH":
                                context.LFDSCookies.ASPXAuth = val;
                                break;
                            case "LMAuth":
                                context.LFDSCookies.LMAuth = val;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses cookies the same way as StoreLFDSCookies, but keeps only the three cloud forms
        /// cookies.
        /// </summary>
        private void StorePAFormsCookies(Core.Model.BusinessLayer.Managers.ServerContext context, string cookies)
        {
            if (cookies != null)
            {
                var cookieList = cookies.Split(';');
                foreach (var item in cookieList)
                {
                    var cookie = item.Split(new char[] { '=' }, 2);
                    if (cookie.Length > 1)
                    {
                        var key = cookie[0];
                        var val = cookie[1];

                        switch (key.Trim())
                        {
                            case "APPSTS":
                                context.PAFormsCookies.APPSTS = val;
                                break;
                            case "APIKEY":
                                context.PAFormsCookies.APIKEY = val;
                                break;
                            case "APIID":
                                context.PAFormsCookies.APIID = val;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overload used by older Android versions. It records cookies the same way, but on the
        /// biometric URL it runs BiometricLoginCommand instead of resetting cloud biometrics.
        /// </summary>
        [Obsolete("This method has been deprecated in API level 24, use above method instead, remove once min API level is higher than 24.")]
        public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, string url)
        {
            var serverContext = MvvmCross.Mvx.IoCProvider.Resolve<Core.Model.BusinessLayer.Managers.Interfaces.IContextManager>().ServerContext;

            // As the request-based overload, this one records directory cookies on the directory
            // sign-in stages.
            if (ViewModel.CurrentStage is Core.ViewModel.Login.OnBoardingViewModel.LoginInterfaceStage.LFDSWebView or Core.ViewModel.Login.OnBoardingViewModel.LoginInterfaceStage.LFDSWebViewForms or Core.ViewModel.Login.OnBoardingViewModel.LoginInterfaceStage.LFDSWebViewRepo)
            {
                var uri = new Uri(url);

                var cookie = Android.Webkit.CookieManager.Instance.GetCookie(url);

                StoreLFDSCookies(serverContext, cookie);
            }

            SetLFDSCookies(view, serverContext);

            if (ViewModel.CurrentStage == Core.ViewModel.Login.OnBoardingViewModel.LoginInterfaceStage.ACSWebView)
            {
                var uri = new Uri(url);
                var cookie = Android.Webkit.CookieManager.Instance.GetCookie(url);

                StorePAFormsCookies(serverContext, cookie);
            }

            if (url != null && url == ViewModel.BiometricEventHandlerUrl)
            {
                ViewModel.BiometricLoginCommand.Execute(null);
                return true;
            }

            return base.ShouldOverrideUrlLoading(view, url);
        }

        /// <summary>
        /// Hides the WebView while the ACS stage loads a URL containing "sessionkey" or ending in
        /// "saml2/sso", so the raw key page is not shown. Any other URL makes it visible again.
        /// </summary>
        [Obsolete("This method has been deprecated in API level 21, use above method instead, remove once min API level is higher than 21.")]
        public override Android.Webkit.WebResourceResponse ShouldInterceptRequest(Android.Webkit.WebView view, string url)
        {
            var isSessionKeyPage = ViewModel.CurrentStage == Core.ViewModel.Login.OnBoardingViewModel.LoginInterfaceStage.ACSWebView &&
                               (url != null && url.ToLower().Contains("sessionkey") || url.ToLower().EndsWith("saml2/sso"));
            // This callback runs off the UI thread, so the visibility change is posted to the
            // current top activity's UI thread.
            MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity.RunOnUiThread(() =>
            {
                view.Visibility = isSessionKeyPage
                    ? Android.Views.ViewStates.Invisible
                    : Android.Views.ViewStates.Visible;
            });
            return base.ShouldInterceptRequest(view, url);
        }

        /// <summary>
        /// Request-based overload that applies the same hide rule to request.Url.
        /// </summary>
        public override Android.Webkit.WebResourceResponse ShouldInterceptRequest(Android.Webkit.WebView view, Android.Webkit.IWebResourceRequest request)
        {
            var isSessionKeyPage = ViewModel.CurrentStage == Core.ViewModel.Login.OnBoardingViewModel.LoginInterfaceStage.ACSWebView
                               && (request.Url.ToString() != null && (request.Url.ToString().ToLower().Contains("sessionkey") || request.Url.ToString().ToLower().EndsWith("saml2/sso")));
            MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity.RunOnUiThread(() =>
            {
                view.Visibility = isSessionKeyPage
                    ? Android.Views.ViewStates.Invisible
                    : Android.Views.ViewStates.Visible;
            });
            return base.ShouldInterceptRequest(view, request);
        }

        /// <summary>
        /// _currDomain is updated here only after it already holds a host; while it is empty it is
        /// first set in OnPageFinished.
        /// </summary>
        public override void OnPageStarted(Android.Webkit.WebView view, string url, Android.Graphics.Bitmap favicon)
        {
            base.OnPageStarted(view, url, favicon);
            var currUri = new System.Uri(url);
            var newDomain = currUri.Host.ToString();
            if (!string.IsNullOrEmpty(_currDomain) && _currDomain != newDomain)
            {
                _currDomain = newDomain;
            }

        }

        public override void OnPageFinished(Android.Webkit.WebView view, string url)
        {
            // Points window.external at the page's lf object before the credential scripts run.
            view.EvaluateJavascript("window.external = lf;", null);

            // The credential manager's initialize script runs before its extract script, in that
            // order, on every page.
            view.EvaluateJavascript(MvvmCross.Mvx.IoCProvider.Resolve<Core.Model.BusinessLayer.Managers.Interfaces.IWebViewCredentialManager>().InitializeJavascript, null);
            view.EvaluateJavascript(MvvmCross.Mvx.IoCProvider.Resolve<Core.Model.BusinessLayer.Managers.Interfaces.IWebViewCredentialManager>().ExtractCredentialJavascript, null);

            Progress.Visibility = Android.Views.ViewStates.Gone;

            // newDomain is compared with _currDomain below to decide whether the biometric prompt
            // fires.
            var currUri = new System.Uri(url);
            var newDomain = currUri.Host.ToString();
            if (ViewModel.CurrentStage == Core.ViewModel.Login.OnBoardingViewModel.LoginInterfaceStage.ACSWebView)
            {
                view.EvaluateJavascript(ViewModel.BiometricEventListenerJS, null);

                if (url != null)
                {
                    // The session key page shows the key as text inside its first pre element.
                    if (url.ToLower().Contains("sessionkey") || url.ToLower().EndsWith("saml2/sso"))
                    {
                        view.EvaluateJavascript("document.getElementsByTagName(\"pre\")[0].textContent", new JavascriptCallback(result =>
                        {
                            // EvaluateJavascript returns a JSON-encoded string, so the quotes are
                            // included. Java's Substring(begin, end) drops the first and last
                            // character, so "\"k1\"" becomes k1. The key is then URL-encoded
                            // before it is stored.
                            var sessionKey = result?.Substring(1, result.Length() - 1);

                            if (!string.IsNullOrEmpty(sessionKey))
                            {
                                ViewModel.SetCloudSessionKey(MvvmCross.Mvx.IoCProvider.Resolve<Core.Util.IStringUtil>().UrlEncode(sessionKey));
                                _findSessionKey = true;
                            }
                        }));

                        // This runs before the asynchronous script callback above has returned;
                        // the callback still receives the result it read from the page.
                        view.LoadUrl("about:blank", new System.Collections.Generic.Dictionary<string, string> { { "User-Agent", "LFMobileDroid" } });
                    }
                    else if (url.ToLower().EndsWith("/callback"))
                    {
                        // The callback page holds the session key, SAML token and service
                        // endpoints as window variables.
                        ExtractWindowValues(view);
                    }
                    else if (url.Equals(MvvmCross.Mvx.IoCProvider.Resolve<Core.Model.BusinessLayer.Managers.Interfaces.IContextManager>().ServerContext.PAFormsUrl, StringComparison.OrdinalIgnoreCase)
                             && MvvmCross.Mvx.IoCProvider.Resolve<Core.Model.BusinessLayer.Managers.Interfaces.IContextManager>().ServerContext.PAFormsCookies.HasAllCookies)
                    {
                        ViewModel.Next();
                        view.LoadUrl("about:blank");
                    }

                    // Fires the biometric login only when biometrics are on, autofill applies to
                    // this URL and the host differs from the last prompt.
                    if (ViewModel.LoginWithBiometrics
                        && MvvmCross.Mvx.IoCProvider.Resolve<Core.Model.BusinessLayer.Managers.Interfaces.IWebViewCredentialManager>().ShouldPromptAutofill(url)
                        && _currDomain != newDomain)
                    {
                        _currDomain = newDomain;
                        ViewModel.BiometricLoginCommand.Execute(null);
                    }
                }
            }
            else if (ViewModel.CurrentStage is Core.ViewModel.Login.OnBoardingViewModel.LoginInterfaceStage.LFDSWebView or Core.ViewModel.Login.OnBoardingViewModel.LoginInterfaceStage.LFDSWebViewForms or Core.ViewModel.Login.OnBoardingViewModel.LoginInterfaceStage.LFDSWebViewRepo)
            {
                base.OnPageFinished(view, url);

                // When not connecting to cloud and the app config supplies both a username and an
                // LFDS organization, the default-fill script runs as a javascript: URL.
                if (!ViewModel.IsConnectingToCloud
                    && !string.IsNullOrEmpty(MvvmCross.Mvx.IoCProvider.Resolve<Core.Util.IAppConfigUtil>().Username)
                    && !string.IsNullOrEmpty(MvvmCross.Mvx.IoCProvider.Resolve<Core.Util.IAppConfigUtil>().LFDSOrganization))
                {
                    view.LoadUrl("javascript:(function(){" + ViewModel.FillMDMDefaultJS + "})()");
                }

                if (ViewModel.LoginWithBiometrics
                    && MvvmCross.Mvx.IoCProvider.Resolve<Core.Model.BusinessLayer.Managers.Interfaces.IWebViewCredentialManager>().ShouldPromptAutofill(url)
                    && _currDomain != newDomain)
                {
                    _currDomain = newDomain;
                    ViewModel.BiometricLoginCommand.Execute(null);
                }
            }

            // After a session key is found, this finishes when either PA forms is not needed or
            // all of its cookies are held. The WebView cookies are cleared first; the PA forms
            // values already sit in PAFormsCookies, so clearing does not lose them before
            // StoreCookies.
            if (_findSessionKey)
            {
                if (!MvvmCross.Mvx.IoCProvider.Resolve<Core.Model.BusinessLayer.Managers.Interfaces.IContextManager>().ServerContext.ShouldConnectToPaForms
                    || (MvvmCross.Mvx.IoCProvider.Resolve<Core.Model.BusinessLayer.Managers.Interfaces.IContextManager>().ServerContext.ShouldConnectToPaForms
                    && MvvmCross.Mvx.IoCProvider.Resolve<Core.Model.BusinessLayer.Managers.Interfaces.IContextManager>().ServerContext.PAFormsCookies.HasAllCookies))
                {
                    Android.Webkit.CookieManager.Instance.RemoveAllCookie();

                    MvvmCross.Mvx.IoCProvider.Resolve<Core.Model.BusinessLayer.Managers.Interfaces.IContextManager>().ServerContext.PAFormsCookies.StoreCookies();
                }
            }

            base.OnPageFinished(view, url);
        }

        /// <summary>
        /// Runs the window extraction script on the callback page and deserializes its JSON result.
        /// After SaveACSWindowObjects completes, it either starts the PA forms sign-in or publishes
        /// a reset message.
        /// </summary>
        void ExtractWindowValues(Android.Webkit.WebView view)
        {
            view.EvaluateJavascript(Core.Util.ACSWindowExtractionUtil.ExtractWindowVariablesJS, new JavascriptCallback(async result =>
            {
                if (result != null)
                {

                    var response = Newtonsoft.Json.JsonConvert.DeserializeObject<Core.Util.ACSWindowExtractionUtil.WindowToJsonResponse>(result.ToString());
                    if (response != null)
                    {
                        // Confirming if response for "response.SessionKey" is not empty or null
                        string sessionKey = response.SessionKey;
                        // The script can return the literal text "null", which counts as no key.
                        _findSessionKey = !string.IsNullOrWhiteSpace(sessionKey) && !sessionKey.Equals("null");

                        // Each Regex.Unescape removes one level of backslash escaping, so three
                        // calls undo three nested levels.
                        string samlToken = System.Text.RegularExpressions.Regex.Unescape(System.Text.RegularExpressions.Regex.Unescape(System.Text.RegularExpressions.Regex.Unescape(response.SamlToken)));
                        _findSaml = !string.IsNullOrWhiteSpace(samlToken) && !samlToken.Equals("null");

                        string serviceEndpoints = System.Text.RegularExpressions.Regex.Unescape(System.Text.RegularExpressions.Regex.Unescape(System.Text.RegularExpressions.Regex.Unescape(response.ServiceEndpoints)));
                        _findServiceEndpoints = !string.IsNullOrWhiteSpace(serviceEndpoints) && !serviceEndpoints.Equals("null");

                        await ViewModel.SaveACSWindowObjects(MvvmCross.Mvx.IoCProvider.Resolve<Core.Util.IStringUtil>().UrlEncode(sessionKey),
                            samlToken, serviceEndpoints);
                        if (MvvmCross.Mvx.IoCProvider.Resolve<Core.Model.BusinessLayer.Managers.Interfaces.IContextManager>().ServerContext.ShouldConnectToPaForms)
                        {
                            // Clears the three forms cookies so that HasAllCookies is false until
                            // StorePAFormsCookies refills them from the forms site. OnPageFinished
                            // then advances at PAFormsUrl.
                            MvvmCross.Mvx.IoCProvider.Resolve<Core.Model.BusinessLayer.Managers.Interfaces.IContextManager>().ServerContext.PAFormsCookies.APIKEY = null;
                            MvvmCross.Mvx.IoCProvider.Resolve<Core.Model.BusinessLayer.Managers.Interfaces.IContextManager>().ServerContext.PAFormsCookies.APPSTS = null;
                            MvvmCross.Mvx.IoCProvider.Resolve<Core.Model.BusinessLayer.Managers.Interfaces.IContextManager>().ServerContext.PAFormsCookies.APIID = null;
                            view.LoadUrl(MvvmCross.Mvx.IoCProvider.Resolve<Core.Model.BusinessLayer.Managers.Interfaces.IContextManager>().ServerContext.PAFormsUrl, new System.Collections.Generic.Dictionary<string, string> { { "User-Agent", "LFMobileDroid" } });
                        }
                        else
                        {
                            // Without PA forms, the login is done here: the embedded web view is
                            // reset and blanked.
                            MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Messenger.IMvxMessenger>().Publish(new Core.Model.BusinessLayer.ResetEmbeddedWebViewMessage(this));
                            view.LoadUrl("about:blank");
                        }
                    }
                }

            }));
        }

        public override void OnReceivedError(Android.Webkit.WebView view, Android.Webkit.IWebResourceRequest request, Android.Webkit.WebResourceError error)
        {
            Progress.Visibility = Android.Views.ViewStates.Gone;
            base.OnReceivedError(view, request, error);
        }

        /// <summary>
        /// Any certificate error cancels the load, so the page is never shown.
        /// </summary>
        public override void OnReceivedSslError(Android.Webkit.WebView view, Android.Webkit.SslErrorHandler handler, Android.Net.Http.SslError error)
        {
            handler.Cancel();
        }

        /// <summary>
        /// Answers a server's HTTP auth challenge with a username/password dialog titled from the
        /// view model, continuing with the entered credentials or cancelling the request.
        /// </summary>
        public override void OnReceivedHttpAuthRequest(Android.Webkit.WebView view, Android.Webkit.HttpAuthHandler handler, string host, string realm)
        {
            var dialogPresenter = MvvmCross.Mvx.IoCProvider.Resolve<Core.ViewModel.Dialog.IDialogViewPresenter>();
            var userNamePasswordDialogViewModel = new Core.ViewModel.Dialog.UserNamePasswordDialogViewModel() { Title = ViewModel.Title };

            dialogPresenter.ShowDialog(userNamePasswordDialogViewModel, result =>
            {
                if (result.IsCanceled)
                {
                    handler.Cancel();
                }
                else
                {
                    handler.Proceed(result.Username, result.Password);
                }
            });
        }

        /// <summary>
        /// Adapts a .NET delegate to Java's IValueCallback for EvaluateJavascript. A value that is
        /// not a Java string arrives as null, and a null delegate is ignored.
        /// </summary>
        internal class JavascriptCallback : Java.Lang.Object, Android.Webkit.IValueCallback
        {
            private Action<Java.Lang.String> _callback;

            public JavascriptCallback(Action<Java.Lang.String> callback)
            {
                _callback = callback;
            }

            public void OnReceiveValue(Java.Lang.Object value)
            {
                _callback?.Invoke(value as Java.Lang.String);
            }
        }

    }
}
