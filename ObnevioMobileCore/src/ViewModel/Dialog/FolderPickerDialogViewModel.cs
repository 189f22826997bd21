/*
 * Lets the user browse folders one level at a time and confirm a target folder or pick a document,
 * exposing the current FolderListing as a lazily built IList of EntryViewModel. Init resolves the
 * listing for a ListingID, subscribes to its Refreshed event and resets the row cache. Clicking a
 * subfolder or going Back runs OpenEntryOperation, whose callback calls Init again for the new
 * folder. Row view models are created on demand by the indexer and kept in _entryViewModelCache
 * until DisposeListing clears it. UpdateOkButton recomputes OKEnabled from Action, the move/copy
 * choice, the prohibited IDs and the create rights of the current parent entry.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Listing.Entry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Commands;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    /// <summary>
    /// Represents the EntryListing on the FolderPicker dialog view.
    /// </summary>
    public class FolderPickerDialogViewModel : BaseListingPickerDialogViewModel<EntryViewModel, FolderListing, FolderPickerDialogResult>, IList<EntryViewModel>, IEnumerator<EntryViewModel>
    {
        /// <summary>
        /// Raised by NewFolder with the row position that CreateFolderOperation reports, so the
        /// view can scroll to that position.
        /// </summary>
        public event EventHandler<ScollListToPositionEventArgs> ScrollListToPosition;

        protected virtual void OnScrollListToPosition(ScollListToPositionEventArgs e)
        {
            // Copying the delegate to a local means a subscriber that detaches between the null
            // check and the call cannot cause a null invocation.
            var handler = ScrollListToPosition;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// List of entries that we shouldn't allow the users to 'move/copy to' into.
        /// </summary>
        public List<int> ProhibitedEntryIDs { get; set; }

        /// <summary>
        /// List of prohibited entries if the user can move/copy into the ProhibitedEntryIDs. With this List,
        /// the user cannot select the prohibited entries under the subtree; if the user can select any of the
        /// prohibited entries, though, it is allowed to move/copy into at ProhibitedEntryIDs.
        /// </summary>
        public List<int> RecursiveProhibitedEntryIDs { get; set; }

        /// <summary>
        /// If the action requires creating a new folder
        /// </summary>
        public bool RequireCreateFolderRight { get; set; }

        /// <summary>
        /// If the action requires creating a new document
        /// </summary>
        public bool RequireCreateDocumentRight { get; set; }

        /// <summary>
        /// When false, UpdateOkButton applies the ProhibitedEntryIDs check unconditionally; when
        /// true, it applies it only while move is chosen.
        /// </summary>
        public bool IsMoveOrCopyAction
        {
            get { return Action == FolderPickerAction.MoveOrCopy; }
        }

        /// <summary>
        /// Read only by Init: in MoveOrCopy mode, CanMove false with CanCopy true switches the
        /// choice to copy, and both false leaves move selected.
        /// </summary>
        public bool CanCopy { get; set; }

        public bool CanMove { get; set; }

        /// <summary>
        /// Move is the default choice; IsCopyToChecked is always its negation, so there is no
        /// separate copy field.
        /// </summary>
        private bool _isMoveToChecked = true;
        public bool IsMoveToChecked
        {
            get
            {
                return _isMoveToChecked;
            }
            set
            {
                if (_isMoveToChecked != value)
                {
                    _isMoveToChecked = value;
                    // OK is recomputed before the notifications because the prohibited-folder
                    // check depends on whether move is chosen; both properties are raised since
                    // IsCopyToChecked is derived from this one.
                    UpdateOkButton();

                    RaisePropertyChanged(() => IsMoveToChecked);
                    RaisePropertyChanged(() => IsCopyToChecked);
                }
            }
        }

        /// <summary>
        /// True only for SelectDoc. The indexer copies it into every EntryViewModel it builds,
        /// UpdateOkButton then requires a checked document, and this mode is exempt from the
        /// create-right requirement.
        /// </summary>
        public bool ShouldShowCheckBox
        {
            get { return Action == FolderPickerAction.SelectDoc; }
        }

        public bool IsCopyToChecked
        {
            get { return !IsMoveToChecked; }
        }

        public string MoveToText
        {
            get { return Strings.UI_MOVE_TO; }
        }

        public string CopyToText
        {
            get { return Strings.UI_COPY_TO; }
        }

        public ICommand MoveToCommand
        {
            get
            {
                // A new command object is built on every read; each one only sets the shared
                // IsMoveToChecked flag.
                return new MvxCommand(() => { IsMoveToChecked = true; });
            }
        }

        public ICommand CopyToCommand
        {
            get
            {
                return new MvxCommand(() => { IsMoveToChecked = false; });
            }
        }

        private EntryViewModel _highlightedEntry;

        public EntryViewModel HighlightedEntry
        {
            get
            {
                return _highlightedEntry;
            }
            set
            {
                // Moves the ShouldHighlight flag from the old row to the new one and sets
                // OKEnabled directly from whether a row is highlighted, bypassing UpdateOkButton.
                if (_highlightedEntry == value) { return; }

                if (_highlightedEntry != null)
                {
                    _highlightedEntry.ShouldHighlight = false;
                }
                _highlightedEntry = value;
                if (_highlightedEntry != null)
                {
                    _highlightedEntry.ShouldHighlight = true;
                    OKEnabled = true;
                }
                else
                {
                    OKEnabled = false;
                }
            }
        }

        /// <summary>
        /// Rebinds the dialog to the listing named by the parameter. It runs on first show and
        /// again from RecreateFolderListing after every folder navigation, so Action, CanMove and
        /// CanCopy must already be set.
        /// </summary>
        public void Init(EntryListingViewModelParameter parameter)
        {
            ListingID = parameter.ListingID;
            Context = new Context { ShowDocument = parameter.ShowDocument, ShowFolder = parameter.ShowFolder };

            // Detaches from the previous folder's listing so its later refreshes no longer rebuild
            // this dialog's rows.
            if (InternalListing != null)
            {
                InternalListing.Refreshed -= ListingOnRefreshed;
            }
            InternalListing = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<FolderListing>(ListingID, Context.ShowDocument, Context.ShowFolder);
            InternalListing.Refreshed += ListingOnRefreshed;
            InternalListing.RefreshListing();

            // A listing with no parent entry gets an empty title.
            if (InternalListing.ParentEntry == null)
            {
                Title = string.Empty;
            }
            else
            {
                Title = InternalListing.ParentEntry.Entity.Name;
            }

            // Row view models built for the previous folder are disposed and the cache is emptied
            // before listeners are notified, so the indexer rebuilds every row from the new
            // listing.
            DisposeListing();
            RaiseListing();

            switch (Action)
            {
                case FolderPickerAction.MoveOrCopy:
                    OKText = Strings.UI_OK;
                    if (!CanMove && CanCopy)
                    {
                        IsMoveToChecked = false;
                    }
                    break;
                case FolderPickerAction.Move:
                    OKText = Strings.UI_MOVE;
                    break;
                case FolderPickerAction.Copy:
                    OKText = Strings.UI_COPY;
                    break;
                default:
                    OKText = Strings.UI_OK;
                    break;
            }

            // disable OK button for PickDoc action. Clicking a document selects it and confirms in EntryClick
            if (Action == FolderPickerAction.PickDoc)
            {
                HighlightedEntry = null;
            }
            else
            {
                UpdateOkButton();
            }
        }

        /// <summary>
        /// Set the status of OKButton according to the current selection status and the listing current's status
        /// </summary>
        private void UpdateOkButton()
        {
            // Starts enabled and applies each rule as a further restriction, so a failing rule
            // disables OK and no later rule re-enables it. Outside SelectDoc, the final step keeps
            // OK only if a required create right is flagged and held on the current folder;
            // holding either flagged right is enough, and with neither Require flag set OK ends
            // disabled.
            OKEnabled = true;
            if (ShouldShowCheckBox && !IsCheckBoxSelected)
            {
                OKEnabled = false;
            }
            if (!ShouldShowCheckBox)
            {
                // forbidding moving/copying if not permitted
                if (!IsMoveOrCopyAction || IsMoveToChecked)
                {
                    // Only the current folder's own ID is checked. For MoveOrCopy with copy chosen
                    // this check is skipped, so copying into a prohibited folder stays allowed.
                    if (ProhibitedEntryIDs != null && ProhibitedEntryIDs.Contains(InternalListing.ParentEntry.Entity.EntryID))
                    {
                        OKEnabled = false;
                    }
                }
            }
            // Walks from the current folder up through each ancestor via IEntryManager until
            // ParentID is 0. For example, with RecursiveProhibitedEntryIDs {5}, browsing folder 12
            // whose parent is 5 disables OK.
            if (OKEnabled && RecursiveProhibitedEntryIDs != null && RecursiveProhibitedEntryIDs.Count > 0)
            {
                // checking the subTree
                Entry entry = InternalListing.ParentEntry;
                while (entry != null)
                {
                    if (RecursiveProhibitedEntryIDs.Contains(entry.Entity.EntryID))
                    {
                        OKEnabled = false;
                        break;
                    }
                    entry = entry.Entity.ParentID == 0 ? null : Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(entry.Entity.ParentID);
                }
            }
            // checking necessary permissions
            OKEnabled &= ((RequireCreateFolderRight && InternalListing.ParentEntry.CanCreateFolder) || (RequireCreateDocumentRight && InternalListing.ParentEntry.CanCreateDocument) || ShouldShowCheckBox);
        }

        public string EmptyString
        {
            get { return Strings.UI_EMPTY_FOLDER_IN_PICKER; }
        }

        /// <summary>
        /// False when no folder is loaded, at the context manager's root entry, or at an entry
        /// whose ParentID is 0, because Back opens the parent by ParentID.
        /// </summary>
        public bool CanBack
        {
            get
            {
                return InternalListing != null && InternalListing.ParentEntry != null
                    && InternalListing.ParentEntry != Mvx.IoCProvider.Resolve<IContextManager>().RootEntry && InternalListing.ParentEntry.Entity.ParentID != 0;
            }
        }

        public bool CanCreateFolder
        {
            get
            {
                // Document-selection actions never offer folder creation, whatever rights the
                // folder has.
                return InternalListing.ParentEntry.CanCreateFolder && Action != FolderPickerAction.PickDoc && Action != FolderPickerAction.SelectDoc;
            }
        }

        /// <summary>
        /// Set by Init from the parameter and passed to IEntryListingManager to obtain the
        /// FolderListing.
        /// </summary>
        public string ListingID;

        /// <summary>
        /// Holds the document and folder visibility flags from the Init parameter; every row view
        /// model the indexer builds shares this same instance.
        /// </summary>
        public Context Context;

        public ICommand RefreshCommand
        {
            get { return new MvxCommand(() => InternalListing?.RefreshListing()); }
        }

        public ICommand NewFolderCommand
        {
            get { return new MvxCommand(NewFolder); }
        }

        /// <summary>
        /// Set by the caller before Init; it decides the OK text, checkbox mode, OK rules and which
        /// result OK builds.
        /// </summary>
        public FolderPickerAction Action;

        protected override void EntryClick(EntryViewModel entry)
        {
            // Null rows and loading placeholders have no entry to act on, so clicks on them are
            // ignored.
            if (entry == null || entry.Entry == null || entry.IsLoading) { return; }
            // documents
            if (!entry.Entry.Entity.IsFolder)
            {
                // Document clicks toggle the row's checkbox; in PickDoc the document is also
                // highlighted and OK runs at once, returning it as the result Document.
                entry.IsCheckBoxSelected = !entry.IsCheckBoxSelected;
                if (Action == FolderPickerAction.PickDoc)
                {
                    HighlightedEntry = entry;
                    OK();
                }
            }
            // subfolders
            else
            {
                // Folder clicks open the folder's entry with documents and folders both shown,
                // whatever the current Context; the callback calls Init with the new parameters to
                // rebind this dialog.
                OpenEntryOperation.OpenEntry(Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(entry.Entry.Entity.EntryID),
                    new Context { ShowDocument = true, ShowFolder = true }, false,
                    (t, p) => RecreateFolderListing((EntryListingViewModelParameter)p), false);
                // A checked document belongs to the folder being left, so the single selection is
                // cleared and OK is recomputed.
                if (IsCheckBoxSelected)
                {
                    SelectedEntryViewModel.IsCheckBoxSelected = false;
                    IsCheckBoxSelected = false;
                    SelectedEntryViewModel = null;
                    UpdateOkButton();
                }
            }
        }

        protected virtual void ListingOnRefreshed(object sender, EventArgs e)
        {
            // data is from db/backend
            var refreshedArgs = e as ListingRefreshedEventArgs<Model.BusinessLayer.Entry>;
            // Only page number -1 discards cached rows; other refreshes keep them and only notify.
            // Rows that were still loading were never cached, so they are rebuilt either way.
            if (refreshedArgs != null && refreshedArgs.RefreshedPageNum == -1) //refreshed from db. No more enties populating
            {
                DisposeListing();
            }

            RaiseListing();
        }

        void VmOnEntryClicked(object sender, EventArgs eventArgs)
        {
            // Each row's EntryClicked is routed through EntryClickCommand with the row as
            // parameter; the indexer subscribes it and DisposeListing removes it.
            EntryClickCommand.Execute(sender);
        }

        /// <summary>
        /// Refreshes the provided range positions
        /// </summary>
        /// <param name="pos1">range position 1</param>
        /// <param name="pos2">range position 2</param>
        public void RefreshPositionRange(int pos1, int pos2)
        {
            // Does nothing until a listing exists and is initialized; the positions pass straight
            // to the listing.
            if (InternalListing == null || !InternalListing.Initialized) { return; }
            InternalListing.RefreshPositionRange(pos1, pos2);
        }

        private void RecreateFolderListing(EntryListingViewModelParameter p)
        {
            // Invoked by OpenEntryOperation after navigation; it reuses Init, which swaps listings
            // and clears the row cache.
            Init(p);
        }

        /// <summary>
        /// Go to the parent folder.
        /// </summary>
        public override void Back()
        {
            if (CanBack)
            {
                // Opens the parent entry looked up by ParentID, then clears any checked document
                // in the same way EntryClick does for subfolders.
                OpenEntryOperation.OpenEntry(Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(InternalListing.ParentEntry.Entity.ParentID),
                    new Context { ShowDocument = true, ShowFolder = true }, false,
                    (t, p) => RecreateFolderListing((EntryListingViewModelParameter)p), false);
                if (IsCheckBoxSelected)
                {
                    SelectedEntryViewModel.IsCheckBoxSelected = false;
                    IsCheckBoxSelected = false;
                    SelectedEntryViewModel = null;
                    UpdateOkButton();
                }
            }
        }

        /// <summary>
        /// Asks for creating a new folder in the current location
        /// </summary>
        private void NewFolder()
        {
            // The callback receives a row position and raises ScrollListToPosition with it.
            CreateFolderOperation.CreateFolder(InternalListing,
                (i) => { OnScrollListToPosition(new ScollListToPositionEventArgs { Position = i }); });
        }

        protected override void OK()
        {
            // In Copy and MoveOrCopy a missing create right does not block the action. The user
            // confirms, and the result limits the paste to the allowed kind: documents only
            // without the folder right, folders only without the document right.
            if (Action == FolderPickerAction.Copy || Action == FolderPickerAction.MoveOrCopy)
            {
                // when permitted, no need for extra confirmation from user
                if (RequireCreateFolderRight && !InternalListing.ParentEntry.CanCreateFolder)
                {
                    // user doesn't have permission to create folder on target directory
                    var messageVM = new MessageDialogViewModel { Title = OKText, Message = Strings.MSG_PASTE_DOCUMENT_CONFIRMATION };

                    // These confirmation paths, like SelectDoc below, return before the listing
                    // cleanup at the end; Result is set and the dialog closes only if the user
                    // agrees.
                    DialogViewPresenter.ShowDialog(messageVM, (MessageDialogResult result) =>
                    {
                        // user agreed
                        if (!result.IsCanceled)
                        {
                            Result = new FolderPickerDialogResult
                            {
                                Folder = InternalListing.ParentEntry,
                                PasteDocuments = true,
                                PasteFolders = false,
                                IsMovedTo = IsMoveToChecked
                            };
                            base.OK();
                        }
                    });
                    return;
                }
                if (RequireCreateDocumentRight && !InternalListing.ParentEntry.CanCreateDocument)
                {
                    // user doesn't have permission to create documents on target directory
                    var messageVM = new MessageDialogViewModel { Title = OKText, Message = Strings.MSG_PASTE_FOLDER_CONFIRMATION };

                    DialogViewPresenter.ShowDialog(messageVM, (MessageDialogResult result) =>
                    {
                        // user agreed
                        if (!result.IsCanceled)
                        {
                            Result = new FolderPickerDialogResult
                            {
                                Folder = InternalListing.ParentEntry,
                                PasteDocuments = false,
                                PasteFolders = true,
                                IsMovedTo = IsMoveToChecked
                            };
                            base.OK();
                        }
                    });
                    return;
                }
            }
            else if (Action == FolderPickerAction.SelectDoc)
            {
                // With nothing checked, OK behaves as Cancel; otherwise the checked document is
                // returned with IsMovedTo false.
                if (SelectedEntryViewModel == null)
                {
                    Cancel();
                    return;
                }
                else
                {
                    Result = new FolderPickerDialogResult
                    {
                        Folder = InternalListing.ParentEntry,
                        Document = SelectedEntryViewModel.Entry,
                        PasteDocuments = false,
                        PasteFolders = false,
                        IsMovedTo = false
                    };
                    base.OK();
                    return;
                }
            }
            // Reached by Move, plain OK actions, PickDoc and copies whose rights are held.
            // Document is the highlighted row's entry, which EntryClick sets only in PickDoc.
            Result = new FolderPickerDialogResult
            {
                Folder = InternalListing.ParentEntry,
                Document = HighlightedEntry?.Entry,
                PasteDocuments = true,
                PasteFolders = true,
                IsMovedTo = IsMoveToChecked
            };

            // Detaching and clearing before closing keeps the folder picker listings and the row
            // view models from outliving the dialog.
            InternalListing.Refreshed -= ListingOnRefreshed;
            Mvx.IoCProvider.Resolve<IEntryListingManager>().ClearFolderPickerListings();
            InternalListing = null;
            DisposeListing();
            base.OK();
        }

        protected override void Cancel()
        {
            // InternalListing may already be null, for instance after OK cleared it, so detaching
            // is guarded; rows are disposed either way.
            if (InternalListing != null)
            {
                InternalListing.Refreshed -= ListingOnRefreshed;
                Mvx.IoCProvider.Resolve<IEntryListingManager>().ClearFolderPickerListings();
                InternalListing = null;
            }
            DisposeListing();
            base.Cancel();
        }

        protected override void RaiseListing()
        {
            // CanBack and CanCreateFolder depend on the current parent entry, so they are raised
            // again with every listing change.
            base.RaiseListing();
            RaisePropertyChanged(() => CanBack);
            RaisePropertyChanged(() => CanCreateFolder);
        }

        private void DisposeListing()
        {
            // Locks the same cache as the indexer. Each cached row is unsubscribed and disposed,
            // then the cache is emptied and the enumerator index is reset to -1.
            lock (_entryViewModelCache)
            {
                foreach (EntryViewModel vm in _entryViewModelCache.Values)
                {
                    vm.EntryClicked -= VmOnEntryClicked;
                    vm.Dispose();
                }
                _entryViewModelCache.Clear();
                Reset();
            }
        }

        /// <summary>
        /// A internal cache for computing index of objects and for creating collection object
        /// </summary>
        private readonly Dictionary<int, EntryViewModel> _entryViewModelCache = new Dictionary<int, EntryViewModel>();

        #region IList implementation

        /// <summary>
        /// The dialog itself is the bound list: Count comes from the listing's TotalRows and the
        /// indexer builds rows lazily.
        /// </summary>
        public override IList<EntryViewModel> Listing
        {
            get
            {
                return this;
            }
        }


        public IEnumerator<EntryViewModel> GetEnumerator()
        {
            // Returns this object, so all enumerations share the single _currentIndex, which Reset
            // and DisposeListing set back to -1.
            return this;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }


        public bool MoveNext()
        {
            if (InternalListing == null)
            {
                Reset();
                return false;
            }

            // Stops at the last row and clamps the index there. For example, with TotalRows 3 the
            // index goes -1, 0, 1, 2, then MoveNext returns false with the index left at 2.
            if (_currentIndex >= InternalListing.TotalRows - 1)
            {
                _currentIndex = InternalListing.TotalRows - 1;
                return false;
            }

            _currentIndex++;

            return true;
        }

        public void Reset()
        {
            _currentIndex = -1;
        }

        int _currentIndex;

        public EntryViewModel Current
        {
            get
            {
                // Built through the indexer, so the current item may be a loading placeholder.
                return this[_currentIndex];
            }
        }

        /// <summary>
        /// The one document whose checkbox is set; the indexer's select and deselect actions
        /// maintain it, and navigation clears it.
        /// </summary>
        public EntryViewModel SelectedEntryViewModel { get; set; }

        object System.Collections.IEnumerator.Current
        {
            get { return Current; }
        }

        /// <summary>
        /// The list is read-only: the mutating members do nothing and IsReadOnly reports true.
        /// </summary>
        public void Add(EntryViewModel item)
        {
            // no-op
        }

        public void Clear()
        {
            // no-op
        }

        public bool Contains(EntryViewModel item)
        {
            // Only rows already cached, meaning loaded, are found; placeholders are never in the
            // cache.
            return _entryViewModelCache.ContainsValue(item);
        }

        public void CopyTo(EntryViewModel[] array, int arrayIndex)
        {
            // no-op
        }

        public bool Remove(EntryViewModel item)
        {
            // no-op
            return false;
        }

        public int Count
        {
            get
            {
                // The row count follows the listing's TotalRows, including rows not yet loaded; it
                // is 0 when there is no listing.
                if (InternalListing != null)
                {
                    return InternalListing.TotalRows;
                }
                return 0;
            }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        /// <summary>
        /// True while a document checkbox is selected; UpdateOkButton requires it in SelectDoc
        /// mode.
        /// </summary>
        public bool IsCheckBoxSelected { get; set; }

        public int IndexOf(EntryViewModel item)
        {
            // Searches the cache by value and returns the matching key; an item not in the cache
            // gives the default key 0.
            return _entryViewModelCache.FirstOrDefault(kvp => kvp.Value == item).Key;
        }

        public void Insert(int index, EntryViewModel item)
        {
            //no-op
        }

        public void RemoveAt(int index)
        {
            //no-op
        }

        public EntryViewModel this[int index]
        {
            get
            {
                #region check-cache
                // Indexes outside 0 to Count-1 return null rather than throwing.
                if (index < 0 || index > Count - 1) { return null; }

                lock (_entryViewModelCache)
                {
                    if (_entryViewModelCache.ContainsKey(index))
                    {
                        return _entryViewModelCache[index];
                    }
                }
                #endregion

                var vm = new EntryViewModel
                {
                    Context = Context,
                    ShouldShowCheckBox = ShouldShowCheckBox,
                    SelectCheckBoxAction = (obj) =>
                    {
                        // Unchecks the previously selected document first, so at most one document
                        // is checked at a time.
                        if (IsCheckBoxSelected && SelectedEntryViewModel != null
                            && SelectedEntryViewModel.IsCheckBoxSelected)
                        {
                            SelectedEntryViewModel.IsCheckBoxSelected = false;
                        }
                        IsCheckBoxSelected = true;
                        SelectedEntryViewModel = obj as EntryViewModel;
                        UpdateOkButton();
                    },
                    DeSelectCheckBoxAction = (obj) =>
                    {
                        // Clears the selection entirely, unchecking the stored selection as well.
                        IsCheckBoxSelected = false;
                        if (SelectedEntryViewModel != null
                            && SelectedEntryViewModel.IsCheckBoxSelected)
                        {
                            SelectedEntryViewModel.IsCheckBoxSelected = false;
                        }
                        SelectedEntryViewModel = null;
                        UpdateOkButton();
                    },
                };
                vm.EntryClicked += VmOnEntryClicked;

                // A missing listing, or a row the listing has not loaded yet (null), yields a
                // loading placeholder, which EntryClick ignores.
                if (InternalListing == null) { vm.IsLoading = true; }
                else
                {
                    Model.BusinessLayer.Entry entry = InternalListing[index];
                    if (entry == null)
                    {
                        vm.IsLoading = true;
                    }
                    else
                    {
                        vm.IsLoading = false;
                        vm.Entry = entry;
                    }
                }

                // Only loaded rows are cached, so a placeholder is rebuilt on the next read and
                // picks up the entry once it arrives.
                if (!vm.IsLoading)
                {
                    lock (_entryViewModelCache)
                    {
                        _entryViewModelCache[index] = vm;
                    }
                }
                return vm;
            }
            // Setting a row is ignored.
            set
            {
                //no-op
            }
        }

        #endregion
    }
}
