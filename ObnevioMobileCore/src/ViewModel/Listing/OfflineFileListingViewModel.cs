/*
 * Shows and manages the files kept on the device, one folder at a time, and does every file
 * operation through the offline file manager resolved when the view model is created. Prepare
 * stores the navigation parameter, and Initialize hands it to OldInit, which picks the folder and
 * asks the listing to refresh. Every later folder change goes through OpenFolder and ends in the
 * same refresh. When the listing reports back, ListingOnRefreshed raises the derived properties so
 * the view redraws. ShouldShowMenu switches taps from opening to toggling and decides which
 * actions are offered. Each action works on the ids selected when it starts, then clears and
 * refreshes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Offline;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Upload;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Listing
{
    /// <summary>
    /// Listing of the files kept on the device (not the offline copies of repository entries),
    /// one folder at a time, starting at ParentId. A folder opens in place and Back walks up to
    /// the root; a document or image opens in the new-document screen, from where it can be
    /// edited or uploaded. Folders can be created, and files renamed, moved, copied and deleted,
    /// all through the offline file manager.
    /// </summary>
    public class OfflineFileListingViewModel
        : BaseEntryListingViewModel<OfflineFileListing, File, FileEntity>,
          IMvxViewModel<OfflineFileListingViewModelParameter>
    {
        /// <summary>
        /// Resolved once from the IoC container when the view model is constructed. Every folder
        /// lookup, name suggestion and file operation below goes through it.
        /// </summary>
        private readonly IOfflineFileManager _fileManager = Mvx.IoCProvider.Resolve<IOfflineFileManager>();
        /// <summary>
        /// Kept so Initialize can use what Prepare received. It stays null when Prepare is never
        /// called, and then Initialize falls back to the root.
        /// </summary>
        private OfflineFileListingViewModelParameter _parameter;

        public OfflineFileListingViewModel(IMvxNavigationService navigationService = null)
            : base(navigationService)
        {
            InternalListing = new OfflineFileListing();
            // The handler is attached once here and detached in Dispose, so each refresh, wherever
            // it is started, ends in ListingOnRefreshed.
            InternalListing.Refreshed += ListingOnRefreshed;
        }

        #region Properties

        /// <summary>
        /// Set when the listing is a tab of the local files screen rather than a screen of its own.
        /// </summary>
        public bool ShownInTabs { get; set; }

        /// <summary>
        /// Id of the folder being listed.
        /// </summary>
        public int ParentId { get; private set; }

        public bool IsFromSearchResult { get; set; }

        public OfflineFileListing Listing => InternalListing;

        /// <summary>
        /// Includes the folder id, so it changes as OpenFolder moves between folders; for example,
        /// folder 7 gives "OfflineFile7".
        /// </summary>
        public override string ID => "OfflineFile" + ParentId;

        public override EntryListingType Type => EntryListingType.LocalFile;

        public override bool ShouldShowStar => false;

        /// <summary>
        /// Compared live against the manager's root id, so it follows every change of ParentId.
        /// </summary>
        public override bool IsRoot => ParentId == _fileManager.RootDirectoryId;

        /// <summary>
        /// Name of the folder being listed; the device files title at the root.
        /// </summary>
        public string FolderName => IsRoot ? Strings.UI_OFFLINE_FILES : _fileManager.GetFile(ParentId)?.Name;

        public override string EmptyString => IsRoot ? Strings.UI_EMPTY_LOCAL_DOCUMENT : Strings.UI_EMPTY_FOLDER;

        public string NewEdocTitle => Strings.UI_CHOOSE_FILE;

        #endregion

        #region Initialization

        public void Prepare(OfflineFileListingViewModelParameter parameter)
        {
            _parameter = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // Runs after the base initialization. Without a parameter from Prepare, it lists the
            // root folder.
            OldInit(_parameter ?? new OfflineFileListingViewModelParameter { ParentId = _fileManager.RootDirectoryId });
        }

        /// <summary>
        /// A parent id of 0 means the root folder.
        /// </summary>
        public void OldInit(OfflineFileListingViewModelParameter parameter)
        {
            // Stored again so that callers who reach OldInit directly, without Prepare, still
            // leave _parameter set.
            _parameter = parameter;
            base.OldInit(parameter);
            IsFromSearchResult = parameter.IsFromSearchResult;
            // Any id that is not positive, such as 0 or -1, becomes the manager's root id.
            ParentId = parameter.ParentId > 0 ? parameter.ParentId : _fileManager.RootDirectoryId;
            // ClearAll runs before the listing is refreshed, the same order OpenFolder uses for
            // every later folder change.
            ClearAll();
            InternalListing.Refresh(ParentId);
        }

        #endregion

        #region Listing

        protected override void Refresh()
        {
            InternalListing.Refresh(ParentId);
        }

        private void ListingOnRefreshed(object sender, EventArgs e)
        {
            // These properties are computed from the listing and ParentId rather than stored, so
            // the view only sees new values when they are announced here. FolderName and IsRoot
            // change after OpenFolder or Back.
            RaisePropertyChanged(() => Initialized);
            RaisePropertyChanged(() => IsEmpty);
            RaisePropertyChanged(() => InitializedAndEmpty);
            RaisePropertyChanged(() => EmptyString);
            RaisePropertyChanged(() => FolderName);
            RaisePropertyChanged(() => IsRoot);
            // Raised last, once the properties already describe the new contents.
            OnListingUpdated(e);
        }

        private void OpenFolder(int folderId)
        {
            ClearAll();
            // ParentId is set before the refresh because the listing is asked for ParentId, and
            // ID, FolderName and IsRoot are all read from it.
            ParentId = folderId;
            InternalListing.Refresh(ParentId);
        }

        /// <summary>
        /// A folder opens in place; any other file opens in the new-document screen.
        /// </summary>
        public override void EntryClick(File entry)
        {
            if (entry == null)
            {
                return;
            }
            // In selection mode a tap toggles the row instead of opening it, so folders are not
            // entered while entries are being chosen.
            if (ShouldShowMenu)
            {
                ToggleEntrySelection(entry);
                return;
            }
            if (entry.IsDirectory)
            {
                OpenFolder(entry.Entity.Id);
                return;
            }
            // Any entry that is not a folder is handed to UrlViewModel, the same call UploadLocal
            // makes.
            new UrlViewModel().OpenOfflineUploadedFile(entry);
        }

        /// <summary>
        /// A long press, or the row's menu button, shows the pressed file's menu.
        /// </summary>
        public override void EntryLongClick(File entry)
        {
            // The menu is built from AvailableMenuItemsFor, so it always offers rename, move and
            // delete whatever the current selection is.
            DialogViewPresenter.ShowDialog<ListPickerDialogResult<MenuListPickerDialogItem>>(new MenuListPickerDialogViewModel
            {
                Title = entry.Entity.Name,
                Items = AvailableMenuItemsFor(entry)
            }, result =>
            {
                // A null or cancelled result runs nothing. Otherwise the chosen item's command
                // runs, and it puts the pressed entry in place before acting.
                if (result != null && !result.IsCanceled)
                {
                    result.SelectedItem.ItemCommand.Execute(null);
                }
            });
        }

        /// <summary>
        /// Walks up one folder; at the root the screen itself goes back.
        /// </summary>
        public override void Back()
        {
            if (IsRoot)
            {
                base.Back();
                return;
            }
            // When GetParent returns null, the root is listed instead.
            var parent = _fileManager.GetParent(ParentId);
            OpenFolder(parent?.Id ?? _fileManager.RootDirectoryId);
        }

        public void AddSelectedFile(File file)
        {
            AddEntry(file);
            // Capabilities depend on the selection count, so the menu is told to re-evaluate after
            // each change.
            NotifyMenuChange();
        }

        public void RemoveSelectedFile(File file)
        {
            RemoveEntry(file);
            NotifyMenuChange();
        }

        #endregion

        #region Capabilities

        private bool SelectionIsFilesOnly => Count > 0 && SelectedEntries.All(f => !f.IsDirectory);

        /// <summary>
        /// The creation actions are offered only outside selection mode. The move, copy and delete
        /// actions below need selection mode with at least one entry.
        /// </summary>
        public override bool CanAddContent => !ShouldShowMenu;
        public override bool CanCreateFolder => !ShouldShowMenu;
        public override bool CanCreateDocument => !ShouldShowMenu;
        public override bool CanTakePicture => !ShouldShowMenu;
        public override bool CanAddNote => !ShouldShowMenu;
        public override bool CanImportEdoc => !ShouldShowMenu;
        public override bool CanScan => !ShouldShowMenu;
        public override bool CanImportBriefCase => false;
        public override bool CanSearch => false;

        public override bool CanMove => ShouldShowMenu && Count > 0;
        public override bool CanCopy => ShouldShowMenu && Count > 0;
        public override bool CanMoveOrCopy => CanMove || CanCopy;
        public override bool CanDelete => ShouldShowMenu && Count > 0;
        /// <summary>
        /// Needs exactly one selected entry, because Rename reads only First.
        /// </summary>
        public override bool CanRename => ShouldShowMenu && IsSingleEntrySelected;

        /// <summary>
        /// Files can be opened for upload once the user is signed in to a repository.
        /// </summary>
        public override bool CanUploadLocal => ShouldShowMenu && IsSingleEntrySelected && !First.IsDirectory &&
                                               Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedIn;

        public override bool CanShare => false;
        public override bool CanShareEdoc => false;
        public override bool CanShareImage => false;
        public override bool CanRemoveFromOffline => false;
        public override bool CanMetadata => false;

        public override List<ContextMenuAction> AvailableMoreActions
        {
            get
            {
                // The order of adds is the order shown. For example, with two files selected the
                // list is MoveOrCopy then Delete, since Rename needs a single entry and
                // UploadLocal a single entry that is not a folder.
                var actions = new List<ContextMenuAction>();
                if (CanRename)
                {
                    actions.Add(ContextMenuAction.Rename);
                }
                if (CanMoveOrCopy)
                {
                    actions.Add(ContextMenuAction.MoveOrCopy);
                }
                if (CanDelete)
                {
                    actions.Add(ContextMenuAction.Delete);
                }
                if (CanUploadLocal)
                {
                    actions.Add(ContextMenuAction.UploadLocal);
                }
                return actions;
            }
        }

        /// <summary>
        /// The long-press menu acts on the pressed file alone.
        /// </summary>
        public override List<MenuListPickerDialogItem> AvailableMenuItemsFor(File entry)
        {
            var items = new List<MenuListPickerDialogItem>();
            if (entry == null)
            {
                return items;
            }
            // The commands are built for this entry and run only when chosen in EntryLongClick.
            // Move here goes to MoveOrCopy, so the picker still lets the user choose copy instead.
            items.Add(new MenuListPickerDialogItem { ItemText = Strings.UI_RENAME, ItemCommand = new MvvmCross.Commands.MvxCommand(() => SelectOnlyAndRun(entry, Rename)) });
            items.Add(new MenuListPickerDialogItem { ItemText = Strings.UI_MOVE, ItemCommand = new MvvmCross.Commands.MvxCommand(() => SelectOnlyAndRun(entry, MoveOrCopy)) });
            items.Add(new MenuListPickerDialogItem { ItemText = Strings.UI_DELETE, ItemCommand = new MvvmCross.Commands.MvxCommand(() => SelectOnlyAndRun(entry, Delete)) });
            return items;
        }

        private void SelectOnlyAndRun(File entry, Action action)
        {
            // ClearAll followed by AddEntry leaves the pressed entry as what First and
            // SelectedEntries return, and that is what Rename, MoveOrCopy and Delete read.
            ClearAll();
            AddEntry(entry);
            action();
        }

        #endregion

        #region Actions

        private NewDocumentViewModelRequest NewDocumentRequest(bool isNote = false)
        {
            // New documents go into the current folder as offline files. The suggested name comes
            // from the same manager call NewFolder uses, but with the last argument false instead
            // of true.
            return new NewDocumentViewModelRequest
            {
                ParentFolderId = ParentId,
                SuggestedName = _fileManager.GetSuggestedName(ParentId, Strings.UI_NEW_DOCUMENT, false),
                IsOfflineFile = true,
                IsNote = isNote
            };
        }

        protected override void NewCamera()
        {
            // The request is built inside the callback, so nothing is navigated to until
            // EnsureCameraPermission calls it back.
            EnsureCameraPermission(() =>
            {
                var request = NewDocumentRequest();
                request.IsInitiallyOpenedFromCamera = true;
                NavigatePublic<CameraViewModel, NewDocumentViewModelRequest>(request);
            });
        }

        protected override void NewPhoto()
        {
            EnsureGalleryPermission(() => NavigatePublic<AlbumListViewModel, NewDocumentViewModelRequest>(NewDocumentRequest()));
        }

        protected override void NewDocument()
        {
            NavigatePublic<NewDocumentViewModel, NewDocumentViewModelRequest>(NewDocumentRequest());
        }

        protected override void NewNote()
        {
            NavigatePublic<NewDocumentViewModel, NewDocumentViewModelRequest>(NewDocumentRequest(true));
        }

        protected override void NewScan()
        {
            NavigatePublic<ScannerListViewModel, NewDocumentViewModelRequest>(NewDocumentRequest());
        }

        protected override void NewAudio()
        {
            DialogViewPresenter.ShowDialog(new AudioRecorderDialogViewModel(), result =>
            {
                if (!result.IsCanceled)
                {
                    // A recording is not opened in a screen but queued as an import into the
                    // current folder, using the path, type and name the recorder returned.
                    UrlViewModel.Queue(new ImportEdocContext { IsAudio = true, Type = ImportContextType.EdocOffline, Path = result.Path, Extension = result.Extension, MimeType = result.MimeType, ParentId = ParentId, SuggestedFileName = result.Filename });
                }
            });
        }

        /// <summary>
        /// Asks for a name, suggesting one that is free in this folder, and creates the folder.
        /// </summary>
        protected override void NewFolder()
        {
            var dialog = new TextboxDialogViewModel
            {
                Title = Strings.UI_NEW_FOLDER,
                Hint = Strings.UI_NEW_FOLDER_NAME,
                Text = _fileManager.GetSuggestedName(ParentId, Strings.UI_NEW_FOLDER, true),
                EmptyErrorMessage = Strings.MSG_EMPTY_FOLDER_NAME
            };
            DialogViewPresenter.ShowDialog(dialog, result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }
                // Surrounding spaces are trimmed before the name is sent. A null from
                // CreateDirectory means no folder was made, so neither the toast nor the refresh
                // happens.
                var name = result.Text.Trim();
                if (_fileManager.CreateDirectory(ParentId, name) != null)
                {
                    _fileManager.ShowCreateDirectoryToast(name);
                    Refresh();
                }
            });
        }

        protected override void Rename()
        {
            // Only a single selection is renamed; with none or several selected, nothing happens.
            if (!IsSingleEntrySelected)
            {
                return;
            }
            // Captured before the dialog, so the callback renames this file even if the selection
            // changes meanwhile.
            var file = First;
            var dialog = new TextboxDialogViewModel
            {
                Title = Strings.UI_RENAME,
                Text = file.Entity.Name,
                EmptyErrorMessage = Strings.MSG_EMPTY_ENTRY_NAME
            };
            DialogViewPresenter.ShowDialog(dialog, result =>
            {
                if (result.IsCanceled)
                {
                    // On cancel, SyncSelected runs and the listing is not refreshed.
                    SyncSelected();
                    return;
                }
                var name = result.Text.Trim();
                // An unchanged name skips RenameFile and goes straight to the clear and refresh. A
                // false from RenameFile shows the conflict message and leaves the selection and
                // listing as they were.
                if (name != file.Entity.Name && !_fileManager.RenameFile(file.Entity.Id, name))
                {
                    ShowError(Strings.MSG_NAME_CONFLICTION);
                    return;
                }
                ClearAll();
                Refresh();
            });
        }

        /// <summary>
        /// Asks for confirmation, then deletes the selected files and folders.
        /// </summary>
        protected override void Delete()
        {
            // Ids are copied before the confirmation dialog, so the deletion uses the selection as
            // it was when Delete began.
            var ids = SelectedEntries.Select(f => f.Entity.Id).ToList();
            if (ids.Count == 0)
            {
                return;
            }
            ShowMessageDialog(Strings.UI_DELETE, Strings.MSG_DELETE_ENTRIES, result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }
                // The toast shows the count only on success, but the clear and refresh run either
                // way so the listing shows what is actually left.
                if (_fileManager.DeleteFiles(ids))
                {
                    _fileManager.ShowDeleteToast(ids.Count);
                }
                ClearAll();
                Refresh();
            }, true);
        }

        protected override void Move()
        {
            // Move and Copy each fix one operation, so the picker hides the choice: move is
            // checked for Move and unchecked for Copy.
            MoveOrCopy(true, false);
        }

        protected override void Copy()
        {
            MoveOrCopy(false, true);
        }

        protected override void MoveOrCopy()
        {
            // With both flags true, the user can switch between move and copy in the picker, with
            // move checked first.
            MoveOrCopy(true, true);
        }

        /// <summary>
        /// Lets the user pick the destination folder, and move or copy when both are allowed. A
        /// selected folder cannot be its own destination or one under it.
        /// </summary>
        private void MoveOrCopy(bool canMove, bool canCopy)
        {
            var ids = SelectedEntries.Select(f => f.Entity.Id).ToList();
            if (ids.Count == 0)
            {
                return;
            }
            var picker = new OfflineFilePickerDialogViewModel
            {
                AllowMoveCopySelection = canMove && canCopy,
                IsMoveToChecked = canMove
            };
            // The picker starts at the current folder in picker mode and receives the selected
            // ids.
            picker.Init(new OfflineFileListingViewModelParameter
            {
                ParentId = ParentId,
                IsMoveOrCopy = true,
                IsPickerMode = true,
                SelectedEntryIDs = ids
            });
            DialogViewPresenter.ShowDialog(picker, result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }
                // The picker's result decides the operation, and FileId is the destination folder.
                // A toast appears only when the manager reports success.
                if (result.IsMove)
                {
                    if (_fileManager.MoveFiles(ids, result.FileId))
                    {
                        _fileManager.ShowMoveToast(ids.Count);
                    }
                }
                else if (_fileManager.CopyFiles(ids, result.FileId))
                {
                    _fileManager.ShowCopyToast(ids.Count);
                }
                // Runs whether or not the operation succeeded.
                ClearAll();
                Refresh();
            });
        }

        /// <summary>
        /// Opens the selected file in the new-document screen, where it is uploaded.
        /// </summary>
        protected override void UploadLocal()
        {
            if (IsSingleEntrySelected && !First.IsDirectory)
            {
                // The file is taken before ClearAll, because First is read from the selection.
                var file = First;
                ClearAll();
                new UrlViewModel().OpenOfflineUploadedFile(file);
            }
        }

        /// <summary>
        /// Asks for the device check or the passcode when the user is signed out and a passcode
        /// is set; a failed or cancelled check leaves the screen.
        /// </summary>
        public void EnsureAuthenticated()
        {
            // No check is needed when the user is signed in or when the local repository has no
            // passcode.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedIn ||
                !Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UsePasscode)
            {
                return;
            }
            // An earlier successful check is reused, except when the listing was opened from a
            // search result, which always asks again.
            if (Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated && !IsFromSearchResult)
            {
                return;
            }
            // Success marks the offline manager authenticated so later checks pass. Cancelling
            // calls this class's Back, which walks up one folder when not at the root. An error is
            // shown first and then goes back the same way.
            RunOfflineAuthentication(
                () => Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated = true,
                () => Back(),
                error => ShowError(error, ignore => Back()));
        }

        #endregion

        public override void Dispose()
        {
            // Detaches the handler attached in the constructor so the listing holds no reference
            // to this disposed view model.
            InternalListing.Refreshed -= ListingOnRefreshed;
            base.Dispose();
        }
    }
}
