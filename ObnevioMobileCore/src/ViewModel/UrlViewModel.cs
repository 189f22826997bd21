/*
 * Takes files shared into the app and links opened by the app, and turns each into the right
 * screen or upload flow. Shared files arrive as ImportEdocContext requests in a static queue and
 * are handled one at a time. Each request gets a fresh UrlViewModel, which copies the file into
 * the local file cache, fills in its name, extension and MIME type, and opens a new-document or
 * brief-case flow, either online or in the offline root folder. Links, whether custom URLs or the
 * text of a .lfe file, become LinkParameters: they act at once when the current login matches, or
 * lead to a login, a switch or a logout with the action stored for after login. The static
 * _requestList and _start are shared by all instances, and the queue moves on only where a path
 * calls HandleNextRequest again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;
using MvvmCross.Plugin.File;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Operation.EdocOperation;
using Obnevio.Mobile.Core.Operation.SessionOperation;
using MvvmCross.Plugin.Messenger;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Model.Services;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Offline;
using Obnevio.Mobile.Core.ViewModel.Upload;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Search;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.ViewModel.Login;
using Obnevio.Mobile.Core.ViewModel.Forms;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using MvvmCross.ViewModels;
using Obnevio.Mobile.Core.Network.Forms.DataContract.PAForms;

namespace Obnevio.Mobile.Core.ViewModel
{
    /// <summary>
    /// Queue state is static and shared, while BringAppToFrontAction and NeedsStart belong to each
    /// instance and differ from request to request. The Open* methods near the end also serve
    /// search results and create their own instances.
    /// </summary>
    public class UrlViewModel : BaseViewModel
    {
        /// <summary>
        /// Called to raise the running app before import or link UI is shown. HandleNextRequest
        /// copies it from the request only when the request supplies one.
        /// </summary>
        public Action BringAppToFrontAction;

        public Action<SearchListingViewModelParameter> ShowSearchAction;

        /// <summary>
        /// When true, the import and link paths start the app through IMvxAppStart instead of
        /// raising it. HandleNextRequest sets it only when the request also carries a
        /// BringAppToFrontAction, so otherwise it stays false.
        /// </summary>
        public bool NeedsStart;

        /// <summary>
        /// Resolved once when the instance is built. ProcessLinkParameter and
        /// InternalProcessCustomUrl read it, while the import methods resolve IUserSettingsManager
        /// again on each use.
        /// </summary>
        private readonly IUserSettingsManager _userSettingsManager = Mvx.IoCProvider.Resolve<IUserSettingsManager>();
        /// <summary>
        /// Used by ProcessCustomUrl to turn a raw URL string into a Uri. A null result makes
        /// ProcessCustomUrl do nothing further.
        /// </summary>
        public DeepLinkUtil _linkProcessor = new DeepLinkUtil();

        // Multi shares
        private static List<ImportEdocContext> _requestList = new List<ImportEdocContext>();
        /// <summary>
        /// True from the moment HandleNextRequest takes a request until it finds the queue empty.
        /// Queue reads it to decide whether an added request must start processing or just wait.
        /// </summary>
        private static bool _start = false;

        /// <summary>
        /// Empties the queue and resets the running flag, so the next Queue call starts processing
        /// at once. A request that has already been polled keeps running; this only drops waiting
        /// ones.
        /// </summary>
        public static void ClearReq()
        {
            lock (_requestList)
            {
                _requestList.Clear();
            }
            // Cleared after the list, so isRunning reports false once both are reset.
            _start = false;
        }
        /// <summary>
        /// Adds a request and starts processing only when idle and this is the only item. Example:
        /// three shares arrive while idle. The first Add makes Count 1 with _start false, so
        /// HandleNextRequest sets _start and polls it out. The second and third only wait in the
        /// list until a handler calls HandleNextRequest again.
        /// </summary>
        public static void Queue(ImportEdocContext request)
        {
            lock (_requestList)
            {
                _requestList.Add(request);
                // HandleNextRequest runs synchronously up to its first await while this lock is
                // held. Its Poll call takes the same lock again on the same thread, which the C#
                // lock statement allows.
                if (!_start && _requestList.Count == 1)
                {
                    UrlViewModel.HandleNextRequest();
                }
            }
        }
        /// <summary>
        /// First in, first out. Returns null rather than throwing on an empty list. Removal happens
        /// under the lock so two callers never get the same request.
        /// </summary>
        private static ImportEdocContext Poll()
        {
            lock (_requestList)
            {
                if (_requestList.Count == 0)
                {
                    return null;
                }
                ImportEdocContext context = _requestList[0];
                _requestList.RemoveAt(0);
                return context;
            }
        }

        /// <summary>
        /// True while a request is being handled or any are still waiting. After ClearReq it is
        /// false.
        /// </summary>
        public static bool isRunning
        {
            get {
                return _start || _requestList.Count > 0;
            }
        }
        /// <summary>
        /// Takes the next request, builds a new UrlViewModel for it and dispatches on its type. It
        /// is async void, so callers are never held up by the import itself. BriefCase and Edoc
        /// requests made while logged out are skipped by recursing straight to the next one.
        /// EdocOffline requests run whatever the login state.
        /// </summary>
        public async static void HandleNextRequest()
        {
            // With nothing left, _start is cleared so that the next Queue call starts processing
            // again.
            if (_requestList.Count == 0)
            {
                _start = false;
                return;
            }
            _start = true;
            ImportEdocContext req = Poll();
            UrlViewModel vm = new UrlViewModel();
            // A positive MultiRequest tells the document manager how many uploads this share
            // brings. Zero or negative leaves the manager as it is.
            if (req.MultiRequest > 0)
            {
                Mvx.IoCProvider.Resolve<INewDocumentManager>().SetMultiUploadNum(req.MultiRequest);
            }
            // NeedsStart is copied together with the action. A request without an action leaves
            // the new instance with a null action and NeedsStart false.
            if (req.BringAppToFrontAction != null)
            {
                vm.BringAppToFrontAction = req.BringAppToFrontAction;
                vm.NeedsStart = req.NeedsStart;
            }
            switch (req.Type)
            {
                case ImportContextType.BriefCase:
                    if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedIn)
                    {
                        // When the platform registers IBackgroundUtil, the import is wrapped in
                        // RunActionBackgroundSafe. Otherwise it is awaited in place.
                        if (Mvx.IoCProvider.CanResolve<IBackgroundUtil>())
                        {
                            Mvx.IoCProvider.Resolve<IBackgroundUtil>().RunActionBackgroundSafe(async () =>
                            {
                                await vm.ImportBriefcaseAsync(req);
                            });
                        }
                        else
                        {
                            await vm.ImportBriefcaseAsync(req);
                        }
                    }
                    else
                    {
                        // Logged-out brief-case requests are dropped without any message, and the
                        // next one is taken.
                        HandleNextRequest();
                    }
                    break;
                case ImportContextType.Edoc:
                    if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedIn)
                    {
                        await vm.ImportEdocAsync(req);
                    }
                    else
                    {
                        HandleNextRequest();
                    }
                    break;
                case ImportContextType.EdocOffline:
                    // No login check here: the offline import writes to the offline area only.
                    await vm.ImportEdocOfflineAsync(req);
                    break;
            }
        }

        #region String Properties

        /// <summary>
        /// String exposed for view bindings.
        /// </summary>
        public string IOExceptionString { get { return Strings.UI_IO_EXCEPTION; } }

        #endregion String Properties

        /// <summary>
        /// Shared list of paths seen by the import methods: the incoming path, with any leading
        /// private/var prefix stripped, and the local cache path it was copied to. Entries are only
        /// appended here, never removed in this class.
        /// </summary>
        public static List<string> UrlPath = new List<string>();

        /// <summary>
        /// A null message falls back to the import-permission text. The dialog has no cancel button
        /// and ignores its result, so the caller carries on at once.
        /// </summary>
        public void ShowError(string errorMessage = null)
        {
            DialogViewPresenter.ShowDialog(new MessageDialogViewModel { Title = Strings.UI_ERROR, Message = errorMessage == null ? Strings.MSG_IMPORT_EDOC_NO_PERMISSION : errorMessage, ShowCancel = false }, (result) => { });
        }
        #region Import Methods    
        /// <summary>
        /// Brief-case import. It checks the Import right, logs an analytics event, routes .lfe
        /// files to OpenLfe, records paths, cancels running work, then fills in extension and MIME
        /// type. Next it copies the file into the cache and opens the brief-case dialog, either
        /// online or under the offline root. A null context only advances the queue.
        /// </summary>
        private async Task ImportBriefcaseAsync(ImportEdocContext context)
        {
            if (context == null)
            {
                HandleNextRequest();
                return;
            }
            // The right is checked only while a repository session exists. On denial, one pending
            // prepare count is released and the next request is taken, so the queue is not left
            // waiting.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Import))
            {
                ShowError(Strings.MSG_IMPORT_BRIEFCASE_NO_PERMISSION);
                Mvx.IoCProvider.Resolve<ITaskManager>().RemovePrepareNum();
                HandleNextRequest();
                return;
            }

            // Analytics only for cloud connections with the repository's Segment flag set. The
            // event is sent before any file work, so it is logged even if the copy later fails.
            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
            {
                var properties = new Dictionary<string, object>();
                properties.Add("accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId);
                properties.Add("UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId);
                properties.Add("Source", "Drive");
                properties.Add("Type", "Online");
                Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "ImportedBriefCase", properties, Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);
            }

            // SuggestedFileName wins. Otherwise the name is derived from Path by the absolute file
            // store.
            context.FileName = context.SuggestedFileName ?? Mvx.IoCProvider.Resolve<IAbsoluteFileStore>().GetFileName(context.Path);
            // The check is case-sensitive: "link.lfe" is opened as a link, but "LINK.LFE" goes
            // through the normal import.
            if (context.FileName.EndsWith(".lfe"))
            {
                OpenLfe(context.Path, context.FileStream);
                HandleNextRequest();
                return;
            }
            string path = context.Path;
            if (path.StartsWith("/private/var"))
            {
                path = path.Substring("/private/var".Length);
            }
            else if (path.StartsWith("file:///private/var"))
            {
                path = path.Substring("file:///private/var".Length);
            }
            UrlPath.Add(path);

            // Before the new import starts, running operations are cancelled, queued post-login
            // actions are dropped and failed web requests are cleared. A link still waiting for a
            // login therefore does not run after this import.
            ConcurrentOperation.CancelAllOperationsRecursive(true);
            Mvx.IoCProvider.Resolve<IContextManager>().ClearPostLoginActions();
            BaseWebService.ClearFailedRequest();
            // The extension is always recomputed here. The MIME type is derived from it only when
            // the caller gave none.
            context.Extension = GetMinExtension(context.FileName, context.MimeType);
            if (string.IsNullOrWhiteSpace(context.MimeType) && !string.IsNullOrWhiteSpace(context.Extension))
            {
                context.MimeType = MimeTypeUtil.GetMimeType(context.Extension);
            }

            // From here on, Path refers to the cached copy. It is an empty string if the context
            // had no bytes, stream or path, or if the path copy failed.
            context.Path = await CopyFileToLocal(context);

            UrlPath.Add(context.Path);
            // Read by InternalImportEdocAsync to decide on the offline root listing. The
            // brief-case flow below does not read it.
            context.ShowRootListingView = true;

            // Online: the app is raised if it can be, and the brief-case dialog opens straight
            // away.
            if (context.IsLoggedIn)
            {
                if (BringAppToFrontAction != null)
                {
                    BringAppToFrontAction();
                }
                InternalImportBF(context);
            }
            else
            {
                // A running app is raised. Otherwise the app is started, and on Windows with a
                // stored last profile it is started with that profile's login and the method
                // returns without importing.
                if (!NeedsStart)
                {
                    if (BringAppToFrontAction != null)
                    {
                        BringAppToFrontAction();
                    }
                }
                else
                {
                    if (BaseApp.Platform == PlatformType.Windows)
                    {
                        LoginProfile profile = Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile;
                        if (profile != null)
                        {
                            Mvx.IoCProvider.Resolve<IMvxAppStart>().Start(new LoginParameter(profile));
                            return;
                        }
                    }

                    Mvx.IoCProvider.Resolve<IMvxAppStart>().Start(null);
                }

                // Logged-out imports go under the offline root folder, which overrides any
                // ParentId the caller set.
                context.ParentId = Mvx.IoCProvider.Resolve<IOfflineFileManager>().RootDirectoryId;
                context.IsOffline = true;
                InternalImportBF(context);
            }
        }
        /// <summary>
        /// Same shape as ImportBriefcaseAsync but feeds the new-document flow. Differences: a null
        /// Path is allowed, a caller-supplied Extension is kept, and an empty cache path is not
        /// added to UrlPath. For .lfe files it also releases a prepare count and advances the
        /// queue.
        /// </summary>
        private async Task ImportEdocAsync(ImportEdocContext context)
        {
            if (context == null)
            {
                HandleNextRequest();
                return;
            }
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Import))
            {
                // Null selects the default import-permission message in ShowError.
                ShowError(null);
                Mvx.IoCProvider.Resolve<ITaskManager>().RemovePrepareNum();
                HandleNextRequest();
                return;
            }
            context.FileName = context.SuggestedFileName ?? Mvx.IoCProvider.Resolve<IAbsoluteFileStore>().GetFileName(context.Path);
            if (context.FileName.EndsWith(".lfe"))
            {
                // Here the prepare count is released and the queue advanced before the link is
                // opened, so the next share starts while the link is being handled.
                Mvx.IoCProvider.Resolve<ITaskManager>().RemovePrepareNum();
                HandleNextRequest();
                OpenLfe(context.Path, context.FileStream);
                return;
            }
            string path = context.Path;
            if (path != null)
            {
                if (path.StartsWith("/private/var"))
                {
                    path = path.Substring("/private/var".Length);
                }
                else if (path.StartsWith("file:///private/var"))
                {
                    path = path.Substring("file:///private/var".Length);
                }
                UrlPath.Add(path);
            }

            ConcurrentOperation.CancelAllOperationsRecursive(true);
            Mvx.IoCProvider.Resolve<IContextManager>().ClearPostLoginActions();
            BaseWebService.ClearFailedRequest();
            // A caller-supplied extension is trusted. GetMinExtension runs only when it is blank.
            if (string.IsNullOrWhiteSpace(context.Extension))
            {
                context.Extension = GetMinExtension(context.FileName, context.MimeType);
            }
            if (string.IsNullOrWhiteSpace(context.MimeType) && !string.IsNullOrWhiteSpace(context.Extension))
            {
                context.MimeType = MimeTypeUtil.GetMimeType(context.Extension);
            }

            context.Path = await CopyFileToLocal(context);

            // An empty path means nothing was copied; it is not recorded.
            if (!string.IsNullOrWhiteSpace(context.Path))
            {
                UrlPath.Add(context.Path);
            }
            context.ShowRootListingView = true;
            if (context.IsLoggedIn)
            {
                if (BringAppToFrontAction != null)
                {
                    BringAppToFrontAction();
                }

                await InternalImportEdocAsync(context);
            }
            else
            {
                if (!NeedsStart)
                {
                    if (BringAppToFrontAction != null)
                    {
                        BringAppToFrontAction();
                    }
                }
                else
                {
                    if (BaseApp.Platform == PlatformType.Windows)
                    {
                        LoginProfile profile = Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile;
                        if (profile != null)
                        {
                            Mvx.IoCProvider.Resolve<IMvxAppStart>().Start(new LoginParameter(profile));
                            return;
                        }
                    }
                    Mvx.IoCProvider.Resolve<IMvxAppStart>().Start(null);
                }

                // As in the brief-case path, a logged-out import goes under the offline root
                // folder.
                context.ParentId = Mvx.IoCProvider.Resolve<IOfflineFileManager>().RootDirectoryId;
                context.IsOffline = true;
                await InternalImportEdocAsync(context);
            }
        }

        /// <summary>
        /// Offline import needing no login and no Import right, and with no .lfe handling. It
        /// forces IsLoggedIn false and IsOffline true but keeps the caller's ParentId and
        /// ShowRootListingView. The offline root listing therefore appears only if the caller set
        /// that flag.
        /// </summary>
        private async Task ImportEdocOfflineAsync(ImportEdocContext context)
        {
            context.FileName = context.SuggestedFileName ?? Mvx.IoCProvider.Resolve<IAbsoluteFileStore>().GetFileName(context.Path);
            context.Extension = GetMinExtension(context.FileName, context.MimeType);
            if (string.IsNullOrWhiteSpace(context.MimeType) && !string.IsNullOrWhiteSpace(context.Extension))
            {
                context.MimeType = MimeTypeUtil.GetMimeType(context.Extension);
            }

            context.Path = await CopyFileToLocal(context);
            context.IsLoggedIn = false;
            context.IsOffline = true;
            await InternalImportEdocAsync(context);
        }

        /// <summary>
        /// Attaches a shared file to a form. IsLoggedIn is false and IsFromForms true, so
        /// InternalImportEdocAsync creates an offline-style document with the forms flag. The
        /// analytics event is tagged as attached to a form, and the ApplytoAll shortcut is skipped.
        /// </summary>
        public async Task ImportEdocToForms(ImportEdocContext context)
        {
            context.FileName = context.SuggestedFileName ?? Mvx.IoCProvider.Resolve<IAbsoluteFileStore>().GetFileName(context.Path);
            context.Extension = GetMinExtension(context.FileName, context.MimeType);
            if (string.IsNullOrWhiteSpace(context.MimeType) && !string.IsNullOrWhiteSpace(context.Extension))
            {
                context.MimeType = MimeTypeUtil.GetMimeType(context.Extension);
            }

            context.Path = await CopyFileToLocal(context);
            context.IsLoggedIn = false;
            context.IsOffline = false;
            context.IsFromForms = true;
            await InternalImportEdocAsync(context);
        }

        #endregion Import Methods

        #region Internal Methods

        /// <summary>
        /// Reads a .lfe file's text, from the given stream first and otherwise from the path, and
        /// hands it to OpenLfeContent. When the file cannot be read, a not-yet-started app is
        /// started before the error is shown. Any exception from parsing or processing is shown as
        /// a read failure.
        /// </summary>
        private void OpenLfe(string path, Stream fileStream = null)
        {
            ConcurrentOperation.CancelAllOperationsRecursive(true);
            if (!NeedsStart && BringAppToFrontAction != null)
            {
                BringAppToFrontAction();
            }

            string str;
            if (fileStream != null)
            {
                // Disposing the StreamReader also closes fileStream, so the caller's stream cannot
                // be read again afterwards.
                using (StreamReader sr = new StreamReader(fileStream, Encoding.UTF8))
                {
                    str = sr.ReadToEnd();
                }
            }
            else if (!Mvx.IoCProvider.Resolve<IAbsoluteFileStore>().TryReadTextFile(path, out str))
            {
                if (NeedsStart)
                {
                    Mvx.IoCProvider.Resolve<IMvxAppStart>().Start(null);
                }
                ShowError(Strings.MSG_FILE_DOES_NOT_EXIST);
                return;
            }

            try
            {
                OpenLfeContent(str);
            }
            catch (Exception)
            {
                ShowError(Strings.MSG_READ_FILE_FAIL);
            }
        }

        /// <summary>
        /// Public entry point for link text from any source. Running operations are cancelled
        /// before the parsed parameters are processed.
        /// </summary>
        public void OpenLfeContent(string content)
        {
            ConcurrentOperation.CancelAllOperationsRecursive(true);
            ProcessLinkParameter(LinkParser.ParseLfMobileLink(new LinkParameters(), content));
        }

        /// <summary>
        /// Decides what a parsed link does, in one of three ways. If logged in and the link matches
        /// the current server, repository and forms server, it acts at once. If logged in
        /// elsewhere, it asks to switch repository, switch forms server or log out, then runs
        /// itself again. If logged out, it registers the target and sends the user to login with a
        /// prepared LoginParameter.
        /// </summary>
        public void ProcessLinkParameter(LinkParameters linkParameter)
        {
            string serverUrl = string.IsNullOrWhiteSpace(linkParameter.AccountId) ? linkParameter.Server : linkParameter.AccountId;
            string repoName = linkParameter.Repository;

            // For forms links the repository name is replaced by the login profile manager's
            // combined string of the repository, if any, and the forms server URL.
            if (linkParameter.FormsServerUrl != null)
            {
                var repoIds = new List<string>();
                if(!string.IsNullOrWhiteSpace(repoName))
                    repoIds.Add(repoName);

                repoName = Mvx.IoCProvider.Resolve<ILoginProfileManager>().GetRepoStringFrom(repoIds, new List<string> { linkParameter.FormsServerUrl });
            }

            // Whichever of server and repository is missing is looked up from the last login that
            // used the other one. If both are blank, both stay blank and the login branch later
            // reports that no server was found.
            if (string.IsNullOrWhiteSpace(serverUrl))
            {
                if (!string.IsNullOrWhiteSpace(repoName)) {
                    serverUrl = Mvx.IoCProvider.Resolve<ILoginProfileManager>().GetLastServer(repoName);
                }
            }
            else if (string.IsNullOrWhiteSpace(repoName))
            {
                repoName = Mvx.IoCProvider.Resolve<ILoginProfileManager>().GetLastRepository(serverUrl);
            }

            // A link naming a web access profile is never acted on directly; it always goes
            // through the logged-in prompt or the login branch.
            if (string.IsNullOrWhiteSpace(linkParameter.WebAccessProfile) && _userSettingsManager.LoggedIn && Mvx.IoCProvider.Resolve<IContextManager>().IsCriteriumMatched(linkParameter.Server, linkParameter.Repository, linkParameter.FormsServerUrl, linkParameter.IsDemoMode))
            {
                // A non-forms NewRoot link to an entry other than the current root logs out the
                // current view state and clears the content view. It then makes the linked entry
                // the root and opens it as the first screen.
                if (!linkParameter.IsFormsUrl && linkParameter.ViewOption == ViewOption.NewRoot && Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.EntryID != linkParameter.EntryID)
                {
                    var logoutMessage = new LogoutMessage(this)
                    {
                        RepoId = _userSettingsManager.RepoGUID ?? _userSettingsManager.RepoName,
                    };
                    Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(logoutMessage);
                    Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new ClearContentViewMessage(this));
                    Context newContext = Context.DefaultContext;
                    newContext.IsFirst = true;
                    Mvx.IoCProvider.Resolve<IContextManager>().RootEntry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(linkParameter.EntryID, null);//In order to let the repositoryview listing only shows one entry
                    OpenEntryOperation.OpenEntry(Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(linkParameter.EntryID, null), newContext, true, (type, parameter) =>
                    {
                        parameter.IsFirst = linkParameter.ViewOption == ViewOption.NewRoot;
                        NavigatePublicWithTypeCast<ContentViewModelParameter>(type, parameter);
                    }, true);
                    return;
                }

                InternalProcessCustomUrl(linkParameter);
            }
            else
            {
                if (_userSettingsManager.LoggedIn)//Logged in to another repo or server url
                {
                    string dialogMessage = "";

                    // Matches on server only, with repository and forms server passed as empty,
                    // and needs Lfds authentication. In that case the user is offered a switch
                    // rather than a full logout.
                    if (Mvx.IoCProvider.Resolve<IContextManager>().IsCriteriumMatched(linkParameter.Server, "", "", linkParameter.IsDemoMode) && Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsUsingLfdsAuthentication)
                    {
                        // The repository name is compared case-insensitively. The confirmation
                        // text changes when uploads are still pending.
                        if (!string.IsNullOrWhiteSpace(linkParameter.Repository) && !string.Equals(Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName, linkParameter.Repository, StringComparison.CurrentCultureIgnoreCase))
                        {
                            dialogMessage = string.Format(Strings.MSG_SWITCH_REPOSITORY_FORMATTER, linkParameter.Repository);
                            if (!Mvx.IoCProvider.Resolve<IUploadQueueManager>().AreAllDocumentsUploaded)
                            {
                                dialogMessage = string.Format(Strings.MSG_SWITCH_REPOSITORY_WITH_UPLOAD_FORMATTER, linkParameter.Repository);
                            }
                            DialogViewPresenter.ShowDialog(new MessageDialogViewModel { Title = Strings.UI_SWITCH_REPOSITORY, Message = dialogMessage }, result =>
                            {
                                if (!result.IsCanceled)
                                {
                                    // After the switch, a NewRoot link is served through
                                    // NewRootIdFromUrl. Other links run this method again after
                                    // login, when the context should then match.
                                    if (linkParameter.ViewOption == ViewOption.NewRoot) {
                                        Mvx.IoCProvider.Resolve<IContextManager>().NewRootIdFromUrl = linkParameter.EntryID;
                                    } else {
                                        Mvx.IoCProvider.Resolve<IContextManager>().AddPostLoginAction(() =>
                                        {
                                            ProcessLinkParameter(linkParameter);
                                        });
                                    }
                                    SwitchRepositoryOperation.SwitchToRepository(linkParameter.Repository, (type, parameter) =>
                                    {
                                        NavigatePublicWithTypeCast<ContentViewModelParameter>(type, parameter);
                                    });
                                }
                            });
                            return;
                        }
                        // Also offered when the user is not signed in to any forms server at all.
                        if (!string.IsNullOrWhiteSpace(linkParameter.FormsServerUrl))
                        {
                            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormLoggedIn || !string.Equals(Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.ServerUrl, linkParameter.FormsServerUrl, StringComparison.CurrentCultureIgnoreCase))
                            {
                                dialogMessage = string.Format(Strings.MSG_SWITCH_FORMS_FORMATTER, linkParameter.FormsServerUrl);
                                DialogViewPresenter.ShowDialog(new MessageDialogViewModel { Title = Strings.UI_SWITCH_FORMS_SERVER, Message = dialogMessage }, result =>
                                {
                                    if (!result.IsCanceled)
                                    {
                                        Mvx.IoCProvider.Resolve<IContextManager>().AddPostLoginAction(() =>
                                        {
                                            ProcessLinkParameter(linkParameter);
                                        });
                                        SwitchFormsServerOperation.SwitchToFormsServer(linkParameter.FormsServerUrl, (type, parameter) =>
                                        {
                                            NavigatePublicWithTypeCast<ContentViewModelParameter>(type, parameter);
                                        });
                                    }
                                });
                                return;
                            }
                        }
                    }

                    // Fallback for any other mismatch: a logout confirmation, worded differently
                    // while uploads are pending. Once the logout finishes, either at once or
                    // through OperationCompleted, this method runs again and then takes the
                    // logged-out branch.
                    dialogMessage = Strings.MSG_LOG_OUT_CONFIRMATION;
                    if (!Mvx.IoCProvider.Resolve<IUploadQueueManager>().AreAllDocumentsUploaded)
                    {
                        dialogMessage = Strings.MSG_LOG_OUT_WITH_UPLOAD;
                    }

                    DialogViewPresenter.ShowDialog(new MessageDialogViewModel { Title = Strings.UI_LOG_OUT, Message = dialogMessage }, result =>
                    {
                        if (!result.IsCanceled)
                        {
                            LogOutOperation operation = LogOutOperation.LogOut();
                            if (operation.IsCompleted)
                            {
                                ProcessLinkParameter(linkParameter);
                            }
                            else
                            {
                                operation.OperationCompleted += (sender, e) =>
                                {
                                    ProcessLinkParameter(linkParameter);
                                };
                            }
                        }
                    });
                    return;
                }

                // A NewRoot link only records the entry ID for the root. Other links register the
                // match criteria and defer InternalProcessCustomUrl to a post-login action.
                if (!linkParameter.IsFormsUrl && linkParameter.ViewOption == ViewOption.NewRoot)
                {
                    Mvx.IoCProvider.Resolve<IContextManager>().NewRootIdFromUrl = linkParameter.EntryID;
                }
                else
                {
                    Mvx.IoCProvider.Resolve<IContextManager>().SetMatchCriterium(string.IsNullOrWhiteSpace(linkParameter.AccountId) ? linkParameter.Server : linkParameter.AccountId, linkParameter.Repository, linkParameter.FormsServerUrl, linkParameter.IsDemoMode);//Register the entryId, set criteria and process it later
                    Mvx.IoCProvider.Resolve<IContextManager>().AddPostLoginAction(() =>
                    {
                        InternalProcessCustomUrl(linkParameter);
                    });
                }

                // The root ID or post-login action registered above stays in place even though
                // login cannot proceed.
                if (string.IsNullOrEmpty(serverUrl))
                {
                    ShowError(Strings.MSG_SERVER_NOT_FOUND_MOBILE_LINK);
                    return;
                }

                LoginParameter loginParam = new LoginParameter()
                {
                    ServerUrl = serverUrl,
                    Repository = repoName,
                    WebAccessProfile = linkParameter.WebAccessProfile,
                    DemoMode = linkParameter.IsDemoMode,
                };
                // Cloud-hosted servers use email login. A serverUrl that is not an absolute URI
                // keeps the default login type.
                System.Uri serverUri;
                if (!string.IsNullOrEmpty(serverUrl) && System.Uri.TryCreate(serverUrl, UriKind.Absolute, out serverUri) && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.IsCloudHost(serverUri.Host))
                    loginParam.LoginType = LoginType.EMAIL;

                // The parameter is stored for the login screen. A running app is told through a
                // LoginMessage; otherwise the app is started with the parameter.
                Mvx.IoCProvider.Resolve<IContextManager>().PendingLoginParameter = loginParam;
                if (!NeedsStart)
                {
                    Messenger.Publish(new LoginMessage(this));
                }
                else
                {
                    Mvx.IoCProvider.Resolve<IMvxAppStart>().Start(loginParam);
                }
            }
        }

        /// <summary>
        /// Entry point for custom-scheme URLs. Hosts CISUpload and AppIndex are matched
        /// case-insensitively and handled here; any other host is parsed as a regular link.
        /// </summary>
        public void ProcessCustomUrl(string url)
        {
            ConcurrentOperation.CancelAllOperationsRecursive(true);
            if (!NeedsStart && BringAppToFrontAction != null)
            {
                BringAppToFrontAction();
            }

            var uri = _linkProcessor.ProcessCustomUrl(url);
            if(uri != null)
            {
                if (uri.Host.Equals("CISUpload", StringComparison.OrdinalIgnoreCase))
                {
                    InternalCISUpload(uri);
                    return;
                }
                if (uri.Host.Equals("AppIndex", StringComparison.OrdinalIgnoreCase))
                {
                    OpenSearchResult(uri);
                    return;
                }
                LinkParameters linkParameter = LinkParser.ParseLfMobileUrl(new LinkParameters(), uri);
                ProcessLinkParameter(linkParameter);
            }
        }

        /// <summary>
        /// Picks the extension: the file name's own extension wins, and the MIME type only fills in
        /// when the name has none. Examples: "scan.JPG" with "image/png" gives "JPG". "report" with
        /// a MIME type gives the MimeTypeUtil extension. "a." gives the MIME extension or "".
        /// "x.tar.gz" gives "gz".
        /// </summary>
        private string GetMinExtension(string fileName, string mimeType)
        {
            string extensionFromMimeType = string.Empty;
            if (!string.IsNullOrEmpty(mimeType))
            {
                extensionFromMimeType = MimeTypeUtil.GetExtension(mimeType);
            }

            string extensionFromFileName = string.Empty;
            if (fileName.Contains("."))
            {
                extensionFromFileName = fileName.Substring(fileName.LastIndexOf(".", StringComparison.Ordinal) + 1);
            }

            if (!string.IsNullOrEmpty(extensionFromMimeType))
            {
                if (!string.IsNullOrEmpty(extensionFromFileName))
                {
                    return extensionFromFileName;
                }
                return extensionFromMimeType;
            }
            return extensionFromFileName;
        }

        /// <summary>
        /// Source priority is bytes, then stream, then path. After the bytes are stored, the
        /// context drops its reference to them. An empty string means there was no source.
        /// </summary>
        private async Task<string> CopyFileToLocal(ImportEdocContext context)
        {
            if (context.FileBytes != null)
            {
                string encodedPath = await CopyFileToLocal(context.FileBytes, context.MimeType, context.FileName);
                context.FileBytes = null;
                return encodedPath;
            }
            else if (context.FileStream != null)
            {
                return await CopyFileToLocal(context.FileStream, context.MimeType, context.FileName);
            }
            else if (!string.IsNullOrWhiteSpace(context.Path))
            {
                return await CopyFileToLocal(context.Path, context.MimeType, context.FileName);
            }
            return "";
        }

        /// <summary>
        /// Stores the bytes as an Edoc cache file named after fileName and returns the cache path.
        /// </summary>
        private async Task<string> CopyFileToLocal(byte[] bytes, string mimeType, string fileName)
        {
            string extension = GetMinExtension(fileName, mimeType);
            return (await Mvx.IoCProvider.Resolve<IFileCacheManager>().StoreFileWithContentAsync(new Obnevio.Mobile.Core.Model.BusinessLayer.Managers.FileCacheRequest(0, FileCacheType.Edoc, fileName) { Extension = extension }, bytes, fileName)).Path;
        }

        /// <summary>
        /// Passes the stream's CopyTo as the writer, so the cache manager copies from the stream's
        /// current position. This method does not dispose the stream.
        /// </summary>
        private async Task<string> CopyFileToLocal(Stream fileStream, string mimeType, string fileName)
        {
            string extension = GetMinExtension(fileName, mimeType);
            return (await Mvx.IoCProvider.Resolve<IFileCacheManager>().StoreFileWithStreamAsync(new Obnevio.Mobile.Core.Model.BusinessLayer.Managers.FileCacheRequest(0, FileCacheType.Edoc, fileName) { Extension = extension }, fileStream.CopyTo, fileName)).Path;
        }

        /// <summary>
        /// Paths starting with "_Caches" are opened through the app's own file store, and any other
        /// path through the absolute file store. Any failure returns an empty string, so the import
        /// continues with no local file instead of throwing.
        /// </summary>
        private async Task<string> CopyFileToLocal(string path, string mimeType, string fileName)
        {
            try
            {
                string extension = GetMinExtension(fileName, mimeType);
                IMvxFileStore store = Mvx.IoCProvider.Resolve<IAbsoluteFileStore>();
                if (path.StartsWith("_Caches"))
                {
                    store = Mvx.IoCProvider.Resolve<IMvxFileStore>();
                }
                Stream stream = store.OpenRead(path);
                string destPath = (await Mvx.IoCProvider.Resolve<IFileCacheManager>().StoreFileWithStreamAsync(new Obnevio.Mobile.Core.Model.BusinessLayer.Managers.FileCacheRequest(0, FileCacheType.Edoc, fileName) { Extension = extension }, stream.CopyTo, fileName)).Path;
                // Disposed after the cache manager has finished copying from it.
                stream.Dispose();
                return destPath;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// With a repository session, the token and folderId query values go to ExternalImport. A
        /// missing folderId gives 0, and a non-numeric one gives the current root entry ID.
        /// Example: "?token=t&amp;folderId=x" imports into the root. Without a session, the whole
        /// call is deferred until after login.
        /// </summary>
        private void InternalCISUpload(Uri uri)
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn)
            {
                HttpValueCollection values = HttpUtility.ParseQueryString(uri.Query);
                string token = values.ContainsKey("token") ? values["token"] : null;
                int folderId = 0;
                if (values.ContainsKey("folderId"))
                {
                    if (!int.TryParse(values["folderId"], out folderId))
                    {
                        folderId = Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.EntryID;
                    }
                }
                ExternalImportOperation.ExternalImport(token, folderId);
            }
            else
            {
                //not logged in yet. queue the post login action to perform in case they login later
                Mvx.IoCProvider.Resolve<IContextManager>().AddPostLoginAction(() =>
                {
                    InternalCISUpload(uri);
                });
                return;
            }
        }

        private void OpenSearchResult(Uri uri)
        {
            if(uri.Scheme.Equals("lfmobile", StringComparison.OrdinalIgnoreCase) && uri.Host.Equals("AppIndex", StringComparison.OrdinalIgnoreCase))
            {
                string[] array = uri.AbsolutePath.TrimStart('/').Split('/');
                if (array.Length != 2)
                {
                    return;
                }
                string key = array[0];
                if (key == "Document")
                {
                    // Example: "Document/r1_42" looks up repository "r1" and entry 42. A failed
                    // int.TryParse sets the out value to 0, so the -1 starting value never
                    // survives.
                    string[] idrepoId = array[1].Split('_');
                    string repoId = idrepoId[0];
                    int entryId = -1;
                    int.TryParse(idrepoId[1], out entryId);
                    Entry entry = Mvx.IoCProvider.Resolve<IOfflineManager>().GetEntry(repoId, entryId);
                    if (entry != null)
                    {
                        // Each opener uses a new instance, so this instance's front-raising action
                        // and NeedsStart take no part.
                        UrlViewModel vm = new UrlViewModel();
                        vm.OpenOfflineEntry(entry);
                        return;
                    }
                }
                else
                {
                    int entityId = -1;
                    int.TryParse(array[1], out entityId);
                    switch (key)
                    {
                        case "Uploaded":
                            Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline.FileEntity fileEntity = Mvx.IoCProvider.Resolve<IOfflineFileManager>().GetFile(entityId);
                            if (fileEntity != null)
                            {
                                UrlViewModel vm = new UrlViewModel();
                                Obnevio.Mobile.Core.Model.BusinessLayer.Offline.File offlineFile = new Obnevio.Mobile.Core.Model.BusinessLayer.Offline.File(fileEntity);
                                vm.OpenOfflineUploadedFile(offlineFile);
                                return;
                            }
                            break;
                        case "OfflineForm":
                            UrlViewModel vm1 = new UrlViewModel();
                            vm1.OpenOfflineForm(entityId);
                            return;
                        case "OfflineProcess":
                            UrlViewModel vm2 = new UrlViewModel();
                            vm2.OpenOfflineProcess(entityId);
                            break;
                    }
                }
            }

        }

        /// <summary>
        /// Creates the active new document and attaches the cached file as its Edoc, then opens the
        /// editor or, with ApplytoAll, builds the editor model directly. Analytics tags the event
        /// as offline, form attachment or upload, checking IsOffline first. Any exception falls
        /// back to a blank document with the same flow, passing a read-failure message when
        /// navigating.
        /// </summary>
        private async Task InternalImportEdocAsync(ImportEdocContext context)
        {
            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
            {
                if (context.IsOffline)
                {
                    var properties = new Dictionary<string, object>();
                    properties.Add("accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId);
                    properties.Add("UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId);
                    properties.Add("Source", "Drive");
                    properties.Add("Type", "Offline");
                    Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "UploadedFileToForms", properties, Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);
                }
                else if (context.IsFromForms)
                {
                    var properties = new Dictionary<string, object>();
                    properties.Add("accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId);
                    properties.Add("UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId);
                    properties.Add("Source", "Drive");
                    properties.Add("Type", "AttachedForms");
                    properties.Add("FormId", Mvx.IoCProvider.Resolve<ISegmentService>().FormId);
                    Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "UploadedFileToForms", properties, Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);
                }
                else
                {
                    var properties = new Dictionary<string, object>();
                    properties.Add("accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId);
                    properties.Add("UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId);
                    properties.Add("Source", "Drive");
                    properties.Add("Type", "UploadedFile");
                    properties.Add("RepoId", Mvx.IoCProvider.Resolve<ISegmentService>().RepositoryId);
                    Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "UploadedFileToForms", properties, Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);
                }
            }

            try
            {
                if (!string.IsNullOrWhiteSpace(context.FileName))
                {
                    if (context.IsLoggedIn)
                    {
                        // A ParentId of -1 selects the manager's overloads that take no parent.
                        if (context.ParentId != -1) {
                            Mvx.IoCProvider.Resolve<INewDocumentManager>().CreateNewDocument(context.ParentId, context.FileName, false, true, context.IsFromForms);
                        }
                        else {
                            Mvx.IoCProvider.Resolve<INewDocumentManager>().CreateNewDocument(context.FileName, context.IsFromForms);
                        }
                    }
                    else
                    {
                        Mvx.IoCProvider.Resolve<INewDocumentManager>().CreateNewDocument(context.ParentId, context.FileName, true, true, context.IsFromForms);
                    }
                }
                else if (context.IsLoggedIn)
                {
                    if (context.ParentId != -1) {
                        Mvx.IoCProvider.Resolve<INewDocumentManager>().CreateNewDocument(context.ParentId, string.Empty, false, true, context.IsFromForms);//To raise RequestEntryListingMessage/RequestListingMessage in case the async create newdoc
                    } else {
                        Mvx.IoCProvider.Resolve<INewDocumentManager>().CreateNewDocument(context.IsFromForms);
                    }
                }
                else
                {
                    Mvx.IoCProvider.Resolve<INewDocumentManager>().CreateNewDocument(context.ParentId, string.Empty, true, true, context.IsFromForms);
                }
                Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.HasEdoc = true;
                // A "heic" extension, in any case, is given the MIME type image/jpeg; every other
                // file keeps context.MimeType.
                Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.Edoc = new Obnevio.Mobile.Core.Model.BusinessLayer.Document.Edoc(null, context.Extension) { Filename = context.FileName, LocalLocation = context.Path, MimeType = context.Extension.ToLower() == "heic" ? "image/jpeg" : context.MimeType, PdfPassword = context.Pdfpassword, LastModified = context.LastModified, FileToken = context.FileToken };

                // Offline imports first show the offline root listing, with only its first page
                // loaded, not all entries, and the default offline tab set to 0.
                if (context.IsOffline && context.ShowRootListingView)
                {
                    OfflineListing listing = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<OfflineListing>(OfflineListing.GetListingID(0), true, false);//rootlisting
                    listing.ShowAllEntries = false;
                    listing.DownloadPage(0);
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultOfflineTab = 0;
                    NavigatePublic<LocalFileListingViewModel, LocalFileListingViewModelParameter>(new LocalFileListingViewModelParameter() { ParentId = Mvx.IoCProvider.Resolve<IOfflineFileManager>().RootDirectoryId, StackType = ViewModelStackType.OfflineFiles, HighlightedGroupId = HomeViewModel.OfflineFilesPosition.Item1, HighlightedChildId = HomeViewModel.OfflineFilesPosition.Item2, ListingID = OfflineListing.GetListingID(0), ShowDocument = true }, null);

                }

                // With ApplytoAll, outside forms, the editor is not navigated to. Metadata
                // settings are applied and a NewDocumentViewModel is built directly with the
                // manager's image and text generation flags.
                if (Mvx.IoCProvider.Resolve<INewDocumentManager>().ApplytoAll && !context.IsFromForms)
                {
                    // The password check reads the stream on Windows and the path on Phone; other
                    // platforms skip the prompt. A cancelled prompt stores an empty password.
                    if (context.MimeType.ToLower() == "application/pdf")
                    {
                        string tmpPassword = "";
                        if (( BaseApp.Platform == PlatformType.Windows && !Mvx.IoCProvider.Resolve<IPdfUtil>().PDFPasswordCheck(context.FileStream))
                            || (BaseApp.Platform == PlatformType.Phone && !Mvx.IoCProvider.Resolve<IPdfUtil>().PDFPasswordCheck(context.Path)))
                        {
                            tmpPassword = await PDFdialog(context.FileStream, context.FileName, context.Path);
                            Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.Edoc.PdfPassword = tmpPassword ?? "";
                        }
                    }
                    Mvx.IoCProvider.Resolve<INewDocumentManager>().ApplyMetadataSetting();
                    // The model is built and not kept or navigated to.
                    new NewDocumentViewModel(new NewDocumentViewModelRequest()
                    {
                        ParentFolderId = context.ParentId,
                        IsOfflineFile = context.IsOffline,
                        IsFromForms = context.IsFromForms,
                        IsUploading = context.IsUploading,
                        RequestType = context.Type,
                        GenerateImage = Mvx.IoCProvider.Resolve<INewDocumentManager>().GenerateImage,
                        GenerateText = Mvx.IoCProvider.Resolve<INewDocumentManager>().GenerateText,
                    });
                }
                else
                {
                    NavigatePublic<NewDocumentViewModel, NewDocumentViewModelRequest>(new NewDocumentViewModelRequest()
                    {
                        IsAudio = context.IsAudio,
                        ParentFolderId = context.ParentId,
                        IsOfflineFile = context.IsOffline,
                        RequestType = context.Type,
                        IsFromForms = context.IsFromForms,
                        IsUploading = context.IsUploading,
                    });
                }
            }
            catch (Exception)
            {
                if (context.IsLoggedIn)
                {
                    // The fallback document has an empty name and the forms flag cleared, whatever
                    // the context said.
                    Mvx.IoCProvider.Resolve<INewDocumentManager>().CreateNewDocument(context.ParentId, string.Empty, false, true, false);//To raise RequestEntryListingMessage/RequestListingMessage in case the async create newdoc
                }
                else
                {
                    Mvx.IoCProvider.Resolve<INewDocumentManager>().CreateNewDocument(context.ParentId, string.Empty, true, true, false);
                }
                // Unlike the try block, this checks only IsLoggedIn, not IsOffline and
                // ShowRootListingView.
                if (!context.IsLoggedIn)//offlne
                {
                    OfflineListing offlinelisting = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<OfflineListing>(OfflineListing.GetListingID(0), true, false);//rootlisting
                    offlinelisting.ShowAllEntries = false;
                    offlinelisting.DownloadPage(0);
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultOfflineTab = 0;
                    NavigatePublic<LocalFileListingViewModel, LocalFileListingViewModelParameter>(new LocalFileListingViewModelParameter() { ParentId = Mvx.IoCProvider.Resolve<IOfflineFileManager>().RootDirectoryId, StackType = ViewModelStackType.OfflineFiles, HighlightedGroupId = HomeViewModel.OfflineFilesPosition.Item1, HighlightedChildId = HomeViewModel.OfflineFilesPosition.Item2, ListingID = OfflineListing.GetListingID(0), ShowDocument = true }, null);
                }
                if (Mvx.IoCProvider.Resolve<INewDocumentManager>().ApplytoAll && !context.IsFromForms)
                {
                    if (context.MimeType.ToLower() == "application/pdf")
                    {
                        string tmpPassword = "";
                        if ((BaseApp.Platform == PlatformType.Windows && !Mvx.IoCProvider.Resolve<IPdfUtil>().PDFPasswordCheck(context.FileStream))
                            || (BaseApp.Platform == PlatformType.Phone && !Mvx.IoCProvider.Resolve<IPdfUtil>().PDFPasswordCheck(context.Path)))
                        {
                            tmpPassword = await PDFdialog(context.FileStream, context.FileName, context.Path);
                            Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.Edoc.PdfPassword = tmpPassword ?? "";
                        }
                    }
                    Mvx.IoCProvider.Resolve<INewDocumentManager>().ApplyMetadataSetting();
                    new NewDocumentViewModel(new NewDocumentViewModelRequest()
                    {
                        ParentFolderId = context.ParentId,
                        IsOfflineFile = context.IsOffline,
                        IsFromForms = context.IsFromForms,
                        RequestType = context.Type,
                        IsUploading = context.IsUploading,
                        GenerateImage = Mvx.IoCProvider.Resolve<INewDocumentManager>().GenerateImage,
                        GenerateText = Mvx.IoCProvider.Resolve<INewDocumentManager>().GenerateText,
                    });
                }
                else
                {
                    // The editor opens with a read-failure message. ParentFolderId and IsAudio are
                    // not passed on this path.
                    NavigatePublic<NewDocumentViewModel, NewDocumentViewModelRequest>(new NewDocumentViewModelRequest()
                    {
                        ErrorMessage = Strings.MSG_READ_FILE_FAIL,
                        IsOfflineFile = context.IsOffline,
                        IsFromForms = context.IsFromForms,
                        RequestType = context.Type,
                        IsUploading = context.IsUploading,
                    });
                }
            }
        }

        /// <summary>
        /// Asks for a PDF password in a password textbox dialog. The validator returns an error
        /// text to reject an entry and null to accept it. Phone checks against the path and Windows
        /// against the stream; on other platforms validPassword stays false, so every entry is
        /// rejected. Returns the text, or null when cancelled.
        /// </summary>
        private async Task<String> PDFdialog(Stream stream, string filename, string path)
        {
            TextboxDialogViewModel model = new TextboxDialogViewModel()
            {
                Message = Strings.UI_PDF_REQUIRE_PASSWORD,
                Title = filename + " " + Strings.UI_PDF_REQUIRE_PASSWORD_TITLE,
                Hint = Strings.UI_PASSWORD,
                Type = TextboxType.Password,
                ValidationFunc = new Func<string, string>(s =>
                {
                    if (s == null)
                    {
                        return Strings.MSG_PDF_BAD_PASSWORD;
                    }
                    bool validPassword = false;
                    switch (BaseApp.Platform)
                    {
                        case PlatformType.Phone:
                            validPassword = Mvx.IoCProvider.Resolve<IPdfUtil>().PDFPasswordCheck(path, s);
                            break;
                        case PlatformType.Windows:
                            validPassword = Mvx.IoCProvider.Resolve<IPdfUtil>().PDFPasswordCheck(stream, s);
                            break;
                    }

                    if (!validPassword)
                    {
                        return Strings.MSG_PDF_BAD_PASSWORD;
                    }
                    else
                    {
                        return null;
                    }
                })
            };

            TextboxDialogResult results = await Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialogAsync<TextboxDialogResult>(model);
            if (!results.IsCanceled)
                return results.Text;
            else
                return null;
        }

        /// <summary>
        /// Creates a brief case for the cached file and shows its property dialog. The target
        /// volume is the default volume if it exists, otherwise the first volume. On confirm, a
        /// logged-in user's brief case is uploaded, in the background when IBackgroundUtil is
        /// registered, and a prepare count is released. On cancel or exception, the queue is
        /// advanced.
        /// </summary>
        private void InternalImportBF(ImportEdocContext context)
        {
            if (context == null) return;
            try
            {
                Obnevio.Mobile.Core.Model.BusinessLayer.Upload.NewBriefCase bf = null;
                if (!string.IsNullOrWhiteSpace(context.FileName))
                {
                    if (context.IsLoggedIn)
                    {
                        // Logged in, the brief case gets no parent argument; logged out, it goes
                        // under ParentId with the offline flag set.
                        bf = Mvx.IoCProvider.Resolve<INewBriefCaseManager>().CreateBriefCase(context.FileName);
                    }
                    else
                    {
                        bf = Mvx.IoCProvider.Resolve<INewBriefCaseManager>().CreateBriefCase(context.ParentId, context.FileName, true, false);
                    }
                }
                else if (context.IsLoggedIn)
                {
                    bf = Mvx.IoCProvider.Resolve<INewBriefCaseManager>().CreateBriefCase();
                }
                else
                {
                    bf = Mvx.IoCProvider.Resolve<INewBriefCaseManager>().CreateBriefCase(context.ParentId, string.Empty, true, false);
                }
                bf.HasEdoc = true;
                bf.Edoc = new Obnevio.Mobile.Core.Model.BusinessLayer.Document.Edoc(null, context.Extension) { LocalLocation = context.Path, MimeType = context.MimeType };
                bf.filename = context.FileName;
                var BFVModel = new BriefCasePropertyDialogViewModel(new BriefCaseResult() { Volume = Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasVolume(Mvx.IoCProvider.Resolve<IUserSettingsManager>().DefaultVolumeID) ? Mvx.IoCProvider.Resolve<IUserSettingsManager>().GetVolumeName(Mvx.IoCProvider.Resolve<IUserSettingsManager>().DefaultVolumeID) : Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstVolume.Value, ParentFolderID = context.ParentId, MergeFolder = true, IgnoreField = false });
                BFVModel.Title = context.FileName;
                // Shows the full path of the ParentId entry as the destination.
                BFVModel.Path_Text = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(context.ParentId).FullPath;
                DialogViewPresenter.ShowDialog(BFVModel, result =>
                {
                    if (!result.IsCanceled)
                    {
                        if (context.IsLoggedIn)
                        {
                            if (Mvx.IoCProvider.CanResolve<IBackgroundUtil>())
                            {
                                Mvx.IoCProvider.Resolve<IBackgroundUtil>().RunActionBackgroundSafe(() =>
                                {
                                    bf.UploadBriefCase(BFVModel.Property);
                                });
                            }
                            else
                            {
                                bf.UploadBriefCase(BFVModel.Property);
                            }
                        }
                        // A logged-out confirm creates nothing to upload here and only releases
                        // the prepare count.
                        Mvx.IoCProvider.Resolve<ITaskManager>().RemovePrepareNum();
                    }
                    else
                    {
                        HandleNextRequest();
                        Mvx.IoCProvider.Resolve<ITaskManager>().RemovePrepareNum();
                    }
                });
            }
            catch (Exception)
            {
                HandleNextRequest();
                return;
            }
        }

        /// <summary>
        /// Carries out a link once the right session exists. Forms links open a form, an entry ID
        /// opens that entry, and search links open search. Anything else only raises the app.
        /// </summary>
        private void InternalProcessCustomUrl(LinkParameters linkParameter)
        {
            bool isPA = _userSettingsManager.IsPA;

            if (linkParameter.IsFormsUrl)
            {
                FormViewModelParameter param = new FormViewModelParameter();
                try
                {
                    string paUrl = "";
                    Guid paId = default(Guid);

                    // The query string is cut off the last segment. Example: "Proc?x=1" gives
                    // array ["Proc"] and querystring "x=1".
                    string[] array = linkParameter.RelativePath.Split('/');

                    string querystring = "";
                    if (array[array.Length - 1].Contains("?"))
                    {
                        int startIndex = array[array.Length - 1].IndexOf("?");
                        querystring = array[array.Length - 1].Substring(startIndex + 1);
                        array[array.Length - 1] = array[array.Length - 1].Substring(0, startIndex);
                    }

                    // PA URL and Id
                    if (isPA)
                    {
                        // PA forms links expect the whole query string to be a GUID; anything else
                        // throws and is reported as an invalid forms link.
                        paUrl = "forms/" + array[0];
                        paId = new Guid(querystring);
                    }

                    // A single segment starts the named process. Outside PA, the query string is
                    // passed through as the start query.
                    if (array.Length == 1)
                    {

                        // start a brand new dynamic process
                        param.Type = isPA ? FormType.PAStart : FormType.Start;
                        param.PAProcess = isPA ? new SimpleProcessDC() { Url = paUrl, IsPublicPortalProcess = IsPublicPortalProcess(linkParameter.FormsServerUrl), Id = paId } : null;
                        param.FriendlyName = array[0];
                        param.StartQuery = isPA ? "" : querystring;
                    }
                    else if (array.Length > 1)
                    {
                        if (array[1].ToLower() == "resume")
                        {
                            // Only "{name}/resume/{formId}/{draftId}" resumes a draft. Example:
                            // "p/resume/12/34" gives FormId 12 and DraftId 34. Other lengths leave
                            // param unset but still navigate.
                            if (array.Length == 4)
                            {
                                // resume a draft
                                param.Type = FormType.Draft;
                                param.FormId = int.Parse(array[2]);
                                param.DraftId = int.Parse(array[3]);
                            }
                        }
                        else if (array[1].ToLower().StartsWith("avsubmission"))
                        {
                            // instanceId is required, since a missing or non-numeric value throws.
                            // submissionId takes precedence over routingResumeId when both are
                            // present.
                            HttpValueCollection parametersCollection = HttpUtility.ParseQueryString(querystring);

                            param.MainInstanceId = int.Parse(parametersCollection["instanceId"]);
                            if (parametersCollection.ContainsKey("submissionId") && !string.IsNullOrWhiteSpace(parametersCollection["submissionId"]))
                            {
                                // AV Submission
                                param.Type = FormType.Submission;
                                param.SubmissionId = int.Parse(parametersCollection["submissionId"]);
                            }
                            else if (parametersCollection.ContainsKey("routingResumeId") && !string.IsNullOrWhiteSpace(parametersCollection["routingResumeId"]))
                            {
                                // routing task url
                                param.Type = isPA ? FormType.PATask : FormType.WorkerResume;
                                param.PATask = isPA ? new TaskView() { Url = paUrl, Id = paId } : null;
                                param.ResumeId = parametersCollection["routingResumeId"];
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    ShowError(Strings.MSG_INVALID_FORMS_LINK);
                    return;
                }
                // Reached for any link that parsed without an exception, including ones where no
                // branch set a form type.
                NavigatePublic<FormViewModel, FormViewModelParameter>(param);
            }
            else if (linkParameter.EntryID > 0)
            {
                // The page number and Edoc mode come from the link. The view option then chooses
                // between fields, Bp or plain entry opening.
                var context = new Context() { InitPageNum = linkParameter.PageNumber, ShowDocument = true, ShowFolder = true };
                if (linkParameter.ViewOption == ViewOption.Edoc)
                {
                    context.InitModeEdoc = true;
                }

                if (linkParameter.ViewOption == ViewOption.Fields)
                {
                    OpenEntryOperation.OpenFields(Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(linkParameter.EntryID), context, true, (type, parameter) =>
                    {
                        NavigatePublicWithTypeCast<ContentViewModelParameter>(type, parameter);
                    });
                }
                else if (linkParameter.ViewOption == ViewOption.Bp)
                {
                    OpenEntryOperation.OpenBp(Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(linkParameter.EntryID), linkParameter.BpEntityId, context, true, (type, parameter) =>
                    {
                        NavigatePublicWithTypeCast<ContentViewModelParameter>(type, parameter);
                    });
                }
                else
                {
                    OpenEntryOperation.OpenEntry(Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(linkParameter.EntryID), context, true, (type, parameter) =>
                    {
                        parameter.IsFirst = linkParameter.ViewOption == ViewOption.NewRoot;
                        NavigatePublicWithTypeCast<ContentViewModelParameter>(type, parameter);
                    }, true);
                }

            }
            else if (linkParameter.ViewOption == ViewOption.Search)
            {
                // Needs the Search right. A query runs an advanced search, then a name runs a
                // legacy saved search, and otherwise the search builder opens, prefilled with any
                // quick search text.
                if (_userSettingsManager.HasFeature(FeatureRight.Search))
                {
                    if (!string.IsNullOrWhiteSpace(linkParameter.SearchQuery))
                    {
                        Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearch = new Obnevio.Mobile.Core.Model.BusinessLayer.Search.AdvancedSearch(linkParameter.SearchQuery);
                        Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearch.CreateSearch();
                        Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground = null;
                        NavigatePublic<SearchResultListingViewModel, EntryListingViewModelParameter>(new EntryListingViewModelParameter());
                    }
                    else if (!string.IsNullOrWhiteSpace(linkParameter.SearchName))
                    {
                        Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearch = new Obnevio.Mobile.Core.Model.BusinessLayer.Search.SavedSearch(new Obnevio.Mobile.Core.Model.BusinessLayer.Search.SavedSearchItem { Name = linkParameter.SearchName, Legacy = true });
                        Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearch.CreateSearch();
                        Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground = null;
                        NavigatePublic<SearchResultListingViewModel, EntryListingViewModelParameter>(new EntryListingViewModelParameter());
                    }
                    else
                    {
                        Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground = new Obnevio.Mobile.Core.Model.BusinessLayer.Managers.SearchPlayground();
                        if (!string.IsNullOrWhiteSpace(linkParameter.QuickSearch))
                        {
                            Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.SearchString = linkParameter.QuickSearch;
                        }
                        NavigatePublic<CreateSearchViewModel, CreateSearchViewModelParameter>(new CreateSearchViewModelParameter());
                    }
                }
                else
                {
                    ShowError(Strings.MSG_NO_SEARCH_FEATURE_RIGHT);
                }
            }
            else
            {
                // The link names nothing openable, so the app is only brought forward.
                if (BringAppToFrontAction != null)
                {
                    BringAppToFrontAction();
                }
            }
        }

        private bool IsPublicPortalProcess(string formsServerUrl)
        {
            // If the url contains something.xxx/portal we consider it to be a public portal URL
            if (formsServerUrl.Contains("portal"))
            {
                return true;
            }

            return false;
        }
        #endregion Internal Methods

        #region  Import With Less Dialog

        /// <summary>
        /// Import without the editor dialog, outside the request queue: there is no permission
        /// check, and HandleNextRequest is not called. .lfe files release a prepare count and open
        /// as links. File bytes are ignored, and a stream source is disposed after copying.
        /// </summary>
        public async Task ImportEdocWithoutDialogAsync(ImportEdocContext context)
        {
            if (context == null) return;
            context.FileName = context.SuggestedFileName ?? Mvx.IoCProvider.Resolve<IAbsoluteFileStore>().GetFileName(context.Path);

            if (context.FileName.EndsWith(".lfe"))
            {
                Mvx.IoCProvider.Resolve<ITaskManager>().RemovePrepareNum();
                OpenLfe(context.Path, context.FileStream);
                return;
            }

            string path = context.Path;
            if (path != null)
            {
                if (path.StartsWith("/private/var"))
                {
                    path = path.Substring("/private/var".Length);
                }
                else if (path.StartsWith("file:///private/var"))
                {
                    path = path.Substring("file:///private/var".Length);
                }
                UrlPath.Add(path);
            }

            ConcurrentOperation.CancelAllOperationsRecursive(true);
            Mvx.IoCProvider.Resolve<IContextManager>().ClearPostLoginActions();
            BaseWebService.ClearFailedRequest();

            context.Extension = GetMinExtension(context.FileName, context.MimeType);
            if (string.IsNullOrWhiteSpace(context.MimeType) && !string.IsNullOrWhiteSpace(context.Extension))
            {
                context.MimeType = MimeTypeUtil.GetMimeType(context.Extension);
            }

            // The caller's stream is closed here once it has been copied.
            if (context.FileStream != null)
            {
                context.Path = await CopyFileToLocal(context.FileStream, context.MimeType, context.FileName);
                context.FileStream.Dispose();
            }
            else
            {
                context.Path = await CopyFileToLocal(context.Path, context.MimeType, context.FileName);
            }

            UrlPath.Add(context.Path);
            context.ShowRootListingView = true;
            if (context.IsLoggedIn)
            {
                if (BringAppToFrontAction != null)
                {
                    BringAppToFrontAction();
                }

                await InternalImportEdocWithoutDialogAsync(context);
            }
            else
            {
                if (!NeedsStart)
                {
                    if (BringAppToFrontAction != null)
                    {
                        BringAppToFrontAction();
                    }
                }
                else
                {
                    if (BaseApp.Platform == PlatformType.Windows)
                    {
                        LoginProfile profile = Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile;
                        if (profile != null)
                        {
                            Mvx.IoCProvider.Resolve<IMvxAppStart>().Start(new LoginParameter(profile));
                            return;
                        }
                    }
                    Mvx.IoCProvider.Resolve<IMvxAppStart>().Start(null);
                }

                context.ParentId = Mvx.IoCProvider.Resolve<IOfflineFileManager>().RootDirectoryId;
                context.IsOffline = true;
                await InternalImportEdocWithoutDialogAsync(context);
            }
        }

        /// <summary>
        /// Creates the new document with the same four-argument CreateNewDocument overload in every
        /// case, passing false as the fourth argument. A nameless logged-in import takes the
        /// folder's suggested name, or UI_NEW_DOCUMENT. The Edoc is attached only if a document
        /// became active. Generation flags come from the context, not the manager.
        /// </summary>
        private async Task InternalImportEdocWithoutDialogAsync(ImportEdocContext context)
        {
            if (context == null)
                return;
            try
            {
                if (!string.IsNullOrWhiteSpace(context.FileName))
                {
                    if (context.IsLoggedIn)
                    {
                        Mvx.IoCProvider.Resolve<INewDocumentManager>().CreateNewDocument(context.ParentId, context.FileName, false, false, false);
                    }
                    else
                    {
                        Mvx.IoCProvider.Resolve<INewDocumentManager>().CreateNewDocument(context.ParentId, context.FileName, true, false, false);
                    }
                }
                else if (context.IsLoggedIn)
                {
                    FolderListing currentfolderlisting = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<FolderListing>(FolderListing.GetListingID(context.ParentId), true, true);
                    string name = currentfolderlisting.SuggestedNewDocumentName;
                    if (string.IsNullOrWhiteSpace(name))
                    {
                        name = Strings.UI_NEW_DOCUMENT;
                    }
                    Mvx.IoCProvider.Resolve<INewDocumentManager>().CreateNewDocument(context.ParentId, name, false, false, false);
                }
                else
                {
                    Mvx.IoCProvider.Resolve<INewDocumentManager>().CreateNewDocument(context.ParentId, string.Empty, true, false, false);
                }

                if (Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument != null)
                {
                    Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.HasEdoc = true;
                    Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.Edoc = new Obnevio.Mobile.Core.Model.BusinessLayer.Document.Edoc(null, context.Extension) { Filename = context.FileName, PdfPassword = context.Pdfpassword, LocalLocation = context.Path, MimeType = context.MimeType, LastModified = context.LastModified };
                    new NewDocumentViewModel(new NewDocumentViewModelRequest() { ParentFolderId = context.ParentId, IsOfflineFile = context.IsOffline, IsFromForms = context.IsFromForms, RequestType = context.Type, IsUploading = context.IsUploading, GenerateImage = context.GenerateImage, GenerateText = context.GenerateText });
                }
            }
            catch (Exception)
            {
                if (context.IsLoggedIn)
                {
                    FolderListing currentfolderlisting = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<FolderListing>(FolderListing.GetListingID(context.ParentId), true, true);
                    string defaultName = currentfolderlisting.SuggestedNewDocumentName;
                    if (string.IsNullOrWhiteSpace(defaultName))
                    {
                        defaultName = Strings.UI_NEW_DOCUMENT;
                    }
                    Mvx.IoCProvider.Resolve<INewDocumentManager>().CreateNewDocument(context.ParentId, defaultName, false, false, false);//To raise RequestEntryListingMessage/RequestListingMessage in case the async create newdoc
                }
                else
                {
                    Mvx.IoCProvider.Resolve<INewDocumentManager>().CreateNewDocument(context.ParentId, string.Empty, true, false, false);
                }
                if (context.IsOffline && context.ShowRootListingView)
                {
                    OfflineListing offlinelisting = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<OfflineListing>(OfflineListing.GetListingID(0), true, false);//rootlisting
                    offlinelisting.ShowAllEntries = false;
                    offlinelisting.DownloadPage(0);
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultOfflineTab = 0;
                    NavigatePublic<LocalFileListingViewModel, LocalFileListingViewModelParameter>(new LocalFileListingViewModelParameter() { ParentId = Mvx.IoCProvider.Resolve<IOfflineFileManager>().RootDirectoryId, StackType = ViewModelStackType.OfflineFiles, HighlightedGroupId = HomeViewModel.OfflineFilesPosition.Item1, HighlightedChildId = HomeViewModel.OfflineFilesPosition.Item2, ListingID = OfflineListing.GetListingID(0), ShowDocument = true });
                }
                // The fallback builds the editor model even though no Edoc was attached.
                new NewDocumentViewModel(new NewDocumentViewModelRequest() { ParentFolderId = context.ParentId, IsOfflineFile = context.IsOffline, IsFromForms = context.IsFromForms, RequestType = context.Type, IsUploading = context.IsUploading, GenerateImage = context.GenerateImage, GenerateText = context.GenerateText });
            }
            // Awaits an already-completed task, so the method runs synchronously to the end.
            await Task.FromResult((object)null);
        }
        #endregion

        #region Open Spot Light Entry

        /// <summary>
        /// Opens an offline entry picked from search results. Parameters for the view are marked
        /// with the offline stack type before navigation.
        /// </summary>
        public void OpenOfflineEntry(Entry entry)
        {
            if (entry == null)
                return;
            Context context = new Context() { ShowDocument = true, ShowFolder = true, RepositoryId = entry.Entity.RepositoryID, IsFromSearchResult = true};
            OpenEntryOperation.OpenEntry(entry, context, false, (type, param) =>
            {
                if(param != null)
                {
                    param.StackType = ViewModelStackType.Offline;
                }
                SpotLightShowEntry(type, param);
            }, true, true, true, 0, 0, false);
        }
        private void SpotLightShowEntry(Type type, ContentViewModelParameter param)
        {
            NavigatePublicWithTypeCast<ContentViewModelParameter>(type, param);
        }
        /// <summary>
        /// Opens the offline form instance list, highlighted in the home menu and marked as coming
        /// from search.
        /// </summary>
        public void OpenOfflineForms()
        {
            NavigatePublic<OfflineFormInstanceListingViewModel, OfflineFormInstanceListingViewModel.Parameter>(new OfflineFormInstanceListingViewModel.Parameter { StackType = ViewModelStackType.OfflineForms, HighlightedGroupId = HomeViewModel.OfflineFormsPosition.Item1, HighlightedChildId = HomeViewModel.OfflineFormsPosition.Item2, IsFromSearchResult = true });
        }
        public void OpenOfflineProcesses()
        {
            NavigatePublic<OfflineFormListingViewModel, OfflineFormListingViewModel.Parameter>(new OfflineFormListingViewModel.Parameter { IsFromSearchResult = true });
        }
        /// <summary>
        /// Unlike the import paths, this lists all entries of the offline root.
        /// </summary>
        public void OpenOfflineFiles()
        {
            OfflineListing listing = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<OfflineListing>(OfflineListing.GetListingID(0), true, false);//rootlisting
            listing.ShowAllEntries = true;
            listing.DownloadPage(0);
            NavigatePublic<LocalFileListingViewModel, LocalFileListingViewModelParameter>(new LocalFileListingViewModelParameter() { ParentId = Mvx.IoCProvider.Resolve<IOfflineFileManager>().RootDirectoryId, StackType = ViewModelStackType.OfflineFiles, HighlightedGroupId = HomeViewModel.OfflineFilesPosition.Item1, HighlightedChildId = HomeViewModel.OfflineFilesPosition.Item2, ListingID = OfflineListing.GetListingID(0), ShowDocument = true }); 
        }
        /// <summary>
        /// Opens a stored offline form instance, and does nothing for unknown or uploading
        /// instances. Drafts resume as StartDraft with the instance's name, or the form's when that
        /// is empty. Task instances of a task form resume with the stored worker data; all others
        /// start the form.
        /// </summary>
        public void OpenOfflineForm(int instanceId)
        {
            FormInstanceEntity entity = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineFormInstance(instanceId);
            if (entity != null)
            {
                if (entity.IsUploadingStatus)
                    return;
                if (entity is DraftFormInstanceEntity)
                {
                    OfflineFormEntity offlineform = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineForm(entity.OfflineFormId);
                    FormViewModelParameter parameters = new FormViewModelParameter
                    {
                        Title = String.IsNullOrEmpty(entity.DisplayName) ? offlineform.DisplayName : entity.DisplayName,
                        IsOffline = true,
                        OfflineFormId = offlineform.Id,
                        OfflineInstanceId = entity.Id,
                        Type = FormType.StartDraft,
                    };

                    NavigatePublic<FormViewModel, FormViewModelParameter>(parameters);
                    return;
                }
                OfflineFormEntity entity2 = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineForm(entity.OfflineFormId);
                FormViewModelParameter parameters2 = new FormViewModelParameter
                {
                    BusinessProcessId = entity2.BusinessProcessId,
                    Title = entity2.DisplayName,
                    IsOffline = true,
                    OfflineFormId = entity2.Id,
                    OfflineInstanceId = entity.Id,
                    Type = FormType.Start
                };

                if (entity is TaskInstanceEntity && entity2 is OfflineTaskEntity)
                {
                    parameters2.Type = FormType.WorkerResume;
                    parameters2.WorkerResumeJson = (entity2 as OfflineTaskEntity).WorkerResumeData;
                    parameters2.ResumeId = (entity2 as OfflineTaskEntity).WorkerResumeId;
                }

                NavigatePublic<FormViewModel, FormViewModelParameter>(parameters2);
            }
        }
        /// <summary>
        /// A null business process ID becomes 0 through GetValueOrDefault.
        /// </summary>
        public void OpenOfflineProcess(int OfflineFormEntityId)
        {
            OfflineFormEntity entity = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineForm(OfflineFormEntityId);

            NavigatePublic<FormViewModel, FormViewModelParameter>(new FormViewModelParameter { BusinessProcessId = entity.BusinessProcess.Id.GetValueOrDefault(), Title = entity.DisplayName, IsOffline = true, OfflineFormId = entity.Id });
        }
        /// <summary>
        /// Opens an offline uploaded item. A folder opens a listing rooted at it. Images or a
        /// document are loaded into a new active document, discarding any current one, and the
        /// editor opens. Items that are neither do nothing. The logged-in and logged-out branches
        /// call the same method.
        /// </summary>
        public void OpenOfflineUploadedFile(Obnevio.Mobile.Core.Model.BusinessLayer.Offline.File entry)
        {
            bool LoggedIn = Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedIn;
            if (entry.IsDirectory)
            {
                NavigatePublic<LocalFileListingViewModel, LocalFileListingViewModelParameter>(new LocalFileListingViewModelParameter() { ParentId = entry.Entity.EntryID, StackType = ViewModelStackType.OfflineFiles, ListingID = OfflineListing.GetListingID(0), IsFromSearchResult = true, SearchResultRootEntryId = entry.Entity.EntryID }, null);
                return;
            }
            if (entry.IsImageFile)
            {
                if (Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument != null)
                {
                    Mvx.IoCProvider.Resolve<INewDocumentManager>().DiscardActiveNewDocument();
                }
                Mvx.IoCProvider.Resolve<INewDocumentManager>().CreateNewDocument(entry.Entity.ParentId, entry.Entity.Name, true, true, false);
                // Each image's FileLocation is a temp copy from CopyToTempFolder rather than its
                // stored offline path.
                List<Obnevio.Mobile.Core.Model.BusinessLayer.Upload.NewDocumentImage> images = Mvx.IoCProvider.Resolve<IOfflineFileManager>().GetImages(entry.Entity.Id).Select(i => new Obnevio.Mobile.Core.Model.BusinessLayer.Upload.NewDocumentImage(i) { FileLocation = Mvx.IoCProvider.Resolve<IOfflineFileManager>().CopyToTempFolder(i.FullPath) }).ToList();
                Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.AddImagesAsync(images);
                Mvx.IoCProvider.Resolve<INewDocumentManager>().InitSavedImages();
                NewDocumentViewModelRequest param = new NewDocumentViewModelRequest { ParentFolderId = entry.Entity.ParentId, SuggestedName = entry.Entity.Name, IsOpeningOfflineFile = true, OfflineFileId = entry.Entity.Id, IsOfflineFile = true };
                if (LoggedIn)
                {
                    SpotLightShowUploadedImage(param);
                    return;
                }
                SpotLightShowUploadedImage(param);
                return;
            }
            if (entry.IsDocumentFile)
            {
                if (Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument != null)
                {
                    Mvx.IoCProvider.Resolve<INewDocumentManager>().DiscardActiveNewDocument();
                }

                Mvx.IoCProvider.Resolve<INewDocumentManager>().CreateNewDocument(entry.Entity.ParentId, entry.Entity.Name, true, true, false);

                DocumentEntity docEntity = Mvx.IoCProvider.Resolve<IOfflineFileManager>().GetDocument(entry.Entity.Id);

                Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.HasEdoc = true;
                // The Edoc likewise points at a temp copy, and its MIME type is taken from the
                // stored document's Type.
                Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.Edoc = new Obnevio.Mobile.Core.Model.BusinessLayer.Document.Edoc(null, docEntity.Extension) { LocalLocation = Mvx.IoCProvider.Resolve<IOfflineFileManager>().CopyToTempFolder(docEntity.FullPath), MimeType = docEntity.Type };

                NewDocumentViewModelRequest param = new NewDocumentViewModelRequest { ParentFolderId = entry.Entity.ParentId, SuggestedName = entry.Entity.Name, IsOpeningOfflineFile = true, OfflineFileId = entry.Entity.Id, IsOfflineFile = true };
                if (LoggedIn)
                {
                    SpotLightShowUploadedEdoc(param);
                    return;
                }
                SpotLightShowUploadedEdoc(param);

            }

        }

        /// <summary>
        /// Both SpotLightShow methods navigate to the new-document editor in the same way.
        /// </summary>
        private void SpotLightShowUploadedEdoc(NewDocumentViewModelRequest param)
        {
            NavigatePublic<NewDocumentViewModel, NewDocumentViewModelRequest>(param);
        }

        private void SpotLightShowUploadedImage(NewDocumentViewModelRequest param)
        {
            NavigatePublic<NewDocumentViewModel, NewDocumentViewModelRequest>(param);
        }



        #endregion
    }
}
