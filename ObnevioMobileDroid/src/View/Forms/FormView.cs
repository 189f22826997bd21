/*
 * Hosts a web form in an Android WebView fragment and connects it to a FormViewModel. When the
 * activity is created, it configures the WebView and injects a JavaScript bridge object named "lf"
 * that passes notify calls to the view model. It also gives the view model delegates that run
 * JavaScript, load URLs, refresh, pick files and record audio on the UI thread. A nested
 * WebViewClient routes navigation, serves offline requests from local files or view-model data,
 * and injects the view model's scripts after each page load. A nested WebChromeClient opens the
 * camera, video, audio and file chooser and answers geolocation prompts. Results from started
 * activities return through OnActivityResult, which copies picked or recorded content into the
 * file cache and completes the pending callback, action or task for that request code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net.Http;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Java.Interop;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Document;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Forms;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Plugin.File;
using MvvmCross.ViewModels;
using File = Java.IO.File;
using FileInfo = Obnevio.Mobile.Core.ViewModel.Forms.FileInfo;
using IOException = Java.IO.IOException;
using Result = Android.App.Result;

namespace Obnevio.Mobile.Droid.View.Forms
{
    /// <summary>
    /// Full-screen modal fragment that is also a fragment container, so its ShouldIntercept and
    /// TryShowFragment overrides can show some requested view models inside it instead of
    /// elsewhere.
    /// </summary>
    public class FormView : BaseFragment<FormViewModel>, IFullScreenModalFragment, IFragmentContainer
    {
        private ProgressBar _progressBar;
        /// <summary>
        /// Assigned in OnActivityCreated only when a view model exists; the delegates handed to the
        /// view model use it on the UI thread.
        /// </summary>
        private WebView _webView;

        /// <summary>
        /// Request codes given to StartActivityForResult and matched in OnActivityResult: 1 comes
        /// from MyWebChromeClient's chooser, 2 from ShowFilePicker, 3 from RecordAudio.
        /// </summary>
        public const int FileChooserResultCode = 1;
        public const int FilePickerResultCode = 2;
        public const int AudioRecorderResultCode = 3;

        /// <summary>
        /// Kept on the fragment so OnActivityResult and OnRequestPermissionsResult can hand results
        /// to the upload callback or geolocation prompt it holds.
        /// </summary>
        public MyWebChromeClient WebChromeClient;
        /// <summary>
        /// jQuery snippet that rebinds every .draft-btn click to send a saveAsDraft message through
        /// window.external.notify, which reaches InjectedObject once OnPageFinished sets
        /// window.external = lf. Returning false cancels the button's own click behaviour.
        /// OnPageFinished queues it only for offline forms.
        /// </summary>
        private const string FakeSaveAsDraftHackScript = @"$('.draft-btn').click(
        function(){
            window.external.notify(JSON.stringify({
                method: 'saveAsDraft'
                })); 
            return false;
        });";

        /// <summary>
        /// Fades the incoming screen in while the outgoing one holds; DisappearTransition mirrors
        /// this with a fade-out.
        /// </summary>
        protected void AppearTransition()
        {
            Activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.side_hold);
        }

        protected void DisappearTransition()
        {
            Activity.OverridePendingTransition(Resource.Animation.side_hold, Resource.Animation.fade_out);
        }

        /// <summary>
        /// Inflates with no parent through MvvmCross binding so the layout's bindings attach to
        /// this fragment's view model; the view returned by the base call is discarded.
        /// </summary>
        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return this.BindingInflate(Resource.Layout.form_view_fragment, null);
        }
        #region LifeCycle
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // Without a view model nothing below runs, so the WebView, buttons and view-model
            // delegates stay unset and later callbacks must tolerate that.
            if (ViewModel == null)
            {
                return;
            }

            // When the form was opened by a worker instance history entry, the close button shows
            // a done icon instead. The checks short-circuit, so a missing dictionary or key does
            // not throw.
            if (Request.PresentationValues != null && Request.PresentationValues.ContainsKey("RequestedBy") && Request.PresentationValues["RequestedBy"] == nameof(WorkerInstanceHistoryEntryViewModel))
            {
                View.FindViewById<ImageButton>(Resource.Id.btn_close).SetImageResource(Resource.Drawable.ic_done);
            }

            _progressBar = View.FindViewById<ProgressBar>(Resource.Id.form_progressBar);
            _webView = View.FindViewById<WebView>(Resource.Id.web_view);

            // Form-data saving and the app cache are off and the cache mode is NoCache, so pages
            // are not served from WebView caches between loads.
            _webView.Settings.SaveFormData = false;
            _webView.Settings.JavaScriptEnabled = true;
            _webView.Settings.DomStorageEnabled = true;
            _webView.Settings.AllowFileAccess = true;
            _webView.Settings.AllowFileAccessFromFileURLs = true;
            _webView.Settings.AllowUniversalAccessFromFileURLs = false;
            _webView.Settings.SetAppCacheEnabled(false);
            _webView.Settings.SetAppCacheMaxSize(0);
            _webView.Settings.SetGeolocationEnabled(true);
            _webView.Settings.DatabaseEnabled = true;
            _webView.Settings.SetAppCachePath(Application.Context.CacheDir.AbsolutePath);
            _webView.Settings.CacheMode = CacheModes.NoCache;
            // Pinch zoom is allowed, but the on-screen zoom buttons are hidden.
            _webView.Settings.SetSupportZoom(true);
            _webView.Settings.BuiltInZoomControls = true;
            _webView.Settings.DisplayZoomControls = false;
            // Exposes InjectedObject to page scripts as window.lf; its notify method passes
            // message strings to FormViewModel.Notified, and OnPageFinished later aliases
            // window.external to it.
            _webView.AddJavascriptInterface(new InjectedObject(ViewModel), "lf");

            // Cookies from other domains are accepted for this WebView, so form pages that rely on
            // them can keep their sessions.
            CookieManager.Instance.SetAcceptThirdPartyCookies(_webView, true);

            // The chrome client needs the fragment to start the chooser activity and to request
            // location permission.
            WebChromeClient = new MyWebChromeClient();
            WebChromeClient.Activity = this;
            _webView.SetWebChromeClient(WebChromeClient);
            // One client instance is both the navigation/interception client and the download
            // listener, and shares the progress bar and view model between those roles.
            var webViewClient = new MyWebViewClient()
            {
                Progress = _progressBar,
                ViewModel = ViewModel
            };
            _webView.SetWebViewClient(webViewClient);
            _webView.SetDownloadListener(webViewClient);

            // Every load sends the same custom User-Agent header; LoadUrlAction and Refresh below
            // send it too.
            _webView.LoadUrl(ViewModel.Url, new Dictionary<string, string>() { { "User-Agent", "LFMobileDroid" } });

            // The view model may call these delegates from any thread, so each one marshals to the
            // UI thread. If the fragment is detached, Activity is null and the call is dropped.
            ViewModel.EvaluateJavascriptAction = (s) =>
            {
                ((Activity)Activity)?.RunOnUiThread(() =>
                {
                    _webView?.EvaluateJavascript(s, null);
                });
            };

            ViewModel.LoadUrlAction = (s) =>
            {
                ((Activity)Activity)?.RunOnUiThread(() =>
                {
                    _webView.LoadUrl(s, new Dictionary<string, string>() { { "User-Agent", "LFMobileDroid" } });
                });
            };

            // Refresh reloads whatever ViewModel.Url holds when it is called, not the URL loaded
            // here.
            ViewModel.Refresh = () =>
            {
                ((Activity)Activity)?.RunOnUiThread(() =>
                {
                    _webView.LoadUrl(ViewModel.Url, new Dictionary<string, string>() { { "User-Agent", "LFMobileDroid" } });
                });
            };

            // Both buttons share one handler; UpdateExpansionButton decides which of them, if
            // either, is visible.
            _expandButton = View.FindViewById<ImageButton>(Resource.Id.btn_expand);
            _expandButton.Click += ToggleExpansionClick;

            _shrinkButton = View.FindViewById<ImageButton>(Resource.Id.btn_shrink);
            _shrinkButton.Click += ToggleExpansionClick;

            UpdateExpansionButton();

            // Picking a file and recording audio need activities started from this fragment, so
            // the view model calls back into ShowFilePicker and RecordAudio.
            ViewModel.ShowFilePickerAction = ShowFilePicker;
            ViewModel.RecordAudioFunc = RecordAudio;
        }
        /// <summary>
        /// Detaching the clients keeps later page callbacks from reaching this fragment's progress
        /// bar and view model after destruction.
        /// </summary>
        public override void OnDestroy()
        {
            if (_webView != null)
            {
                _webView.SetWebChromeClient(null);
                _webView.SetWebViewClient(null);
            }
            base.OnDestroy();
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // A configuration change such as rotation can change the pane layout, so button
            // visibility is recomputed.
            UpdateExpansionButton();
        }

        public override void OnPause()
        {
            base.OnPause();
            // Cookie syncing pauses while the fragment is hidden; OnPageFinished calls Sync again
            // after the next load.
            CookieSyncManager.Instance.StopSync();
        }

        public override void OnResume()
        {
            base.OnResume();
            // Asks the view model to recheck authentication each time the fragment returns. The
            // null-conditional covers the case where OnActivityCreated returned early.
            ViewModel?.EnsureAuthenticated();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            // Only the geolocation request code is handled here, and only the first grant result
            // decides the pending prompt's answer. An empty result array, as from a cancelled
            // request, leaves the prompt unanswered.
            if (requestCode == MyWebChromeClient.GeolocationRequestCode && grantResults.Length > 0)
            {
                if (grantResults[0] == Android.Content.PM.Permission.Granted)
                {
                    WebChromeClient.GeolocationPermissionUpdate(true);
                }
                else
                {
                    WebChromeClient.GeolocationPermissionUpdate(false);
                }
            }
        }

        #endregion

        private int _fileIndex = 1;

        /// <summary>
        /// Dispatches on the request code of whichever flow started the activity. It is async void
        /// so the file-cache writes can be awaited before the results are delivered.
        /// </summary>
        public override async void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            if (requestCode == FileChooserResultCode)
            {
                // A cancelled chooser, or one that returns no intent, gives null here.
                Android.Net.Uri result = data == null || resultCode != (int)Result.Ok ? null : data.Data;

                // An OK result with no data URI comes from a capture intent, which writes to a
                // path prepared in openFileChooser. The first of the camera, video or audio paths
                // that exists on disk is turned into a content URI through the app's FileProvider
                // authority.
                if (result == null && resultCode == (int)Result.Ok)
                {
                    if (new File(WebChromeClient.CameraPath).Exists())
                    {
                        result = FileProvider.GetUriForFile(Application.Context, "com.obnevio.mobile.droid", new File(WebChromeClient.CameraPath));
                    }
                    else if (new File(WebChromeClient.VideoPath).Exists())
                    {
                        result = FileProvider.GetUriForFile(Application.Context, "com.obnevio.mobile.droid", new File(WebChromeClient.VideoPath));
                    }
                    else if (new File(WebChromeClient.AudioPath).Exists())
                    {
                        result = FileProvider.GetUriForFile(Application.Context, "com.obnevio.mobile.droid", new File(WebChromeClient.AudioPath));
                    }
                }
                if (result != null && (result.Scheme != "content" || result.Host != "media"))
                {
                    try
                    {
                        var memStream = new MemoryStream();
                        // Spaces are removed from the name, so "my photo.jpg" becomes
                        // "myphoto.jpg".
                        var name = Mvx.IoCProvider.Resolve<IAbsoluteFileStore>().GetFileName(result.ToString()).Replace(" ", string.Empty);
                        var isCopied = Mvx.IoCProvider.Resolve<IAbsoluteFileStore>().TryReadBinaryFile(result.ToString(), inputStream =>
                        {
                            inputStream.CopyTo(memStream);
                            return true;
                        });

                        if (!isCopied)
                        {
                            Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(BaseApp.GetString("MSG_READ_FILE_FAIL", ""));
                            result = null;
                        }
                        else
                        {
                            // The copy above leaves the position at the end; without rewinding,
                            // the cache would receive zero bytes.
                            memStream.Seek(0, SeekOrigin.Begin);
                            // Cached under entry id -1 with the current tick count as parameter,
                            // so uploads made at different moments get different request
                            // parameters.
                            var localPath = (await Mvx.IoCProvider.Resolve<IFileCacheManager>().StoreFileWithStreamAsync(
                                new FileCacheRequest(entryId: -1, FileCacheType.FormsCompletion,
                                                     param: Convert.ToString(DateTime.Now.Ticks)),
                                memStream.CopyTo, name)).Path;
                            result = Android.Net.Uri.FromFile(new File(Mvx.IoCProvider.Resolve<IMvxFileStore>().NativePath(localPath)));
                        }
                    }
                    catch (System.Exception)
                    {
                        // Any failure while reading or caching reports one message and sends null,
                        // so the page's file input is still answered.
                        Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(BaseApp.GetString("MSG_READ_FILE_FAIL", ""));
                        result = null;
                    }
                }
                // Callback forgets the stored WebView callback after answering it, so each chooser
                // session is answered once.
                WebChromeClient.Callback(result);
            }
            else if (requestCode == FilePickerResultCode)
            {
                // A cancelled picker returns without calling either action, so the view model gets
                // no notice for that pick.
                if (resultCode != (int)Result.Ok)
                {
                    return;
                }
                // The MIME type comes first from the intent, then from the content provider's
                // mime_type column, and last from a guess based on the URI.
                var contentType = data.Type;

                if (string.IsNullOrWhiteSpace(contentType))
                {
                    Android.Database.ICursor cursor = null;
                    // Query failures are swallowed so the URI-based guess below still runs; the
                    // cursor is closed either way.
                    try
                    {
                        cursor = Application.Context.ContentResolver.Query(data.Data, null, null, null, null);
                        int mimeIndex = cursor.GetColumnIndex("mime_type");

                        if (cursor.MoveToFirst() && mimeIndex >= 0)
                        {
                            contentType = cursor.GetString(mimeIndex);
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                    finally
                    {
                        cursor?.Close();
                    }
                }

                if (string.IsNullOrWhiteSpace(contentType))
                {
                    if (data.DataString.StartsWith(MediaStore.Images.Media.ExternalContentUri.ToString()) ||
                        data.DataString.StartsWith(MediaStore.Images.Media.InternalContentUri.ToString()))
                    {
                        contentType = "image/*";
                    }
                    else if (data.DataString.StartsWith(MediaStore.Audio.Media.ExternalContentUri.ToString()) ||
                             data.DataString.StartsWith(MediaStore.Audio.Media.InternalContentUri.ToString()))
                    {
                        contentType = "audio/*";
                    }
                    else if (data.DataString.StartsWith(MediaStore.Video.Media.ExternalContentUri.ToString()) ||
                             data.DataString.StartsWith(MediaStore.Video.Media.InternalContentUri.ToString()))
                    {
                        contentType = "video/*";
                    }
                    else if (data.DataString.ToLower().EndsWith(".pdf"))
                    {
                        contentType = "application/pdf";
                    }
                    else
                    {
                        contentType = "application/*";
                    }
                }

                var fileName = Mvx.IoCProvider.Resolve<IAbsoluteFileStore>().GetFileName(data.DataString);

                string path = "";
                var memStream = new MemoryStream();
                // The whole file is read into memory first. If that fails, only the done action is
                // called, with null, and the chosen action is skipped.
                var readSuccessful = Mvx.IoCProvider.Resolve<IAbsoluteFileStore>().TryReadBinaryFile(data.DataString, stream =>
                {
                    stream.CopyTo(memStream);
                    return true;
                });
                if (!readSuccessful)
                {
                    _doneAction(null);
                    return;
                }

                memStream.Seek(0, SeekOrigin.Begin);

                // Cached under entry id 0 with the file name as request parameter and an empty
                // name argument, unlike the chooser branch.
                path = (await Mvx.IoCProvider.Resolve<IFileCacheManager>().StoreFileWithStreamAsync(new FileCacheRequest(entryId: 0, FileCacheType.FormsCompletion, fileName),
                   memStream.CopyTo, "")).Path;

                var fileinfo = new FileInfo() { FileName = fileName, ContentType = contentType, ContentPath = path };

                // The picked file is appended to the object passed to ShowFilePicker, and both
                // actions receive that same object, chosen action first.
                _uploadedFile.Files.Add(fileinfo);
                _fileChosenAction(_uploadedFile);
                _doneAction(_uploadedFile);
            }
            else if (requestCode == AudioRecorderResultCode && _recordAudioCompletionSource != null)
            {
                // This branch runs only after RecordAudio has created a completion source; a
                // cancelled recording completes that task with null.
                if (resultCode != (int)Result.Ok)
                {
                    _recordAudioCompletionSource.SetResult(null);
                    return;
                }
                var contentType = data.Type;
                var fileName = Mvx.IoCProvider.Resolve<IAbsoluteFileStore>().GetFileName(data.DataString);

                if (string.IsNullOrWhiteSpace(contentType))
                {
                    Android.Database.ICursor cursor = null;
                    try
                    {
                        cursor = Application.Context.ContentResolver.Query(data.Data, null, null, null, null);
                        int mimeIndex = cursor.GetColumnIndex("mime_type");

                        if (cursor.MoveToFirst() && mimeIndex >= 0)
                        {
                            contentType = cursor.GetString(mimeIndex);
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                    finally
                    {
                        cursor?.Close();
                    }
                }

                if (string.IsNullOrWhiteSpace(contentType))
                {
                    contentType = "audio/*";
                }

                string path = "";
                var memStream = new MemoryStream();
                var readSuccessful = Mvx.IoCProvider.Resolve<IAbsoluteFileStore>().TryReadBinaryFile(data.DataString, stream =>
                {
                    stream.CopyTo(memStream);
                    return true;
                });
                if (!readSuccessful)
                {
                    // A failed read completes the pending task with null instead of leaving it
                    // waiting.
                    _recordAudioCompletionSource.SetResult(null);
                    return;
                }

                memStream.Seek(0, SeekOrigin.Begin);
                path = (await Mvx.IoCProvider.Resolve<IFileCacheManager>().StoreFileWithStreamAsync(new FileCacheRequest(entryId: 0, FileCacheType.FormsCompletion, fileName),
                   memStream.CopyTo, "")).Path;

                var fileinfo = new FileInfo() { FileName = fileName, ContentType = contentType, ContentPath = path };

                // The recording is appended to the object given to RecordAudio, and the task
                // completes with that same object.
                _uploadedFile.Files.Add(fileinfo);
                _recordAudioCompletionSource.SetResult(_uploadedFile);
            }
        }

        #region File Upload
        /// <summary>
        /// Navigation and loading rules for the form page. Tel links go to the dialer, off-form
        /// links open in the in-app browser, and the view model can veto a load. Offline requests
        /// are answered locally, and the scripts the page needs are injected after each load.
        /// </summary>
        public class MyWebViewClient : WebViewClient, IDownloadListener
        {
            /// <summary>
            /// Shown when a page starts, hidden when it finishes or a load error arrives.
            /// </summary>
            public ProgressBar Progress { get; set; }
            public FormViewModel ViewModel { get; set; }

            /// <summary>
            /// Overload for older API levels; it applies the same checks as the request-based
            /// overload below, minus the main-frame test.
            /// </summary>
            [Obsolete("This method has been deprecated in API level 24, use above method instead, remove once min API level is higher than 24.")]
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                if (string.IsNullOrWhiteSpace(url))
                {
                    return base.ShouldOverrideUrlLoading(view, url);
                }
                // Tel links open the dialer, and returning true stops the WebView from loading
                // them itself.
                if (url.StartsWith("tel:"))
                {
                    Intent intent = new Intent(Intent.ActionDial, Android.Net.Uri.Parse(url));
                    view.Context.StartActivity(intent);
                    return true;
                }
                // A URL that IsFormsUrl does not accept opens in the in-app browser, unless the
                // form has been submitted or the scheme starts with lfmobile in any case. After
                // submission, every URL falls through to PageShouldLoad.
                if (!ViewModel.IsFormsUrl(new System.Uri(url)) && !ViewModel.Submitted && !(new System.Uri(url)).Scheme.StartsWith("lfmobile", StringComparison.OrdinalIgnoreCase))
                {
                    ViewModel.ShowBrowserInApp(url);
                    return true;
                }
                // A false answer from PageShouldLoad cancels the navigation in the WebView.
                if (!ViewModel.PageShouldLoad(new System.Uri(url)))
                {
                    return true;
                }
                return base.ShouldOverrideUrlLoading(view, url);
            }

            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                // Navigations inside subframes skip all checks and load normally.
                if (!request.IsForMainFrame)
                {
                    return base.ShouldOverrideUrlLoading(view, request);
                }
                var url = request.Url.ToString();
                if (string.IsNullOrWhiteSpace(url))
                {
                    return base.ShouldOverrideUrlLoading(view, request);
                }
                if (url.StartsWith("tel:"))
                {
                    Intent intent = new Intent(Intent.ActionDial, Android.Net.Uri.Parse(url));
                    view.Context.StartActivity(intent);
                    return true;
                }
                if (!ViewModel.IsFormsUrl(new System.Uri(url)) && !ViewModel.Submitted && !(new System.Uri(url)).Scheme.StartsWith("lfmobile", StringComparison.OrdinalIgnoreCase))
                {
                    ViewModel.ShowBrowserInApp(url);
                    return true;
                }
                if (!ViewModel.PageShouldLoad(new System.Uri(url)))
                {
                    return true;
                }
                return base.ShouldOverrideUrlLoading(view, request);
            }

            /// <summary>
            /// Overload for older API levels. Online it intercepts nothing; offline it answers only
            /// from ShouldInterceptOfflineGet, without the local-file lookup the newer overload
            /// does.
            /// </summary>
            [Obsolete("This method has been deprecated in API level 21, use below method instead, remove once min API level is higher than 21.")]
            public override WebResourceResponse ShouldInterceptRequest(WebView view, string url)
            {
                if (!ViewModel.IsOffline)
                {
                    return null;
                }
                var data = "";
                var mimeType = "";

                // Offline, a URL ending in submit reports an error and stops loading by posting
                // StopLoading to the main looper, because this callback does not run on the UI
                // thread. Returning null here lets the WebView handle the request itself.
                if (url.ToLower().EndsWith("submit"))
                {
                    Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(BaseApp.GetString("MSG_UNEXPECTED_FORMS_ERROR", ""));
                    new Handler(Looper.MainLooper).Post(view.StopLoading);

                    return null;
                }

                if (ViewModel.ShouldInterceptOfflineGet(new System.Uri(url), out data, out mimeType))
                {
                    // View-model content is returned as a UTF-8 body with the MIME type the view
                    // model supplies.
                    return new WebResourceResponse(mimeType, "utf8", new MemoryStream(System.Text.Encoding.UTF8.GetBytes(data)));
                }
                return null;
            }

            public override WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request)
            {
                if (!ViewModel.IsOffline)
                {
                    return null;
                }
                if (request.Url.ToString().ToLower().EndsWith("submit"))
                {
                    Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(BaseApp.GetString("MSG_UNEXPECTED_FORMS_ERROR", ""));
                    new Handler(Looper.MainLooper).Post(view.StopLoading);

                    return null;
                }

                // Only GET requests are answered locally; offline POSTs and other methods get null
                // and go to the WebView's normal loading.
                if (request.Method == "GET")
                {
                    var data = "";
                    var mimeType = "";
                    if (ViewModel.ShouldInterceptOfflineGet(new System.Uri(request.Url.ToString()), out data, out mimeType))
                    {
                        return new WebResourceResponse(mimeType, "utf8", new MemoryStream(System.Text.Encoding.UTF8.GetBytes(data)));
                    }

                    var path = request.Url.ToString();
                    if (path.StartsWith("file://"))
                    {
                        path = path.Substring("file://".Length);
                    }

                    if (!Mvx.IoCProvider.Resolve<IMvxFileStore>().Exists(path) && path.ToString().Contains("/modernForm/"))
                    {
                        path = path.Replace("/modernForm/", "/ModernForm/");
                    }

                    var fragmentIndex = path.ToString().IndexOf("#");
                    if (fragmentIndex > 0)
                    {
                        path = path.Substring(0, fragmentIndex);
                    }

                    // If the first open yields no stream, any query string is dropped and the open
                    // is retried, so /x/app.js?v=3 is retried as /x/app.js.
                    var stream = Mvx.IoCProvider.Resolve<IMvxFileStore>().OpenRead(path);
                    if (stream == null)
                    {
                        if (path.Contains("?"))
                        {
                            var index = path.IndexOf("?");
                            if (index >= 0)
                            {
                                path = path.Substring(0, index);
                                stream = Mvx.IoCProvider.Resolve<IMvxFileStore>().OpenRead(path);
                            }
                        }
                    }
                    // The MIME type comes from the path's extension; with no known type, null is
                    // returned and the WebView loads the URL itself.
                    mimeType = MimeTypeUtil.GetMimeType(Mvx.IoCProvider.Resolve<IStringUtil>().GetExtension(path));

                    if (!string.IsNullOrEmpty(mimeType))
                    {
                        return new WebResourceResponse(mimeType, "utf8", stream);
                    }
                }
                return null;
            }

            public override void OnPageStarted(WebView view, string url, Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
                Progress.Visibility = ViewStates.Visible;
                // A URL ending in submit, in any case, marks the form as submitted, which changes
                // how ShouldOverrideUrlLoading and OnReceivedError treat later URLs.
                if (url.ToLower().EndsWith("submit"))
                {
                    ViewModel.Submitted = true;
                }
            }

            /// <summary>
            /// Runs after every page load: it copies cookies to the HTTP service and hides the
            /// progress bar, then injects scripts chosen by offline mode, form type and whether
            /// this is the submit result page.
            /// </summary>
            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                CookieSyncManager.Instance.Sync();
                SyncCookie(url);
                Progress.Visibility = ViewStates.Gone;
                // Offline start forms get their current_date and current_time defaults filled in
                // with moment(), using each element's momentPattern or timepattern. For 12-hour
                // patterns, the next timepicker-type-dropdown element is set to am or pm. For
                // example, at 14:05:00 an item with pattern h:mm:ss a gets 2:05:00 and its
                // dropdown gets pm.
                if (ViewModel.IsOffline && ViewModel.Type == FormType.Start)
                {
                    view.LoadUrl(@"javascript:function updateDefaultTime(item) {
            if (item.getAttribute(""timepattern"") == ""hh:mm:ss a"") {
                item.value = moment().format(""hh:mm:ss"");
            } else if (item.getAttribute(""timepattern"") == ""H:mm:ss"") {
                item.value = moment().format(""H:mm:ss"");
            } else if (item.getAttribute(""timepattern"") == ""HH:mm:ss"") {
                item.value = moment().format(""HH:mm:ss"");
            } else if (item.getAttribute(""timepattern"") == ""h:mm:ss a"") {
                item.value = moment().format(""h:mm:ss"");
            }
        }
        var matchingElements = [];
        var allElements = document.getElementsByTagName('*');

        for (var i = 0, n = allElements.length; i<n; i++) {
            if (allElements[i].getAttribute(""default-val"") == ""current_date"") {
                var dateFormat = allElements[i].getAttribute(""momentPattern"");
                allElements[i].value = moment().format(dateFormat);
            }else if (allElements[i].getAttribute(""default-val"") == ""current_time"") {
                updateDefaultTime(allElements[i]);
                if (i<n - 1 &&
                    (allElements[i].getAttribute(""timepattern"") == ""hh:mm:ss a"" || allElements[i].getAttribute(""timepattern"") == ""h:mm:ss a"") &&
                    allElements[i + 1].className == ""timepicker-type-dropdown"")
                {
                    allElements[i + 1].value = (new Date().getHours() >= 12) ? ""pm"" : ""am"";
                }
            }
        }");
                }

                // The page title becomes the form name only when the view model has none yet.
                if (string.IsNullOrWhiteSpace(ViewModel.Name))
                {
                    ViewModel.Name = view.Title;
                }
                // On the submit result page, the print button is removed, window.external is
                // pointed at lf, and the view model's recover-button and error-extraction scripts
                // run in that order.
                if (url.ToLower().EndsWith("submit"))
                {
                    view.LoadUrl(@"javascript:$('#sub-print-btn').remove();");
                    ViewModel.EvaluateJavascriptAction("window.external = lf;");
                    ViewModel.EvaluateJavascriptAction(ViewModel.CheckRecoverBtnJavaScipt);
                    ViewModel.EvaluateJavascriptAction(ViewModel.ExtractErrorJavaScript);
                }
                else
                {
                    // window.external is set first so page scripts calling window.external.notify
                    // reach InjectedObject.
                    ViewModel.EvaluateJavascriptAction("window.external = lf;");
                    // Worker-resume forms hide the claim and release task buttons when the page
                    // has them.
                    if (ViewModel.Type == FormType.WorkerResume)
                    {
                        view.LoadUrl(@"javascript:if ($('button[ng-click=""claimTask()""]').length > 0)
                                                                    $('button[ng-click=""claimTask()""]').hide();
                                                                if ($('button[ng-click=""releaseTask()""]').length > 0)
                                                                    $('button[ng-click=""releaseTask()""]').hide();");
                    }
                    
                    // The scripts are joined into one string that runs once the document is ready.
                    // The submit-notify script comes first, only for IsPA users online, followed
                    // by the signature, upload, barcode and geolocation helpers.
                    var total_javascript = "";
                    if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA && !ViewModel.IsOffline)
                    {
                        total_javascript = total_javascript + ViewModel.SubmitNotifyJavascript;
                    }

                    total_javascript = total_javascript + ViewModel.ShowSignatureMethodJavascript +
                                        ViewModel.UploadFileJavascript + ViewModel.BarcodeJavascript +
                                        ViewModel.GeoLocationJavascript;

                    if (ViewModel.IsOffline)
                    {
                        // Offline appends the submission and thumbnail scripts and puts any
                        // pending restore script in front of everything.
                        total_javascript = total_javascript + ViewModel.OfflineSubmissionJavascript +
                                             ViewModel.OfflineGenerateThumbnailJavascript;

                        if (!string.IsNullOrWhiteSpace(ViewModel.OfflineRestoreJavascript))
                        {
                            total_javascript = ViewModel.OfflineRestoreJavascript + total_javascript;
                        }

                        // The offline restore script is cleared after one use, so later loads of
                        // this form do not restore again.
                        ViewModel.OfflineRestoreJavascript = "";
                    }
                    else
                    {
                        // Restore if requested.
                        if (ViewModel.ShouldRestoreOnlineForms)
                        {
                            // Online restore puts the cached inner HTML back ahead of the helper
                            // scripts and appends the layout clean-up after them; the caching
                            // script always goes last.
                            total_javascript = ViewModel.RestoreFormInnerHtmlJavascript(ViewModel.CachedOnlineInnerHTML) + total_javascript;
                            total_javascript += ViewModel.RestoreOnlineFormsLayoutClean;
                        }
                        total_javascript = total_javascript + ViewModel.CacheOnlineFormsJavascript;
                    }
                    ViewModel.RunJavascriptAfterDocumentReady(total_javascript);

                    if (ViewModel.IsOffline)
                    {
                        // Queued as a separate after-ready run, following the combined script.
                        ViewModel.RunJavascriptAfterDocumentReady(FormView.FakeSaveAsDraftHackScript);
                    }
                }
                // The top navigation is hidden on every page. Offline pages also lose their title
                // bar and submit button and queue the view model's modern-form offline submission
                // script.
                view.LoadUrl(@"javascript:$('#topnav').hide();");
                if (ViewModel.IsOffline)
                {
                    view.LoadUrl(@"javascript:
if ($('.answers-forms-title-bar').length > 0)
    $('.answers-forms-title-bar').remove();
if ($('.answers-forms-submit').length > 0)
    $('.answers-forms-submit').remove()");
                    ViewModel.RunJavascriptAfterDocumentReady(ViewModel.OfflineModernFormSubmissionJavascript);
                }
            }

            public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
            {
                // A failed load of the submit URL, or of an /error/ page after submission, hands
                // the form to SaveOnlineFailedForms; any other error only hides the progress bar.
                if (request.Url.ToString().ToLower().EndsWith("submit"))
                {
                    ViewModel.SaveOnlineFailedForms();
                }
                else if (ViewModel.Submitted && request.Url.ToString().ToLower().Contains("/error/"))
                {
                    ViewModel.SaveOnlineFailedForms();
                }
                Progress.Visibility = ViewStates.Gone;

                base.OnReceivedError(view, request, error);
            }

            public override void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error)
            {
                base.OnReceivedSslError(view, handler, error);
            }

            /// <summary>
            /// The WebView does not save downloads itself; the URL only goes through
            /// PageShouldLoad, and its answer is ignored here.
            /// </summary>
            public void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength)
            {
                ViewModel.PageShouldLoad(new System.Uri(url));
            }

            /// <summary>
            /// Hands each cookie the WebView holds for the page URL to IHttpService.SetCookie for
            /// the forms server URI. The header is split on ";" and each pair on its first "=", so
            /// "a=1;b=x=y" yields a→1 and b→x=y. Pairs without "=" are skipped, and SetCookie
            /// failures are ignored per cookie.
            /// </summary>
            private void SyncCookie(string url)
            {
                var uri = new Uri(url);
                var cookie = CookieManager.Instance.GetCookie(url);
                var network = Mvx.IoCProvider.Resolve<IHttpService>();
                if (cookie != null)
                {
                    var cookies = cookie.Split(';');
                    foreach (var c in cookies)
                    {
                        int index = c.IndexOf('=');
                        if (index < 0)
                        {
                            continue;
                        }

                        string name = c.Substring(0, index);
                        string val = c.Substring(index + 1);

                        try
                        {
                            network.SetCookie(BaseWebService.FormsServerUri, name, val);
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Bridge object registered as lf. Export and JavascriptInterface make Notify callable from
        /// page scripts as notify(string), and the string goes to the view model unchanged.
        /// </summary>
        public class InjectedObject : Java.Lang.Object
        {
            FormViewModel _vm;

            public InjectedObject(FormViewModel vm)
            {
                _vm = vm;
            }

            [Export("notify")]
            [JavascriptInterface]
            public void Notify(string notify)
            {
                _vm.Notified(notify);
            }
        }

        /// <summary>
        /// Holds at most one pending file-upload callback and one pending geolocation prompt; the
        /// fragment completes them from its activity-result and permission-result callbacks.
        /// </summary>
        public class MyWebChromeClient : WebChromeClient
        {
            /// <summary>
            /// Set by openFileChooser and cleared by Callback once the WebView has been answered.
            /// </summary>
            IValueCallback Callback_;
            Android.Webkit.GeolocationPermissions.ICallback _geoLocationCallback;
            private string _geoLocationOrigin;
            public FormView Activity { get; set; }
            /// <summary>
            /// Output paths the latest chooser gave to its capture intents; OnActivityResult checks
            /// which one now exists on disk.
            /// </summary>
            public string CameraPath;
            public string VideoPath;
            public string AudioPath;

            /// <summary>
            /// Sends one URI as a single-element array, or null to report a cancelled pick, then
            /// forgets the callback.
            /// </summary>
            public void Callback(Android.Net.Uri uri)
            {
                if (uri != null)
                {
                    Callback_.OnReceiveValue(new Android.Net.Uri[] { uri });
                    Callback_ = null;
                }
                else
                {
                    Callback_.OnReceiveValue(null);
                    Callback_ = null;
                }
            }
            
            /// <summary>
            /// Creates an ObnevioForms folder under the public Pictures, Movies and Music
            /// directories when missing, and names new .jpg, .mp4 and .amr files after the current
            /// tick count. It then starts a chooser for any openable content, with camera, video
            /// and sound-recorder intents offered as extra choices. Each capture intent is given a
            /// FileProvider URI for its output path.
            /// </summary>
            [Export()]
            public void openFileChooser(IValueCallback uploadMsg)
            {
                Callback_ = uploadMsg;

                File imageStorageDir = new File(
                        Android.OS.Environment.GetExternalStoragePublicDirectory(
                            Android.OS.Environment.DirectoryPictures)
                        , "ObnevioForms");

                if (!imageStorageDir.Exists())
                {
                    imageStorageDir.Mkdirs();
                }

                File videoStorageDir = new File(
                        Android.OS.Environment.GetExternalStoragePublicDirectory(
                            Android.OS.Environment.DirectoryMovies)
                        , "ObnevioForms");

                if (!videoStorageDir.Exists())
                {
                    videoStorageDir.Mkdirs();
                }

                File audioStorageDir = new File(
                        Android.OS.Environment.GetExternalStoragePublicDirectory(
                            Android.OS.Environment.DirectoryMusic)
                        , "ObnevioForms");

                if (!audioStorageDir.Exists())
                {
                    audioStorageDir.Mkdirs();
                }

                CameraPath = new File(imageStorageDir, DateTime.Now.Ticks.ToString() + ".jpg").AbsolutePath;
                VideoPath = new File(videoStorageDir, DateTime.Now.Ticks.ToString() + ".mp4").AbsolutePath;
                AudioPath = new File(audioStorageDir, DateTime.Now.Ticks.ToString() + ".amr").AbsolutePath;


                Intent captureImageIntent = new Intent(MediaStore.ActionImageCapture);
                captureImageIntent.PutExtra(MediaStore.ExtraOutput, FileProvider.GetUriForFile(Application.Context, "com.obnevio.mobile.droid", new File(CameraPath)));
                Intent captureVideoIntent = new Intent(MediaStore.ActionVideoCapture);
                captureVideoIntent.PutExtra(MediaStore.ExtraOutput, FileProvider.GetUriForFile(Application.Context, "com.obnevio.mobile.droid", new File(VideoPath)));
                Intent captureAudioIntent = new Intent(MediaStore.Audio.Media.RecordSoundAction);
                captureAudioIntent.PutExtra(MediaStore.ExtraOutput, FileProvider.GetUriForFile(Application.Context, "com.obnevio.mobile.droid", new File(AudioPath)));


                Intent FileIntent = new Intent(Android.Content.Intent.ActionGetContent);
                FileIntent.AddCategory(Android.Content.Intent.CategoryOpenable);
                FileIntent.SetType("*/*");
                Intent Intent = Intent.CreateChooser(FileIntent, BaseApp.GetString("UI_CHOOSE_AN_ACTION", ""));

                Intent.PutExtra(Intent.ExtraInitialIntents, new IParcelable[] { captureImageIntent, captureVideoIntent, captureAudioIntent });
                // Started on the fragment, so the result comes back to FormView.OnActivityResult
                // with FileChooserResultCode.
                Activity.StartActivityForResult(Intent, FileChooserResultCode);

                // Asks the device utility to ensure the chooser's permissions under request code
                // 201.
                Mvx.IoCProvider.Resolve<IDeviceUtil>().EnsureFileChooserPermissions(FileChooserRequestCode);
            }

            /// <summary>
            /// These older overloads ignore the accept type and capture hints, so every upload
            /// opens the same chooser.
            /// </summary>
            [Export()]
            public void openFileChooser(IValueCallback uploadMsg, Java.Lang.String acceptType)
            {
                openFileChooser(uploadMsg);
            }

            [Export()]
            public void openFileChooser(IValueCallback uploadMsg, Java.Lang.String acceptType, Java.Lang.String capture)
            {
                openFileChooser(uploadMsg);
            }

            /// <summary>
            /// Matched by the fragment's OnRequestPermissionsResult to answer a deferred
            /// geolocation prompt.
            /// </summary>
            public const int GeolocationRequestCode = 200;

            /// <summary>
            /// Answers the stored prompt without asking the WebView to remember the decision, and
            /// does nothing when no prompt is pending.
            /// </summary>
            public void GeolocationPermissionUpdate(bool granted)
            {
                if (_geoLocationCallback != null)
                {
                    _geoLocationCallback.Invoke(_geoLocationOrigin, granted, false);
                }
            }

            /// <summary>
            /// On API 23 and later, a denied fine-location permission stores the prompt and asks
            /// the user, so the answer comes later through GeolocationPermissionUpdate. Otherwise
            /// the origin is allowed at once, without the WebView keeping the decision.
            /// </summary>
            public override void OnGeolocationPermissionsShowPrompt(string origin, Android.Webkit.GeolocationPermissions.ICallback callback)
            {
                if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
                {
                    if (Activity.Activity.CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Denied)
                    {
                        _geoLocationCallback = callback;
                        _geoLocationOrigin = origin;
                        Activity.RequestPermissions(new string[] { Android.Manifest.Permission.AccessFineLocation }, GeolocationRequestCode);
                    }
                    else
                    {
                        if (callback != null)
                        {
                            callback.Invoke(origin, true, false);
                        }
                    }
                }
                else
                {
                    if (callback != null)
                    {
                        callback.Invoke(origin, true, false);
                    }
                }
            }

            public const int FileChooserRequestCode = 201;

            /// <summary>
            /// The newer entry point reuses openFileChooser and ignores the chooser parameters;
            /// returning true tells the WebView its callback will be answered later.
            /// </summary>
            public override bool OnShowFileChooser(Android.Webkit.WebView webView, IValueCallback filePathCallback, Android.Webkit.WebChromeClient.FileChooserParams fileChooserParams)
            {
                openFileChooser(filePathCallback);
                return true;
            }
        }

        public static string ButtonWrapPrefix = "buttonwrap:";
        #endregion

        /// <summary>
        /// Shared by the picker and recorder flows: whichever started last owns it when a result
        /// arrives.
        /// </summary>
        private FileUploadedToForms _uploadedFile;
        private Action<FileUploadedToForms> _fileChosenAction;
        private Action<FileUploadedToForms> _doneAction;

        /// <summary>
        /// Completes the task returned by RecordAudio; each call replaces it with a new source.
        /// </summary>
        private TaskCompletionSource<FileUploadedToForms> _recordAudioCompletionSource;

        /// <summary>
        /// Stores the target object and both actions for OnActivityResult, then starts a generic
        /// chooser with the view model's title; the actions run only when the result arrives.
        /// </summary>
        public void ShowFilePicker(FileUploadedToForms uploadedFile, Action<FileUploadedToForms> fileChosenAction, Action<FileUploadedToForms> doneAction)
        {
            _uploadedFile = uploadedFile;
            _fileChosenAction = fileChosenAction;
            _doneAction = doneAction;

            var intent = new Intent(Intent.ActionGetContent);
            intent.AddCategory(Intent.CategoryOpenable);
            intent.SetType("*/*");
            intent = Intent.CreateChooser(intent, ViewModel.FilePickerTitle);
            StartActivityForResult(intent, FilePickerResultCode);
        }

        private ImageButton _expandButton;
        private ImageButton _shrinkButton;

        /// <summary>
        /// First checks whether any activity handles the record-sound action. If none does, or
        /// starting it fails another way, an error is reported and the task completes with null at
        /// once. Otherwise the task stays pending until OnActivityResult gets the recorder result.
        /// </summary>
        private Task<FileUploadedToForms> RecordAudio(FileUploadedToForms fileUploadedToForms)
        {
            _recordAudioCompletionSource = new TaskCompletionSource<FileUploadedToForms>();
            _uploadedFile = fileUploadedToForms;

            try
            {
                var intent = new Intent(MediaStore.Audio.Media.RecordSoundAction);
                var recorders = Activity.PackageManager.QueryIntentActivities(intent, 0);

                if (recorders == null || recorders.Count == 0)
                {
                    throw new ActivityNotFoundException();
                }

                intent = Intent.CreateChooser(intent, ViewModel.NewAudioText);
                StartActivityForResult(intent, AudioRecorderResultCode);
            }
            catch (ActivityNotFoundException)
            {
                Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(BaseApp.GetString("MSG_NO_AUDIO_RECORDER_APPLICATION", ""));
                _recordAudioCompletionSource.SetResult(null);
            }
            catch (Exception e)
            {
                Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(e.Message);
                _recordAudioCompletionSource.SetResult(null);
            }

            return _recordAudioCompletionSource.Task;
        }

        /// <summary>
        /// Attachment requests are always shown inside this fragment. A request whose fragment is
        /// already visible here counts as handled. On phones, instance information requested by a
        /// form for this form's main instance id is shown here too; other requests keep the base
        /// result.
        /// </summary>
        public override bool ShouldIntercept(MvxViewModelRequest request)
        {
            var handled = base.ShouldIntercept(request);

            if (request == null)
                throw new ArgumentNullException(nameof(request));

            Type requestType = request.ViewModelType;
            if (requestType == typeof(FormAttachmentViewModel))
            {
                return TryShowFragment(request);
            }

            if (Fragments.ContainsKey(request.ViewModelType) && Fragments[requestType].Container.Visibility == ViewStates.Visible)
            {
                handled = true;
            }
            else if (BaseApp.Device == DeviceType.Phone && requestType == typeof(InstanceInformationViewModel) && request.PresentationValues != null &&
                     request.PresentationValues.ContainsKey("RequestedBy") && request.PresentationValues["RequestedBy"] == nameof(FormViewModel) &&
                     request.PresentationValues.ContainsKey("InstanceId"))
            {
                // The id is compared as a string, because presentation values hold strings.
                if (request.PresentationValues["InstanceId"] == ViewModel.MainInstanceId.ToString())
                {
                    handled = TryShowFragment(request);
                }
            }

            return handled;
        }

        /// <summary>
        /// When a child is shown while the pane is not expanded, as the visible expand button
        /// shows, the pane is expanded through the same click handler.
        /// </summary>
        public override bool TryShowFragment(MvxViewModelRequest request)
        {
            var handled = base.TryShowFragment(request);
            if (handled && _expandButton.Visibility == ViewStates.Visible)
            {
                ToggleExpansionClick(_expandButton, EventArgs.Empty);
            }

            return handled;
        }

        /// <summary>
        /// Attachments fill the screen inside this fragment; instance information goes to the side
        /// panel.
        /// </summary>
        public override FragmentPlacement GetPreferredFragmentPlacement(MvxViewModelRequest request)
        {
            if (request.ViewModelType == typeof(FormAttachmentViewModel))
            {
                return FragmentPlacement.EmbeddedFullScreen;
            }

            if (request.ViewModelType == typeof(InstanceInformationViewModel))
            {
                return FragmentPlacement.Sidepanel;

            }

            return base.GetPreferredFragmentPlacement(request);
        }

        /// <summary>
        /// Expand or shrink shows only inside a MainActivity that supports double pane while this
        /// fragment is placed on the right, and the current expansion state picks which one. Every
        /// other case hides both buttons.
        /// </summary>
        private void UpdateExpansionButton()
        {
            if (Activity is MainActivity mainActivity)
            {
                if (mainActivity.CanSupportDoublePane && Placement == FragmentPlacement.Right)
                {
                    if (!mainActivity.IsExpand())
                    {
                        _expandButton.Visibility = ViewStates.Visible;
                        _shrinkButton.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        _expandButton.Visibility = ViewStates.Gone;
                        _shrinkButton.Visibility = ViewStates.Visible;
                    }
                }
                else
                {
                    _expandButton.Visibility = ViewStates.Gone;
                    _shrinkButton.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                _expandButton.Visibility = ViewStates.Gone;
                _shrinkButton.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Reaches MainActivity through ParentContainer, toggles it, then refreshes the buttons to
        /// match the new state; outside MainActivity a click does nothing.
        /// </summary>
        private void ToggleExpansionClick(object sender, EventArgs e)
        {
            if (ParentContainer is MainActivity mainActivity)
            {
                mainActivity.ToggleExpandEvent(sender, e);
                UpdateExpansionButton();
            }
        }
    }
}
