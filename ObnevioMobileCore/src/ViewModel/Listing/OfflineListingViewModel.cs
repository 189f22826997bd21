/*
 * Presents the offline listing and mirrors its grouped entries into a dictionary the view can bind
 * to. Parameters arrive through Prepare and are applied in Initialize through OldInit. When the
 * listing shows all entries at root level, InternalInit and listing_Refreshed rebuild
 * OfflineGroupedListing from the listing's GroupedEntries and raise GroupedListingUpdated. Folders
 * are opened through the offline manager's entry, and Back steps up through folders before leaving
 * the page. Most edit and share capabilities are forced off, leaving removal from offline,
 * metadata and document sharing, and EnsureAuthenticated asks for device or passcode
 * authentication when the user is logged out and a passcode is set.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.Operation;
using System;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using System.Threading.Tasks;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using MvvmCross.Plugin.Messenger;
using System.Linq;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System.Linq.Expressions;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Model;

namespace Obnevio.Mobile.Core.ViewModel.Listing
{

    public class OfflineListingViewModel
        : EntryListingViewModel<OfflineListing>,
          IMvxViewModel<OfflineListingViewModelParameter>
          
    {
        /// <summary>
        /// Stored by Prepare and read in Initialize, so Prepare must run first; OldInit
        /// dereferences it, so a null value fails there.
        /// </summary>
        private OfflineListingViewModelParameter _parameter = null;

        #region Events
        public event EventHandler GroupedListingUpdated;
        #endregion

        #region Properties
        public bool ShownInTabs { get; set; } = false;
        public override bool ShouldShowStar { get { return false; } }
        public bool IsFromSearchResult { get; set; } = false;
        public int SearchResultRootEntryId { get; set; }

        #endregion

        public OfflineListingViewModel(IMvxNavigationService navigationService = null)
            : base(navigationService)
        {

        }

        public void Prepare(OfflineListingViewModelParameter parameter)
        {
            _parameter = parameter;
        }

        /// <summary>
        /// The base initialization is awaited before the parameter is applied, so OldInit runs on
        /// an initialized base.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();
            OldInit(_parameter);
        }

        /// <summary>
        /// The base part runs first; the two search fields are copied afterwards and drive Title
        /// and EnsureAuthenticated.
        /// </summary>
        public void OldInit(OfflineListingViewModelParameter parameter)
        {
            base.OldInit(parameter);
            this.IsFromSearchResult = parameter.IsFromSearchResult;
            this.SearchResultRootEntryId = parameter.SearchResultRootEntryId;
        }

        protected override void InternalInit(EntryListingViewModelParameter parameter)
        {
            base.InternalInit(parameter);
            // The grouped view is built here only if the listing already holds data; otherwise
            // listing_Refreshed builds it when that handler runs.
            if (ShowAllEntries && InternalListing.Initialized)
            {
                SyncGroupedListing();
            }
        }



		#region Overrides

		public override bool CanExportBriefCase
        {
            get { return false; }
        }

        public override void RaiseToolbarPropertyChanged()
        {
        }

        public override string ID
        {
            get
            {
                return "Offline";
            }
        }

        public override EntryListingType Type
        {
            get
            {
                return EntryListingType.Offline;
            }
        }

        /// <summary>
        /// Indicates if the current listing is removed
        /// </summary>
        public bool Removed { get; set; } = false;

        /// <summary>
        /// Opened from a search result inside a folder, the title is that folder's name; at root,
        /// or when not from search, it is the generic offline title.
        /// </summary>
        public string Title
        {
            get
            {
                if (IsFromSearchResult && InternalListing.ParentEntry != null)
                {
                    return InternalListing.ParentEntry.Entity.Name;
                }
                return Strings.UI_OFFLINE;
            }
        }

        public string FolderName
        {
            get
            {
                return this.Listing.ParentEntry?.Entity.Name;
            }
        }

        /// <summary>
        /// Inside a folder, the Removed flag set by OpenEntry chooses between the empty-folder and
        /// folder-removed texts; at root the offline-empty text is used.
        /// </summary>
        public override string EmptyString
        {
            get
            {
                if (!IsRoot)
                {
                    if (!Removed)
                    {
                        return Strings.UI_EMPTY_FOLDER;
                    }
                    return Strings.UI_FOLDER_REMOVED;
                }
                return Strings.UI_EMPTY_OFFLINE;
            }
        }

        public string EmptyInstruction1
        {
            
            get
            {
                // Every platform other than iOS gets the Android wording.
                if (BaseApp.Platform != PlatformType.iOS)
                {
                    return Strings.UI_OFFLINE_EMPTY_INST1_ANDROID;
                }
                return Strings.UI_OFFLINE_EMPTY_INST1_IOS;
            }

        }

        public string EmptyInstruction2
        {
            get
            {
                return Strings.UI_OFFLINE_EMPTY_INST2;
            }
        }

        public override bool OpenEntryInOfflineMode
        {
            get { return true;  }
        }

        public string EmptyInstruction3 {
            get {
                return Strings.UI_OFFLINE_EMPTY_INST3;
            }
        }

        /// <summary>
        /// True only at top level: once a folder is opened, ParentEntry is set and the grouped view
        /// stops syncing.
        /// </summary>
        public bool ShowAllEntries
        {
            get
            {
                return InternalListing.ShowAllEntries && InternalListing.ParentEntry == null;
            }
        }

        /// <summary>
        /// Keyed by header objects, not titles, so SyncGroupedListing matches groups to the
        /// listing's GroupedEntries through each header's Title.
        /// </summary>
        public Dictionary<BaseGroupedListingHeader, List<Model.BusinessLayer.Entry>> OfflineGroupedListing { get; set; }

        public OfflineListing Listing
        {
            get
            {
                return this.InternalListing;
            }
        }

        protected override void listing_Refreshed(object sender, EventArgs e)
        {

            // The grouped data is rebuilt before the base handler runs.
            if (ShowAllEntries)
            {
                SyncGroupedListing();


            }
            base.listing_Refreshed(sender, e);
        }

        /// <summary>
        /// Existing header objects are reused rather than recreated, so a header whose title still
        /// exists keeps its identity and only its entry list is replaced. For example, headers A
        /// and B with listing groups B then C: A is removed, B gets the new list, C gets a new
        /// header, and the pairs are re-added in the order B, C.
        /// </summary>
        private void SyncGroupedListing()
        {
            // Created lazily on the first sync.
            if (OfflineGroupedListing == null)
            {
                OfflineGroupedListing = new Dictionary<BaseGroupedListingHeader, List<Model.BusinessLayer.Entry>>();
            }

            if (InternalListing.GroupedEntries == null || InternalListing.GroupedEntries.Count == 0)
            {
                OfflineGroupedListing.Clear();
            }
            else
            {
                // Iterates over a copy of the keys because the loop removes from and writes to the
                // dictionary.
                foreach (var h in OfflineGroupedListing.Keys.ToList())
                {
                    if (!InternalListing.GroupedEntries.ContainsKey(h.Title))
                    {
                        OfflineGroupedListing.Remove(h);
                    }
                    else
                    {
                        OfflineGroupedListing[h] = InternalListing.GroupedEntries[h.Title];
                    }

                }

                // Adds a header for each title that has no header yet.
                foreach (var x in InternalListing.GroupedEntries.Keys.Where(s => OfflineGroupedListing.Keys.All(k => k.Title != s)))
                {
                    OfflineGroupedListing.Add(new BaseGroupedListingHeader() { Title = x }, InternalListing.GroupedEntries[x]);
                }
                var orderedTitles = InternalListing.GroupedEntries.Keys.ToList();
                // Every remaining header title comes from GroupedEntries, so IndexOf always finds
                // it and the sort follows the listing's group order.
                var orderedGroups = OfflineGroupedListing.OrderBy(p => orderedTitles.IndexOf(p.Key.Title)).ToList();
                OfflineGroupedListing.Clear();
                foreach (var pair in orderedGroups)
                {
                    OfflineGroupedListing.Add(pair.Key, pair.Value);
                }
            }

            // Both notifications fire, including when the dictionary was just cleared.
            RaisePropertyChanged(() => OfflineGroupedListing);
            GroupedListingUpdated?.Invoke(this, EventArgs.Empty);

        }

        public override void RefreshPositionRange(int pos1, int pos2)
        {
            // do not refresh as this page should not shared in tablet mode
        }

        public override void Back()
        {

            // Inside a folder, Back only moves the listing up one level and stays on this page.
            if (!IsRoot)
            {
                InternalListing.Back();
                RaisePropertyChanged(() => ShowAllEntries);
                return;
            }
            // At root in the all-entries view, the highlighted entry is announced as closed before
            // leaving.
            if (ShowAllEntries && HighlightedEntry != null)
            {
                Messenger.Publish<CloseEntryMessage>(new CloseEntryMessage(this)
                {
                    EntriesToClose = new List<Model.BusinessLayer.Entry>() { HighlightedEntry }
                });
            }
            base.Back();

        }

        public override void OpenEntry(Model.BusinessLayer.Entry entry)
        {
            // A null entry is ignored.
            if (entry == null)
            {
                return;
            }
            if (entry.Entity.IsFolder)
            {
                // Folders are opened through their offline record, whose Removed flag then chooses
                // the empty text in EmptyString.
                OfflineEntry offlineEntry = Mvx.IoCProvider.Resolve<IOfflineManager>().GetOfflineEntry(entry);
                this.Removed = offlineEntry.Removed;
                InternalListing.OpenEntry(offlineEntry);
                RaisePropertyChanged(() => ShowAllEntries);
            }
            else
            {
                // Files reset the flag, so a previous removed-folder state does not carry over.
                this.Removed = false;
                base.OpenEntry(entry);
            }
        }

        public override bool IsRoot
        {
            get
            {
				return InternalListing.IsRoot;
            }
        }

        public override bool CanRemoveFromOffline
        {
            // Depends only on the entry count, not on the selection.
            get { return Count > 0; }
        }

        protected override void RemoveFromOffline()
        {
          
            // Removal happens only after confirmation; cancelling calls ClearAll instead.
            ShowMessageDialog(Strings.UI_CONFIRM, Strings.MSG_REMOVE_FROM_OFFLINE_CONFIRMATION, (result) =>
               {
                   if (!result.IsCanceled)
                   {
                       OfflineRemoveOperation<OfflineListing>.RemoveDocument(this);
                   }
                   else
                   {
                       this.ClearAll();
                   }
               });

        }

        public override List<ContextMenuAction> AllActions
        {
            get
            {
                // The order is metadata when allowed, then remove from offline in every case, then
                // share when allowed.
                List<ContextMenuAction> actions = new List<ContextMenuAction>();
				if (this.CanMetadata)
				{
					actions.Add(ContextMenuAction.Metadata);
				}
				actions.Add(ContextMenuAction.RemoveFromOffline);
				if (this.CanShare)
				{
                    actions.Add(ContextMenuAction.Share);
				}
                return actions;
            }
        }

        public override List<ContextMenuAction> AvailableMoreActions
        {
            get
            {
				return new List<ContextMenuAction>() { ContextMenuAction.RemoveFromOffline };
            }
        }

        public override bool CanImportBriefCase
        {
            get
            {
                return false;
            }
        }

        public override bool CanBP
        {
            get { return false; }
        }

        public override bool CanOffline
        {
            get { return false; }
        }

        public override bool CanDelete
        {
            get { return false; }
        }

        public override bool CanMove
        {
            get { return false; }
        }

        public override bool CanCopy
        {
            get { return false; }
        }

        public override bool CanShare
        {
			get 
			{
                // All over an empty selection is true, so with the menu shown and nothing selected
                // this returns true; CanShareEdoc also requires Count above zero.
                return ShouldShowMenu && SelectedEntries.All(this.CanShareEdocFor);
			}
        }

        public override bool CanShareEdoc
        {
			get 
			{
				return ShouldShowMenu && Count > 0 && SelectedEntries.All(this.CanShareEdocFor);
			}
        }

        public override bool CanShareEdocFor(Model.BusinessLayer.Entry entry)
        {
            // Only files can be shared as documents, never folders.
            return !entry.Entity.IsFolder;
        }

        public override bool CanShareImage
        {
            get { return false; }
        }

        public override bool CanShareImageFor(Model.BusinessLayer.Entry entry)
        {
            return false;
        }

        public override bool CanShareText
        {
            get { return false; }
        }

        public override bool CanShareTextFor(Model.BusinessLayer.Entry entry)
        {
            return false;
        }

        public override bool CanRename
        {
            get { return false; }
        }

        protected override void Share()
        {
            // Sharing always goes through the document-share command.
            this.ShareEdocCommand.Execute(null);
        }

        public void EnsureAuthenticated()
        {

            // The prompt applies only while logged out with a passcode configured in the local
            // repository settings.
            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedIn &&
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UsePasscode
            )
            {
                // A result opened from search asks again even when the offline manager is already
                // authenticated.
                if (!Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated || IsFromSearchResult)
                {
                    // Device authentication success marks the offline manager authenticated;
                    // server_auth falls back to the passcode dialog, and an error or cancellation
                    // leaves the page through Back.
                    Action local_auth = () =>
                    {
                        Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated = true;
                    };

                    Action server_auth = RunPasscodeAuthentication;

                    Action<Model.Error> onError = (Model.Error error) =>
                    {
                        ShowError(error, (ignore) => Back());
                    };

                    Action cancel = () =>
                    {
                        Back();
                    };
                    Mvx.IoCProvider.Resolve<ISecurityUtil>().DeviceAuthentication(Strings.UI_ACCESS_OFFLINE_DOCUMENTS, local_auth, server_auth, onError, cancel);
                }
            }
        }


        private void RunPasscodeAuthentication()
        {
            // A confirmed passcode marks offline access authenticated; a cancelled dialog leaves
            // the page.
            DialogViewPresenter.ShowDialog(new PasscodeDialogViewModel(PasscodeDialogStyle.Authentication), (result) =>
                {
                    if (!result.IsCanceled)
                    {
                        Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated = true;
                    }
                    else
                    {
                        Back();
                    }
                });
        }

		#endregion

	}


}
