/*
 * Drives a listing of repository entries (documents and folders), for subclasses that supply the
 * listing type and toolbar refresh. Initialization goes Prepare, Initialize, OldInit, SetContext,
 * then InternalInit on the main thread, which fetches the listing and subscribes to its refresh
 * and error events. Clicks either toggle the selection (when the menu is showing) or open the
 * entry under a static semaphore. Rights properties combine user settings, feature flags and
 * per-entry rights to enable actions, and action methods start operations and then call ClearAll
 * or SyncSelected. A stack of parameters records earlier listings, can be popped to return to one,
 * and is saved to and restored from the MvvmCross bundle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.Services;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Operation.EntryManOperation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.BusinessProcess;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Document;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.ViewModel.Metadata;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using MvvmCross.Commands;
using System.Threading;

namespace Obnevio.Mobile.Core.ViewModel
{
    public abstract class EntryListingViewModel<TEntryListing> : Listing.BaseEntryListingViewModel<TEntryListing, Entry, EntryEntity>, MvvmCross.ViewModels.IMvxViewModel<EntryListingViewModelParameter>
        where TEntryListing : EntryListing, new()
    {
        /// <summary>
        /// Set by Prepare and read by Initialize, so Prepare must run first. OldInit dereferences
        /// it, so it must not be null by then.
        /// </summary>
        private EntryListingViewModelParameter _parameter = null;

        /// <summary>
        /// Invoked when an offline save started from the selection finishes. It may stay null; the
        /// call sites use ?.Invoke.
        /// </summary>
        public Action OperationCompletedHandler;
        public abstract void RaiseToolbarPropertyChanged();
        public string ListingID { get; set; }
        public Context Context { get; set; }
        /// <summary>
        /// Passed on to the offline save operation by MakeOfflineAndKeepDeviceAwake. MakeOffline
        /// does not pass it.
        /// </summary>
        public Action<bool> iOSKeepDeviceAwake { get; set; }

        /// <summary>
        /// The highlighted entry is stored in the resolved IEntryManager rather than in this view
        /// model, so each get and set goes through that manager.
        /// </summary>
        public override Entry HighlightedEntry 
        {
            get {
                return MvvmCross.Mvx.Resolve<IEntryManager>().HighlightedEntry;
            }
            set {
                MvvmCross.Mvx.Resolve<IEntryManager>().HighlightedEntry = value;
            }
        }

        /// <summary>
        /// Each item holds enough to rebuild a listing with OldInit: the listing ID, the context
        /// flags and a scroll position. PopBackStack takes the top item and AddToBackStack pushes
        /// the current state.
        /// </summary>
        public readonly Stack<EntryListingViewModelParameter> EntryListingBackStack = new Stack<EntryListingViewModelParameter>();

        public EntryListingViewModel(MvvmCross.Navigation.IMvxNavigationService navigationService = null)
            : base(navigationService)
        {
        }

        /// <summary>
        /// Unhooks both listing events so that a listing which outlives this view model no longer
        /// calls back into it. The back stack is cleared as well.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            DisposeListener();
            if (InternalListing != null)
            {
                InternalListing.Refreshed -= listing_Refreshed;
                InternalListing.DownloadErrored -= OnInternalListingDownloadErrored;
            }
            EntryListingBackStack.Clear();
        }

        /// <summary>
        /// Any child ViewModel that requires child view to overwrite this
        /// </summary>
        public virtual bool OpenEntryInOfflineMode => false;

        public void Prepare(EntryListingViewModelParameter parameter)
        {
            _parameter = parameter;
        }

        /// <summary>
        /// Runs the base OldInit and then this class's OldInit with the value stored by Prepare.
        /// </summary>
        public override async Task Initialize()
        {
            base.OldInit(_parameter);
            OldInit(_parameter);
        }

        /// <summary>
        /// Loads a listing from a parameter. It is used on first initialization, by PopBackStack,
        /// by SyncWith and when state is restored from a bundle.
        /// </summary>
        public void OldInit(EntryListingViewModelParameter parameter)
        {
            // ClearAll runs first, so whatever was selected in the previous listing does not carry
            // over.
            ClearAll();

            // A blank ListingID keeps the previous ID, so InternalInit reloads the same listing
            // with the new context.
            if (!string.IsNullOrWhiteSpace(parameter.ListingID))
            {
                ListingID = parameter.ListingID;
            }

            SetContext(parameter);

            // Handlers come off the old listing before InternalInit attaches them to the new one.
            // Without this, re-initializing the same listing would attach them a second time and
            // each refresh would notify twice.
            if (InternalListing != null)
            {
                InternalListing.Refreshed -= listing_Refreshed;
                InternalListing.DownloadErrored -= OnInternalListingDownloadErrored;
            }

            // InternalInit raises property changes and may scroll the list, so it is run through
            // InvokeOnMainThread.
            InvokeOnMainThread(() =>
            {
                InternalInit(parameter);
            });

            IsShowingContextMenu = false;
        }

        /// <summary>
        /// Fetches the listing through IEntryListingManager, using the document and folder flags
        /// from Context and a fixed name-ascending sort, and hooks its events. When ListingID is
        /// blank nothing is fetched, and the handlers removed in OldInit stay removed.
        /// </summary>
        protected virtual void InternalInit(EntryListingViewModelParameter parameter)
        {
            if (!string.IsNullOrWhiteSpace(ListingID))
            {
                InternalListing = MvvmCross.Mvx.Resolve<IEntryListingManager>().GetListing<TEntryListing>(ListingID, Context.ShowDocument, Context.ShowFolder, null, SortType.Name_Asc_Repo);
                InternalListing.Refreshed += listing_Refreshed;
                InternalListing.DownloadErrored += OnInternalListingDownloadErrored;
            }

            // Initialized and the toolbar are re-evaluated whether or not a listing was fetched,
            // so the view reflects the new state.
            RaisePropertyChanged(() => Initialized);
            RaiseToolbarPropertyChanged();

            // The scroll is requested only when the listing is already initialized and the saved
            // position is positive. For example, a position of 0 from a fresh parameter causes no
            // scroll.
            if (Initialized && parameter.ScrollPosition > 0)
            {
                OnScrollListToPosition(new ScollListToPositionEventArgs() { Position = (parameter).ScrollPosition });
            }
        }

        public virtual void KeyboardCommand(string entryName, int rowHint)
        {            
        }

        /// <summary>
        /// Raises the same state properties as listing_Refreshed, so loading and empty indicators
        /// update after a failed download. Unlike the refresh handler, it does not call
        /// OnListingUpdated.
        /// </summary>
        protected virtual void OnInternalListingDownloadErrored(object sender, int index, Error error)
        {
            RaisePropertyChanged(() => Initialized);
            RaisePropertyChanged(() => IsLoading);
            RaisePropertyChanged(() => IsEmpty);
            RaisePropertyChanged(() => InitializedAndEmpty);
            RaisePropertyChanged(() => CanShowSelect);
            RaiseToolbarPropertyChanged();
        }

        /// <summary>
        /// Builds a new Context from the parameter's five flags. Highlight IDs and the repository
        /// ID are not set here; OpenEntry fills those per entry.
        /// </summary>
        protected virtual void SetContext(EntryListingViewModelParameter parameter)
        {
            Context = new Context()
            {
                IsFirst = parameter.IsFirst,
                ShowDocument = parameter.ShowDocument,
                ShowFolder = parameter.ShowFolder,
                IsFromLibrary = parameter.IsFromLibrary,
                ScrollPosition = parameter.ScrollPosition
            };
        }

        /// <summary>
        /// When the top-right document view model is editing a name or has a duplicate name, the
        /// click is used up. IsEditingName is set to true and then to false, and the entry is
        /// neither selected nor opened. Otherwise, selection mode toggles the entry and normal mode
        /// opens it.
        /// </summary>
        public override void EntryClick(Entry entry)
        {
            DocumentViewModel topRightViewModel = MvvmCross.Mvx.Resolve<IViewModelUtil>().GetTopRightViewModel() as DocumentViewModel;
            if (topRightViewModel != null)
            {
                if (topRightViewModel.IsEditingName || topRightViewModel.IsNameDup)
                {
                    topRightViewModel.IsEditingName = true;
                    topRightViewModel.IsEditingName = false;
                    return;
                }
            }

            // In selection mode a tap adds or removes the entry instead of opening it.
            if (ShouldShowMenu)
            {
                ToggleEntrySelection(entry); // Will automatically update the menu
            }
            else
            {
                OpenEntry(entry);
            }
        }

        /// <summary>
        /// Uses the same name-editing guard as EntryClick. After base.EntryLongClick has run,
        /// selection mode toggles the entry. Otherwise IsLongClick is set, and the full action list
        /// opens for that entry.
        /// </summary>
        public override void EntryLongClick(Entry entry)
        {
            DocumentViewModel topRightViewModel = MvvmCross.Mvx.Resolve<IViewModelUtil>().GetTopRightViewModel() as DocumentViewModel;
            if (topRightViewModel != null)
            {
                if (topRightViewModel.IsEditingName || topRightViewModel.IsNameDup)
                {
                    topRightViewModel.IsEditingName = true;
                    topRightViewModel.IsEditingName = false;
                    return;
                }
            }

            base.EntryLongClick(entry);
            if (ShouldShowMenu)
            {
                ToggleEntrySelection(entry); // Will automatically update the menu
            }
            else
            {
                // IsLongClick makes several single-shot actions (Email, Print, Tags and the
                // navigation actions) call ClearAll after running. That way the entry added by
                // ShowAllActions does not stay selected.
                IsLongClick = true;
                ShowAllActions(entry);
            }
        }

        /// <summary>
        /// Removes the entry if it is already selected and adds it otherwise. Only adding resets
        /// IsLongClick. The menu is always notified, and the listing update is skipped when
        /// doNotRefreshListing is true.
        /// </summary>
        public override void ToggleEntrySelection(Entry entry, bool doNotRefreshListing = false)
        {
            if (Contains(entry))
            {
                RemoveEntry(entry);
            }
            else
            {
                AddEntry(entry);
                IsLongClick = false;
            }
            NotifyMenuChange();
            if (!doNotRefreshListing)
            {
                OnListingUpdated(new EventArgs());
            }
        }

        /// <summary>
        /// Opens an entry through OpenEntryOperation. The static semaphore lets only one open run
        /// at a time, and it is held until the document operation finishes, so a second tap waits.
        /// A null entry, or one that is already highlighted, returns at once; the finally block
        /// still releases the semaphore.
        /// </summary>
        public virtual async void OpenEntry(Entry entry)
        {
            if (entry == null)
            {
                return;
            }

#pragma warning disable CS4014 // Fire and forget

            await SemaphoreSlim.WaitAsync();
            try
            {
                if (HighlightedEntry == entry)
                {
                    return;
                }
                // GetContextForEntry may be overridden. The highlight IDs and the entry's
                // repository are then added so the opened view knows what to highlight and where
                // the entry lives.
                var newContext = GetContextForEntry(entry);
                newContext.HighlightChildId = HighlightedChildId;
                newContext.HighlightGroupId = HighlightedGroupId;
                newContext.RepositoryId = entry.Entity.RepositoryID;
                // The navigation callback copies this listing's StackType onto the parameter
                // before navigating, so the opened content joins the same navigation stack. A null
                // parameter is passed through as it is.
                var op = OpenEntryOperation.OpenEntry(entry, newContext, ignorePreviousOperation: false, new Action<Type, ContentViewModelParameter>((type, param) =>
                {
                    if (param != null)
                    {
                        param.StackType = StackType;
                    }
                    NavigatePublicWithTypeCast<ContentViewModelParameter>(type, param);
                }), offline: OpenEntryInOfflineMode);
                // Folders are not awaited and never become highlighted. A document becomes
                // highlighted only when WaitUntilFinished returns true, so a failed open leaves
                // the previous highlight.
                if (op != null && !entry.Entity.IsFolder)
                {
                    if (await op.WaitUntilFinished())
                    {
                        HighlightedEntry = entry;
                    }
                }
            }
            finally
            {
                SemaphoreSlim.Release();
            }
#pragma warning restore CS4014 // Fire and forget
        }

        /// <summary>
        /// A null entry counts as not selected, and Contains is never called with it.
        /// </summary>
        public override bool IsEntrySelected(Entry entry)
        {
            return entry != null && Contains(entry);
        }

        /// <summary>
        /// Does nothing when the stack is empty. Otherwise it pops the top parameter and runs a
        /// full OldInit with it, which also scrolls to the saved position if one was stored.
        /// </summary>
        public virtual void PopBackStack()
        {
            if (EntryListingBackStack.Count > 0)
            {
                EntryListingViewModelParameter newRequest = EntryListingBackStack.Pop();
                OldInit(newRequest);
            }
        }

        /// <summary>
        /// Context must already be set by SetContext, since its flags are read here. The scroll
        /// position comes from the caller because the view model does not track it.
        /// </summary>
        public virtual void AddToBackStack(int scrollPosition)
        {
            EntryListingBackStack.Push(new EntryListingViewModelParameter()
            {
                ListingID = ListingID,
                IsFirst = Context.IsFirst,
                ShowDocument = Context.ShowDocument,
                ShowFolder = Context.ShowFolder,
                IsFromLibrary = Context.IsFromLibrary,
                ScrollPosition = scrollPosition
            });
        }

        /// <summary>
        /// Makes this view model show the same listing, flags and scroll position as the other one.
        /// Its back stack is not copied, and this one's own stack is left as it is.
        /// </summary>
        public void SyncWith(EntryListingViewModel<TEntryListing> viewModel)
        {
            OldInit(new EntryListingViewModelParameter()
            {
                ListingID = viewModel.ListingID,
                IsFirst = viewModel.Context.IsFirst,
                ShowDocument = viewModel.Context.ShowDocument,
                ShowFolder = viewModel.Context.ShowFolder,
                IsFromLibrary = viewModel.Context.IsFromLibrary,
                ScrollPosition = viewModel.Context.ScrollPosition
            });
        }

        /// <summary>
        /// Saves the back stack and the current state as one JSON list under the key "Stack". The
        /// current state is appended last and carries no scroll position.
        /// </summary>
        protected override void SaveStateToBundle(MvvmCross.ViewModels.IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);
            // Copying a Stack<T> into a List gives the items top first, which ReloadFromBundle
            // relies on.
            List<EntryListingViewModelParameter> stack = new List<EntryListingViewModelParameter>(EntryListingBackStack);
            stack.Add(new EntryListingViewModelParameter()
            {
                ListingID = ListingID,
                IsFirst = Context.IsFirst,
                ShowDocument = Context.ShowDocument,
                ShowFolder = Context.ShowFolder,
                IsFromLibrary = Context.IsFromLibrary
            });
            bundle.Data["Stack"] = MvvmCross.Mvx.Resolve<MvvmCross.Base.IMvxJsonConverter>()
                .SerializeObject(stack);
        }

        protected override void ReloadFromBundle(MvvmCross.ViewModels.IMvxBundle state)
        {
            base.ReloadFromBundle(state);
            // Without a saved stack the base state alone is restored, and the back stack and
            // listing are left unchanged.
            if (!state.Data.ContainsKey("Stack"))
            {
                return;
            }
            // The stack is cleared before the saved items are pushed, so restored items are not
            // mixed with ones already held. An empty saved list pushes nothing (Take(-1) and
            // Skip(-1) yield empty and all of nothing), and PopBackStack then does nothing.
            EntryListingBackStack.Clear();
            var deserialized = MvvmCross.Mvx.Resolve<MvvmCross.Base.IMvxJsonConverter>()
                .DeserializeObject<List<EntryListingViewModelParameter>>(state.Data["Stack"]);
            // The saved back-stack items are top-first, so they are pushed in reverse, and the last
            // item (the state that was current when saved) is pushed last so it ends on top.
            // PopBackStack below pops it and re-initialises with it. For example, a saved list
            // [A, B, Cur] pushes B, A, Cur, then pops Cur and leaves A on top.
            foreach (var entry in deserialized.Take(deserialized.Count - 1).Reverse().Concat(deserialized.Skip(deserialized.Count - 1)))
            {
                EntryListingBackStack.Push(entry);
            }

            // Pops the entry that was current when saved and re-initializes with it, which fetches
            // the listing again.
            PopBackStack();
        }

        protected virtual void listing_Refreshed(object sender, EventArgs e)
        {
            // The listing refreshed, we need to notify the UI about the changes so that it can update
            RaisePropertyChanged(() => Initialized);
            RaisePropertyChanged(() => IsLoading);
            RaisePropertyChanged(() => IsEmpty);
            RaisePropertyChanged(() => InitializedAndEmpty);
            RaisePropertyChanged(() => CanShowSelect);
            RaiseToolbarPropertyChanged();
            // Listeners receive the listing's own event arguments after the state properties have
            // been raised.
            OnListingUpdated(e);
        }

        /// <summary>
        /// Ignored until a listing exists and is initialized. Before that there is nothing to
        /// refresh, and the call would reach a null listing.
        /// </summary>
        public override void RefreshPositionRange(int pos1, int pos2)
        {
            if (InternalListing == null || !InternalListing.Initialized)
            {
                return;
            }
            InternalListing.RefreshPositionRange(pos1, pos2);
        }

        /// <summary>
        /// Child should override this to provide a different context than what it was
        /// </summary>
        /// <returns>The context for entry.</returns>
        /// <param name="entry">Entry.</param>
        public virtual Context GetContextForEntry(Entry entry)
        {
            // Only the document and folder flags are carried over. IsFirst, IsFromLibrary and the
            // scroll position start fresh for the opened entry.
            return new Context()
            {
                ShowDocument = Context.ShowDocument,
                ShowFolder = Context.ShowFolder
            };
        }

        /// <summary>
        /// Returns true only when the selector holds for every selected entry. For example, results
        /// [true, false, true] fold to false. Aggregate without a seed throws on an empty sequence,
        /// so the Count check returns false for an empty selection instead. All selected entries
        /// are evaluated, since Aggregate does not stop early.
        /// </summary>
        public bool SelectedEntriesRightsCheck(Func<Entry, bool> selector)
        {
            if (Count == 0)
            {
                return false;
            }
            return SelectedEntries.Select(selector).Aggregate((aggr, next) => aggr && next);
        }


        public override Entry PickerRootEntry => MvvmCross.Mvx.Resolve<IContextManager>().RootEntry;

        #region Rights

        /// <summary>
        /// Apart from the menu being shown, adding to the library depends only on the read-only
        /// setting and on no per-entry right.
        /// </summary>
        public override bool CanAddToLibrary => ShouldShowMenu &&
                                          !MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsReadOnly;
        public override bool CanRemoveFromLibrary => false;

        /// <summary>
        /// Moving needs the Move feature, and the rights to both delete and read on every selected
        /// entry, since a move removes the source.
        /// </summary>
        public override bool CanMove => ShouldShowMenu
                                    && !MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsReadOnly
                                    && MvvmCross.Mvx.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Move)
                                    && SelectedEntriesRightsCheck(e => e.CanDeleteEntry && e.CanReadEntry);

        /// <summary>
        /// Copying needs only read rights on each selected entry and no feature flag.
        /// </summary>
        public override bool CanCopy => ShouldShowMenu
                                    && !MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsReadOnly
                                    && SelectedEntriesRightsCheck(e => e.CanReadEntry);

        public override bool CanMoveOrCopy => CanMove || CanCopy;
        /// <summary>
        /// Besides the delete right, every selected entry must be either not checked out or owned
        /// by the current user. A document checked out by someone else blocks deleting the whole
        /// selection.
        /// </summary>
        public override bool CanDelete => ShouldShowMenu
                                        && !MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsReadOnly
                                        && MvvmCross.Mvx.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Delete)
                                        && SelectedEntriesRightsCheck(e => e.CanDeleteEntry)
                                        && SelectedEntries.All(entry => !entry.Entity.IsCheckedOut || entry.Entity.IsOwner);
        public override bool CanEmail => ShouldShowMenu
                                    && !MvvmCross.Mvx.Resolve<IUserSettingsManager>().DisableEmailLink;
        /// <summary>
        /// All is true for an empty selection, so in that case the result rests on ShouldShowMenu
        /// and the setting. A folder in the selection turns it off.
        /// </summary>
        public override bool CanSecureShare => ShouldShowMenu
                                        && MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsFileShareEnabled
                                        && SelectedEntries.All(e => e.Entity.IsDocument);
        /// <summary>
        /// A single entry qualifies when it has an edoc or a file extension. Several entries also
        /// need the platform task to support sharing more than one document, and each must qualify.
        /// For example, two documents where one has only page images and no extension give false.
        /// </summary>
        public override bool CanShareEdoc => ShouldShowMenu
                                             && MvvmCross.Mvx.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Export)
                                             && !MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsReadOnly
                                             && !MvvmCross.Mvx.Resolve<IUserSettingsManager>().DisableExports
                                             && ((IsSingleEntrySelected && (First.Entity.HasEdoc || !string.IsNullOrWhiteSpace(First.Entity.Extension)))
                                                 || (Count > 1
                                                    && MvvmCross.Mvx.Resolve<IOpenEdocTask>().CanShareMultipleDocuments
                                                    && SelectedEntries.All(entry => entry.Entity.HasEdoc || !string.IsNullOrWhiteSpace(entry.Entity.Extension))));
        /// <summary>
        /// Requires exactly one selected entry with an image, the page-export addon and the Export
        /// feature, and no read-only mode or export block.
        /// </summary>
        public override bool CanShareImage => ShouldShowMenu
                                              && IsSingleEntrySelected
                                              && First.Entity.HasImage
                                              && MvvmCross.Mvx.Resolve<IUserSettingsManager>().AddonCanExportObnevioPages
                                              && MvvmCross.Mvx.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Export)
                                              && !MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsReadOnly
                                              && !MvvmCross.Mvx.Resolve<IUserSettingsManager>().DisableExports;
        public override bool CanShareImagePdf => CanShareImage && MvvmCross.Mvx.Resolve<IUserSettingsManager>().AddonCanExportLfImagesAsPdf;
        public override bool CanShareImageTiff => CanShareImage;
        public override bool CanShareText => false;

        /// <summary>
        /// TIFF image sharing and text sharing are not part of this, so Share offers only email,
        /// secure share, image as PDF and edoc.
        /// </summary>
        public override bool CanShare => CanEmail ||
                                         CanShareEdoc ||
                                         CanShareImagePdf ||
                                         CanSecureShare;
        /// <summary>
        /// Printing is also turned off while a print job for the same entry is still running in
        /// IPrintManager.
        /// </summary>
        public override bool CanPrint => ShouldShowMenu
                                      && MvvmCross.Mvx.Resolve<IDeviceUtil>().CanPrint
                                      && !MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsReadOnly
                                      && IsSingleEntrySelected
                                      && First.Entity.HasImage
                                      && MvvmCross.Mvx.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Print)
                                      && !MvvmCross.Mvx.Resolve<IPrintManager>().IsPrintingDocument(First.Entity.EntryID);
        /// <summary>
        /// Requires a server of version 10.2.1 or later, one selected document checked out by its
        /// owner, modify rights and the Export feature. A versioned document also needs metadata
        /// write rights and the right to create documents in the current folder. For example, an
        /// unversioned, checked-out document with an extension passes without the folder check.
        /// </summary>
        public override bool CanCheckIn
        {
            get
            {
                if (!MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsWSVersion1021AndUp)
                {
                    return false;
                }
                return !MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsReadOnly &&
                ShouldShowMenu && IsSingleEntrySelected
                && First.Entity.IsDocument
                && First.CanModifyContents
                && First.Entity.IsOwner
                && MvvmCross.Mvx.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Export)
                && First.Entity.IsCheckedOut
                && (!string.IsNullOrEmpty(First.Entity.Extension) || First.Entity.IsVersioned)
                && (!First.Entity.IsVersioned || (First.Entity.IsVersioned
                                                  && First.CanWriteMetadata
                                                  && MvvmCross.Mvx.Resolve<IContextManager>().CurrentFolder.CanCreateDocument));
            }
        }
        /// <summary>
        /// Requires exactly one unchecked-out document the user may modify, and either a file
        /// extension or versioning, with the Export feature and no read-only mode.
        /// </summary>
        public override bool CanCheckOut
        {
            get
            {
                if (!MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsWSVersion1021AndUp)
                {
                    return false;
                }
                return MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsWSVersion1021AndUp
                    && ShouldShowMenu
                    && !MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsReadOnly
                    && IsSingleEntrySelected
                    && First.Entity.IsDocument
                    && First.CanModifyContents
                    && MvvmCross.Mvx.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Export)
                    && !First.Entity.IsCheckedOut
                    && (!string.IsNullOrEmpty(First.Entity.Extension) || First.Entity.IsVersioned);
            }
        }
        /// <summary>
        /// Viewing check-out details needs only a single checked-out document with an extension or
        /// versioning. It does not check read-only mode or the Export feature.
        /// </summary>
        public override bool CanCheckOutDetail => MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsWSVersion1021AndUp
                                                     && ShouldShowMenu
                                                     && IsSingleEntrySelected
                                                     && First.Entity.IsDocument
                                                     && First.Entity.IsCheckedOut
                                                     && (!string.IsNullOrEmpty(First.Entity.Extension) || First.Entity.IsVersioned);
        /// <summary>
        /// Requires version tracking to be on and metadata write rights. An unversioned document or
        /// an unversioned folder qualifies; anything already versioned does not.
        /// </summary>
        public override bool CanStartNewVersion
        {
            get
            {
                if (!MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsWSVersion1021AndUp)
                {
                    return false;
                }
                return ShouldShowMenu
                    && !MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsReadOnly
                    && IsSingleEntrySelected
                    && MvvmCross.Mvx.Resolve<IUserSettingsManager>().VersionTracking
                    && (First.CanWriteMetadata && ((First.Entity.IsDocument && !First.Entity.IsVersioned) || (!First.Entity.IsDocument && !First.Entity.FolderIsVersioned)));
            }
        }

        /// <summary>
        /// The single and multiple branches apply the same per-entry rule. The entry must be a
        /// checked-out document with an extension or versioning, and if it is versioned, the user
        /// must own it or hold EntryAccess. An unversioned checked-out document with an extension
        /// passes whoever owns it.
        /// </summary>
        public override bool CanUndoCheckOut
        {
            get
            {
                if (IsSingleEntrySelected)
                {
                    if (!MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsWSVersion1021AndUp)
                    {
                        return false;
                    }
                    return ShouldShowMenu
                        && !MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsReadOnly
                        && First.Entity.IsDocument
                        && (!First.Entity.IsVersioned || (First.Entity.IsVersioned && (First.Entity.IsOwner || MvvmCross.Mvx.Resolve<IUserSettingsManager>().HasPrivilege(Privileges.EntryAccess))))
                        && MvvmCross.Mvx.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Export)
                        && First.Entity.IsCheckedOut
                        && (!string.IsNullOrEmpty(First.Entity.Extension) || First.Entity.IsVersioned);
                }
                else
                {
                    if (!MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsWSVersion1021AndUp)
                    {
                        return false;
                    }
                    if (ShouldShowMenu && !MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsReadOnly)
                    {
                        // Each selected entry must pass. A folder, or a document that is not
                        // checked out, makes the whole result false.
                        return SelectedEntries.All(entry =>
                        {
                            if (entry.Entity.IsDocument && entry.Entity.IsCheckedOut)
                            {
                                if (!string.IsNullOrEmpty(entry.Entity.Extension) || entry.Entity.IsVersioned)
                                {
                                    return !entry.Entity.IsVersioned
                                        || (entry.Entity.IsVersioned
                                        && (entry.Entity.IsOwner || MvvmCross.Mvx.Resolve<IUserSettingsManager>().HasPrivilege(Privileges.EntryAccess)));
                                }
                            }
                            return false;
                        })
                        && MvvmCross.Mvx.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Export);
                    }
                    return false;
                }
            }
        }
        /// <summary>
        /// Tags need only a single selection, the menu and no read-only mode, with no per-entry
        /// right.
        /// </summary>
        public override bool CanTags => MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsWSVersion1021AndUp
                                         && ShouldShowMenu && !MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsReadOnly && IsSingleEntrySelected;
        /// <summary>
        /// Renaming is blocked while the entry is checked out, even when the user has the right to
        /// rename it.
        /// </summary>
        public override bool CanRename => ShouldShowMenu
                                          && !MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsReadOnly
                                          && IsSingleEntrySelected
                                          && First.CanRenameEntry
                                          && !First.Entity.IsCheckedOut;
        /// <summary>
        /// Business processes are not limited by the selection count here; ShowBusinessProcess
        /// picks a view from the count.
        /// </summary>
        public override bool CanBP => ShouldShowMenu
                                      && !MvvmCross.Mvx.Resolve<IUserSettingsManager>().BlockBp
                                      && MvvmCross.Mvx.Resolve<IUserSettingsManager>().ServerHasBPFeature;
        /// <summary>
        /// CanMetadata and CanDocumentMetadata differ only in LoggedIn, so at most one of them is
        /// true at a time.
        /// </summary>
        public override bool CanMetadata => ShouldShowMenu && IsSingleEntrySelected && First.CanReadEntry && !MvvmCross.Mvx.Resolve<IUserSettingsManager>().LoggedIn;
        public override bool CanDocumentMetadata => ShouldShowMenu && IsSingleEntrySelected && First.CanReadEntry && MvvmCross.Mvx.Resolve<IUserSettingsManager>().LoggedIn;
        public override bool CanViewProperties => ShouldShowMenu && IsSingleEntrySelected && First.CanReadEntry;
        /// <summary>
        /// For each selected entry: a folder needs the folder-offline addon, and a document needs
        /// an extension, or an image or text with the images-as-PDF addon. Every entry also needs
        /// read rights. One folder without the addon blocks the whole selection.
        /// </summary>
        public override bool CanOffline => ShouldShowMenu
                                           && !MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsDemoMode
                                           && !MvvmCross.Mvx.Resolve<IUserSettingsManager>().DisableExports
                                           && !MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsReadOnly
                                           && MvvmCross.Mvx.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Export)
                                           && SelectedEntries.All(e => (e.Entity.IsDocument || MvvmCross.Mvx.Resolve<IUserSettingsManager>().AddonSupportFolderOffline)
                                                 && (!e.Entity.IsDocument
                                                  || (!string.IsNullOrWhiteSpace(e.Entity.Extension)
                                                      || ((e.Entity.HasImage || e.Entity.HasText) && MvvmCross.Mvx.Resolve<IUserSettingsManager>().AddonCanExportLfImagesAsPdf)))
                                                 && e.CanReadEntry);
        /// <summary>
        /// With a mixed selection, Star is offered and Unstar is not, because Unstar needs every
        /// entry to be starred.
        /// </summary>
        public override bool CanStar => ShouldShowMenu && ShouldShowStar && SelectedEntries.Any(entry => !entry.IsStarred);
        public override bool CanUnstar => ShouldShowMenu && ShouldShowStar && SelectedEntries.All(entry => entry.IsStarred);
        /// <summary>
        /// Copying the path is offered only on the Windows platform and only for an entry that is
        /// not offline.
        /// </summary>
        public override bool CanCopyPath => ShouldShowMenu
                                            && IsSingleEntrySelected
                                            && !First.Entity.IsOffline
                                            && MvvmCross.Mvx.Resolve<IUserSettingsManager>().AddonHasEntryPathFeature
                                            && BaseApp.Platform == PlatformType.Windows;
        /// <summary>
        /// Requires certificate picking on the platform, the addon and server support, and exactly
        /// one online document the user can read. With a single selection, All checks that one
        /// entry.
        /// </summary>
        public override bool CanSign => BaseApp.SupportPickCertificate
                                        && MvvmCross.Mvx.Resolve<IUserSettingsManager>().AddonSupportDigitalSignature
                                        && MvvmCross.Mvx.Resolve<IUserSettingsManager>().ServerHasDigitalSignature
                                        && ShouldShowMenu
                                        && IsSingleEntrySelected
                                        && !First.Entity.IsOffline
                                        && !MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsReadOnly
                                        && SelectedEntries.All(entry => entry.Entity.IsDocument && entry.CanReadEntry);

        #endregion

        #region Methods
        /// <summary>
        /// Adds the entry to the selection so that the commands, which work on the selection, act
        /// on it. It then lists every action in AllActions by looking up its text and command.
        /// Picking an item runs its command, and cancelling calls ClearAll, which undoes the
        /// long-click selection.
        /// </summary>
        private void ShowAllActions(Entry entry)
        {
            AddEntry(entry);
            List<ContextMenuAction> list = AllActions;
            DialogViewPresenter.ShowDialog<ListPickerDialogResult<MenuListPickerDialogItem>>(new MenuListPickerDialogViewModel()
            {
                Title = entry.Entity.Name,
                Items = list.Select(x => new MenuListPickerDialogItem() { ItemText = ContextMenuItemNames[x], ItemCommand = ContextMenuItemCommands[x] }).ToList()
            }, result =>
            {
                if (result != null && !result.IsCanceled)
                {
                    result.SelectedItem.ItemCommand.Execute(null);
                }
                else
                {
                    ClearAll();
                }
            });

        }

        protected override void Move()
        {
            MoveEntriesOperation<TEntryListing>.MoveEntries(this);
        }

        protected override void Copy()
        {
            // The operation reports an index, and the list scrolls to one before it. For example,
            // 5 scrolls to position 4.
            CopyEntriesOperation<TEntryListing>.CopyEntries(this, i => OnScrollListToPosition(new ScollListToPositionEventArgs() { Position = i - 1 }));
        }

        protected override void MoveOrCopy()
        {
            // CanMove and CanCopy are passed as they are now, so the operation knows which of the
            // two it may offer.
            MoveOrCopyEntriesOperation<TEntryListing>.MoveOrCopyEntries(this, CanMove, CanCopy, i => OnScrollListToPosition(new ScollListToPositionEventArgs() { Position = i - 1 }));
        }

        protected override void Delete()
        {
            DeleteEntriesOperation<TEntryListing>.DeleteEntries(this);
        }

        /// <summary>
        /// Storage write permission is checked first. If it is denied, only an error is shown and
        /// no export starts.
        /// </summary>
        protected override async void Export()
        {
            if (!await MvvmCross.Mvx.Resolve<IDeviceUtil>().EnsurePermission(CorePermission.WriteStorage))
            {
                ShowError(Strings.UI_PERMISSION_DENIED);
                return;
            }

            var op = ExportEntriesOperation<TEntryListing>.ExportEntries(this, MvvmCross.Mvx.Resolve<IExportBriefCaseAction>().GetExportAction(), true);
            // Operations run through IBackgroundUtil when one is registered and go to the default
            // queue otherwise. Several methods below use the same pattern.
            if (MvvmCross.Mvx.CanResolve<IBackgroundUtil>())
            {
                MvvmCross.Mvx.Resolve<IBackgroundUtil>().RunOperationBackgroundSafe(op);
            }
            else
            {
                op.AddToDefaultQueue();
            }
        }

        protected override void AddToLibrary()
        {
            AddEntriesToLibraryOperation<TEntryListing>.AddEntriesToLibrary(this);
        }

        protected override void RemoveFromLibrary()
        {
            // Always shows an error. The text uses the selection count and a singular or plural
            // word; for example, Count 1 uses MSG_ENTRY and Count 3 uses MSG_ENTRIES.
            ShowError(string.Format(Strings.MSG_ERR_REMOVE_FROM_LIBRARY, Count, Count > 1 ? Strings.MSG_ENTRIES : Strings.MSG_ENTRY));
        }

        /// <summary>
        /// Acts only on a single selection. When the operation ends without being cancelled,
        /// ClearAll runs; after a cancel, SyncSelected runs instead, so the selection stays in
        /// place.
        /// </summary>
        protected override void Rename()
        {
            if (IsSingleEntrySelected)
            {
                var op = RenameEntryOperation.RenameEntry(First);
                op.OperationCompleted += (object sender, EventArgs e) =>
                {
                    if (!op.IsCanceled)
                    {
                        ClearAll();
                    }
                    else
                    {
                        SyncSelected();
                    }
                };
                op.OperationCanceled += (object sender, EventArgs e) =>
                {
                    SyncSelected();
                };
            }
        }

        protected override void SecureShare()
        {
            // The operation gets the current selected entries and is started before the completion
            // and cancel handlers are attached.
            var op = SecureShareOperation.SecureShareEntries(SelectedEntries, true);

            if (MvvmCross.Mvx.CanResolve<IBackgroundUtil>())
            {
                MvvmCross.Mvx.GetSingleton<IBackgroundUtil>().RunOperationBackgroundSafe(op);
            }
            else
            {
                op.AddToDefaultQueue();
            }

            op.OperationCompleted += (object sender, EventArgs e) =>
            {
                if (!op.IsCanceled)
                {
                    ClearAll();
                }
                else
                {
                    SyncSelected();
                }
            };
            op.OperationCanceled += (object sender, EventArgs e) =>
            {
                SyncSelected();
            };
        }

        /// <summary>
        /// The subject and body are built from this view model. HTML is used when the mail task
        /// supports it, and the IncludeWALink setting decides whether a link is added to the body.
        /// </summary>
        protected override void Email()
        {
            bool useHtml = MvvmCross.Mvx.Resolve<IComposeEmailTaskEx>().CanUseHtmlFormat;
            ComposeEmail(null, null, EmailService.GetSubject(this), EmailService.GetBody(this, -1, MvvmCross.Mvx.Resolve<IUserSettingsManager>().IncludeWALink, useHtml), useHtml);
            if (IsLongClick)
            {
                ClearAll();
            }
        }

        /// <summary>
        /// Lists share items in a fixed order: email, secure share, image as PDF, edoc. Each
        /// appears only when its rights property allows it. With none allowed, no dialog is shown.
        /// Cancelling the dialog calls ClearAll only after a long click, so a menu selection
        /// survives.
        /// </summary>
        protected override void Share()
        {
            List<MenuListPickerDialogItem> items = new List<MenuListPickerDialogItem>();
            if (CanEmail)
            {
                items.Add(new MenuListPickerDialogItem() { ItemText = EmailText, ItemCommand = EmailCommand });
            }
            if (CanSecureShare)
            {
                items.Add(new MenuListPickerDialogItem() { ItemText = SecureShareText, ItemCommand = SecureShareCommand });
            }
            if (CanShareImagePdf)
            {
                items.Add(new MenuListPickerDialogItem() { ItemText = ShareImagePdfText, ItemCommand = ShareImagePdfCommand });
            }
            if (CanShareEdoc)
            {
                items.Add(new MenuListPickerDialogItem() { ItemText = ShareEdocText, ItemCommand = ShareEdocCommand });
            }
            if (items.Count == 0)
            {
                return;
            }

            MvvmCross.Mvx.Resolve<IDialogViewPresenter>().ShowDialog<ListPickerDialogResult<MenuListPickerDialogItem>>(new MenuListPickerDialogViewModel()
            {
                Title = ContextMenuTitle,
                Items = items,
                CancelText = CancelText
            }, result =>
            {
                IsShowingContextMenu = false;
                if (result != null && !result.IsCanceled)
                {
                    result.SelectedItem.ItemCommand.Execute(null);
                }
                else if (IsLongClick)
                {
                    ClearAll();
                }
            });
        }

        /// <summary>
        /// Prints the first selected entry. CanPrint makes sure there is exactly one.
        /// </summary>
        protected override void Print()
        {
            PrintOperation.PrintDocument(First.Entity.EntryID);
            if (IsLongClick)
            {
                ClearAll();
            }
        }

        protected override void CheckOut()
        {
            // manualAddToQueue is true so that the operation is not queued by itself, and the code
            // below chooses between background and default queue.
            var op = CheckOutEntryOperation.CheckOutEntry(First, manualAddToQueue: true);
            if (MvvmCross.Mvx.CanResolve<IBackgroundUtil>())
            {
                MvvmCross.Mvx.Resolve<IBackgroundUtil>().RunOperationBackgroundSafe(op);
            }
            else
            {
                op.AddToDefaultQueue();
            }

            op.OperationCompleted += (object sender, EventArgs e) =>
            {
                if (!op.IsCanceled)
                {
                    ClearAll();
                }
                else
                {
                    SyncSelected();
                }
            };
            op.OperationCanceled += (object sender, EventArgs e) =>
            {
                SyncSelected();
            };
        }

        protected override void CheckIn()
        {
            var op = CheckInEntryOperation.CheckInEntry(First, null);
            op.OperationCompleted += (object sender, EventArgs e) =>
            {
                if (!op.IsCanceled)
                {
                    ClearAll();
                }
                else
                {
                    SyncSelected();
                }
            };
            op.OperationCanceled += (object sender, EventArgs e) =>
            {
                SyncSelected();
            };
        }

        protected override void CheckOutDetail()
        {
            var op = GetCheckOutDetailOperation.CheckOutDetail(First);
            op.OperationCompleted += (object sender, EventArgs e) =>
            {
                if (!op.IsCanceled)
                {
                    ClearAll();
                }
                else
                {
                    SyncSelected();
                }
            };
            op.OperationCanceled += (object sender, EventArgs e) =>
            {
                SyncSelected();
            };
        }

        /// <summary>
        /// After a successful start, a StartVersionTrackingMessage is published with the first
        /// entry's ID. This is read before ClearAll runs and is skipped if First is null.
        /// </summary>
        protected override void StartNewVersion()
        {
            var op = StartNewVersionOperation.StartNewVersion(First);
            op.OperationCompleted += (object sender, EventArgs e) =>
            {
                if (!op.IsCanceled)
                {
                    if (First != null)
                    {
                        MvvmCross.Mvx.Resolve<MvvmCross.Plugin.Messenger.IMvxMessenger>()
                            .Publish(new StartVersionTrackingMessage(this) { DocumentId = First.Entity.EntryID });
                    }
                    ClearAll();
                }
                else
                {
                    SyncSelected();
                }
            };
            op.OperationCanceled += (object sender, EventArgs e) =>
            {
                SyncSelected();
            };
        }

        protected override void UndoCheckOut()
        {
            // Unlike the single-entry actions, this operation gets the whole view model, so it can
            // act on every selected entry.
            var op = UndoCheckOutEntryOperation<TEntryListing>.UndoCheckOutEntry(this);
            op.OperationCompleted += (object sender, EventArgs e) =>
            {
                if (!op.IsCanceled)
                {
                    ClearAll();
                }
                else
                {
                    SyncSelected();
                }
            };
            op.OperationCanceled += (object sender, EventArgs e) =>
            {
                SyncSelected();
            };
        }

        protected override void Tags()
        {
            NavigatePublic<AddRemoveTagsViewModel, AddRemoveTagsViewModelParameter>(new AddRemoveTagsViewModelParameter()
            {
                EntryId = First.Entity.EntryID
            });
            if (IsLongClick)
            {
                ClearAll();
            }
        }

        /// <summary>
        /// More than one selected entry opens the start view, with the entry IDs serialized as
        /// JSON. A single entry opens the detail view for that entry.
        /// </summary>
        protected override void ShowBusinessProcess()
        {
            if (Count > 1)
            {
                NavigatePublic<BusinessProcessStartViewModel, BusinessProcessStartViewModel.Request>(new BusinessProcessStartViewModel.Request()
                {
                    EntryIdsInJsonFormat = MvvmCross.Mvx.Resolve<MvvmCross.Base.IMvxJsonConverter>().SerializeObject(SelectedEntryIDs)
                });
            }
            else
            {
                NavigatePublic<BusinessProcessDetailViewModel, BusinessProcessDetailViewModel.Request>(new BusinessProcessDetailViewModel.Request()
                {
                    EntryId = First.Entity.EntryID
                });
            }
            if (IsLongClick)
            {
                ClearAll();
            }
        }

        /// <summary>
        /// Passes the entry's offline flag and repository so the fields view can load from the
        /// right source.
        /// </summary>
        protected override void ShowMetadata()
        {
            NavigatePublic<FieldsViewModelRequestParameter>(typeof(FieldsViewModel), new FieldsViewModelRequestParameter()
            {
                EntryId = First.Entity.EntryID,
                OfflineMode = First.Entity.IsOffline,
                RepositoryId = First.Entity.RepositoryID
            });
            if (IsLongClick)
            {
                ClearAll();
            }
        }

        protected override void ShowDocumentMetadata()
        {
            NavigatePublic<DocumentMetadataViewModel, DocumentMetadataViewModelRequestParameter>(new DocumentMetadataViewModelRequestParameter()
            {
                EntryId = First.Entity.EntryID,
                RepositoryId = First.Entity.RepositoryID,
                OfflineMode = First.Entity.IsOffline
            });
            if (IsLongClick)
            {
                ClearAll();
            }
        }

        protected override void ShowProperties()
        {
            NavigatePublic<PropertyViewModel, PropertyViewModelRequestParameter>(new PropertyViewModelRequestParameter()
            {
                EntryId = First.Entity.EntryID
            });
            if (IsLongClick)
            {
                ClearAll();
            }
        }

        /// <summary>
        /// The offline save is queued and ClearAll runs at once, without waiting for it to finish.
        /// Completion is reported only through OperationCompletedHandler.
        /// </summary>
        protected override void MakeOffline()
        {
            var op = OfflineSaveOperation.OfflineSave(SelectedEntries.ToList(), manualAddToQueue: true);
            op.OperationCompleted += (object sender, EventArgs e) =>
            {
                OperationCompletedHandler?.Invoke();
            };
            if (MvvmCross.Mvx.CanResolve<IBackgroundUtil>())
            {
                MvvmCross.Mvx.Resolve<IBackgroundUtil>().RunOperationBackgroundSafe(op);
            }
            else
            {
                op.AddToDefaultQueue();
            }
            ClearAll();
        }

        /// <summary>
        /// Same as MakeOffline, but hands iOSKeepDeviceAwake to the operation.
        /// </summary>
        protected override void MakeOfflineAndKeepDeviceAwake()
        {
            var op = OfflineSaveOperation.OfflineSave(SelectedEntries.ToList(), iOSKeepDeviceAwake, manualAddToQueue: true);
            op.OperationCompleted += (object sender, EventArgs e) =>
            {
                OperationCompletedHandler?.Invoke();
            };
            if (MvvmCross.Mvx.CanResolve<IBackgroundUtil>())
            {
                MvvmCross.Mvx.Resolve<IBackgroundUtil>().RunOperationBackgroundSafe(op);
            }
            else
            {
                op.AddToDefaultQueue();
            }
            ClearAll();
        }

        /// <summary>
        /// One entry is exported straight away as an edoc. Encryption is forced when the listing is
        /// an OfflineListing and otherwise follows the EncryptEdoc setting. Several entries go to
        /// ShareEdocOperation. With no selection, nothing happens.
        /// </summary>
        protected override void ShareEdoc()
        {
            if (IsSingleEntrySelected)
            {
                ExportEdocOperation.Export(new Model.BusinessLayer.Document.Edoc(First,
                    string.Empty, InternalListing is OfflineListing || MvvmCross.Mvx.Resolve<IUserSettingsManager>().EncryptEdoc, InternalListing is OfflineListing, true),
                    null, null, InternalListing is OfflineListing);
                ClearAll();
            }
            else if (Count > 1)
            {
                Operation.EdocOperation.ShareEdocOperation<TEntryListing>.ShareEdoc(this, InternalListing is OfflineListing);
            }
        }

        protected override void ShareImage()
        {
            ShareImage(First);
            ClearAll();
        }

        protected override void ShareImageTiff()
        {
            ShareImageTiff(First);
            ClearAll();
        }

        protected override void ShareImagePdf()
        {
            ShareImagePdf(First);
            ClearAll();
        }

        protected override void ShareText()
        {
            ShareText(First);
            ClearAll();
        }

        protected override void Star()
        {
            StarEntriesOperation.StarEntries(SelectedEntries.ToArray());
            ClearAll();
        }

        protected override void Unstar()
        {
            UnstarEntriesOperation.UnstarEntries(SelectedEntries.ToArray());
            ClearAll();
        }

        /// <summary>
        /// The path is copied only for a single selection, but ClearAll runs in every case.
        /// </summary>
        protected override void CopyPath()
        {
            if (IsSingleEntrySelected)
            {
                CopyPath(First);
            }
            ClearAll();
        }

        protected override void Sign()
        {
            // The selected entry IDs go to the sign view as a JSON array made with Newtonsoft.
            NavigatePublic<SignDocumentViewModel, SignDocumentViewModel.Request>(new SignDocumentViewModel.Request { EntryIdsJson = Newtonsoft.Json.JsonConvert.SerializeObject(SelectedEntries.Select(entry => entry.Entity.EntryID).ToArray()) });
            ClearAll();
        }

        /// <summary>
        /// Does nothing unless exactly one entry is selected; ClearAll is not called in that case.
        /// </summary>
        protected override void Address()
        {
            if (!IsSingleEntrySelected)
            {
                return;
            }
            Address(First);
            ClearAll();
        }

        #endregion

        #region Right Click Menu Methods

        public override bool CanViewMetadataFor(Entry entry)
        {
            return entry.CanReadEntry;
        }

        /// <summary>
        /// Unlike CanOffline, this does not check read-only mode or the menu, and read rights are
        /// checked for documents only. A folder passes with just the folder-offline addon and the
        /// export rights.
        /// </summary>
        public override bool CanOfflineFor(Entry entry)
        {
            if (!MvvmCross.Mvx.Resolve<IUserSettingsManager>().IsDemoMode
                && !MvvmCross.Mvx.Resolve<IUserSettingsManager>().DisableExports
                && MvvmCross.Mvx.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Export)
                && ((!entry.Entity.IsDocument && MvvmCross.Mvx.Resolve<IUserSettingsManager>().AddonSupportFolderOffline)
                    || (entry.Entity.IsDocument
                        && (!string.IsNullOrWhiteSpace(entry.Entity.Extension)
                            || ((entry.Entity.HasImage || entry.Entity.HasText) && MvvmCross.Mvx.Resolve<IUserSettingsManager>().AddonCanExportLfImagesAsPdf))
                        && entry.CanReadEntry)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Like CanPrint, but for one given entry, with no selection or read-only checks.
        /// </summary>
        public override bool CanPrintFor(Entry entry)
        {
            return MvvmCross.Mvx.Resolve<IDeviceUtil>().CanPrint
                        && entry.Entity.HasImage
                        && MvvmCross.Mvx.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Print)
                        && !MvvmCross.Mvx.Resolve<IPrintManager>().IsPrintingDocument(entry.Entity.EntryID);
        }
        public override bool CanEmailLinkFor(Entry entry)
        {
            return !MvvmCross.Mvx.Resolve<IUserSettingsManager>().DisableEmailLink;
        }
        public override bool CanShareImageFor(Entry entry)
        {
            return entry.Entity.HasImage
                   && MvvmCross.Mvx.Resolve<IUserSettingsManager>().AddonCanExportObnevioPages
                   && MvvmCross.Mvx.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Export)
                   && !MvvmCross.Mvx.Resolve<IUserSettingsManager>().DisableExports;
        }
        /// <summary>
        /// Adds the images-as-PDF addon to the image-sharing conditions for a single entry.
        /// </summary>
        public virtual bool CanShareImagePdfFor(Entry entry)
        {
            return CanShareImageFor(entry) && MvvmCross.Mvx.Resolve<IUserSettingsManager>().AddonCanExportLfImagesAsPdf;
        }
        public override bool CanShareTextFor(Entry entry)
        {
            return false;
        }
        public override bool CanShareEdocFor(Entry entry)
        {
            return MvvmCross.Mvx.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Export)
                    && !MvvmCross.Mvx.Resolve<IUserSettingsManager>().DisableExports
                    && (entry.Entity.HasEdoc || !string.IsNullOrWhiteSpace(entry.Entity.Extension));
        }

        public override bool CanStarFor(Entry entry)
        {
            return ShouldShowStar && !entry.IsStarred;
        }

        public override bool CanUnstarFor(Entry entry)
        {
            return ShouldShowStar && entry.IsStarred;
        }

        /// <summary>
        /// Same as CanSign, except read rights and the selection count are not checked.
        /// </summary>
        public override bool CanSignFor(Entry entry)
        {
            return BaseApp.SupportPickCertificate
                   && MvvmCross.Mvx.Resolve<IUserSettingsManager>().AddonSupportDigitalSignature
                   && MvvmCross.Mvx.Resolve<IUserSettingsManager>().ServerHasDigitalSignature
                   && ShouldShowMenu
                   && !entry.Entity.IsOffline
                   && entry.Entity.IsDocument;
        }

        /// <summary>
        /// Unlike ShowMetadata, only the entry ID is passed, so the offline flag and repository are
        /// not set.
        /// </summary>
        public override void OpenMetadata(Entry entry)
        {
            NavigatePublic<FieldsViewModelRequestParameter>(typeof(FieldsViewModel), new FieldsViewModelRequestParameter()
            {
                EntryId = entry.Entity.EntryID
            });
        }

        /// <summary>
        /// Saves one entry. doNotWarnWhenOOSIsModified is true, and no completion handler is
        /// attached.
        /// </summary>
        public override void MakeOffline(Entry entry)
        {
            var op = OfflineSaveOperation.OfflineSave(entry, doNotWarnWhenOOSIsModified: true, manualAddToQueue: true);
            if (MvvmCross.Mvx.CanResolve<IBackgroundUtil>())
            {
                MvvmCross.Mvx.Resolve<IBackgroundUtil>().RunOperationBackgroundSafe(op);
            }
            else
            {
                op.AddToDefaultQueue();
            }
        }

        public override void EmailLink(Entry entry)
        {
            bool useHtml = MvvmCross.Mvx.Resolve<IComposeEmailTaskEx>().CanUseHtmlFormat;
            // The body is built from a one-entry source wrapping this entry, the listing and Type,
            // instead of from the whole selection.
            ComposeEmail(null, null, EmailService.GetSubject(this),
                EmailService.GetBody(new SingleEntryClipboardSource(entry, InternalListing, Type), -1, MvvmCross.Mvx.Resolve<IUserSettingsManager>().IncludeWALink, useHtml), useHtml);
        }

        /// <summary>
        /// Starts a print for sharing when none is running for this entry. If one is already
        /// running, its download dialog is opened instead of starting another.
        /// </summary>
        public override void ShareText(Entry entry)
        {
            if (!MvvmCross.Mvx.Resolve<IPrintManager>().IsPrintingDocument(entry.Entity.EntryID))
            {
                PrintOperation.PrintDocument(entry.Entity.EntryID, true, isForSharing: true, pdfOptions: 1, doNotWarnWhenOOSIsModified: true);
                return;
            }

            entry.PrintJob.Operation.OpenDownloadDialog();
        }

        /// <summary>
        /// The PDF item appears only with the images-as-PDF addon, and TIFF is always offered, so
        /// one or two items result. With one item its command runs at once without a dialog; for
        /// example, with the addon off, TIFF sharing starts straight away.
        /// </summary>
        public override void ShareImage(Entry entry)
        {
            List<MenuListPickerDialogItem> items = new List<MenuListPickerDialogItem>();
            if (MvvmCross.Mvx.Resolve<IUserSettingsManager>().AddonCanExportLfImagesAsPdf)
            {
                items.Add(new MenuListPickerDialogItem()
                {
                    ItemText = Strings.UI_SHARE_IMAGE_AS_PDF,
                    ItemCommand = new MvxCommand(() =>
                   {
                       ShareImagePdf(entry); // need to call this method again in case it was OOS and was just downloaded
                    })
                });
            }
            items.Add(new MenuListPickerDialogItem()
            {
                ItemText = Strings.UI_SHARE_IMAGE_AS_TIFF,
                ItemCommand = new MvxCommand(() =>
                {
                    ShareImageTiff(entry); // need to call this method again in case it was OOS and was just downloaded
                    })
            });
            if (items.Count == 0)
            {
                return;
            }
            else if (items.Count == 1)
            {
                items[0].ItemCommand.Execute(null);
                return;
            }
            MvvmCross.Mvx.Resolve<IDialogViewPresenter>().ShowDialog<ListPickerDialogResult<MenuListPickerDialogItem>>(new MenuListPickerDialogViewModel()
            {
                Title = ContextMenuTitle,
                Items = items,
                CancelText = CancelText
            }, result =>
            {
                IsShowingContextMenu = false;
                if (result != null && !result.IsCanceled)
                {
                    result.SelectedItem.ItemCommand.Execute(null);
                }
            });
        }

        /// <summary>
        /// Same logic as ShareText, but with its own pdfOptions value.
        /// </summary>
        public override void ShareImageTiff(Entry entry)
        {
            if (!MvvmCross.Mvx.Resolve<IPrintManager>().IsPrintingDocument(entry.Entity.EntryID))
            {
                PrintOperation.PrintDocument(entry.Entity.EntryID, true, pdfOptions: 0, isForSharing: true, doNotWarnWhenOOSIsModified: true);
                return;
            }

            entry.PrintJob.Operation.OpenDownloadDialog();
        }

        /// <summary>
        /// Same as ShareImageTiff with a different pdfOptions value, plus a navigation handler so
        /// the print operation can open a content view.
        /// </summary>
        public override void ShareImagePdf(Entry entry)
        {
            if (!MvvmCross.Mvx.Resolve<IPrintManager>().IsPrintingDocument(entry.Entity.EntryID))
            {
                PrintOperation.PrintDocument(entry.Entity.EntryID, true, pdfOptions: 2, isForSharing: true, doNotWarnWhenOOSIsModified: true, navigatePublicHandler: (type, parameter) =>
                {
                    NavigatePublicWithTypeCast<ContentViewModelParameter>(type, parameter);
                });
                return;
            }

            entry.PrintJob.Operation.OpenDownloadDialog();
        }

        public override void ShareEdoc(Entry entry)
        {
            ExportEdocOperation.Export(new Model.BusinessLayer.Document.Edoc(
                entry, string.Empty, InternalListing is OfflineListing || MvvmCross.Mvx.Resolve<IUserSettingsManager>().EncryptEdoc, InternalListing is OfflineListing, true),
                null, null, InternalListing is OfflineListing);
        }

        public override void Print(Entry entry)
        {
            PrintOperation.PrintDocument(entry.Entity.EntryID);
        }

        public override void CheckOut(Entry entry)
        {
            var op = CheckOutEntryOperation.CheckOutEntry(entry, manualAddToQueue: true);
            if (MvvmCross.Mvx.CanResolve<IBackgroundUtil>())
            {
                MvvmCross.Mvx.Resolve<IBackgroundUtil>().RunOperationBackgroundSafe(op);
            }
            else
            {
                op.AddToDefaultQueue();
            }
        }

        /// <summary>
        /// The single-entry variants from here on start their operations with no completion
        /// handlers, so the selection is not touched.
        /// </summary>
        public override void CheckIn(Entry entry)
        {
            CheckInEntryOperation.CheckInEntry(entry, null);
        }

        public override void CheckOutDetail(Entry entry)
        {
            GetCheckOutDetailOperation.CheckOutDetail(entry);
        }

        public override void StartNewVersion(Entry entry)
        {
            StartNewVersionOperation.StartNewVersion(entry);
        }

        public override void Tags(Entry entry)
        {
            NavigatePublic<AddRemoveTagsViewModel, AddRemoveTagsViewModelParameter>(new AddRemoveTagsViewModelParameter()
            {
                EntryId = entry.Entity.EntryID
            });
        }

        public override void Star(Entry entry)
        {
            StarEntriesOperation.StarEntries(new[] { entry });
        }

        public override void Unstar(Entry entry)
        {
            UnstarEntriesOperation.UnstarEntries(new[] { entry });
        }

        /// <summary>
        /// A progress dialog is shown and its token is kept so that either callback can close the
        /// same dialog. On success a toast is shown and the path is copied on the main thread; on
        /// failure the error is shown.
        /// </summary>
        public override void CopyPath(Entry entry)
        {
            string token = this.ShowProgressDialog();
            entry.GetFullPathToRoot(path =>
            {
                CloseDialog(token);
                this.ShowToast(Strings.MSG_ENTRY_PATH_COPIED, ToastType.Default, ToastDuration.Long);
                InvokeOnMainThread(() =>
                   MvvmCross.Mvx.Resolve<IDeviceUtil>().CopyToClipboard(path)
                );
            }, error =>
            {
                CloseDialog(token);
                ShowError(error);
            });
        }

        public override void Sign(Entry entry)
        {
            NavigatePublic<SignDocumentViewModel, SignDocumentViewModel.Request>(new SignDocumentViewModel.Request { EntryIdsJson = Newtonsoft.Json.JsonConvert.SerializeObject(new[] { entry.Entity.EntryID }) });
        }

        /// <summary>
        /// Waits for the license check to finish before it navigates to the address view for the
        /// entry.
        /// </summary>
        public override async void Address(Entry entry)
        {
            await MvvmCross.Mvx.Resolve<IEsriUtil>().IsValidEsriLicense();
            NavigatePublic<AddressViewModel, AddressViewModelParameter>(new AddressViewModelParameter()
            {
                EntryId = entry.Entity.EntryID
            });
        }

        #endregion

        /// <summary>
        /// Static, with a count of one, so there is one semaphore per closed generic type, shared
        /// by every view model of that TEntryListing. OpenEntry calls on any of them run one at a
        /// time.
        /// </summary>
        private static readonly SemaphoreSlim SemaphoreSlim = new SemaphoreSlim(1, 1);
    }
}
