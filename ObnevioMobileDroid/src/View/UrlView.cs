/*
 * Receives links, shared content and opened files from other apps, works out what each one is, and
 * hands it to UrlViewModel before closing itself. RunAppStartAsync runs after the app has started
 * up. It pulls a Uri, and for VIEW intents a MIME type, out of the incoming intent and passes it
 * to Process. Process first lets ProcessLfMobileLink treat the Uri as a custom link, and otherwise
 * reads the file and queues an import. All follow-up work goes through DoAction, which first
 * closes MainActivity's dialogs and right panel and may run on a separate thread. The activity
 * finishes itself after startup and again whenever it pauses.
 */
using Android.App;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Util;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Droid.View.Base;
using Obnevio.Mobile.Droid.Util;
using MvvmCross;
using MvvmCross.Platforms.Android.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Thread = Java.Lang.Thread;
using MvvmCross.Plugin.File;

namespace Obnevio.Mobile.Droid.View
{
    // Registered for VIEW links that use the four lfmobile-style schemes, or plain http with one
    // of those four names as host, and for VIEW and SEND of any MIME type. The
    // application/gmail-ls filter is given priority -1000.
    [Activity(Label = "Obnevio", Exported = true)]
    [IntentFilter(
            new string[] { "android.intent.action.VIEW" },
            Categories = new string[] { "android.intent.category.DEFAULT", "android.intent.category.BROWSABLE" },
            DataScheme = "lfmobile")]
    [IntentFilter(
            new string[] { "android.intent.action.VIEW" },
            Categories = new string[] { "android.intent.category.DEFAULT", "android.intent.category.BROWSABLE" },
            DataScheme = "lfmobiles")]
    [IntentFilter(
            new string[] { "android.intent.action.VIEW" },
            Categories = new string[] { "android.intent.category.DEFAULT", "android.intent.category.BROWSABLE" },
            DataScheme = "http",
            DataHost = "lfmobile")]
    [IntentFilter(
            new string[] { "android.intent.action.VIEW" },
            Categories = new string[] { "android.intent.category.DEFAULT", "android.intent.category.BROWSABLE" },
            DataScheme = "http",
            DataHost = "lfmobiles")]
    [IntentFilter(
            new string[] { "android.intent.action.VIEW" },
            Categories = new string[] { "android.intent.category.DEFAULT", "android.intent.category.BROWSABLE" },
            DataScheme = "lfmobileforms")]
    [IntentFilter(
            new string[] { "android.intent.action.VIEW" },
            Categories = new string[] { "android.intent.category.DEFAULT", "android.intent.category.BROWSABLE" },
            DataScheme = "lfmobilesforms")]
    [IntentFilter(
            new string[] { "android.intent.action.VIEW" },
            Categories = new string[] { "android.intent.category.DEFAULT", "android.intent.category.BROWSABLE" },
            DataScheme = "http",
            DataHost = "lfmobileforms")]
    [IntentFilter(
            new string[] { "android.intent.action.VIEW" },
            Categories = new string[] { "android.intent.category.DEFAULT", "android.intent.category.BROWSABLE" },
            DataScheme = "http",
            DataHost = "lfmobilesforms")]
    [IntentFilter(
            new string[] { "android.intent.action.VIEW", "android.intent.action.SEND" },
            Categories = new string[] { "android.intent.category.DEFAULT" },
            DataMimeType = "*/*")]
    [IntentFilter(
            new string[] { "android.intent.action.VIEW", "android.intent.action.SEND" },
            Categories = new string[] { "android.intent.category.DEFAULT" },
            DataMimeType = "application/gmail-ls",
            Priority = -1000)]
    public class UrlView : MvxSplashScreenActivity, IExemptActivity
    {
        // Hides the base view model and is assigned by hand in RunAppStartAsync, so it stays null
        // until that method runs.
        public new UrlViewModel ViewModel { get; set; }

        // Read once, when the instance is constructed. If the app had already started, DoAction
        // runs work on a new thread; otherwise it runs the work inline.
        bool _useAsync = ContextManager.IsAppStarted;

        public UrlView() : base(Resource.Layout.UrlView)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            // Display metrics are measured and handed to Setup before base.OnCreate, so they are
            // already in place when the splash screen's startup runs.
            DisplayMetrics outMetrics = new DisplayMetrics();
            WindowManager.DefaultDisplay.GetMetrics(outMetrics);
            Setup.UpdateDisplayMetrics(outMetrics);
            base.OnCreate(bundle);
            Log.Debug("v", "{0} created", this);
        }

        protected override async Task RunAppStartAsync(Bundle bundle)
        {
            // NeedsStart is true when ContextManager still reports the app as not started after
            // base startup completes. BringAppToFrontAction opens AutoCloseView as a new task.
            await base.RunAppStartAsync(bundle);
            ViewModel = new UrlViewModel()
            {
                BringAppToFrontAction = () =>
                {
                    Intent intent = new Intent(this, typeof(AutoCloseView));
                    intent.SetFlags(ActivityFlags.NewTask);
                    StartActivity(intent);
                },
                NeedsStart = !ContextManager.IsAppStarted,
            };


            Android.Net.Uri uri = null;
            string mimeType = "";
            // For SEND, a stream extra wins over a text extra, and the text is parsed as a Uri.
            // The MIME type stays empty here, so Process must work it out.
            if (Intent.Action == Intent.ActionSend && Intent.Type != null)
            {
                var keySet = Intent.Extras.KeySet();

                if (keySet.Contains(Intent.ExtraStream))
                {
                    uri = Intent.GetParcelableExtra(Intent.ExtraStream) as Android.Net.Uri;
                }
                else if (keySet.Contains(Intent.ExtraText))
                {
                    uri = Android.Net.Uri.Parse(Intent.GetStringExtra(Intent.ExtraText));
                }
            }
            else if (Intent.Action == Intent.ActionView && Intent.Data != null)
            {
                uri = Intent.Data;
                mimeType = Intent.Type;
            }
            // With no Uri nothing is processed, but the app is still brought to the front and this
            // activity is finished.
            if (uri != null)
            {
                Process(uri, mimeType, ViewModel);
            }
            ViewModel.BringAppToFrontAction();
            Finish();
        }

        public void Process(Android.Net.Uri uri, string mimeType, UrlViewModel vm)
        {
            string filename = "";

            // Any exception during the query is swallowed, leaving filename as an empty string and
            // mimeType as it was passed in. An empty name then sends a non-link Uri to the generic
            // import branch.
            try
            {
                ICursor cursor = global::Android.App.Application.Context.ContentResolver.Query(uri, null, null, null, null);
                if (cursor == null)
                {
                    // A null cursor means the resolver returned nothing for this Uri, so the last
                    // path segment is used as the file name.
                    filename = uri.LastPathSegment;

                    // A name ending in .lfb in any letter case forces the MIME type to "lfb"; for
                    // example "Case.LFB" matches.
                    if (filename.ToLower().EndsWith(".lfb"))
                    {
                        mimeType = "lfb";
                    }
                }
                else
                {
                    var column = cursor.GetColumnIndexOrThrow("_display_name");
                    if (cursor.MoveToFirst() && column >= 0)
                    {
                        filename = cursor.GetString(column);
                        if (filename.ToLower().EndsWith(".lfb"))
                        {
                            mimeType = "lfb";
                        }
                        else
                        {
                            // For other names, the provider's mime_type column replaces the type
                            // from the intent when that column is present.
                            column = cursor.GetColumnIndex("mime_type");
                            if (cursor.MoveToFirst() && column >= 0)
                            {
                                mimeType = cursor.GetString(column);
                            }
                        }
                    }
                    cursor.Close();
                }
            }
            catch (Exception)
            {
            }

            // Link handling takes precedence: when ProcessLfMobileLink claims the Uri, no file is
            // read, although the query above has already run.
            if (!ProcessLfMobileLink(uri, vm))
            {
                if (filename.ToLower().EndsWith(".lfe"))
                {
                    string content = "";
                    Mvx.IoCProvider.Resolve<IAbsoluteFileStore>().TryReadTextFile(uri.ToString(), out content);
                    // If the app is already started, it is brought to the front before the content
                    // opens; on a fresh start this step is skipped here.
                    if (!vm.NeedsStart && vm.BringAppToFrontAction != null)
                    {
                        vm.BringAppToFrontAction();
                    }
                    DoAction(() =>
                    {
                        vm.OpenLfeContent(content);
                    });
                }
                else if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1020AndUp && filename.ToLower().EndsWith(".lfb"))
                {
                    byte[] byteArray;
                    Mvx.IoCProvider.Resolve<IAbsoluteFileStore>().TryReadBinaryFile(uri.ToString(), out byteArray);
                    // An unreadable or empty file reports IOExceptionString and returns without
                    // queuing anything. RunAppStartAsync still brings the app forward and
                    // finishes.
                    if (byteArray == null || byteArray.Length == 0)
                    {
                        Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(ViewModel.IOExceptionString);
                        return;
                    }
                    DoAction(() =>
                    {
                        // The prepare count is raised before the briefcase context is queued with
                        // ParentId -1.
                        Mvx.IoCProvider.Resolve<ITaskManager>().AddPrepareNum();
                        UrlViewModel.Queue(new ImportEdocContext
                        {
                            FileName = filename,
                            Type = ImportContextType.BriefCase,
                            Path = uri.ToString(),
                            ParentId = -1,
                            MimeType = mimeType,
                            IsLoggedIn = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn,
                            SuggestedFileName = filename,
                            FileBytes = byteArray,
                        });
                    });

                }
                else
                {
                    byte[] byteArray;
                    Mvx.IoCProvider.Resolve<IAbsoluteFileStore>().TryReadBinaryFile(uri.ToString(), out byteArray);
                    if (byteArray == null || byteArray.Length == 0)
                    {
                        Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(ViewModel.IOExceptionString);
                        return;
                    }
                    DoAction(() =>
                    {
                        // The import context carries the view model's BringAppToFrontAction and
                        // NeedsStart, so the queued import can act on them later.
                        var autofill = new ImportEdocContext
                        {
                            Type = ImportContextType.Edoc,
                            Path = uri.ToString(),
                            FileBytes = byteArray,
                            MimeType = mimeType,
                            SuggestedFileName = filename,
                            LastModified = UrlUtil.GetLastModified(uri),
                            BringAppToFrontAction = ViewModel.BringAppToFrontAction,
                            NeedsStart = ViewModel.NeedsStart,
                        };
                        // Without a repository login, auto log-in is cancelled and the offline
                        // files listing opens with the offline group highlighted. The document is
                        // then queued with ParentId 0.
                        if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn)
                        {
                            Mvx.IoCProvider.Resolve<IContextManager>().ShouldCancelAutoLogIn = true;
                            var vmp = new LocalFileListingViewModelParameter
                            {
                                ListingID = "Offline",
                                ShowDocument = true,
                                StackType = ViewModelStackType.OfflineFiles,
                                HighlightedGroupId = HomeViewModel.OfflineFilesPosition.Item1,
                                HighlightedChildId = HomeViewModel.OfflineFilesPosition.Item2,
                            };
                            BaseViewModel.Instance.NavigatePublic<LocalFileListingViewModel, LocalFileListingViewModelParameter>(vmp);
                            autofill.Type = ImportContextType.Edoc;
                            autofill.ParentId = 0;
                        }
                        else
                        {
                            // When logged in, the prepare count is raised only for MIME types that
                            // are not images.
                            if (!MimeTypeUtil.IsImage(mimeType))
                            {
                                Mvx.IoCProvider.Resolve<ITaskManager>().AddPrepareNum();
                            }
                        }

                        UrlViewModel.Queue(autofill);
                    });
                }
            }
        }

        // Finishing on every pause keeps this activity from lingering once anything else comes to
        // the foreground.
        protected override void OnPause()
        {
            this.Finish();
            base.OnPause();
        }

        private bool ProcessLfMobileLink(Android.Net.Uri uri, UrlViewModel vm)
        {
            if (uri != null && uri.Host != null && uri.Host == "www.google.com")
            {
                DoAction(() => vm.ProcessCustomUrl(uri.GetQueryParameter("q")));

                return true;
            }
            if (uri != null && uri.Host != null && uri.Host.EndsWith("esri")) // authenticator result or esri opening from uselink
            {
                // Such hosts are claimed with no action, so Process does not try to read them as
                // files.
                return true;
            }
            if (uri != null && uri.Host != null && uri.Host.StartsWith("lfmobile"))
            {
                if (uri.Scheme == null || (uri.Scheme != null && !uri.Scheme.StartsWith("lfmobile")))
                {
                    var pos = uri.SchemeSpecificPart.IndexOf(uri.Host, System.StringComparison.OrdinalIgnoreCase);
                    DoAction(() => vm.ProcessCustomUrl(uri.Host + uri.SchemeSpecificPart.Substring(pos + uri.Host.Length) + (string.IsNullOrWhiteSpace(uri.Fragment) ? string.Empty : "#" + uri.Fragment)));
                    return true;
                }
            }
            // Any scheme starting with lfmobile, including the forms schemes, passes the whole Uri
            // string unchanged. A custom-scheme Uri whose host also starts with lfmobile lands
            // here, because the branch above skips it.
            if (uri != null && uri.Scheme != null && uri.Scheme.StartsWith("lfmobile"))
            {
                DoAction(() => vm.ProcessCustomUrl(uri.ToString())); // works with lfmobileforms:// links
                return true;
            }
            // Returning false tells Process to treat the Uri as a file.
            return false;
        }

        private void DoAction(Action action)
        {
            Action doaction = action;
            // The wrapper captures action rather than doaction, so it runs the original work once
            // all dialogs and then the right panel are closed, without calling itself.
            if (MainActivity.InstanceMainActivity != null)
            {
                doaction = () => {
                    MainActivity.InstanceMainActivity.CloseAllDialogsThen(() => MainActivity.InstanceMainActivity.CloseRightPanelThen(action));
                };
            }
            Android.Util.Log.Debug("url", "doaction");
            if (_useAsync)
            {
                // A new Java thread is started for each call. In the other branch the work
                // finishes synchronously, before RunAppStartAsync finishes the activity.
                new Thread(doaction).Start();
            }
            else
            {
                doaction();
            }
        }
    }
}
