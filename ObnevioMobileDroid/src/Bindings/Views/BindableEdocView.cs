/*
 * Previews a bound document (Edoc) by hosting a single viewer chosen from its type flags: a PDF
 * reader, a web view for HTML, email and office-online content, a scrolling text view, an image
 * view, or a video view for audio and video. Assigning Edoc resolves the file path and, for
 * encrypted files, decrypts the whole file into memory on a background thread. It then posts to
 * the UI thread to open or decode the content into fields and mark the view ready. OnLayout reads
 * those fields on each pass to attach the matching child, a centred progress bar while loading, or
 * a status message for PDF errors and unsupported types. Touches are passed to a gesture detector
 * that fires SingleTapCommand, and Pause and Resume blank and reload the web content.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Operation.EdocOperation;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Droid.Util;
using MvvmCross;
using MvvmCross.Plugin.File;
using MvvmCross.Platforms.Android;
using MvvmCross.Plugin.WebBrowser;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    using View = Android.Views.View;
    /// <summary>
    /// Implements both gesture listener interfaces so that the detector built in each constructor
    /// can report confirmed single taps; the other gesture callbacks only satisfy the interfaces.
    /// </summary>
    public class BindableEdocView : ViewGroup,
        GestureDetector.IOnGestureListener,
        GestureDetector.IOnDoubleTapListener
    {
        /// <summary>
        /// Status codes compared with _pdfOpenStatus, which holds the result of the document's
        /// Open, OpenMem or OpenStream call; OnLayout's switch picks a view or a message from them,
        /// and any other value matches no case, so nothing is added for it.
        /// </summary>
        private const int PdfOpenSuccess = 0;
        private const int PdfOpenErrorPassword = -1;
        private const int PdfOpenErrorEncrypted = -2;
        private const int PdfOpenErrorFormat = -3;
        private const int PdfOpenErrorAccess = -10;

        /// <summary>
        /// Resolved once when the view is constructed; it maps LocalLocation to the URL-style path
        /// used for web, text, image and media loading.
        /// </summary>
        readonly IAbsoluteFileStore _absoluteFileStore = Mvx.IoCProvider.Resolve<IAbsoluteFileStore>();

        /// <summary>
        /// True until the first password-error layout pass: the first failure opens the password
        /// dialog directly, and later failures report a bad-password error before reopening it.
        /// </summary>
        bool firsttimecheck = true;

        /// <summary>
        /// Both constructors run Initialize, which marks the view ready and builds the progress
        /// bar, and then register this instance as the gesture and double-tap listener.
        /// </summary>
        public BindableEdocView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize();
            _mGestureDetector = new GestureDetector(context, this);
            _mGestureDetector.SetOnDoubleTapListener(this);
        }

        /// <summary>
        /// Replaces web content with a blank page, except when the web client flags a print load;
        /// that flag is then cleared and the page is kept, so each print skips exactly one pause.
        /// customerClient is non-null here because EnsureWebViewInitialized assigns it before it
        /// creates _webView.
        /// </summary>
        public void Pause()
        {
            if (_webView != null)
            {
                if (customerClient._isLoadingPrint)
                {
                    customerClient._isLoadingPrint = false;
                    return;
                }
                // The blank page is requested with an explicit User-Agent header entry.
                var headers = new Dictionary<String, String>
                {
                    { "User-Agent", "LFMobileDroid" },
                };
                _webView.LoadUrl("about:blank", headers);
            }
        }

        /// <summary>
        /// Reloads web content that Pause blanked: office-online documents get their WOPI post HTML
        /// again, and email files are parsed from disk again. Other document kinds are left as they
        /// are.
        /// </summary>
        public void Resume()
        {
            if (_webView != null && Edoc.IsOfficeOnlineSupported)
            {
                EnsureWebViewInitialized();
                _webView.LoadDataWithBaseURL(null, Edoc.WOPIPostHTML, "text/html", "utf-8", null);
            }
            else if (_webView != null && Edoc.IsEmail)
            {
                string nativepath = _absoluteFileStore.NativePath(Edoc.LocalLocation);
                string fullPath = Mvx.IoCProvider.Resolve<IMvxFileStore>().NativePath(Edoc.LocalLocation);

                if (Edoc.IsSavedExternal)
                {
                    fullPath = Mvx.IoCProvider.Resolve<IDeviceExternalFileStore>()
                        .NativePath(Edoc.LocalLocation);
                    nativepath = fullPath.EncodePathToUrl();
                    if (nativepath.StartsWith("/"))
                    {
                        nativepath = "file://" + nativepath;
                    }
                }
                if (fullPath.StartsWith("file://"))
                    fullPath = nativepath.Substring(7);

                // LoadEmail writes into _webView, so the web view has to exist first.
                EnsureWebViewInitialized();
                LoadEmail(fullPath);
            }
        }

        /// <summary>
        /// The detector calls this only after the double-tap timeout passes with no second tap, so
        /// a double tap never runs SingleTapCommand; with no command bound, it returns false.
        /// </summary>
        public bool OnSingleTapConfirmed(MotionEvent e)
        {
            if (SingleTapCommand == null)
                return false;

            SingleTapCommand.Execute(null);
            return true;
        }

        /// <summary>
        /// Every touch is fed to the detector and its result is ignored, and the base result is
        /// returned, so this view does not take events away from its web, PDF or image children
        /// itself.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            _mGestureDetector.OnTouchEvent(ev);
            return base.OnInterceptTouchEvent(ev);
        }
        public BindableEdocView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize();
            _mGestureDetector = new GestureDetector(context, this);
            _mGestureDetector.SetOnDoubleTapListener(this);
        }

        /// <summary>
        /// Copied into the PDF reader only when EnsurePdfViewInitialized first creates it; changes
        /// made afterwards do not reach an existing reader.
        /// </summary>
        public bool DisablePdfEdit { get; set; }

        Edoc _edoc;

        /// <summary>
        /// Each assignment, including assigning the same instance again as ShowPasswordDialog does,
        /// reruns the whole load: previous PDF callbacks and video resources are released, then a
        /// local file, office-online content or a streamed PDF is loaded, and a relayout is
        /// requested.
        /// </summary>
        public Edoc Edoc
        {
            get { return _edoc; }
            set
            {

                // The previous PDF's page callbacks read _pdfView, which is about to serve another
                // document, so they are cleared from the old Edoc.
                if (_edoc != null && _edoc.IsPdf)
                {
                    _edoc.GetTotalPagesFunc = null;
                    _edoc.GetCurrentPageFunc = null;
                    _edoc.GetPageSizeFunc = null;
                }

                // If we already have a video view added, remove it before updating _edoc.
                if (_videoView != null && _videoView.Parent != null)
                {
                    RemoveView(_videoView);
                }
                // Encrypted audio and video are played from a decrypted temporary file; it is
                // deleted when the document changes, before the new document can write its own.
                if (!string.IsNullOrWhiteSpace(_videoTempFilename))
                {
                    Mvx.IoCProvider.Resolve<IMvxFileStore>().DeleteFile(_videoTempFilename);
                    _videoTempFilename = null;
                }

                _edoc = value;

                // A local file takes precedence: an office-online or streaming document that has a
                // LocalLocation is loaded through this branch instead.
                if (_edoc != null && !string.IsNullOrEmpty(_edoc.LocalLocation))
                {
                    // Documents matching none of these flags are not loaded at all; they are
                    // marked ready at once, and OnLayout chooses a view or the cannot-preview
                    // message from their type flags.
                    if (_edoc.IsPdf || _edoc.IsImage || _edoc.IsText || _edoc.IsAudio || _edoc.IsVideo || _edoc.IsEmail)
                    {
                        if (_edoc.IsPdf)
                        {
                            // These callbacks read _pdfView at the moment they are called;
                            // EnsurePdfViewInitialized creates it later, in the UI-thread step
                            // below.
                            _edoc.GetTotalPagesFunc = () =>
                            {
                                return _pdfView.TotalPages;
                            };
                            _edoc.GetCurrentPageFunc = () =>
                            {
                                return _pdfView.CurrentPageIndex;
                            };
                            _edoc.GetPageSizeFunc = (int num) =>
                            {
                                return _pdfView.GetPageSize(num);
                            };
                        }

                        // Cleared before the thread starts, so any layout pass in the meantime
                        // shows the progress bar; the UI-thread step sets it back to true when it
                        // succeeds.
                        _isEdocReady = false;
                        // Reading and decryption run on a plain thread; every change to a view is
                        // posted to the current top activity's UI thread.
                        var task = new Thread(() =>
                        {
                            try
                            {
                                // Stays empty for unencrypted files, whose content is read later
                                // from a path instead.
                                byte[] outBytes = new byte[0];
                                string nativepath = _absoluteFileStore.NativePath(Edoc.LocalLocation);
                                string fullPath = Mvx.IoCProvider.Resolve<IMvxFileStore>().NativePath(Edoc.LocalLocation);

                                if (Edoc.IsSavedExternal)
                                {
                                    fullPath = Mvx.IoCProvider.Resolve<IDeviceExternalFileStore>()
                                        .NativePath(Edoc.LocalLocation);
                                    nativepath = fullPath.EncodePathToUrl();
                                    if (nativepath.StartsWith("/"))
                                    {
                                        nativepath = "file://" + nativepath;
                                    }
                                }
                                if (fullPath.StartsWith("file://"))
                                    fullPath = nativepath.Substring(7);

                                // Encrypted files are decrypted completely into memory with the
                                // document's IV, using the external store for externally saved
                                // files and the secure store otherwise.
                                if (Edoc.IsEncrypted)
                                {
                                    ISecureFileStore secureFileStore = Edoc.IsSavedExternal
                                        ? (ISecureFileStore)Mvx.IoCProvider.Resolve<IDeviceExternalFileStore>()
                                        : Mvx.IoCProvider.Resolve<ISecureFileStore>();

                                    secureFileStore.TryReadBinaryEncryptedFile(Edoc.LocalLocation, out outBytes, Edoc.Iv);
                                }

                                // This lambda reads the _edoc field when it runs, so if Edoc was
                                // assigned again in the meantime, it works on the newest document.
                                Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.RunOnUiThread(() =>
                                {
                                    try
                                    {
                                    // Add the appropriate view and update the data source.
                                    if (_edoc.IsPdf)
                                    {
                                        // Any reader or document still open from a previous PDF is
                                        // closed before a new Document replaces the field.
                                        EnsurePdfViewInitialized();
                                        if (_pdfView.IsPdfOpen)
                                        {
                                            _pdfView.PDFClose();
                                        }
                                        if (_pdfDocument != null && _pdfDocument.IsOpened)
                                        {
                                            _pdfDocument.Close();
                                        }
                                        if (string.IsNullOrWhiteSpace(Edoc.LocalLocation))
                                            return;

                                        _pdfDocument = new Com.Lormevik.Pdf.Document();
                                        if (Edoc.IsEncrypted)
                                        {
                                            // Collections and pending finalizers are forced before
                                            // and after the in-memory open, while the whole
                                            // decrypted file is held in outBytes.
                                            System.GC.Collect();
                                            System.GC.WaitForPendingFinalizers();
                                            // A failure is reported through the returned status
                                            // code, not an exception; OnLayout turns it into a
                                            // view or a message. Unencrypted files are opened from
                                            // the file-system path.
                                            _pdfOpenStatus = _pdfDocument.OpenMem(outBytes, Edoc.PdfPassword);
                                            System.GC.Collect();
                                            System.GC.WaitForPendingFinalizers();
                                        }
                                        else
                                        {
                                            _pdfOpenStatus = _pdfDocument.Open(fullPath, Edoc.PdfPassword);
                                        }
                                    }
                                    else if (_edoc.IsHtml)
                                    {
                                        EnsureWebViewInitialized();
                                        if (Edoc.IsEncrypted)
                                        {
                                            // Decrypted HTML is decoded as UTF-8 and loaded as
                                            // data without a base URL; unencrypted HTML is loaded
                                            // directly from its URL-form path.
                                            string javascriptHtmlContent = Encoding.UTF8.GetString(outBytes);
                                            _webView.LoadDataWithBaseURL(null, javascriptHtmlContent, "text/html", "utf-8", null);
                                        }
                                        else
                                        {
                                            _webView.LoadUrl(nativepath);
                                        }
                                    }
                                    else if (_edoc.IsEmail)
                                    {
                                        EnsureWebViewInitialized();
                                        LoadEmail(fullPath);
                                    }
                                    else if (_edoc.IsText)
                                    {
                                        // Text goes into the inflated layout with the preview
                                        // message; only the text within BaseStreamUtil's limit is
                                        // kept in _text, which OnLayout later copies into the
                                        // TextView.
                                        EnsureTextViewWithPreviewMessageInitialized();
                                        if (Edoc.IsEncrypted)
                                        {
                                            using (MemoryStream memoryStream = new MemoryStream(outBytes))
                                            {
                                                using (StreamReader reader = new StreamReader(memoryStream))
                                                {
                                                    _text = BaseStreamUtil.GetTextWithinLimitFromStreamReader(reader);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Unencrypted text is opened through the
                                            // ContentResolver from the URL-form path, not from the
                                            // file-system path.
                                            using (var stream = global::Android.App.Application.Context.ContentResolver.OpenInputStream(Android.Net.Uri.Parse(nativepath)))
                                            {
                                                using (var streamReader = new StreamReader(stream))
                                                {
                                                    _text = BaseStreamUtil.GetTextWithinLimitFromStreamReader(streamReader);
                                                }
                                            }
                                        }
                                    }
                                    else if (_edoc.IsImage && IsImageFormatSupported(_edoc.Extension))
                                    {
                                        // Images are decoded by BitmapUtil's sampled helpers; an
                                        // image with an unsupported extension falls through to the
                                        // audio/video test, and if that fails too, nothing is
                                        // loaded.
                                        EnsureImageViewInitialized();
                                        if (Edoc.IsEncrypted)
                                            _bitmap = BitmapUtil.TryDecodeSampledBitmapFromBytes(outBytes);
                                        else
                                            _bitmap = BitmapUtil.TryDecodeSampledBitmapFromUri(Android.Net.Uri.Parse(nativepath));
                                    }
                                    else if (Edoc.IsAudio || Edoc.IsVideo)
                                    {
                                        EnsureVideoViewInitialized();
                                        if (Edoc.IsEncrypted)
                                        {
                                            // Decrypted media is written to a file named after the
                                            // document in the MvvmCross store and recorded in
                                            // _videoTempFilename, so that the next Edoc change
                                            // deletes it; playback uses that file's native path.
                                            using (var temp = Mvx.IoCProvider.Resolve<IMvxFileStore>().OpenWrite(Edoc.Filename))
                                                temp.Write(outBytes, 0, outBytes.Length);

                                            _videoTempFilename = Edoc.Filename;
                                            _videoView.SetVideoURI(Android.Net.Uri.Parse(Mvx.IoCProvider.Resolve<IMvxFileStore>().NativePath(Edoc.Filename)));
                                        }
                                        else
                                        {
                                            _videoView.SetVideoURI(Android.Net.Uri.Parse(nativepath));
                                        }
                                    }

                                    // Reached only when no branch returned early or threw; the
                                    // relayout makes OnLayout replace the progress bar with the
                                    // content view.
                                    _isEdocReady = true;
                                    Invalidate();
                                    RequestLayout();
                                    }
                                    catch (Java.Lang.OutOfMemoryError)
                                    {
                                        if (Edoc.IsPdf && _pdfDocument != null && _pdfDocument.IsOpened)
                                        {
                                            _pdfDocument.Close();
                                            _pdfDocument = null;
                                        }

                                        Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(BaseApp.GetString("MSG_OUT_OF_MEMORY"));
                                    }
                                });
                            }
                            catch (Java.Lang.OutOfMemoryError)
                            {
                                if (Edoc.IsPdf && _pdfDocument != null && _pdfDocument.IsOpened)
                                {
                                    _pdfDocument.Close();
                                    _pdfDocument = null;
                                }

                                Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(BaseApp.GetString("MSG_OUT_OF_MEMORY"));
                            }
                        });
                        task.Start();
                    }
                    else
                    {
                        _isEdocReady = true;
                    }
                }
                else if (_edoc != null && Edoc.IsOfficeOnlineSupported)
                {
                    // The thread only posts to the UI thread, so the web view work runs after the
                    // setter has returned.
                    var task = new Thread(() =>
                    {
                        Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.RunOnUiThread(() =>
                        {
                                        EnsureWebViewInitialized();
                                        // On the first creation of the web view,
                                        // EnsureWebViewInitialized also starts a reachability
                                        // check against the WOPI host.
                                        _webView.LoadDataWithBaseURL(null, Edoc.WOPIPostHTML, "text/html", "utf-8", null);
                                        Invalidate();
                                        RequestLayout();
                                        _isEdocReady = true;
                        });
                    });
                    task.Start();
                }
                else if (_edoc != null && IsPdfStreaming)
                {
                    // Reached only for a document with no LocalLocation that is not office-online;
                    // the PDF is opened from the HTTP stream returned by GetPdfHttpStream.
                    var task = new Thread(() =>
                    {
                        Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.RunOnUiThread(() =>
                        {
                            try
                            {
                                EnsurePdfViewInitialized();
                                if (_pdfView.IsPdfOpen)
                                {
                                    _pdfView.PDFClose();
                                }
                                if (_pdfDocument != null && _pdfDocument.IsOpened)
                                {
                                    _pdfDocument.Close();
                                }
                                _pdfDocument = new Com.Lormevik.Pdf.Document();
                                Com.Lormevik.Util.PDFHttpStream pdfHttpStream = GetPdfHttpStream(Edoc);
                                _pdfOpenStatus = _pdfDocument.OpenStream(pdfHttpStream, Edoc.PdfPassword);
                                _isEdocReady = true;
                                Invalidate();
                                RequestLayout();
                            }
                            catch (Java.Lang.OutOfMemoryError)
                            {
                                if (Edoc.IsPdf && _pdfDocument != null && _pdfDocument.IsOpened)
                                {
                                    _pdfDocument.Close();
                                    _pdfDocument = null;
                                }

                                Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(BaseApp.GetString("MSG_OUT_OF_MEMORY"));
                            }
                        });
                    });
                    task.Start();
                }
                // Requested for every assignment, including null, so that OnLayout removes the
                // previous document's views; a null document leaves the view blank.
                Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.RunOnUiThread(() =>
                {
                    Invalidate();
                    RequestLayout();
                });
            }
        }

        /// <summary>
        /// Parses the email file with EmailUtil and shows its HTML body, or the content built by
        /// GetEmailContent(true) when that body is null or empty; either way the HTML is loaded as
        /// UTF-8 data without a base URL. _webView must already exist.
        /// </summary>
        private void LoadEmail(string fullPath)
        {
            var objDatabase = new EmailUtil(fullPath);
            if (!String.IsNullOrEmpty(objDatabase.BodyHtml))
            {
                _webView.LoadDataWithBaseURL(null, objDatabase.BodyHtml, "text/html", "utf-8", null);
            }
            else
            {
                var content = objDatabase.GetEmailContent(true);
                _webView.LoadDataWithBaseURL(null, content, "text/html", "utf-8", null);
            }
        }
        
    	/// <summary>
    	/// Executed with a null parameter on each confirmed single tap.
    	/// </summary>
    	public ICommand SingleTapCommand { get; set; }
        /// <summary>
        /// Passed to the PDF reader only when the reader is first created.
        /// </summary>
        public ICommand SelectSignatureCommand { get; set; }

        /// <summary>
        /// Read both by the Edoc setter and by OnLayout: it selects the streaming path and keeps
        /// OnLayout from stopping on a missing LocalLocation. It has to be set before Edoc for the
        /// setter to see it.
        /// </summary>
        public bool IsPdfStreaming { get; set; }

        /// <summary>
        /// Builds the download URL from the server URI, the handler path and the document's
        /// PDFStreamPath, and opens the stream with the ASP.NET_SessionId cookie value read from
        /// the HTTP service for that server, formatted as name=value.
        /// </summary>
        private Com.Lormevik.Util.PDFHttpStream GetPdfHttpStream(Edoc edoc)
        {
            Com.Lormevik.Util.PDFHttpStream pdfHttpStream = new Com.Lormevik.Util.PDFHttpStream();
            var cookieKey = "ASP.NET_SessionId";
            string aspSessionId = Mvx.IoCProvider.Resolve<IHttpService>().GetCookie(BaseWebService.ServerUri, cookieKey);
            string downloadUrl = BaseWebService.ServerUri?.ToString() + "/WebAccessMobileService/FileDownloadHandler.ashx?path=" + edoc.PDFStreamPath;
            pdfHttpStream.Open(downloadUrl, cookieKey + "=" + aspSessionId);
            return pdfHttpStream;
        }

        /// <summary>
        /// Builds the plain scrolling text view that OnLayout uses for messages. It returns early
        /// whenever _textView exists, including when the preview layout created it, whereas the
        /// preview method overwrites both text fields when it first inflates.
        /// </summary>
        public void EnsureTextViewInitialized()
        {
            if (_textView != null)
                return;

            _textView = new TextView(Context);
            _textScrollView = new ScrollView(Context);
            // Padding of 10 pixels on each side, which OnLayout subtracts when it measures a
            // message.
            _textScrollView.SetPadding(10, 10, 10, 10);
            _textView.SetTextColor(new Color(global::AndroidX.Core.Content.ContextCompat.GetColor(Context, Resource.Color.lf_black)));
            _textView.SetTextSize(ComplexUnitType.Dip, 16f);
            _textView.SetTypeface(Typeface.SansSerif, TypefaceStyle.Normal);
            _textView.SetSingleLine(false);
            _textView.SetHorizontallyScrolling(false);
            _textScrollView.AddView(_textView);
            var layoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);

            // Setting the layout height to wrap_content here to work around an Android 5.0 & 5.1 bug
            // where the parent ScrollView's height is correctly sized, but the TextView and its layout params are measured as responding to wrap_content.
            // I leave the parent's layout params at match_content to work around an Android 4.0.3-4.0.4 bug where ScrollView won't draw if wrap_content is set.
            _textView.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            _textScrollView.LayoutParameters = layoutParameters;
        }

        /// <summary>
        /// Starts in the ready state so that a view with no document shows no spinner; the large
        /// progress bar is created once here and added only while a load is pending.
        /// </summary>
        void Initialize()
        {
            this.Clickable = true;
            
            _isEdocReady = true;
            _progressBar = new ProgressBar(Context, null, global::Android.Resource.Attribute.ProgressBarStyleLarge);
            _progressBar.LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
        }

        public void EnsureTextViewWithPreviewMessageInitialized()
        {
            if (_textViewWithPreviewMessageView != null)
                return;

            // Preview Message for text files that are longer than LIMIT_TEXT_VIEW characters.
            var inflater = (LayoutInflater)Context.GetSystemService(global::Android.Content.Context.LayoutInflaterService);
            // Inflated without a parent; the scroll view and text view inside it are taken over as
            // _textScrollView and _textView so that OnLayout can fill them.
            _textViewWithPreviewMessageView = inflater.Inflate(Resource.Layout.text_view, null);
            _textViewWithPreviewMessageView.LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            _textViewWithPreviewMessageView.FindViewById<TextView>(Resource.Id.text_view_message).Text = BaseApp.GetString("UI_EDOC_PREVIEW");
            _textScrollView = _textViewWithPreviewMessageView.FindViewById<ScrollView>(Resource.Id.text_view_scroll_view);
            _textView = _textViewWithPreviewMessageView.FindViewById<TextView>(Resource.Id.text_view);
        }

        /// <summary>
        /// The client is created once, with the Edoc and office-online flag current at that moment,
        /// and is kept for later documents. The web view is also built only once, then returns
        /// early on later calls.
        /// </summary>
        public void EnsureWebViewInitialized()
        {
            if (customerClient == null)
            {
                customerClient = new HtmlWebViewClient() { UseWopi = Edoc != null ? Edoc.IsOfficeOnlineSupported : false, Edoc = this.Edoc };
            }

            if (_webView != null)
                return;

            _webView = new WebView(Context);
            _webView.Settings.JavaScriptEnabled = true;

            _webView.Settings.DomStorageEnabled = true;
            _webView.Settings.AllowFileAccess = true;

            _webView.Settings.SetAppCacheEnabled(true);
            _webView.Settings.SetPluginState(WebSettings.PluginState.On); //Set plugin state to on for iFrame video capability

            // A fixed user agent string is sent with every page this web view loads.
            _webView.Settings.UserAgentString = "Mozilla/5.0 (iPad; CPU OS 10_3_1 like Mac OS X) AppleWebKit/603.1.30 (KHTML, like Gecko) Mobile/14E8301";
            // The app cache is limited to 10 * 1024 * 1024 = 10,485,760 bytes.
            _webView.Settings.SetAppCacheMaxSize(10 * 1024 * 1024);
            _webView.Settings.CacheMode = Android.Webkit.CacheModes.Default;
            // Page navigation, downloads and touch events on the web view all go to the same
            // client.
            _webView.SetWebViewClient(customerClient);
            _webView.SetDownloadListener(customerClient);
            _webView.SetOnTouchListener(customerClient);
            _webView.SetWebChromeClient(new WebChromeClient());
            _webView.LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            _webView.Settings.UseWideViewPort = true;
            _webView.Settings.SetSupportZoom(true);
            _webView.Settings.BuiltInZoomControls = true;
            CookieManager.Instance.SetAcceptThirdPartyCookies(_webView, true);

            // Runs only when the web view is first created for an office-online document: a task
            // requests the WOPI host's discovery path with a 4000 ms timeout.
            if (Edoc.IsOfficeOnlineSupported)
            {
                var t = new Task(() =>
                {
                    var request = (HttpWebRequest)WebRequest.Create(new Uri(Mvx.IoCProvider.Resolve<IUserSettingsManager>().WOPISetting.WOPIHost + "/wopihost/discovery"));
                    request.Timeout = 4000;
                    try
                    {
                        // Any failure, including the timeout, clears the stored WOPI host and
                        // shows a warning with no cancel button; once the dialog closes, the
                        // document is opened in another app, and a relayout is posted to the UI
                        // thread.
                        request.GetResponse();

                    }
                    catch
                    {
                        Mvx.IoCProvider.Resolve<IUserSettingsManager>().WOPISetting.WOPIHost = "";
                        var dialog = Mvx.IoCProvider.Resolve<IDialogViewPresenter>();
                        var model = new MessageDialogViewModel();

                        model.Title = BaseApp.GetString("UI_WARNING");
                        model.Message = BaseApp.GetString("UI_WARNING_WOPISERVER_ERROR");
                        model.ShowCancel = false;

                        dialog.ShowDialog(model, (ignore) =>
                        {
                            OpenEdocInAnotherAppOperation.OpenEdocInAnotherApp(Edoc, false);
                        });
                        (Context as Activity).RunOnUiThread(() =>
                        {
                            this.RequestLayout();
                        });
                    }
                });
                t.Start();
            }
        }

        public void EnsureImageViewInitialized()
        {
            if (_imageView != null)
                return;

            _imageView = new TouchImageView(Context);
            _imageView.LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
        }

        /// <summary>
        /// Compares the lowercased, trimmed extension without a dot, e.g. " PNG " becomes "png" and
        /// matches, while ".png" does not; WebP is accepted only on API level IceCreamSandwich or
        /// later. A non-null extension is required.
        /// </summary>
        public bool IsImageFormatSupported(string extension)
        {
            var ext = extension.ToLower().Trim();
            return  ext == "jpg" ||
                    ext == "jpeg" ||
                    ext == "gif" ||
                    ext == "png" ||
                    ext == "bmp" ||
                    (ext == "webp" && (int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.IceCreamSandwich);
        }

        public void EnsureVideoViewInitialized()
        {
            if (_videoView != null)
                return;

            // The media controller and the video view are wired to each other; the Prepared
            // handler below shows the controller once playback can begin.
            _mediaController = new MediaController(Context);
            _videoView = new VideoView(Context);
            _videoView.LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            _videoView.SetMediaController(_mediaController);
            _mediaController.SetMediaPlayer(_videoView);

            // After the view is ready to play the video, show the media controller
            _videoView.Prepared += OnVideoViewPrepared;
        }

        private void OnVideoViewPrepared(object sender, EventArgs e)
        {
            _mediaController.Show();
        }
        /// <summary>
        /// Reads Edoc.Signatures, SelectSignatureCommand and DisablePdfEdit once, when the reader
        /// is created, and reuses that reader for later PDFs; the PDF library's Global.Init runs
        /// with the current top activity on that first call only. Edoc must be non-null.
        /// </summary>
        public void EnsurePdfViewInitialized()
        {
            if (_pdfView != null)
                return;

            _pdfView = new PdfReaderView(Context) { SelectSignatureCommand = SelectSignatureCommand, Signatures = Edoc.Signatures, DisablePdfEdit = this.DisablePdfEdit };

            Com.Lormevik.Pdf.Global.Init(Mvx.IoCProvider
                                          .Resolve<IMvxAndroidCurrentTopActivity>()
                                          .Activity);

            _pdfView.LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
        }

        /// <summary>
        /// Does nothing until a PDF reader exists.
        /// </summary>
        public void SavePdf()
        {
            if (this._pdfView != null)
                this._pdfView.PDFSave();
        }

        /// <summary>
        /// These remaining callbacks only satisfy the listener interfaces; OnInterceptTouchEvent
        /// ignores the detector's result, so their return values have no effect here.
        /// </summary>
        public bool OnDown(MotionEvent e)
        {
            return true;
        }

        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            return true;
        }

        public void OnLongPress(MotionEvent e)
        {
            return;
        }

        public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            return true;
        }

        public void OnShowPress(MotionEvent e)
        {
            return;
        }

        public bool OnSingleTapUp(MotionEvent e)
        {
            return true;
        }

        public bool OnDoubleTap(MotionEvent e)
        {
            return true;
        }

        public bool OnDoubleTapEvent(MotionEvent e)
        {
            return true;
        }

        /// <summary>
        /// When a reader exists, closes the reader and the document and forces a collection; then
        /// detaches the video view and hides its controller. The fields keep their objects after
        /// this.
        /// </summary>
        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            if (_pdfView != null)
            {
                if (_pdfView.IsPdfOpen)
                {
                    _pdfView.PDFClose();
                }
                if (_pdfDocument != null && _pdfDocument.IsOpened)
                {
                    _pdfDocument.Close();
                }
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
            }

            if (_videoView != null)
            {
                RemoveViewInLayout(_videoView);
                _videoView.SetMediaController(null);
            }

            if (_mediaController != null)
            {
                _mediaController.Hide();
            }
        }

        /// <summary>
        /// Rebuilds the children on every pass: the text, image and progress views are always
        /// removed, while the PDF and web views are removed only when the current document no
        /// longer needs them, so they keep their state across passes. The video view is removed by
        /// the Edoc setter and OnDetachedFromWindow instead.
        /// </summary>
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            if (_textScrollView != null)
            {
                RemoveViewInLayout(_textScrollView);
            }
            if (_textViewWithPreviewMessageView != null)
            {
                RemoveViewInLayout(_textViewWithPreviewMessageView);
            }
            if (_imageView != null)
            {
                RemoveViewInLayout(_imageView);
            }
            if (_pdfView != null && (Edoc == null || !Edoc.IsPdf))
            {
                RemoveViewInLayout(_pdfView);
            }
            if (_webView != null && (Edoc == null || !Edoc.IsOfficeOnlineSupported))
            {
                RemoveViewInLayout(_webView);
            }

            RemoveViewInLayout(_progressBar);

            // Nothing is added before the view has a size.
            if (Width == 0 || Height == 0)
            {
                return;
            }

            // Also stops for a document with no local file, unless it is streamed or
            // office-online.
            if (Edoc == null
                || (string.IsNullOrWhiteSpace(Edoc.LocalLocation) && !IsPdfStreaming && !Edoc.IsOfficeOnlineSupported))
            {
                return;
            }
            string message = string.Empty;

            if (_isEdocReady)
            {
                // Web-based types share the single web view; the iframe script is formatted with
                // the current height, so a {0} in UpdateIFrameJavaScript receives e.g. 1200 for a
                // view 1200 pixels tall.
                if (Edoc.IsHtml || Edoc.IsOfficeOnlineSupported || Edoc.IsEmail)
                {
                    EnsureWebViewInitialized();
                    AddViewInLayout(_webView, 0, _webView.LayoutParameters);
                    _webView.Layout(0, 0, Width, Height);
                    _webView.EvaluateJavascript(string.Format(Edoc.UpdateIFrameJavaScript, Height), null);
                }
                else if (Edoc.IsText)
                {
                    EnsureTextViewWithPreviewMessageInitialized();
                    // The width is applied to both the scroll view and the text view so that lines
                    // wrap at this view's width.
                    _textView.Text = _text;
                    // Set min width to constrain text wrap.
                    _textScrollView.SetMinimumWidth(Width);
                    _textView.SetWidth(Width);
                    AddViewInLayout(_textViewWithPreviewMessageView, 0, _textViewWithPreviewMessageView.LayoutParameters);
                    _textViewWithPreviewMessageView.Measure(Width, Height);
                    _textViewWithPreviewMessageView.Layout(0, 0, Width, Height);
                }
                else if (Edoc.IsImage && IsImageFormatSupported(Edoc.Extension))
                {
                    EnsureImageViewInitialized();
                    _imageView.Measure(Width, Height);
                    AddViewInLayout(_imageView, 0, _imageView.LayoutParameters);
                    _imageView.Layout(0, 0, Width, Height);
                    // CenterInside shrinks images larger than the view and leaves smaller images
                    // at their own size.
                    _imageView.SetImageBitmap(_bitmap);
                    _imageView.SetScaleType(ImageView.ScaleType.CenterInside);
                }
                else if (Edoc.IsAudio || Edoc.IsVideo)
                {
                    EnsureVideoViewInitialized();
                    // Added only while it has no parent, so later passes leave an attached video
                    // view in place.
                    if (_videoView.Parent == null)
                    {
                        _videoView.Measure(Width, Height);

                        AddViewInLayout(_videoView, 0, _videoView.LayoutParameters);
                        _videoView.Layout(0, 0, Width, Height);
                        _videoView.RequestFocus();
                    }
                }
                else if (Edoc.IsPdf)
                {
                    EnsurePdfViewInitialized();

                    switch (_pdfOpenStatus)
                    {
                        case PdfOpenSuccess:
                            // The reader is added once and opened only while it reports no open
                            // PDF; the setter closes it before each new document, so each document
                            // is opened once.
                            if (_pdfView.Parent == null)
                            {
                                AddViewInLayout(_pdfView, 0, _pdfView.LayoutParameters);
                            }

                            _pdfView.Layout(0, 0, Width, Height);

                            if (!_pdfView.IsPdfOpen)
                            {
                                _pdfView.PDFOpen(_pdfDocument, false);
                                // A pending page jump is applied right after opening, then
                                // cleared.
                                if (_jumpToPageNo != null)
                                {
                                    _pdfView.PDFGotoPage((int)_jumpToPageNo);
                                    _jumpToPageNo = null;
                                }
                            }

                            break;
                        // Example: the first pass with status -1 opens the dialog; if the entered
                        // password is wrong, the reload returns -1 again, and now that
                        // firsttimecheck is false an error is reported before the dialog reopens.
                        // _dialogToken blocks a second dialog during repeated layout passes, and a
                        // cancelled prompt leads to the message instead.
                        case PdfOpenErrorPassword:
                            if (!_ignorePdfPassword)
                            {
                                if (string.IsNullOrWhiteSpace(_dialogToken))
                                {
                                    if (firsttimecheck)
                                    {
                                        ShowPasswordDialog();
                                    }
                                    else
                                    {
                                        // Holds the message text as a token until the error's
                                        // callback opens the dialog, so passes in between do not
                                        // report the error again.
                                        _dialogToken = BaseApp.GetString("MSG_PDF_BAD_PASSWORD");
                                        Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(
                                        BaseApp.GetString("MSG_PDF_BAD_PASSWORD"),
                                        (ignore) =>
                                        {
                                            ShowPasswordDialog();
                                        });
                                    }
                                    firsttimecheck = false;
                                }
                            }
                            else
                            {
                                message = BaseApp.GetString("MSG_PDF_BAD_PASSWORD");
                            }
                            break;
                        // The remaining known failures are shown as text messages, with no reader
                        // view added.
                        case PdfOpenErrorEncrypted:
                            message = BaseApp.GetString("UI_PDF_UNKNOWN_ENCRYPTION");
                            break;
                        case PdfOpenErrorFormat:
                            message = BaseApp.GetString("UI_PDF_INVALID_FORMAT");
                            break;
                        case PdfOpenErrorAccess:
                            message = BaseApp.GetString("UI_PDF_OPEN_ERROR");
                            break;
                    }
                }
                else
                {
                    // Used for every ready document that matches none of the branches above,
                    // including images with an unsupported extension.
                    message = BaseApp.GetString("UI_CANNOT_PREVIEW_EDOC");
                }
            }
            else
            {
                // Centred from its natural size: in a 1080x1920 view, a 144x144 bar gets the
                // bounds (468, 888, 612, 1032).
                AddViewInLayout(_progressBar, 0, _progressBar.LayoutParameters);
                _progressBar.Measure(0, 0);
                _progressBar.Layout(
                    (Width - _progressBar.MeasuredWidth) / 2,
                    (Height - _progressBar.MeasuredHeight) / 2,
                    (Width + _progressBar.MeasuredWidth) / 2,
                    (Height + _progressBar.MeasuredHeight) / 2);
            }

            // The message goes into the plain text view, added as the first child; the text is
            // measured against the width less the padding, e.g. 1080 - 10 - 10 = 1060, and laid
            // out from the top padding down to its measured height.
            if (!string.IsNullOrWhiteSpace(message))
            {
                EnsureTextViewInitialized();
                AddViewInLayout(_textScrollView, 0, _textScrollView.LayoutParameters);
                _textView.Text = message;
                _textScrollView.Layout(0, 0, Width, Height);

                int measuredWidth = Width - _textScrollView.PaddingLeft - _textScrollView.PaddingRight;
                // Measure the TextView
                _textView.Measure(measuredWidth, 0);
                // Use the full width, use the measuredHeight above though to give the view its height from above
                _textView.Layout(
                    _textScrollView.PaddingLeft,
                    _textScrollView.PaddingTop,
                    Width - _textScrollView.PaddingRight,
                    _textScrollView.PaddingTop + _textView.MeasuredHeight);
                _textView.SetWidth(measuredWidth);
            }
        }

        /// <summary>
        /// Shows a password text box and stores the returned token to mark a pending dialog. OK
        /// stores the entered text as the PDF password, and cancel sets _ignorePdfPassword. Either
        /// way the token is cleared and Edoc is assigned to itself, which reruns the whole setter
        /// and reopens the PDF.
        /// </summary>
        private void ShowPasswordDialog()
        {
            var dialog = Mvx.IoCProvider.Resolve<IDialogViewPresenter>();
            var model = new TextboxDialogViewModel();
            model.Message = BaseApp.GetString("UI_PDF_REQUIRE_PASSWORD");
            model.Title = BaseApp.GetString("UI_PDF_REQUIRE_PASSWORD_TITLE");
            model.Hint = BaseApp.GetString("UI_PASSWORD");
            model.Type = TextboxType.Password;

            _dialogToken = dialog.ShowDialog(model, (result) =>
            {
                if (!result.IsCanceled)
                {
                    Edoc.PdfPassword = result.Text;
                }
                else
                {
                    _ignorePdfPassword = true;
                }
                _dialogToken = string.Empty;
                Edoc = Edoc;
                return;
            });
        }

        private TextView _textView;
        private ScrollView _textScrollView;
        private View _textViewWithPreviewMessageView;
        private TouchImageView _imageView;
        private PdfReaderView _pdfView;
        private WebView _webView;
        private ProgressBar _progressBar;

        /// <summary>
        /// The PDF document handed to the reader; each load replaces it, after closing the previous
        /// one.
        /// </summary>
        private Com.Lormevik.Pdf.Document _pdfDocument;

        /// <summary>
        /// Set when the user cancels the password dialog and never reset by this view, so later
        /// password failures here show a message instead of prompting.
        /// </summary>
        private bool _ignorePdfPassword;
        /// <summary>
        /// False while a document is loading, which makes OnLayout show the progress bar instead of
        /// content.
        /// </summary>
        private bool _isEdocReady;
        /// <summary>
        /// The last status from the PDF library; it starts at 0, which equals PdfOpenSuccess.
        /// </summary>
        private int _pdfOpenStatus;
        /// <summary>
        /// Non-empty while a password dialog or a bad-password report is pending.
        /// </summary>
        String _dialogToken;

        /// <summary>
        /// Filled on the UI thread by the Edoc setter and shown by OnLayout.
        /// </summary>
        private string _text;
        private Bitmap _bitmap;

        private GestureDetector _mGestureDetector;
        /// <summary>
        /// Page to go to right after the next PDF opens; cleared once it has been applied.
        /// </summary>
        private int? _jumpToPageNo;

        private MediaController _mediaController;
        private VideoView _videoView;
        /// <summary>
        /// Name of the decrypted media file written for encrypted audio or video; it is deleted on
        /// the next Edoc change.
        /// </summary>
        private string _videoTempFilename;
        /// <summary>
        /// Shared by all documents shown in this view; EnsureWebViewInitialized creates it once,
        /// and Pause reads its print flag.
        /// </summary>
        HtmlWebViewClient customerClient;
    }
}
