using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Java.Interop;
using Java.Lang;
using Android.Util;
using AndroidX.Fragment.App;
using Android.Content.PM;
using Android.OS;
using Android.Graphics;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel.Login;
using Obnevio.Mobile.Droid.View.Base;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using Android.App.Assist;

namespace Obnevio.Mobile.Droid.View.Login
{
    public class OnBoardingView : BaseFragment<OnBoardingViewModel>, TextView.IOnEditorActionListener, IFullScreenModalFragment
    {
        #region Variables
        EditText _serverEditText;
        EditText _usernameEditText;
        EditText _passwordEditText;
        Button _loginButton;
        TextView _instructionTextView;
        WebView _webView;
        ImageButton _backButton;
        
        #endregion
        #region Views View Override

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.fragment_OnBoarding_view, null);

            _instructionTextView = view.FindViewById<TextView>(Resource.Id.tv_instruction_text);
            _instructionTextView.Gravity = GravityFlags.Center;
            _backButton = view.FindViewById<ImageButton>(Resource.Id.back_button);
            _serverEditText = view.FindViewById<EditText>(Resource.Id.etServer);
            _serverEditText.SetOnEditorActionListener(this);
            _usernameEditText = view.FindViewById<EditText>(Resource.Id.etUsername);
            _usernameEditText.SetOnEditorActionListener(this);
            _passwordEditText = view.FindViewById<EditText>(Resource.Id.etPassword);
            _passwordEditText.SetOnEditorActionListener(this);

            _passwordEditText.SetTypeface(Typeface.SansSerif, TypefaceStyle.Normal);
            _loginButton = view.FindViewById<Button>(Resource.Id.btn_login);
            _loginButton.SetBackgroundResource(ViewModel.CanNext ? Resource.Drawable.bg_blue_solid_rounded_button : Resource.Drawable.bg_gray_solid_rounded_button);
            _loginButton.Click += (s, e) => { OnLoginButtonClicked(); };
            
            ViewModel.ResetACSEmbeddedPage += () => { GoToAcsUrl(); };
            ViewModel.ResetLFDSEmbeddedPage += () => { CookieManager.Instance.RemoveAllCookies(null); };

            var display = this.Context.Resources.DisplayMetrics;

            var segmentUtil = Mvx.IoCProvider.Resolve<ISegmentUtil>();
            segmentUtil.RecordScreenDimension(display.HeightPixels, display.WidthPixels);
            Activity.Window.Attributes.SoftInputMode = SoftInput.AdjustResize;

            ViewModel.EvaluateJavascriptAction = Mvx.IoCProvider.Resolve<IWebViewCredentialManager>().EvaluateJavascriptAction = (s) =>
            {
                Activity?.RunOnUiThread(() =>
                {
                    _webView?.EvaluateJavascript(s, null);
                });
            };

            ViewModel.LoadUrl = (s) =>
            {
                Activity?.RunOnUiThread(() =>
                {
                    _webView?.LoadUrl(s, new Dictionary<string, string>() { { "User-Agent", $"LFMobileDroid" } });
                });
            };

            return view;
        }
        private void OnLoginButtonLongClick(object sender, Android.Views.View.LongClickEventArgs longClickEventArgs)
        {
            ViewModel.OpenDebugWebViewCommand.Execute(null);
        }
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;
        }

        public override void OnDestroy()
        {
            if (ViewModel != null)
                ViewModel.PropertyChanged -= OnViewModelPropertyChanged;

            if (_webView != null)
            {
                _webView.SetWebChromeClient(null);
                _webView.SetWebViewClient(null);
            }

            base.OnDestroy();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewModel.ShouldShowEmbeddedView))
            {
                if (ViewModel.ShouldShowEmbeddedView)
                {
                    CookieManager.Instance.RemoveAllCookies(null);
#if DEBUG
                    WebView.SetWebContentsDebuggingEnabled(true);
#endif
                    _webView = this.View.FindViewById<WebView>(Resource.Id.embedded_web_view);

                    _webView.Settings.SaveFormData = false;
                    _webView.Settings.JavaScriptEnabled = true;
                    _webView.Settings.DomStorageEnabled = true;
                    _webView.Settings.AllowFileAccess = false;
                    _webView.Settings.AllowFileAccessFromFileURLs = false;
                    _webView.Settings.AllowUniversalAccessFromFileURLs = false;
                    _webView.Settings.SetAppCacheEnabled(false);
                    _webView.Settings.SetAppCacheMaxSize(0);
                    _webView.Settings.SetAppCachePath(Application.Context.CacheDir.AbsolutePath);
                    _webView.Settings.CacheMode = CacheModes.NoCache;

                    _webView.SetWebChromeClient(new WebChromeClient());
                    _webView.SetWebViewClient(new MyWebViewClient { Progress = this.View.FindViewById<ProgressBar>(Resource.Id.embedded_web_view_progress_bar), ViewModel = ViewModel });
                    _webView.AddJavascriptInterface(new LoginInjectedObject(ViewModel), "lf");

                    _webView.LoadUrl(ViewModel.EmbeddedCloudLink, new Dictionary<string, string>() { { "User-Agent", $"LFMobileDroid" } });
                }
            }
            else if (e.PropertyName == nameof(ViewModel.CanNext))
            {
                _loginButton.SetBackgroundResource(ViewModel.CanNext ? Resource.Drawable.bg_blue_solid_rounded_button : Resource.Drawable.bg_gray_solid_rounded_button);
            }
            else if (e.PropertyName == nameof(ViewModel.CurrentStage))
            {
                _backButton.SetImageResource(ViewModel.CurrentStage == OnBoardingViewModel.LoginInterfaceStage.ACSWebView ? Resource.Drawable.back_button: Resource.Drawable.close_button);
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            ViewModel?.ShowFromLogOut();
        }

        void OnLoginButtonClicked()
        {
            InputMethodManager inputManager = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
            inputManager.HideSoftInputFromWindow(_loginButton.WindowToken, HideSoftInputFlags.None);

            if (ViewModel.CanNext)
                ViewModel.NextCommand.Execute(null);
        }
        #endregion

        #region Event Handling Function

        public bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e)
        {
            if ((v == _serverEditText && actionId == ImeAction.Next) || (v == _passwordEditText && actionId == ImeAction.Done))
            {
                InputMethodManager inputManager = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
                inputManager.HideSoftInputFromWindow(v.WindowToken, HideSoftInputFlags.None);

                if (ViewModel.CanNext)
                    ViewModel.NextCommand.Execute(null);

                return true;
            }
            else if (v == _usernameEditText && actionId == ImeAction.Next)
            {
                _passwordEditText.RequestFocus();

                InputMethodManager inputManager = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
                inputManager.ShowSoftInput(_passwordEditText, ShowFlags.Implicit);
                return true;
            }

            return false;
        }

        public override void DismissFocus()
        {
            base.DismissFocus();
            _serverEditText.ClearFocus();
        }

        private void GoToAcsUrl()
        {
            CookieManager.Instance.RemoveAllCookies(null);
            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServiceEndpoints != null)
            {
                _webView.LoadUrl(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServiceEndpoints.SignOut);
            }
        }

        public class LoginInjectedObject : Java.Lang.Object
        {
            OnBoardingViewModel _vm;

            public LoginInjectedObject(OnBoardingViewModel vm)
            {
                _vm = vm;
            }

            [JavascriptInterface]
            [Export("notify")]
            public void Notify(string notify)
            {
                Mvx.IoCProvider.Resolve<IWebViewCredentialManager>().Notified(notify);
            }
        }
        #endregion
    }
}
