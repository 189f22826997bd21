/*
 * Holds the selection, the context-menu wiring and the action-availability flags shared by
 * MvvmCross entry listing screens. Selected entries live in one dictionary keyed by entity
 * EntryID. AddEntry, RemoveEntry and ClearAll change that dictionary, and Count drives the menu,
 * toolbar and swipe flags that NotifyMenuChange re-announces to bindings. Each ContextMenuAction
 * is paired with a label in ContextMenuItemNames and, for most actions, with a command in
 * ContextMenuItemCommands; MoreMenu filters actions through the virtual Can* flags, shows them in
 * a picker dialog and runs the chosen command. The command targets, Can* flags and per-entry
 * methods are no-ops or false here, so derived listings decide what is offered and what it does. A
 * second group of properties mirrors the task manager's detail progress view model and is kept
 * current by the handler that InitListener attaches.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel.Listing
{
    /// <summary>
    /// The type parameters tie a listing to its entry wrapper and the entity inside that wrapper.
    /// The constraints are what make entry.Entity.EntryID available here, and that ID is the
    /// selection key used throughout the class.
    /// </summary>
    public abstract class BaseEntryListingViewModel<TEntryListing, TEntry, TEntryEntity> : BaseListingViewModel<TEntryListing, TEntry>,
        IBaseEntryClipboardSource<TEntryListing, TEntry, TEntryEntity>
        where TEntryListing : BaseEntryListing<TEntry, TEntryEntity>
        where TEntry : BaseEntry<TEntryEntity>
        where TEntryEntity : IBaseEntryEntity
    {
        /// <summary>
        /// Abstract, so every concrete listing must supply this identifier; its meaning is set in
        /// the derived class.
        /// </summary>
        public abstract string ID { get; }

        /// <summary>
        /// Abstract listing kind that each derived listing reports.
        /// </summary>
        public abstract EntryListingType Type { get; }

        /// <summary>
        /// Resolves the user settings manager on every read, so the result follows the current
        /// setting rather than one captured when the listing was built.
        /// </summary>
        public virtual bool ShouldShowStar
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasStarredFeature;
            }
        }

        /// <summary>
        /// The current selection, keyed by the entity's EntryID, so one entity is held at most
        /// once. Count, First, Contains, SelectedEntryIDs and SelectedEntries all read from here,
        /// and only AddEntry, RemoveEntry and ClearAll change it.
        /// </summary>
        private readonly Dictionary<int, TEntry> _selectedEntries = new Dictionary<int, TEntry>();
        /// <summary>
        /// Label for each context-menu action, read by the *Text properties below and by MoreMenu.
        /// The values are taken from Strings once, when the instance is created. RemoveFromOffline
        /// gets the plain delete label on Windows desktop and the remove-from-offline label on
        /// every other platform and device. Some keys here, such as ShareEdoc, ShareImage and
        /// ShareText, have a label but no command in ContextMenuItemCommands.
        /// </summary>
        public Dictionary<ContextMenuAction, string> ContextMenuItemNames = new Dictionary<ContextMenuAction, string>()
        {
            {ContextMenuAction.AddToLibrary, Strings.UI_ADD_TO_LIBRARY},
            {ContextMenuAction.Copy, Strings.UI_COPY_TO},
            {ContextMenuAction.Delete, Strings.UI_DELETE},
            {ContextMenuAction.Email, Strings.UI_SEND_AS_EMAIL},
            {ContextMenuAction.SecureShare, Strings.UI_SECURE_SHARE},
            {ContextMenuAction.Move, Strings.UI_MOVE_TO},
            {ContextMenuAction.MoveOrCopy, Strings.UI_MOVE_OR_COPY},
            {ContextMenuAction.Print, Strings.UI_PRINT},
            {ContextMenuAction.RemoveFromLibrary, Strings.UI_REMOVE_FROM_LIBRARY },
            {ContextMenuAction.Rename, Strings.UI_RENAME},
            {ContextMenuAction.Metadata, Strings.UI_FIELDS},
	        {ContextMenuAction.Business, Strings.UI_PROCESSES},
            {ContextMenuAction.Properties, Strings.UI_PROPERTIES},
            {ContextMenuAction.Offline, Strings.UI_MAKE_OFFLINE},
            {ContextMenuAction.ShareEdoc, Strings.UI_SHARE_EDOC},
            {ContextMenuAction.ShareImage, Strings.UI_SHARE_IMAGE},
            {ContextMenuAction.ShareImagePdf, Strings.UI_SHARE_IMAGE_AS_PDF},
            {ContextMenuAction.ShareImageTiff, Strings.UI_SHARE_IMAGE_AS_TIFF},
            {ContextMenuAction.ShareText, Strings.UI_SHARE_TEXT},
            {ContextMenuAction.Share, Strings.UI_SHARE},
            {ContextMenuAction.UploadLocal, Strings.UI_SAVE_TO_REPOSITORY},
            {ContextMenuAction.Star, Strings.UI_ADD_STAR},
            {ContextMenuAction.Unstar, Strings.UI_REMOVE_STAR},
            {ContextMenuAction.RemoveFromOffline, (Core.BaseApp.Platform == PlatformType.Windows && Core.BaseApp.Device == DeviceType.Desktop) ? Strings.UI_DELETE : Strings.UI_REMOVE_FROM_OFFLINE},
            {ContextMenuAction.CopyPath, Strings.UI_COPY_ENTRY_PATH},
            {ContextMenuAction.Sign, Strings.UI_DIGITAL_SIGNATURE},
            {ContextMenuAction.Verify, Strings.UI_VERIFY},
            {ContextMenuAction.Export, Strings.UI_EXPORTBRIEFCASE},
            {ContextMenuAction.CheckIn, Strings.UI_CHECKINDOCUMENT},
            {ContextMenuAction.CheckOut, Strings.UI_CHECKOUTDOCUMENT},
            {ContextMenuAction.CheckOutDetail, Strings.UI_CHECKOUTDETAIL},
            {ContextMenuAction.UndoCheckOut, Strings.UI_UNDOCHECKOUTDOCUMENT},
            {ContextMenuAction.Tags, Strings.UI_TAGS},
            {ContextMenuAction.StartNewVersion, Strings.UI_STARTNEWVERSION},
            {ContextMenuAction.Address, Strings.UI_ADDRESS},
            {ContextMenuAction.DocumentMetadata, Strings.UI_METADATA},
            {ContextMenuAction.Purge, Strings.UI_PURGE},
            {ContextMenuAction.Restore, Strings.UI_RESTORE},
            {ContextMenuAction.RecycledItemProperties, Strings.UI_PROPERTIES},
        };

        /// <summary>
        /// Command run for each action picked in MoreMenu; the constructor fills it once. MoreMenu
        /// indexes this map and the names map by the same key, so an action added to
        /// AvailableMoreActions needs an entry in both maps, or the lookup throws
        /// KeyNotFoundException.
        /// </summary>
        public Dictionary<ContextMenuAction, ICommand> ContextMenuItemCommands = new Dictionary<ContextMenuAction, ICommand>();
        /// <summary>
        /// Each command getter builds an MvxCommand around a virtual method of this instance.
        /// Because the method group dispatches virtually, a stored command still calls a derived
        /// override when it executes, even though it was created in the base constructor.
        /// </summary>
        protected BaseEntryListingViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            ContextMenuItemCommands.Add(ContextMenuAction.AddToLibrary, AddToLibraryCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.Copy, CopyCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.Delete, DeleteCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.Email, EmailCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.SecureShare, SecureShareCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.Move, MoveCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.MoveOrCopy, MoveOrCopyCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.Print, PrintCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.RemoveFromLibrary, RemoveFromLibraryCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.Rename, RenameCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.Business, BusinessProcessCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.Metadata, MetadataCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.Properties, PropertiesCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.DocumentMetadata, ShowDocumentMetadataCommand);
            // On iOS the offline action runs MakeOfflineAndKeepDeviceAwake; on every other
            // platform it runs MakeOffline. The choice is fixed once, when the instance is built.
            ContextMenuItemCommands.Add(ContextMenuAction.Offline, BaseApp.Platform == PlatformType.iOS ? OfflineWithDeviceAwakeCommand : OfflineCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.Share, ShareCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.UploadLocal, UploadLocalCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.Star, StarCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.Unstar, UnstarCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.RemoveFromOffline, RemoveFromOfflineCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.CopyPath, CopyPathCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.Sign, SignCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.Verify, VerifyCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.Export, ExportCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.CheckIn, CheckInCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.CheckOut, CheckOutCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.CheckOutDetail, CheckOutDetailCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.UndoCheckOut, UndoCheckOutCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.Tags, TagsCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.StartNewVersion, StartNewVersionCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.Address, AddressCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.Purge, PurgeCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.Restore, RestoreCommand);
            ContextMenuItemCommands.Add(ContextMenuAction.RecycledItemProperties, RecycledItemPropertiesCommand);
        }

        /// <summary>
        /// The label properties from here to the command block read a localized string from Strings
        /// on every get and hold no state of their own.
        /// </summary>
        public string DownloadError
        {
            get
            {
                return Strings.UI_ERROR_DOWNLOADING_BF;
            }
        }

        public string NewNoteText
        {
            get
            {
                return Strings.UI_NEW_TEXT;
            }
        }
        public string AddText
        {
            get
            {
                return Strings.UI_ADD;
            }
        }
        public string SearchHint
        {
            get
            {
                return Strings.UI_SEARCHBAR_HINT;
            }
        }
        public string NewEdocTitle
        {
            get
            {
                return Strings.UI_EDOC_TITLE;
            }
        }
        public string AddItemsText
        {
            get
            {
                return Strings.UI_ADD_ITEMS;
            }
        }
        public string NewEdocText
        {
            get
            {
                return Strings.UI_NEW_EDOC;
            }
        }
        public string NewDocumentText
        {
            get
            {
                return Strings.UI_NEW_DOCUMENT;
            }
        }
        public string NewFolderText
        {
            get
            {
                return Strings.UI_NEW_FOLDER;
            }
        }
        public string NewAudioText
        {
            get
            {
                return Strings.UI_RECORD_AUDIO;
            }
        }
        public string NewPhotoText
        {
            get
            {
                return Strings.UI_NEW_PHOTO;
            }
        }
        public string NewBriefCaseText
        {
            get
            {
                return Strings.UI_NEW_BRIEFCASE;
            }
        }
        public string NewCameraText
        {
            get
            {
                return Strings.UI_NEW_CAMERA;
            }
        }
        public string NewScanText
        {
            get
            {
                return Strings.UI_NEW_SCAN;
            }
        }

        public string IsLoadingText
        {
            get
            {
                return Strings.UI_LOADING;
            }
        }
        public string NewOneDriveText
        {
            get
            {
                return Strings.UI_NEW_ONE_DRIVE;
            }
        }

        public string NewOneDriveBusinessText
        {
            get
            {
                return Strings.UI_NEW_ONE_DRIVE_BUSINESS;
            }
        }

        public string NewGoogleDriveText
        {
            get
            {
                return Strings.UI_NEW_GOOGLE_DRIVE;
            }
        }

        /// <summary>
        /// Every command getter returns a new MvxCommand on each read, with no CanExecute
        /// predicate, so the command always reports itself executable and two reads give two
        /// different objects. Whether an action is offered comes from the Can* flags, not from the
        /// command.
        /// </summary>
        public ICommand MoveCommand
        {
            get
            {
                return new MvxCommand(Move);
            }
        }
        public ICommand CopyCommand
        {
            get
            {
                return new MvxCommand(Copy);
            }
        }
        public ICommand MoveOrCopyCommand
        {
            get
            {
                return new MvxCommand(MoveOrCopy);
            }
        }
        public ICommand DeleteCommand
        {
            get
            {
                return new MvxCommand(Delete);
            }
        }
        public ICommand AddToLibraryCommand
        {
            get
            {
                return new MvxCommand(AddToLibrary);
            }
        }
        public ICommand RemoveFromLibraryCommand
        {
            get
            {
                return new MvxCommand(RemoveFromLibrary);
            }
        }
        public ICommand RenameCommand
        {
            get
            {
                return new MvxCommand(Rename);
            }
        }
        public ICommand ExportCommand
        {
            get
            {
                return new MvxCommand(Export);
            }
        }
        public ICommand CheckInCommand
        {
            get
            {
                return new MvxCommand(CheckIn);
            }
        }
        public ICommand CheckOutCommand
        {
            get
            {
                return new MvxCommand(CheckOut);
            }
        }
        public ICommand CheckOutDetailCommand
        {
            get
            {
                return new MvxCommand(CheckOutDetail);
            }
        }
        public ICommand StartNewVersionCommand
        {
            get
            {
                return new MvxCommand(StartNewVersion);
            }
        }
        public ICommand UndoCheckOutCommand
        {
            get
            {
                return new MvxCommand(UndoCheckOut);
            }
        }
        public ICommand TagsCommand
        {
            get
            {
                return new MvxCommand(Tags);
            }
        }
        public ICommand ShareCommand
        {
            get
            {
                return new MvxCommand(Share);
            }
        }
        public ICommand ShowDocumentMetadataCommand
        {
            get
            {
                return new MvxCommand(ShowDocumentMetadata);
            }
        }
        public ICommand EmailCommand
        {
            get
            {
                return new MvxCommand(Email);
            }
        }
        public ICommand SecureShareCommand
        {
            get
            {
                return new MvxCommand(SecureShare);
            }
        }
        public ICommand PrintCommand
        {
            get
            {
                return new MvxCommand(Print);
            }
        }
        public ICommand BusinessProcessCommand
        {
            get
            {
                return new MvxCommand(ShowBusinessProcess);
            }
        }
        public ICommand MetadataCommand
        {
            get
            {
                return new MvxCommand(ShowMetadata);
            }
        }
        public ICommand PropertiesCommand
        {
            get
            {
                return new MvxCommand(ShowProperties);
            }
        }
        public ICommand OfflineCommand
        {
            get
            {
                return new MvxCommand(MakeOffline);
            }
        }
        /// <summary>
        /// This command is the one the constructor maps to the offline action on iOS.
        /// </summary>
        public ICommand OfflineWithDeviceAwakeCommand
        {
            get
            {
                return new MvxCommand(MakeOfflineAndKeepDeviceAwake);
            }
        }
        public ICommand ShareEdocCommand
        {
            get
            {
                return new MvxCommand(ShareEdoc);
            }
        }
        public ICommand ShareImageCommand
        {
            get
            {
                return new MvxCommand(ShareImage);
            }
        }
        public ICommand ShareImagePdfCommand
        {
            get
            {
                return new MvxCommand(ShareImagePdf);
            }
        }
        public ICommand ShareImageTiffCommand
        {
            get
            {
                return new MvxCommand(ShareImageTiff);
            }
        }
        public ICommand ShareTextCommand
        {
            get
            {
                return new MvxCommand(ShareText);
            }
        }
        public ICommand NewFolderCommand
        {
            get
            {
                return new MvxCommand(NewFolder);
            }
        }
        public ICommand NewDocumentCommand
        {
            get
            {
                return new MvxCommand(NewDocument);
            }
        }
        public ICommand NewAudioCommand
        {
            get
            {
                return new MvxCommand(NewAudio);
            }
        }
        public ICommand NewBriefCaseCommand
        {
            get
            {
                return new MvxCommand(NewBriefCase);
            }
        }
        public ICommand NewPhotoCommand
        {
            get
            {
                return new MvxCommand(NewPhoto);
            }
        }
        public ICommand NewCameraCommand
        {
            get
            {
                return new MvxCommand(NewCamera);
            }
        }
        public ICommand NewScanCommand
        {
            get
            {
                return new MvxCommand(NewScan);
            }
        }
        public ICommand NewNoteCommand
        {
            get
            {
                return new MvxCommand(NewNote);
            }
        }
        public ICommand NewOneDriveCommand
        {
            get
            {
                return new MvxCommand(NewOneDrive);
            }
        }
        public ICommand NewOneDriveBusinessCommand
        {
            get
            {
                return new MvxCommand(NewOneDriveBusiness);
            }
        }
        public ICommand NewGoogleDriveCommand
        {
            get
            {
                return new MvxCommand(NewGoogleDrive);
            }
        }
        public ICommand UploadLocalCommand
        {
            get
            {
                return new MvxCommand(UploadLocal);
            }
        }
        public ICommand StarCommand
        {
            get
            {
                return new MvxCommand(Star);
            }
        }
        public ICommand UnstarCommand
        {
            get
            {
                return new MvxCommand(Unstar);
            }
        }
        public ICommand RemoveFromOfflineCommand
        {
            get
            {
                return new MvxCommand(RemoveFromOffline);
            }
        }
        public ICommand CopyPathCommand
        {
            get
            {
                return new MvxCommand(CopyPath);
            }
        }

        public ICommand SignCommand
        {
            get
            {
                return new MvxCommand(Sign);
            }
        }

        public ICommand VerifyCommand
        {
            get
            {
                return new MvxCommand(Verify);
            }
        }

        public ICommand AddressCommand
        {
            get
            {
                return new MvxCommand(Address);
            }
        }

        public ICommand PurgeCommand
        {
            get
            {
                return new MvxCommand(Purge);
            }
        }

        public ICommand RestoreCommand
        {
            get
            {
                return new MvxCommand(Restore);
            }
        }

        public ICommand RecycledItemPropertiesCommand
        {
            get
            {
                return new MvxCommand(ShowRecycledItemProperties);
            }
        }

        /// <summary>
        /// Targets of the commands above. Each does nothing in this class, and a derived listing
        /// overrides the ones it offers. If an action's Can* flag is true but its target is not
        /// overridden, picking the action has no effect.
        /// </summary>
        protected virtual void Move (){ }
        protected virtual void Copy(){ }
        protected virtual void MoveOrCopy() { }
        protected virtual void Delete(){ }
        protected virtual void AddToLibrary() { }
        protected virtual void RemoveFromLibrary() { }
        protected virtual void Rename(){ }
        protected virtual void Export(){ }
        protected virtual void CheckIn(){ }
        protected virtual void CheckOut(){ }
        protected virtual void CheckOutDetail(){ }
        protected virtual void StartNewVersion(){ }
        protected virtual void UndoCheckOut(){ }
        protected virtual void Tags(){ }
        protected virtual void SecureShare(){ }
        protected virtual void Email(){ }
        protected virtual void Share(){ }
        protected virtual void ShowDocumentMetadata() { }
        protected virtual void Print(){ }
        protected virtual void ShowBusinessProcess(){ }
        protected virtual void ShowMetadata(){ }
        protected virtual void ShowProperties(){ }
        protected virtual void MakeOffline(){ }
        protected virtual void MakeOfflineAndKeepDeviceAwake() { }
        protected virtual void ShareEdoc() { }
        protected virtual void ShareImage() { }
        protected virtual void ShareImagePdf() { }
        protected virtual void ShareImageTiff() { }
        protected virtual void ShareText() { }
        protected virtual void NewFolder() { }
        protected virtual void NewDocument() { }
        protected virtual void NewAudio() { }
        protected virtual void NewBriefCase() { }
        protected virtual void NewPhoto() { }
        protected virtual void NewCamera() { }
        protected virtual void NewScan() { }
        protected virtual void NewNote() { }
        protected virtual void NewOneDrive() { }
        protected virtual void NewOneDriveBusiness() { }
        protected virtual void NewGoogleDrive() { }
        protected virtual void UploadLocal() { }
        protected virtual void Star() { }
        protected virtual void Unstar() { }
        protected virtual void RemoveFromOffline() { }
        protected virtual void CopyPath() { }
        protected virtual void Sign() { }
        protected virtual void Verify() { }
        protected virtual void Address() { }
        protected virtual void Purge() { }
        protected virtual void Restore() { }
        protected virtual void ShowRecycledItemProperties() { }

        /// <summary>
        /// Only switches into long-click mode; it does not put the entry into the selection, which
        /// is left to AddEntry. SyncSelected reads this flag and ClearAll resets it.
        /// </summary>
        public override void EntryLongClick(TEntry entry)
        {
            IsLongClick = true;
        }

        /// <summary>
        /// A null entry is ignored. An entry whose EntryID is already selected replaces the stored
        /// wrapper, so the count does not grow. For example, adding IDs 5, 7 and 5 leaves Count at
        /// 2, with the latest wrapper stored under 5. No change notification is raised here, so the
        /// caller runs NotifyMenuChange to refresh the bound flags.
        /// </summary>
        public override void AddEntry(TEntry entry)
        {
            if (entry == null)
            {
                return;
            }

            if (_selectedEntries.ContainsKey(entry.Entity.EntryID))
            {
                // The same EntryID is already selected, so the newer wrapper overwrites the old
                // one and the key set stays the same.
                _selectedEntries[entry.Entity.EntryID] = entry;
            }
            else
            {
                _selectedEntries.Add(entry.Entity.EntryID, entry);
            }
        }

        /// <summary>
        /// Removes by EntryID, so any wrapper carrying the same ID ends that selection. A null
        /// entry or an ID that is not selected is ignored. Like AddEntry, this raises no
        /// notification.
        /// </summary>
        public override void RemoveEntry(TEntry entry)
        {
            if (entry != null)
            {
                if (_selectedEntries.ContainsKey(entry.Entity.EntryID))
                {
                    _selectedEntries.Remove(entry.Entity.EntryID);
                }
            }
        }

        /// <summary>
        /// Returns default(TEntry), which is null for a reference type, when Count is zero.
        /// Otherwise it takes the first pair in the dictionary's enumeration order. Dictionary does
        /// not specify that order, so after removals this need not be the earliest selected entry.
        /// </summary>
        public TEntry First
        {
            get
            {
                if(Count == 0)
                {
                    return default(TEntry);
                }
                return _selectedEntries.First().Value;
            }
        }

        /// <summary>
        /// Compares by EntryID, not by reference. Unlike AddEntry, this does not screen out null,
        /// so the caller passes a non-null entry with a non-null Entity.
        /// </summary>
        public bool Contains(TEntry entry)
        {
            return _selectedEntries.ContainsKey(entry.Entity.EntryID);
        }

        /// <summary>
        /// A no-op in this class; a derived listing supplies the toggling. The doNotRefreshListing
        /// argument is not read here.
        /// </summary>
        public virtual void ToggleEntrySelection(TEntry entry, bool doNotRefreshListing = false)
        {
        }

        /// <summary>
        /// A plain virtual auto-property that raises no change notification in this class.
        /// </summary>
        public virtual TEntry HighlightedEntry { get; set; }
        /// <summary>
        /// Always true here, so listings show selection checkboxes unless a derived class overrides
        /// this.
        /// </summary>
        public override bool ShouldShowCheckbox
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Set by EntryLongClick and cleared by ClearAll. While it is true, SyncSelected clears the
        /// selection.
        /// </summary>
        public virtual bool IsLongClick { get; set; }
        /// <summary>
        /// ToList builds a new list on each read, so changing the returned list does not change the
        /// selection. The IDs follow the dictionary's enumeration order.
        /// </summary>
        public List<int> SelectedEntryIDs
        {
            get
            {
                return _selectedEntries.Keys.ToList();
            }
        }
        /// <summary>
        /// Returns a new, empty list on every read.
        /// </summary>
        public List<int> SelectedEntryPages
        {
            get
            {
                return new List<int>();
            }
        }
        /// <summary>
        /// A new list on each read, in the same order as SelectedEntryIDs; edits to it leave the
        /// selection unchanged.
        /// </summary>
        public List<TEntry> SelectedEntries
        {
            get
            {
                return _selectedEntries.Values.ToList();
            }
        }
        
        /// <summary>
        /// Defaults to the base listing's InternalListing.
        /// </summary>
        public virtual TEntryListing SourceListing
        {
            get
            {
                return InternalListing;
            }
        }

        /// <summary>
        /// default(TEntry) here. A derived listing may return the entry a picker starts from.
        /// </summary>
        public virtual TEntry PickerRootEntry
        {
            get
            {
                return default(TEntry);
            }
        }

        /// <summary>
        /// Virtual, and ShouldShowMenu, IsSingleEntrySelected, First and ClipboardEntriesCountText
        /// all read it, so an override changes all of them together. ClearAll tests the
        /// dictionary's own Count instead.
        /// </summary>
        public virtual int Count
        {
            get
            {
                return _selectedEntries.Count;
            }
        }
        
        /// <summary>
        /// Leaves long-click mode and empties the selection. NotifyMenuChange runs only when
        /// something was selected, because otherwise no Count-based flag has changed. The
        /// ClearSelectionEventArgs update is raised on every call, including when the selection was
        /// already empty.
        /// </summary>
        public override void ClearAll()
        {
            IsLongClick = false;
            if (_selectedEntries.Count > 0)
            {
                _selectedEntries.Clear();
                NotifyMenuChange();
            }
            OnListingUpdated(new ClearSelectionEventArgs());
        }

        /// <summary>
        /// Clears the selection only while in long-click mode; outside that mode the call does
        /// nothing. ClearAll also resets IsLongClick, so a second call in a row is a no-op.
        /// </summary>
        public void SyncSelected()
        {
            if (IsLongClick)
            {
                ClearAll();
            }
        }

        /// <summary>
        /// Raises PropertyChanged for each selection-dependent flag and label so that bound menus,
        /// toolbars and buttons re-read them. Call it after any change to the selection, because
        /// AddEntry and RemoveEntry do not. A new flag that depends on the selection must be added
        /// to this list for bound views to refresh it.
        /// </summary>
        public override void NotifyMenuChange()
        {
            RaisePropertyChanged(() => ClipboardEntriesCountText);
            RaisePropertyChanged(() => ShouldShowMenu);
            RaisePropertyChanged(() => CanAddContent);
            RaisePropertyChanged(() => ShouldShowToolbar);
            RaisePropertyChanged(() => IsSingleEntrySelected);
            RaisePropertyChanged(() => CanMetadata);
            RaisePropertyChanged(() => CanDocumentMetadata);
            RaisePropertyChanged(() => CanBP);
            RaisePropertyChanged(() => CanAddToLibrary);
            RaisePropertyChanged(() => CanCopy);
            RaisePropertyChanged(() => CanCopyPath);
            RaisePropertyChanged(() => CanDelete);
            RaisePropertyChanged(() => CanEmail);
            RaisePropertyChanged(() => CanSecureShare);
            RaisePropertyChanged(() => CanMove);
            RaisePropertyChanged(() => CanMoveOrCopy);
            RaisePropertyChanged(() => CanPrint);
            RaisePropertyChanged(() => CanOffline);
            RaisePropertyChanged(() => CanRemoveFromOffline);
            RaisePropertyChanged(() => CanRemoveFromLibrary);
            RaisePropertyChanged(() => CanRename);
            RaisePropertyChanged(() => CanViewProperties);
            RaisePropertyChanged(() => CanShare);
            RaisePropertyChanged(() => CanShareEdoc);
            RaisePropertyChanged(() => CanShareImage);
            RaisePropertyChanged(() => CanShareText);
            RaisePropertyChanged(() => CanStar);
            RaisePropertyChanged(() => CanUnstar);
            RaisePropertyChanged(() => CanUploadLocal);
            RaisePropertyChanged(() => CanSign);
            RaisePropertyChanged(() => CanVerify); 
            RaisePropertyChanged(() => CanTags);
            RaisePropertyChanged(() => CanCheckOutDetail);
            RaisePropertyChanged(() => CanUndoCheckOut);
            RaisePropertyChanged(() => CanCheckIn);
            RaisePropertyChanged(() => CanCheckOut);
            RaisePropertyChanged(() => CanCreateFolder);
            RaisePropertyChanged(() => CanCreateDocument);
            RaisePropertyChanged(() => CanTakePicture);
            RaisePropertyChanged(() => CanImportEdoc);
            RaisePropertyChanged(() => CanImportBriefCase);
            RaisePropertyChanged(() => CanStartNewVersion);
            RaisePropertyChanged(() => CanAddress);
            RaisePropertyChanged(() => CanRestore);
            RaisePropertyChanged(() => CanPurge);
            RaisePropertyChanged(() => ShouldShowMenu);
            RaisePropertyChanged(() => CanViewRecycledItemProperties);
        }

        /// <summary>
        /// The count followed by a space and the localized selected word. With three entries
        /// selected it is "3 " followed by Strings.UI_SELECTED.
        /// </summary>
        public string ClipboardEntriesCountText
        {
            get
            {
                return Count.ToString() + " " + Strings.UI_SELECTED;
            }
        }

        /// <summary>
        /// True as soon as at least one entry is selected.
        /// </summary>
        public override bool ShouldShowMenu
        {
            get
            {
                return Count > 0;
            }
        }

        /// <summary>
        /// The inverse of ShouldShowMenu. With Count 0 the toolbar shows and the menu hides; with
        /// Count 1 or more the two swap.
        /// </summary>
        public virtual bool ShouldShowToolbar
        {
            get
            {
                return !ShouldShowMenu;
            }
        }

        /// <summary>
        /// True only when exactly one entry is selected. A count of 0, or of 2 or more, gives
        /// false.
        /// </summary>
        public bool IsSingleEntrySelected
        {
            get
            {
                return Count == 1;
            }
        }

        /// <summary>
        /// Follows ShouldShowToolbar, so swiping an entry is allowed only while nothing is
        /// selected.
        /// </summary>
        public virtual bool CanEntrySwipe
        {
            get
            {
                return ShouldShowToolbar;
            }
        }

        /// <summary>
        /// False in this class; a derived listing overrides it for its root view.
        /// </summary>
        public virtual bool IsRoot { get { return false; } }

        /// <summary>
        /// Guard flag that MoreMenu sets and that its dialog callback clears.
        /// </summary>
        public bool IsShowingContextMenu { get; set; }

        /// <summary>
        /// Each *Text property looks up ContextMenuItemNames, so changing a label in that map also
        /// changes the bound text. Every key used by these properties is present in the map's
        /// initializer, so the lookups do not throw.
        /// </summary>
        public string AddToLibraryText { get { return ContextMenuItemNames[ContextMenuAction.AddToLibrary]; } }
        public string CopyText { get { return ContextMenuItemNames[ContextMenuAction.Copy]; } }
        public string DeleteText { get { return ContextMenuItemNames[ContextMenuAction.Delete]; } }
        public string EmailText { get { return ContextMenuItemNames[ContextMenuAction.Email]; } }
        public string SecureShareText { get { return ContextMenuItemNames[ContextMenuAction.SecureShare]; } }
        public string MoveText { get { return ContextMenuItemNames[ContextMenuAction.Move]; } }
        public string MoveOrCopyText { get { return ContextMenuItemNames[ContextMenuAction.MoveOrCopy]; } }
        public string PrintText { get { return ContextMenuItemNames[ContextMenuAction.Print]; } }
        public string RemoveFromLibraryText { get { return ContextMenuItemNames[ContextMenuAction.RemoveFromLibrary]; } }
        public string RenameText { get { return ContextMenuItemNames[ContextMenuAction.Rename]; } }
        public string ExportText { get { return ContextMenuItemNames[ContextMenuAction.Export]; } }
        public string CheckInText { get { return ContextMenuItemNames[ContextMenuAction.CheckIn]; } }
        public string CheckOutText { get { return ContextMenuItemNames[ContextMenuAction.CheckOut]; } }
        public string CheckOutDetailText { get { return ContextMenuItemNames[ContextMenuAction.CheckOutDetail]; } }
        public string StartNewVersionText { get { return ContextMenuItemNames[ContextMenuAction.StartNewVersion]; } }
        public string UndoCheckOutText { get { return ContextMenuItemNames[ContextMenuAction.UndoCheckOut]; } }
        public string TagsText { get { return ContextMenuItemNames[ContextMenuAction.Tags]; } }
        public string MetadataText { get { return ContextMenuItemNames[ContextMenuAction.Metadata]; } }
        public string DocumentMetadataText { get { return ContextMenuItemNames[ContextMenuAction.DocumentMetadata]; } }
        public string BusinessText { get { return ContextMenuItemNames[ContextMenuAction.Business]; } }
        public string PropertiesText { get { return ContextMenuItemNames[ContextMenuAction.Properties]; } }
        public string OfflineText { get { return ContextMenuItemNames[ContextMenuAction.Offline]; } }
        public string ShareEdocText { get { return ContextMenuItemNames[ContextMenuAction.ShareEdoc]; } }
        public string ShareImageText { get { return ContextMenuItemNames[ContextMenuAction.ShareImage]; } }
        public string ShareImagePdfText { get { return ContextMenuItemNames[ContextMenuAction.ShareImagePdf]; } }
        public string ShareImageTiffText { get { return ContextMenuItemNames[ContextMenuAction.ShareImageTiff]; } }
        public string ShareTextText { get { return ContextMenuItemNames[ContextMenuAction.ShareText]; } }
        public string ShareCommandText { get { return ContextMenuItemNames[ContextMenuAction.Share]; } }
        /// <summary>
        /// Reads Strings.UI_SAVE_TO_REPOSITORY directly. This is the same string the names map
        /// holds for UploadLocal.
        /// </summary>
        public string SaveToRepositoryText { get { return Strings.UI_SAVE_TO_REPOSITORY; } }
        public string StarText { get { return ContextMenuItemNames[ContextMenuAction.Star]; } }
        public string UnstarText { get { return ContextMenuItemNames[ContextMenuAction.Unstar]; } }
        public string RemoveFromOfflineText { get { return ContextMenuItemNames[ContextMenuAction.RemoveFromOffline]; } }
        public string CopyPathText { get { return ContextMenuItemNames[ContextMenuAction.CopyPath]; } }

        public string SignText { get { return ContextMenuItemNames[ContextMenuAction.Sign]; } }
        public string VerifyText { get { return ContextMenuItemNames[ContextMenuAction.Verify]; } }
        public string RestoreText { get { return ContextMenuItemNames[ContextMenuAction.Restore]; } }
        public string PurgeText { get { return ContextMenuItemNames[ContextMenuAction.Purge]; } }

        /// <summary>
        /// The IsShowingContextMenu flag stops repeated taps from stacking several menu dialogs.
        /// The flag is set only once a selection is there, so a tap with none leaves it clear.
        /// </summary>
        public override void MoreMenu()
        {
            if (IsShowingContextMenu)
            {
                return;
            }
            if (Count == 0)
            {
                return;
            }
            IsShowingContextMenu = true;

            // The dialog items are built now from AvailableMoreActions, with the label and the
            // command looked up by the same action key. The list reflects the Can* flags at the
            // moment the menu opens and does not change while the dialog is open. An empty action
            // list still opens the dialog, just with no items.
            Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog(new MenuListPickerDialogViewModel
            {
                Title = ContextMenuTitle,
                Items = AvailableMoreActions.Select(x => { return new MenuListPickerDialogItem { ItemText = ContextMenuItemNames[x], ItemCommand = ContextMenuItemCommands[x] }; }).ToList(),
                CancelText = CancelText
            },
                (ListPickerDialogResult<MenuListPickerDialogItem> result) =>
                {
                    // Cleared first, on every outcome including cancel. This means the guard does
                    // not stay set once the callback has run, and a chosen command that opens the
                    // menu again is not blocked.
                    IsShowingContextMenu = false;
                    // A null result or a cancel runs nothing. Otherwise the chosen item's stored
                    // command runs with a null parameter, which the parameterless MvxCommand does
                    // not use.
                    if (result != null && !result.IsCanceled)
                    {
                        result.SelectedItem.ItemCommand.Execute(null);
                    }
                });
        }

        /// <summary>
        /// The full action list in a fixed order: Metadata, DocumentMetadata, Share and Offline
        /// come first when allowed, followed by the same sequence AvailableMoreActions builds. Each
        /// read re-evaluates the Can* flags, and with the defaults in this class both lists come
        /// out empty.
        /// </summary>
        public virtual List<ContextMenuAction> AllActions
        {
            get
            {
                var actions = new List<ContextMenuAction>();

                if (CanMetadata)
                {
                    actions.Add(ContextMenuAction.Metadata);
                }
                if (CanDocumentMetadata)
                {
                    actions.Add(ContextMenuAction.DocumentMetadata);
                }
                if (CanShare)
                {
                    actions.Add(ContextMenuAction.Share);
                }
                if (CanOffline)
                {
                    actions.Add(ContextMenuAction.Offline);
                }
                if(CanUploadLocal)
                {
                    actions.Add(ContextMenuAction.UploadLocal);
                }
                if(CanRemoveFromOffline)
                {
                    actions.Add(ContextMenuAction.RemoveFromOffline);
                }
                if(CanCopyPath)
                {
                    actions.Add(ContextMenuAction.CopyPath);
                }
                if(CanStar)
                {
                    actions.Add(ContextMenuAction.Star);
                }
                if(CanUnstar)
                {
                    actions.Add(ContextMenuAction.Unstar);
                }
                if(CanRename)
                {
                    actions.Add(ContextMenuAction.Rename);
                }
                if(CanMoveOrCopy)
                {
                    actions.Add(ContextMenuAction.MoveOrCopy);
                }
                if(CanDelete)
                {
                    actions.Add(ContextMenuAction.Delete);
                }
                if(CanBP)
                {
                    actions.Add(ContextMenuAction.Business);
                }
                if (CanVerify)
                {
                    actions.Add(ContextMenuAction.Verify);
                }
                if(CanExportBriefCase)
                {
                    actions.Add(ContextMenuAction.Export);
                }
                if(CanPrint)
                {
                    actions.Add(ContextMenuAction.Print);
                }
                if(CanCheckIn)
                {
                    actions.Add(ContextMenuAction.CheckIn);
                }
                if(CanCheckOut)
                {
                    actions.Add(ContextMenuAction.CheckOut);
                }
                if(CanCheckOutDetail)
                {
                    actions.Add(ContextMenuAction.CheckOutDetail);
                }
                if(CanUndoCheckOut)
                {
                    actions.Add(ContextMenuAction.UndoCheckOut);
                }
                if(CanAddress)
                {
                    actions.Add(ContextMenuAction.Address);
                }

                return actions;
            }
        }

        /// <summary>
        /// The actions MoreMenu lists, rebuilt on each read so the list tracks the current flags.
        /// The order of the checks is the order shown in the dialog. Every action this getter can
        /// return has both a label in ContextMenuItemNames and a command in
        /// ContextMenuItemCommands.
        /// </summary>
        public virtual List<ContextMenuAction> AvailableMoreActions
        {
            get
            {
                var actions = new List<ContextMenuAction>();

                if (CanUploadLocal)
                {
                    actions.Add(ContextMenuAction.UploadLocal);
                }
                if (CanRemoveFromOffline)
                {
                    actions.Add(ContextMenuAction.RemoveFromOffline);
                }
                if (CanCopyPath)
                {
                    actions.Add(ContextMenuAction.CopyPath);
                }
                if (CanStar)
                {
                    actions.Add(ContextMenuAction.Star);
                }
                if (CanUnstar)
                {
                    actions.Add(ContextMenuAction.Unstar);
                }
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
                if (CanBP)
                {
                    actions.Add(ContextMenuAction.Business);
                }
                if (CanVerify)
                {
                    actions.Add(ContextMenuAction.Verify);
                }
                // Export is gated by CanExportBriefCase. NotifyMenuChange does not re-announce
                // that flag.
                if (CanExportBriefCase)
                {
                    actions.Add(ContextMenuAction.Export);
                }
                if (CanPrint)
                {
                    actions.Add(ContextMenuAction.Print);
                }
                if (CanCheckIn)
                {
                    actions.Add(ContextMenuAction.CheckIn);
                }
                if (CanCheckOut)
                {
                    actions.Add(ContextMenuAction.CheckOut);
                }
                if (CanCheckOutDetail)
                {
                    actions.Add(ContextMenuAction.CheckOutDetail);
                }
                if (CanUndoCheckOut)
                {
                    actions.Add(ContextMenuAction.UndoCheckOut);
                }
                if (CanAddress)
                {
                    actions.Add(ContextMenuAction.Address);
                }

                return actions;
            }
        }

        /// <summary>
        /// Availability defaults are false, so a listing offers only what it overrides.
        /// CanMoveOrCopy and CanImportBriefCase are the two that compute a value here.
        /// </summary>
        public virtual bool CanAddToLibrary { get { return false; } }
        public virtual bool CanRemoveFromLibrary { get { return false; } }
        public virtual bool CanMove { get { return false; } }
        public virtual bool CanCopy { get { return false; } }
        /// <summary>
        /// True when either move or copy is allowed, so overriding CanMove or CanCopy alone is
        /// enough to show the combined action. For example, CanMove false and CanCopy true gives
        /// true.
        /// </summary>
        public virtual bool CanMoveOrCopy { get { return CanMove || CanCopy; } }
        public virtual bool CanDelete { get { return false; } }
        public virtual bool CanEmail { get { return false; } }
        public virtual bool CanSecureShare { get { return false; } }
        public virtual bool CanShareEdoc { get { return false; } }
        public virtual bool CanShareImage { get { return false; } }
        public virtual bool CanShareImagePdf { get { return false; } }
        public virtual bool CanShareImageTiff { get { return false; } }
        public virtual bool CanShareText { get { return false; } }
        public virtual bool CanShare { get { return false; } }
        public virtual bool CanPrint { get { return false; } }
        public virtual bool CanRename { get { return false; } }
        public virtual bool CanBP { get { return false; } }
        public virtual bool CanMetadata { get { return false; } }
        public virtual bool CanDocumentMetadata { get { return false; } }
        public virtual bool CanViewProperties { get { return false; } }
        public virtual bool CanOffline { get { return false; } }
        public virtual bool CanAddContent { get { return false; } }
        public virtual bool CanCreateFolder { get { return false; } }
        public virtual bool CanCreateDocument { get { return false; } }
        public virtual bool CanImportEdoc { get { return false; } }
        public virtual bool CanImportFromOneDrive { get { return false; } }
        public virtual bool CanImportFromOneDriveBusiness { get { return false; } }
        public virtual bool CanImportFromGoogleDrive { get { return false; } }
        /// <summary>
        /// Needs both the IsWSVersion1020AndUp setting and the Import feature right from the user
        /// settings manager. The &amp;&amp; skips the feature lookup when the first check is false.
        /// </summary>
        public virtual bool CanImportBriefCase
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1020AndUp && Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Import);
            }
        }
        public virtual bool CanExportBriefCase { get { return false; } }
        public virtual bool CanCheckIn { get { return false; } }
        public virtual bool CanCheckOut { get { return false; } }
        public virtual bool CanCheckOutDetail { get { return false; } }
        public virtual bool CanStartNewVersion { get { return false; } }
        public virtual bool CanUndoCheckOut { get { return false; } }
        public virtual bool CanTags { get { return false; } }
        public virtual bool CanTakePicture { get { return false; } }
        public virtual bool CanScan { get { return false; } }
        public virtual bool CanAddNote { get { return false; } }
        public virtual bool CanSearch { get { return false; } }
        public virtual bool CanUploadLocal { get { return false; } }
        public virtual bool CanStar { get { return false; } }
        public virtual bool CanUnstar { get { return false; } }
        public virtual bool CanRemoveFromOffline { get { return false; } }
        public virtual bool CanCopyPath { get { return false; } }
        public virtual bool CanSign { get { return false; } }
        public virtual bool CanVerify { get { return false; } }
        public virtual bool CanAddress { get { return false; } }
        public virtual bool CanRestore { get { return false; } }
        public virtual bool CanPurge { get { return false; } }
        public virtual bool CanViewRecycledItemProperties { get { return false; } }
        /// <summary>
        /// Per-entry checks take a given Entry rather than the current selection. All return false
        /// in this class except CanShareFor, which combines the others.
        /// </summary>
        public virtual bool CanViewMetadataFor(Model.BusinessLayer.Entry entry)
        {
            return false;
        }
        public virtual bool CanOfflineFor(Model.BusinessLayer.Entry entry)
        {
            return false;
        }
        public virtual bool CanPrintFor(Model.BusinessLayer.Entry entry)
        {
            return false;
        }
        public virtual bool CanEmailLinkFor(Model.BusinessLayer.Entry entry)
        {
            return false;
        }
        public virtual bool CanShareImageFor(Model.BusinessLayer.Entry entry)
        {
            return false;
        }
        public virtual bool CanShareTextFor(Model.BusinessLayer.Entry entry)
        {
            return false;
        }
        public virtual bool CanShareEdocFor(Model.BusinessLayer.Entry entry)
        {
            return false;
        }
        /// <summary>
        /// Sharing is allowed when email-link and share-image both hold, or when edoc or text
        /// sharing holds. For example, email-link true, image false, edoc false and text true gives
        /// true, while email-link true with the other three false gives false. Overriding the parts
        /// changes this result without overriding this method.
        /// </summary>
        public virtual bool CanShareFor(Model.BusinessLayer.Entry entry)
        {
            return ((CanEmailLinkFor(entry) && CanShareImageFor(entry)) || CanShareEdocFor(entry) || CanShareTextFor(entry));
        }
        public virtual bool CanStarFor(Model.BusinessLayer.Entry entry)
        {
            return false;
        }
        public virtual bool CanUnstarFor(Model.BusinessLayer.Entry entry)
        {
            return false;
        }
        public virtual bool CanRemoveOfflineFor(Model.BusinessLayer.Entry entry)
        {
            return false;
        }
        public virtual bool CanCopyPathFor(Model.BusinessLayer.Entry entry)
        {
            return false;
        }
        public virtual bool CanSignFor(Model.BusinessLayer.Entry entry)
        {
            return false;
        }
        public virtual bool CanVerifyFor(Model.BusinessLayer.Entry entry)
        {
            return false;
        }
        public virtual bool CanAddressFor(Model.BusinessLayer.Entry entry)
        {
            return false;
        }
        /// <summary>
        /// Per-entry actions, each a no-op here. Several share a name with a parameterless command
        /// target, so an override must take the Entry parameter to replace these rather than the
        /// command targets.
        /// </summary>
        public virtual void OpenMetadata(Model.BusinessLayer.Entry entry) { }
        public virtual void MakeOffline(Model.BusinessLayer.Entry entry) { }
        public virtual void RemoveOffline(Model.BusinessLayer.Entry entry) { }
        public virtual void EmailLink(Model.BusinessLayer.Entry entry) { }
        public virtual void ShareText(Model.BusinessLayer.Entry entry) { }
        public virtual void ShareImage(Model.BusinessLayer.Entry entry) { }
        public virtual void ShareImagePdf(Model.BusinessLayer.Entry entry) { }
        public virtual void ShareImageTiff(Model.BusinessLayer.Entry entry) { }
        public virtual void ShareEdoc(Model.BusinessLayer.Entry entry) { }
        public virtual void Print(Model.BusinessLayer.Entry entry) { }
        public virtual void CheckOut(Model.BusinessLayer.Entry entry) { }
        public virtual void CheckIn(Model.BusinessLayer.Entry entry) { }
        public virtual void CheckOutDetail(Model.BusinessLayer.Entry entry) { }
        public virtual void StartNewVersion(Model.BusinessLayer.Entry entry) { }
        public virtual void Tags(Model.BusinessLayer.Entry entry) { }
        public virtual void Star(Model.BusinessLayer.Entry entry) { }
        public virtual void Unstar(Model.BusinessLayer.Entry entry) { }
        public virtual void CopyPath(Model.BusinessLayer.Entry entry) { }
        public virtual void Sign(Model.BusinessLayer.Entry entry) { }
        public virtual void Verify(Model.BusinessLayer.Entry entry) { }
        public virtual void Address(Model.BusinessLayer.Entry entry) { }
        public virtual void Purge(Model.BusinessLayer.Entry entry) { }
        public virtual void Restore(Model.BusinessLayer.Entry entry) { }
        public virtual void ShowRecycledItemProperties(Model.BusinessLayer.Entry entry) { }

        /// <summary>
        /// True only when the task manager has a detail progress view model whose ShowDetails is
        /// false. With no detail view model it is false. The setter discards any value it is given,
        /// so only the task manager decides this.
        /// </summary>
        public virtual bool ShouldShowTask
        {
            get
            {
                if (Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel == null)
                {
                    return false;
                }
                return !Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel.ShowDetails;
            }
            set
            {
            }
        }


        /// <summary>
        /// This property and the progress properties below resolve the task manager again and read
        /// its detail view model on every access. When that view model is null they fall back to a
        /// neutral value: empty text, Progress 0 and Max 100.
        /// </summary>
        public virtual string TaskBarTitle
        {
            get
            {
                if (Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel == null)
                {
                    return "";
                }
                return Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel.Title;
            }
        }

        /// <summary>
        /// Fixed localized label for the details button, read from Strings on every get.
        /// </summary>
        public virtual string ButtonString
        {
            get
            {
                return Strings.UI_DETAIL;
            }
        }

        public virtual string ProgressPercentText
        {
            get
            {
                if (Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel == null)
                {
                    return "";
                }
                return Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel.ProgressPercentText;
            }
        }

        public virtual string ProgressDetailText
        {
            get
            {
                if (Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel == null)
                {
                    return "";
                }
                return Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel.ProgressDetailText;
            }
        }

        public virtual int Progress
        {
            get
            {
                if (Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel == null)
                {
                    return 0;
                }
                return Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel.Progress;
            }
        }

        /// <summary>
        /// Defaults to 100 rather than 0 when there is no detail view model, so a bar bound to
        /// Progress and Max reads 0 of 100.
        /// </summary>
        public virtual int Max
        {
            get
            {
                if (Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel == null)
                {
                    return 100;
                }
                return Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel.Max;
            }
        }

        /// <summary>
        /// Sets ShowDetails to true when a detail view model exists, which turns ShouldShowTask
        /// false. It then asks the task manager to resume its dialog; that call is made even when
        /// there is no detail view model.
        /// </summary>
        public virtual ICommand ShowDetailsCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel != null)
                    {
                        Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel.ShowDetails = true;
                    }
                    Mvx.IoCProvider.Resolve<ITaskManager>().ResumeTaskDialog();
                });
            }
        }

        /// <summary>
        /// Handler for the task manager's PropertyChanged event. A ShouldShowTask change re-raises
        /// only that flag. Any other property name, including null, re-raises all six task-bar
        /// properties so bound views re-read them from the detail view model.
        /// </summary>
        protected virtual void PropertyChangedCall(object o, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ShouldShowTask")
            {
                RaisePropertyChanged(() => ShouldShowTask);
            }
            else
            {
                RaisePropertyChanged(() => ShouldShowTask);
                RaisePropertyChanged(() => TaskBarTitle);
                RaisePropertyChanged(() => ProgressPercentText);
                RaisePropertyChanged(() => ProgressDetailText);
                RaisePropertyChanged(()=>Max);
                RaisePropertyChanged(() => Progress);
            }
        }

        /// <summary>
        /// Removing the handler before adding it keeps exactly one subscription, so calling this
        /// twice does not make each change raise twice. Removing a handler that is not attached
        /// does nothing.
        /// </summary>
        protected virtual void InitListener()
        {
            Mvx.IoCProvider.Resolve<ITaskManager>().PropertyChanged -= PropertyChangedCall;
            Mvx.IoCProvider.Resolve<ITaskManager>().PropertyChanged += PropertyChangedCall;
        }

        /// <summary>
        /// Detaches the handler that InitListener attached, after which task manager changes no
        /// longer reach this view model. Calling it when the handler is not attached has no effect.
        /// </summary>
        protected virtual void DisposeListener()
        {
            Mvx.IoCProvider.Resolve<ITaskManager>().PropertyChanged -= PropertyChangedCall;
        }
    }
}
