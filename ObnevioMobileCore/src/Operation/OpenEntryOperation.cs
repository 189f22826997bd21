/*
 * Opens an entry in the screen that matches its kind: its fields, a business process detail, a
 * folder listing or a document. Each open runs as a queued operation. The static factories refuse
 * a new open while an earlier one is still busy, unless told to ignore it. Start first checks
 * whether the entry is already shown, then works through InternalOpenEntry, CheckEntryInfoAsync
 * and GetEntryInfoWSReceived. These resolve shortcuts and fetch a missing name, looping until the
 * entry is settled. DispatchSubOpenEntryOperation then chooses the screen. Every path ends by
 * setting IsDone, and the failure or already-shown paths also call Cancel(true).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Entry.Recent;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Document;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.ViewModel.Metadata;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.ViewModel.BusinessProcess;

namespace Obnevio.Mobile.Core.Operation
{
    [BuildOwnQueue(1)]
    public class OpenEntryOperation : ConcurrentOperation
    {
        /// <summary>
        /// Remembers which entry id already had its info fetched, so CheckEntryInfoAsync asks the
        /// server at most once per entry and does not loop on a name that stays blank.
        /// </summary>
        private int _lastUpdatedEntryId;
        /// <summary>
        /// Set only in the duplicate-check path of Start, from the top-right view model. It stays
        /// null when that check is skipped, which also skips the close attempt in
        /// CheckEntryInfoAsync.
        /// </summary>
        private DocumentViewModel _currentShowingDocumentViewModel;
        /// <summary>
        /// Top view model captured on the main thread just before a document is shown, used to
        /// detect that it is already open.
        /// </summary>
        private DocumentViewModel _currentTopDocumentViewModel;
        /// <summary>
        /// Token of the loading dialog shown while entry info is fetched; non-empty means a dialog
        /// must be closed.
        /// </summary>
        private string _token;

        /// <summary>
        /// The entry being opened; replaced as shortcuts are followed and as server info returns a
        /// different id.
        /// </summary>
        public Entry Entry { get; set; }

        /// <summary>
        /// The entry as requested, kept before shortcut resolution; its id is what gets recorded as
        /// recent.
        /// </summary>
        public Entry OriginalEntry { get; set; }

        public Context Context { get; set; }

        public Action<Type, ViewModel.ContentViewModelParameter> ShowViewModel { get; set; }

        public bool IsOpenFields { get; set; } = false;

        public bool IsOpenBp { get; set; } = false;

        public int InitBpEntityId { get; set; }

        public bool ShowSpinner { get; set; }

        public bool CheckDup { get; set; }

        public bool OfflineMode { get; set; } = false;

        public int FromLinkedDocId { get; set; }

        public int IntialVersion { get; set; }

        public bool IsFromWidget { get; set; } = false;

        /// <summary>
        /// Resolved from the IoC container on every access rather than cached.
        /// </summary>
        protected IErrorReporter ErrorReporter { get { return MvvmCross.Mvx.IoCProvider.Resolve<IErrorReporter>(); } }

        /// <summary>
        /// Queues a new operation only when ignorePreviousOperation is true, when no scheduler is
        /// cached for this type yet, or when that scheduler is idle. Otherwise it returns null and
        /// nothing opens, so callers must handle null. For example, a second tap while the first
        /// open is still running returns null.
        /// </summary>
        public static OpenEntryOperation OpenEntry(Entry entry, Context context, bool ignorePreviousOperation, Action<Type, ViewModel.ContentViewModelParameter> showViewModel
            , bool showSpinner = true, bool checkDup = true, bool offline = false, int fromLinkedDocId = 0, int IntialVersion = 0, bool isFromWidget = false)
        {
            if (ignorePreviousOperation || !TaskSchedulerCache.ContainsKey(typeof(OpenEntryOperation)) || TaskSchedulerCache[typeof(OpenEntryOperation)].IsIdle)
            {
                var operation = new OpenEntryOperation
                {
                    OriginalEntry = entry,
                    Entry = entry,
                    Context = context,
                    ShowViewModel = showViewModel,
                    ShowSpinner = showSpinner,
                    CheckDup = checkDup,
                    OfflineMode = offline,
                    FromLinkedDocId = fromLinkedDocId,
                    IntialVersion = IntialVersion,
                    IsFromWidget = isFromWidget
                };
                operation.AddToDefaultQueue();
                return operation;
            }
            return null;
        }

        /// <summary>
        /// OriginalEntry and CheckDup stay unset. CheckDup false means Start skips the duplicate
        /// check, and the fields branch never reaches UpdateRecent, which reads OriginalEntry.
        /// </summary>
        public static OpenEntryOperation OpenFields(Entry entry, Context context, bool ignorePreviousOperation, Action<Type, ViewModel.ContentViewModelParameter> showViewModel, bool showSpinner = true)
        {
            if (ignorePreviousOperation || !TaskSchedulerCache.ContainsKey(typeof(OpenEntryOperation)) || TaskSchedulerCache[typeof(OpenEntryOperation)].IsIdle)
            {
                var operation = new OpenEntryOperation
                {
                    Entry = entry,
                    Context = context,
                    ShowViewModel = showViewModel,
                    IsOpenFields = true,
                    ShowSpinner = showSpinner
                };
                operation.AddToDefaultQueue();
                return operation;
            }
            return null;
        }

        /// <summary>
        /// InitBpEntityId is passed to the business process detail screen as its initial entity.
        /// </summary>
        public static OpenEntryOperation OpenBp(Entry entry, int initBpId, Context context, bool ignorePreviousOperation, Action<Type, ViewModel.ContentViewModelParameter> showViewModel, bool showSpinner = true)
        {
            if (ignorePreviousOperation || !TaskSchedulerCache.ContainsKey(typeof(OpenEntryOperation)) 
                || TaskSchedulerCache[typeof(OpenEntryOperation)].IsIdle)
            {
                var operation = new OpenEntryOperation
                {
                    Entry = entry,
                    Context = context,
                    ShowViewModel = showViewModel,
                    IsOpenBp = true,
                    ShowSpinner = showSpinner,
                    InitBpEntityId = initBpId
                };
                operation.AddToDefaultQueue();
                return operation;
            }
            return null;
        }

        /// <summary>
        /// Fields, business process and CheckDup=false opens go straight to InternalOpenEntry.
        /// Other opens first ask on the main thread whether the entry is already shown. The
        /// TaskCompletionSource carries that answer back so the rest runs as a continuation.
        /// </summary>
        protected override void Start()
        {
            if (IsOpenFields || IsOpenBp || !CheckDup)
            {
                InternalOpenEntry();
            }
            else
            {
                var tcs = new TaskCompletionSource<bool>();
                this.InvokeOnMainThread(() =>
                {
                    _currentShowingDocumentViewModel = MvvmCross.Mvx.IoCProvider.Resolve<IViewModelUtil>().GetTopRightViewModel() as DocumentViewModel;
                    // The flag is true when ShouldShowEntry says the entry need not be shown
                    // again.
                    tcs.SetResult(!MvvmCross.Mvx.IoCProvider.Resolve<IViewModelUtil>().ShouldShowEntry(this.Entry.Entity.EntryID));
                });

                tcs.Task.ContinueWith((task, state) =>
                {
                    // An already-shown entry is reopened only when a specific version is requested
                    // (IntialVersion non-zero). Otherwise it jumps to InitPageNum if the same
                    // document is on screen, then cancels.
                    if (task.Result && IntialVersion == 0)
                    {
                        if (Entry.Entity.IsDocument
                        && _currentShowingDocumentViewModel != null && _currentShowingDocumentViewModel.Entry == Entry)
                        {
                            _currentShowingDocumentViewModel.JumpToPage(Context.InitPageNum);
                        }
                        Cancel(true);
                        IsDone = true;
                    }
                    else
                    {
                        InternalOpenEntry();
                    }
                }, null);
            }
        }

        private void InternalOpenEntry()
        {
            // An offline open of an entry the offline manager does not hold is cancelled without
            // showing anything.
            if (OfflineMode && !MvvmCross.Mvx.IoCProvider.Resolve<IOfflineManager>().IsEntryOffline(Entry.Entity.RepositoryID, Entry.Entity.EntryID))
            {
                Cancel(true);
                IsDone = true;
                return;
            }

            if (!OfflineMode)
            {
                // Follows the whole shortcut chain, so a shortcut to a shortcut ends at the final
                // target. The loop stops once the target id is 0 or less.
                while (Entry.Entity.IsShortcut && Entry.Entity.ShortcutTgtID > 0)
                {
                    Entry = MvvmCross.Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(Entry.Entity.ShortcutTgtID, null);
                }

                if (string.IsNullOrWhiteSpace(Entry.Entity.Name))
                {
                    // A blank name means the entry info must be fetched, so a blocking dialog
                    // covers the server round trip.
                    _token = this.ShowProgressDialog(Strings.UI_LOADING, Strings.UI_WAITING, null, false);
                }
                CheckEntryInfoAsync();
            }
            else
            {
                // Offline opens skip shortcut resolution and the server lookup entirely.
                DispatchSubOpenEntryOperation();
            }
        }

        /// <summary>
        /// Re-entrant step driven by itself and by GetEntryInfoWSReceived. It fetches info once per
        /// entry id. When nothing is left to fetch, it follows any newly found shortcut, closes the
        /// dialog, asks the open document to close, then dispatches. The async void means callers
        /// do not wait for it.
        /// </summary>
        private async void CheckEntryInfoAsync()
        {
            if (_lastUpdatedEntryId != Entry.Entity.EntryID && string.IsNullOrWhiteSpace(Entry.Entity.Name))
            {
                // Recorded before sending so the callback's call takes the else branch even if the
                // name is still blank. For entry 42: the first call stores 42 and sends, and the
                // callback's call sees 42 equal to 42 and moves on.
                _lastUpdatedEntryId = Entry.Entity.EntryID;
                var ws = new GetEntryInfoWS()
                {
                    RequestData = new GetEntryInfoRequest()
                    {
                        entryIds = new List<int>() { Entry.Entity.EntryID },
                    },
                    ShouldUseAsync = false,
                    ShouldShowAlert = false,
                    ShouldShowIndicator = true
                };

                ws.AddResponseCallback(GetEntryInfoWSReceived);
                ws.Send();
            }
            else
            {
                // Fetched info may reveal the entry is itself a shortcut; following it and
                // recursing lets the new target get its own info fetch.
                if (Entry.Entity.IsShortcut && Entry.Entity.ShortcutTgtID > 0)
                {
                    Entry = MvvmCross.Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(Entry.Entity.ShortcutTgtID, null);
                    CheckEntryInfoAsync();
                    return;
                }

                if (!string.IsNullOrWhiteSpace(_token))
                {
                    CloseDialog(_token);
                }

                if (Entry.Entity.IsDocument)
                {
                    // Opening a different document first asks the shown document to close; a
                    // refused close, e.g. kept by the user, cancels this open.
                    if (_currentShowingDocumentViewModel != null && _currentShowingDocumentViewModel.Entry != Entry)
                    {
                        var closeCurrentEntryResult = await _currentShowingDocumentViewModel.TryClose();
                        if (!closeCurrentEntryResult)
                        {
                            Cancel(true);
                            IsDone = true;
                            return;
                        }
                    }
                }


                DispatchSubOpenEntryOperation();
            }
        }

        /// <summary>
        /// Takes the first returned row, and its ID may arrive boxed as an int or as another value
        /// that is parsed from its string. A different id replaces Entry before CheckEntryInfoAsync
        /// runs again. On error the open is cancelled after closing the dialog.
        /// </summary>
        private void GetEntryInfoWSReceived(IWebService<GetListingPageResponse> response)
        {
            if (!response.HasError)
            {
                var result = response.ResponseData.Rows[0];
                int entryId;
                var tmp = result["ID"] as int?;
                entryId = tmp.HasValue ? tmp.Value : int.Parse(result["ID"].ToString());

                if (entryId != Entry.Entity.EntryID)
                {
                    Entry = MvvmCross.Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(entryId, null);
                }

                CheckEntryInfoAsync();
            }
            else
            {
                // Errors whose message contains "Object reference" are not reported, but the open
                // is still cancelled.
                if (!response.Error.Message.Contains("Object reference"))
                {
                    this.ErrorReporter.ReportError(response.Error.Message, null);
                }

                if (!string.IsNullOrWhiteSpace(_token))
                {
                    CloseDialog(_token);
                }
                Cancel(true);
                IsDone = true;
                return;
            }
        }

        /// <summary>
        /// Picks the screen from the flags first, then from the entry type. Fields and business
        /// process requests win over the folder or document check.
        /// </summary>
        private void DispatchSubOpenEntryOperation()
        {
            if (IsOpenFields)
            {
                this.ShowViewModel(typeof(FieldsViewModel), new FieldsViewModelRequestParameter() { EntryId = Entry.Entity.EntryID });
                IsDone = true;
            }
            else if (IsOpenBp)
            {
                this.ShowViewModel(typeof(BusinessProcessDetailViewModel), new BusinessProcessDetailViewModel.Request() { EntryId = Entry.Entity.EntryID, InitEntityId = InitBpEntityId });
                IsDone = true;
            }
            else if (Entry.Entity.IsFolder)
            {
                if (Entry.Entity.IsOffline)
                {
                    // Offline folders reuse the single offline listing for id 0, with all entries
                    // shown. That listing is moved into this folder and downloaded again each
                    // time.
                    var folderListing = MvvmCross.Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<OfflineListing>(OfflineListing.GetListingID(0),
                        this.Context.ShowDocument, false);
                    folderListing.ShowAllEntries = true;
                    var offlineEntryInfo = MvvmCross.Mvx.IoCProvider.Resolve<IOfflineManager>().GetOfflineEntry(this.Entry.Entity.RepositoryID, this.Entry.Entity.EntryID);

                    folderListing.OpenEntry(offlineEntryInfo);
                    this.ShowViewModel(typeof(LocalFileListingViewModel), new LocalFileListingViewModelParameter()
                    {
                        StackType = ViewModelStackType.Offline,
                        HighlightedGroupId = HomeViewModel.OfflineFilesPosition.Item1,
                        HighlightedChildId = HomeViewModel.OfflineFilesPosition.Item2,
                        ListingID = folderListing.ListingID,
                        ShowDocument = Context.ShowDocument,
                        SearchResultRootEntryId = offlineEntryInfo.EntryId,
                        IsFromSearchResult = Context.ShowDocument
                    });
                    folderListing.DownloadPage(0);
                }
                else
                {
                    // The new folder listing takes its sort order from the parent folder's
                    // listing, which is fetched or created for that purpose.
                    var folderListing = MvvmCross.Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<FolderListing>(FolderListing.GetListingID(Entry.Entity.EntryID),
                        this.Context.ShowDocument, this.Context.ShowFolder, null, MvvmCross.Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<FolderListing>(FolderListing.GetListingID(Entry.Entity.ParentID), true, true).CurrentSortType);
                    if (folderListing.ParentEntry == null)
                        folderListing.ParentEntry = this.Entry;
                    this.ShowViewModel(typeof(FolderListingViewModel), new EntryListingViewModelParameter() { ShowDocument = Context.ShowDocument, ShowFolder = this.Context.ShowFolder, ListingID = folderListing.ListingID, IsFromLibrary = this.Context.IsFromLibrary, HighlightedGroupId = Context.HighlightGroupId, HighlightedChildId = Context.HighlightChildId });
                    // An existing, already initialized listing is shown as is; only a new one
                    // downloads its first page.
                    if (!folderListing.Initialized)
                    {
                        folderListing.DownloadPage(0);
                    }
                }
                IsDone = true;
            }
            else
            {
                if (!this.Entry.Entity.IsOffline && MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasRecentFeature)
                {
                    UpdateRecent();
                }
                var tcs = new TaskCompletionSource<bool>();
                this.InvokeOnMainThread(() => {
                    // Uses the top view model here, unlike Start, which uses the top-right one.
                    _currentTopDocumentViewModel = MvvmCross.Mvx.IoCProvider.Resolve<IViewModelUtil>().GetTopViewModel() as DocumentViewModel;
                    tcs.SetResult(!MvvmCross.Mvx.IoCProvider.Resolve<IViewModelUtil>().ShouldShowEntry(this.Entry.Entity.EntryID)); });

                tcs.Task.ContinueWith((task, state) =>
                {
                    if (task.Result)
                    {
                        // If the document is already on top, a differing requested version is
                        // applied to it in place and no new screen is opened. For example, top
                        // shows version 3 and IntialVersion is 5, so VersionNumberChanged(5) runs.
                        if (_currentTopDocumentViewModel != null && _currentTopDocumentViewModel.Entry == Entry
                            && IntialVersion != _currentTopDocumentViewModel.Document.VersionNumber)
                        {
                            _currentTopDocumentViewModel.VersionNumberChanged(IntialVersion);
                        }
                        Cancel(true);
                        IsDone = true;
                    }
                    else
                    {
                        this.ShowViewModel(typeof(DocumentViewModel), new DocumentViewModelParameter
                        {
                            EntryID = this.Entry.Entity.EntryID,
                            SearchId = this.Context.SearchId,
                            MobileSearchId = this.Context.MobileSearchCacheId,
                            InitialPageNum = this.Context.InitPageNum,
                            InitModeEdoc = this.Context.InitModeEdoc,
                            InitialAnnotationId = this.Context.InitAnnotationId,
                            HighlightedGroupId = this.Context.HighlightGroupId,
                            HighlightedChildId = this.Context.HighlightChildId,
                            OfflineMode = this.OfflineMode,
                            RepositoryId = this.Context.RepositoryId,
                            FromLinkedDocId = this.FromLinkedDocId,
                            IntialVersion = IntialVersion,
                            IsFromSearchResult = Context.IsFromSearchResult,
                            IsFromWidget = IsFromWidget
                        });
                        IsDone = true;
                    }
                }, null);
            }
        }

        /// <summary>
        /// Records OriginalEntry, so opening through a shortcut adds the shortcut's own id, not the
        /// target's. Success refreshes an existing recent listing, and failure is silent.
        /// </summary>
        private void UpdateRecent()
        {
            {
                var recentWS = new AddEntriesToRecentWS()
                {
                    RequestData = new AddEntriesToRecentRequest()
                    {
                        entryIDs = new List<int>() { this.OriginalEntry.Entity.EntryID },
                        entryPages = new List<int>()
                    },
                    ShouldShowAlert = false
                };
                recentWS.AddResponseCallback(response =>
                {
                    if (!response.HasError)
                    {
                        MvvmCross.Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(RecentListing.ListingId);
                    }
                });
                recentWS.Send();
            }
        }
    }
}
