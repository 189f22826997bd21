/*
 * Presents two tabs of locally stored content by hosting two child view models, an
 * OfflineFileListingViewModel and an OfflineListingViewModel, and forwarding nearly every
 * property, action and entry call to the one that ListingType selects. Initialize, or
 * ReloadFromBundle after restoration, runs OldInit, which picks the tab, creates both children and
 * wraps their listings in one LocalFileListing. Child ListingUpdated, GroupedListingUpdated and
 * PropertyChanged events all lead to ListingOnRefreshed or NotifyMenuChange, which re-raise this
 * view model's bindable properties. Entries are LocalFile wrappers holding either an OfflineFile
 * or an OfflineEntry, and each forwarding member unwraps the one that matches the active tab.
 * Dispose detaches those handlers and disposes both children.
 */
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Offline;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.ViewModel.Listing
{
    /// <summary>
    /// Both children stay alive while the user switches tabs, so switching only changes where calls
    /// are routed and which child is refreshed; neither child is recreated.
    /// </summary>
    public class LocalFileListingViewModel : BaseEntryListingViewModel<LocalFileListing, LocalFile, LocalFileEntity>, IMvxViewModel<LocalFileListingViewModelParameter>
    {
        /// <summary>
        /// Parameter kept from Prepare or restored from the bundle; Initialize, Back and
        /// SaveStateToBundle all read it, so it must be set before they run.
        /// </summary>
        private LocalFileListingViewModelParameter _parameter;

        #region Public Properties

        public override bool ShouldShowStar => false;

        /// <summary>
        /// Child for the OfflineFile tab, created in InitOfflineFileListingViewModel and set to
        /// null again by Dispose.
        /// </summary>
        public OfflineFileListingViewModel OfflineFileListingViewModel { get; private set; }

        /// <summary>
        /// Child for the Offline tab, created in InitOfflineListingViewModel and set to null again
        /// by Dispose.
        /// </summary>
        public OfflineListingViewModel OfflineListingViewModel { get; private set; }
        /// <summary>
        /// Raised from ListingOnRefreshed, and only while the Offline tab is active and its child
        /// shows all entries in grouped form.
        /// </summary>
        public event Action GroupedListingRefreshed;
        /// <summary>
        /// Raised just before an entry click is forwarded on the OfflineFile tab; Offline tab
        /// clicks do not raise it.
        /// </summary>
        public event Action BeforeLocalFileClicked;
        /// <summary>
        /// Backing field of ListingType; every member that forwards to a child switches on it.
        /// </summary>
        private LocalFileType _listingType;

        /// <summary>
        /// Active tab; every forwarding member switches on this value, and a value matching neither
        /// case falls back to base or default behaviour.
        /// </summary>
        public LocalFileType ListingType
        {
            get => _listingType;
            set
            {
                _listingType = value;
                // The choice is saved on every assignment, including the one OldInit makes for a
                // search result. OldInit restores 0 as OfflineFile and 1 as Offline, so the tab
                // comes back only if those enum values cast to 0 and 1.
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultOfflineTab = (int)value;
                // The two visibility flags are always set as a pair, so exactly one of the two
                // listings is shown after a switch to either known tab.
                switch (_listingType)
                {
                    case LocalFileType.OfflineFile:
                        ShouldShowLocalListing = true;
                        ShouldShowOfflineListing = false;
                        break;
                    case LocalFileType.Offline:
                        ShouldShowLocalListing = false;
                        ShouldShowOfflineListing = true;
                        break;
                }
                // These properties are read from whichever child is now active, so bindings are
                // told to read them again after the switch.
                RaisePropertyChanged(() => ShouldShowMenu);
                RaisePropertyChanged(() => ShouldShowCheckbox);

                RaisePropertyChanged(() => ShouldUseGroupList);

                RaisePropertyChanged(() => CanShowSelect);

                RaisePropertyChanged(() => ShowAllEntries);
                RaisePropertyChanged(() => CanAddContent);
                RaisePropertyChanged(() => CanSearch);
                // Refreshes only the newly active child. Refresh uses null-conditional calls, so
                // this is harmless when OldInit sets the tab before the children exist.
                Refresh();
            }
        }

        /// <summary>
        /// Read straight from the Offline child whatever tab is active; its change is raised from
        /// OnOfflineListingViewModelGroupedListingUpdated.
        /// </summary>
        public Dictionary<BaseGroupedListingHeader, List<Model.BusinessLayer.Entry>> OfflineGroupedListing
        {
            get
            {
                return OfflineListingViewModel.OfflineGroupedListing;
            }
        }
        /// <summary>
        /// A new command is built on every read; it always goes to the Offline child, because only
        /// that tab uses the grouped list.
        /// </summary>
        public ICommand OfflineEntryClickCommand
        {
            get
            {
                return new MvxCommand<Model.BusinessLayer.Entry>(entry =>
                {
                    OfflineListingViewModel.EntryClickCommand.Execute(entry);
                });
            }
        }
        /// <summary>
        /// Like OfflineEntryClickCommand, this always targets the Offline child and is rebuilt on
        /// every read.
        /// </summary>
        public ICommand OfflineEntryLongClickCommand
        {
            get
            {
                return new MvxCommand<Model.BusinessLayer.Entry>(entry =>
                {
                    OfflineListingViewModel.EntryLongClickCommand.Execute(entry);
                });
            }
        }
        public override string ID => string.Empty;

        public override EntryListingType Type => EntryListingType.LocalFile;

        /// <summary>
        /// The Offline tab reports 0 here; SaveStateToBundle stores this value in the parameter,
        /// and Back compares the OfflineFile child's ParentId with the search root.
        /// </summary>
        public int ParentId
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.ParentId;
                    case LocalFileType.Offline:
                        return 0;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Count, IsRoot and the members after them follow one pattern: the active child answers,
        /// and base answers for any other ListingType.
        /// </summary>
        public override int Count
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.Count;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel.Count;
                    default:
                        return base.Count;
                }
            }
        }
        public override bool IsRoot
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.IsRoot;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel.IsRoot;
                    default:
                        return base.IsRoot;
                }
            }
        }

        public override bool ShouldShowMenu
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.ShouldShowMenu;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel.ShouldShowMenu;
                    default:
                        return base.ShouldShowMenu;
                }
            }
        }

        /// <summary>
        /// Unlike most forwarders, this one checks the child for null and reports false when it
        /// does not exist yet. The setter raises its change before OldInit creates the children.
        /// </summary>
        public override bool ShouldShowCheckbox
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel != null && OfflineFileListingViewModel.ShouldShowCheckbox;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel != null && OfflineListingViewModel.ShouldShowCheckbox;
                    default:
                        return base.ShouldShowCheckbox;
                }
            }
        }

        /// <summary>
        /// True only on the Offline tab while its child shows all entries; on the OfflineFile tab
        /// it is false whatever the Offline child's state.
        /// </summary>
        public bool ShouldUseGroupList
        {
            get
            {
                return ListingType == LocalFileType.Offline ? OfflineListingViewModel.ShowAllEntries : false;
            }
        }

        /// <summary>
        /// As with ShouldShowCheckbox, a missing child gives false rather than being dereferenced.
        /// </summary>
        public override bool CanShowSelect
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel != null && OfflineFileListingViewModel.CanShowSelect;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel != null && OfflineListingViewModel.CanShowSelect;
                    default:
                        return base.CanShowSelect;
                }
            }
        }

        /// <summary>
        /// Gives the same result as ShouldUseGroupList; both are raised when the tab changes.
        /// </summary>
        public bool ShowAllEntries
        {
            get
            {
                return ListingType == LocalFileType.Offline ? OfflineListingViewModel.ShowAllEntries : false;
            }
        }

        /// <summary>
        /// Unwraps the LocalFile for the active child, OfflineFile for one tab and OfflineEntry for
        /// the other; any other tab gets an empty menu.
        /// </summary>
        public override List<MenuListPickerDialogItem> AvailableMenuItemsFor(LocalFile entry)
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    return OfflineFileListingViewModel.AvailableMenuItemsFor(entry.OfflineFile);
                case LocalFileType.Offline:
                    return OfflineListingViewModel.AvailableMenuItemsFor(entry.OfflineEntry);
                default:
                    return new List<MenuListPickerDialogItem>();
            }
        }

        public override List<ContextMenuAction> AvailableMoreActions
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.AvailableMoreActions;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel.AvailableMoreActions;
                    default:
                        return base.AvailableMoreActions;
                }
            }
        }


        public override bool CanAddContent
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.CanAddContent;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel.CanAddContent;
                    default:
                        return base.CanAddContent;
                }
            }
        }

        public override bool CanSearch
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.CanSearch;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel.CanSearch;
                    default:
                        return base.CanSearch;
                }
            }
        }

        public override bool CanAddNote
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.CanAddNote;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel.CanAddNote;
                    default:
                        return base.CanAddNote;
                }
            }
        }

        public override bool CanCreateDocument
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.CanCreateDocument;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel.CanCreateDocument;
                    default:
                        return base.CanCreateDocument;
                }
            }
        }
        public override bool CanImportBriefCase
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.CanImportBriefCase;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel.CanImportBriefCase;
                    default:
                        return base.CanAddNote;
                }
            }
        }

        public override bool CanCreateFolder
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.CanCreateFolder;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel.CanCreateFolder;
                    default:
                        return base.CanCreateFolder;
                }
            }
        }

        public override bool CanTakePicture
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.CanTakePicture;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel.CanTakePicture;
                    default:
                        return base.CanTakePicture;
                }
            }
        }

        public override bool CanImportEdoc
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.CanImportEdoc;
                    case LocalFileType.Offline:

                        return OfflineListingViewModel.CanImportEdoc;
                    default:
                        return base.CanImportEdoc;
                }
            }
        }

        /// <summary>
        /// Shown only while BaseApp.isPixelBook is false and the active child allows CanImportEdoc.
        /// </summary>
        public bool ShouldShowAudioRecordButton => !BaseApp.isPixelBook && CanImportEdoc;

        public override bool CanScan
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.CanScan;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel.CanScan;
                    default:
                        return base.CanScan;
                }
            }
        }

        public override bool CanMove
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.CanMove;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel.CanMove;
                    default:
                        return base.CanMove;
                }
            }
        }

        public override bool CanCopy
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.CanCopy;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel.CanCopy;
                    default:
                        return base.CanCopy;
                }
            }
        }

        public override bool CanMoveOrCopy
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.CanMoveOrCopy;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel.CanMoveOrCopy;
                    default:
                        return base.CanMoveOrCopy;
                }
            }
        }
        public override bool CanDelete
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.CanDelete;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel.CanDelete;
                    default:
                        return base.CanDelete;
                }
            }
        }

        public override bool CanRename
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.CanRename;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel.CanRename;
                    default:
                        return base.CanRename;
                }
            }
        }

        public override bool CanShare
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.CanShare;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel.CanShare;
                    default:
                        return base.CanShare;
                }
            }
        }
        public override bool CanShareEdoc
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.CanShareEdoc;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel.CanShareEdoc;
                    default:
                        return base.CanShareEdoc;
                }
            }
        }

        public override bool CanShareImage
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.CanShareImage;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel.CanShareImage;
                    default:
                        return base.CanShareImage;
                }
            }
        }

        public override bool CanRemoveFromOffline
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.CanRemoveFromOffline;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel.CanRemoveFromOffline;
                    default:
                        return base.CanShareImage;
                }
            }
        }

        public override bool CanUploadLocal
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.CanUploadLocal;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel.CanUploadLocal;
                    default:
                        return base.CanUploadLocal;
                }
            }
        }

        public override bool CanMetadata
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.CanMetadata;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel.CanMetadata;
                    default:
                        return base.CanMetadata;
                }
            }
        }

        /// <summary>
        /// Asks the active child; for any other ListingType it is false, which also hides the
        /// folder cancel button.
        /// </summary>
        public bool IsFromSearchResult
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.IsFromSearchResult;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel.IsFromSearchResult;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Backing field for the OfflineFile tab's visibility; only the ListingType setter assigns
        /// it in this view model.
        /// </summary>
        private bool _shouldShowLocalListing;

        public bool ShouldShowLocalListing
        {
            get { return _shouldShowLocalListing; }
            set
            {
                // Changing the flag also changes CanSyncCommand and the search-result visibility,
                // so those are raised together with it.
                _shouldShowLocalListing = value;
                RaisePropertyChanged(() => ShouldShowLocalListing);
                RaisePropertyChanged(() => CanSyncCommand);
                RaisePropertyChanged(() => ShouldShowLocalListingFromSearchResult);

            }
        }

        /// <summary>
        /// Backing field for the Offline tab's visibility; it always holds the opposite of
        /// _shouldShowLocalListing after a tab switch.
        /// </summary>
        private bool _shouldShowOfflineListing;

        public bool ShouldShowOfflineListing
        {
            get { return _shouldShowOfflineListing; }
            set
            {
                // CanSyncCommand depends on this flag, so its change is raised here and also from
                // the other flag's setter.
                _shouldShowOfflineListing = value;
                RaisePropertyChanged(() => ShouldShowOfflineListing);
                RaisePropertyChanged(() => CanSyncCommand);
                RaisePropertyChanged(() => ShouldShowOfflineListingFromSearchResult);

            }
        }

        /// <summary>
        /// False only when the Offline listing is shown and the screen came from a search result;
        /// for example ShouldShowOfflineListing true with IsFromSearchResult true hides the local
        /// listing.
        /// </summary>
        public bool ShouldShowLocalListingFromSearchResult => !ShouldShowOfflineListing || !IsFromSearchResult;

        /// <summary>
        /// The mirror rule: false only when the local listing is shown and the screen came from a
        /// search result.
        /// </summary>
        public bool ShouldShowOfflineListingFromSearchResult => !ShouldShowLocalListing || !IsFromSearchResult;

        /// <summary>
        /// At most one of the toggle, back and cancel buttons is true. From a search result only
        /// cancel shows; otherwise IsRoot picks toggle at the root and back inside a folder.
        /// </summary>
        public bool ShouldShowFolderToggle => IsRoot && !IsFromSearchResult;

        public bool ShouldShowFolderBack => !IsRoot && !IsFromSearchResult;

        public bool ShouldShowFolderCancel => IsFromSearchResult;

        /// <summary>
        /// Always the same offline files caption, whichever tab is active.
        /// </summary>
        public string Title
        {
            get
            {
                return Strings.UI_OFFLINE_FILES;
            }
        }

        public override string EmptyString
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.EmptyString;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel.EmptyString;
                    default:
                        return base.EmptyString;
                }
            }
        }

        public string FolderName
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return OfflineFileListingViewModel.FolderName;
                    case LocalFileType.Offline:
                        return OfflineListingViewModel.FolderName;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// On iOS the uppercase variant of the tab caption is used; the two captions after it
        /// follow the same rule.
        /// </summary>
        public string ShowLocalListingText
        {
            get
            {
                if (BaseApp.Platform == PlatformType.iOS)
                {
                    return Strings.UI_ON_DEVICE_UPPERCASE;
                }
                else
                {
                    return Strings.UI_ON_DEVICE;
                }
            }
        }
        public string ShowOfflineListingText
        {
            get
            {
                if (BaseApp.Platform == PlatformType.iOS)
                {
                    return Strings.UI_REPO_UPPERCASE;
                }
                else
                {
                    return Strings.UI_REPO;
                }
            }
        }
        public string ShowOfflineFormListingText
        {
            get
            {
                if (BaseApp.Platform == PlatformType.iOS)
                {
                    return Strings.UI_FORMS_UPPERCASE;
                }
                else
                {
                    return Strings.UI_FORMS;
                }
            }
        }

        /// <summary>
        /// A new command is built on each read; running it sets ListingType, which saves the tab
        /// and refreshes the child.
        /// </summary>
        public ICommand ShowLocalListingCommand
        {
            get { return new MvxCommand(ShowLocalListing); }
        }

        public ICommand ShowOfflineListingCommand
        {
            get { return new MvxCommand(ShowOfflineListing); }
        }

        #endregion Public Properties

        #region Constructor

        /// <summary>
        /// The navigation service may be null here; the children later resolve their own from the
        /// IoC container.
        /// </summary>
        public LocalFileListingViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            // Marks offline files as the highlighted section for the base view model.
            IsOfflineFilesHighlighted = true;
        }

        /// <summary>
        /// Handlers are removed before each child is disposed, so nothing a child raises from then
        /// on reaches ListingOnRefreshed or OnSubViewModelPropertyChanged.
        /// </summary>
        public override void Dispose()
        {
            if (OfflineFileListingViewModel != null)
            {
                OfflineFileListingViewModel.ListingUpdated -= ListingOnRefreshed;
                OfflineFileListingViewModel.PropertyChanged -= OnSubViewModelPropertyChanged;
                OfflineFileListingViewModel.Dispose();
                OfflineFileListingViewModel = null;
            }

            if (OfflineListingViewModel != null)
            {
                OfflineListingViewModel.ListingUpdated -= ListingOnRefreshed;
                OfflineListingViewModel.PropertyChanged -= OnSubViewModelPropertyChanged;
                OfflineListingViewModel.GroupedListingUpdated -= OnOfflineListingViewModelGroupedListingUpdated;
                OfflineListingViewModel.Dispose();
                OfflineListingViewModel = null;
            }

            // The combined listing holds no disposal of its own here; it is only unsubscribed and
            // dropped before base.Dispose runs.
            if (InternalListing != null)
            {
                InternalListing.Refreshed -= ListingOnRefreshed;
                InternalListing = null;
            }
            base.Dispose();
        }

        #endregion Constructor

        /// <summary>
        /// The parameterless overload does nothing; the typed Prepare below is the one that stores
        /// the parameter.
        /// </summary>
        public override void Prepare()
        {
        }

        /// <summary>
        /// Sets the parameters to this view model
        /// </summary>
        /// <param name="parameter"></param>
        public void Prepare(LocalFileListingViewModelParameter parameter)
        {
            _parameter = parameter;
        }
        /// <summary>
        /// Prepare must already have stored _parameter, because OldInit reads it once the base
        /// initialization has finished.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();
            OldInit(_parameter);
        }
        /// <summary>
        /// Shared by Initialize and ReloadFromBundle, so it can run more than once for one
        /// instance; anything it subscribes must first be removed from the earlier objects.
        /// </summary>
        public void OldInit(LocalFileListingViewModelParameter parameter)
        {
            base.OldInit(parameter);
            // Reset before the null check, so it happens even when no parameter is given.
            Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultOfflineSection = 0;

            // With no parameter no child or combined listing is created, ListingType keeps its
            // current value and the children stay null.
            if (parameter == null)
            {
                return;
            }

            // A search result chooses the tab from its stack type and marks this as the first
            // content view model; a stack type matching neither case leaves ListingType as it is.
            if (parameter.IsFromSearchResult)
            {
                if (parameter.StackType == ViewModelStackType.OfflineFiles)
                {
                    ListingType = LocalFileType.OfflineFile;
                    IsFirstContentViewModel = true;
                }
                else if (parameter.StackType == ViewModelStackType.Offline)
                {
                    ListingType = LocalFileType.Offline;
                    IsFirstContentViewModel = true;
                }
            }
            else if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultOfflineTab == 0)
            {
                ListingType = LocalFileType.OfflineFile;
            }
            else if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultOfflineTab == 1)
            {
                ListingType = LocalFileType.Offline;
            }

            // Detaches from the combined listing built by an earlier OldInit run, so a reload does
            // not add a second handler to it.
            if (InternalListing != null)
            {
                InternalListing.Refreshed -= ListingOnRefreshed;
            }
            // Each child gets its own parameter derived from the shared one; both children are
            // built before InternalListing, which needs both of their listings.
            InitOfflineFileListingViewModel(LocalFileListingViewModelParameter.GetOfflineFileParameter(parameter));
            InitOfflineListingViewModel(LocalFileListingViewModelParameter.GetOfflineParameter(parameter));

            // Combines both child listings into one LocalFileListing, whose Refreshed event goes
            // to the same handler as the children's updates.
            InternalListing = new LocalFileListing(OfflineFileListingViewModel.Listing, OfflineListingViewModel.Listing);
            InternalListing.Refreshed += ListingOnRefreshed;

        }

        /// <summary>
        /// Only a ShouldShowMenu change is passed on. It comes from either child, even the inactive
        /// one, and the string must match the property name exactly.
        /// </summary>
        private void OnSubViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ShouldShowMenu")
            {
                NotifyMenuChange();
            }
        }
        /// <summary>
        /// Built anew on each read; it asks the offline manager to sync, passing the flags false
        /// and true.
        /// </summary>
        public ICommand SyncCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    Mvx.IoCProvider.Resolve<IOfflineManager>().SyncOfflineDocument(false, true);
                });
            }
        }

        /// <summary>
        /// Needs a logged-in repository, a web service that reports IsWSVersion1030AndUp, and the
        /// Offline tab visible; the two visibility setters re-raise it.
        /// </summary>
        public bool CanSyncCommand => Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp && ShouldShowOfflineListing;

        /// <summary>
        /// Only the active child is refreshed. The null-conditional calls skip the refresh when
        /// OldInit has not yet created that child.
        /// </summary>
        protected override void Refresh()
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    OfflineFileListingViewModel?.RefreshCommand.Execute(null);
                    break;
                case LocalFileType.Offline:
                    OfflineListingViewModel?.RefreshCommand.Execute(null);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// At a child's root, Back leaves this screen. Otherwise the child goes up one folder, and
        /// a search-result screen also closes once that step leaves the folder the search opened.
        /// </summary>
        public override void Back()
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    if (OfflineFileListingViewModel.IsRoot)
                    {
                        base.Back();
                        return;
                    }

                    // Computed before the child's Back changes ParentId. For example, with
                    // SearchResultRootEntryId 42 and ParentId 42 the child goes up and this screen
                    // then closes too.
                    var goingBackFromSearchFolderTabRoot = IsFromSearchResult && _parameter.SearchResultRootEntryId == OfflineFileListingViewModel.ParentId;

                    OfflineFileListingViewModel.Back();

                    if (goingBackFromSearchFolderTabRoot)
                    {
                        base.Back();
                    }
                    break;

                case LocalFileType.Offline:
                    if (OfflineListingViewModel.IsRoot)
                    {
                        base.Back();
                        return;
                    }

                    // The Offline tab compares the search root with the combined listing's parent
                    // entry id, read before the child navigates.
                    var goingBackFromSearchFormTabRoot = IsFromSearchResult && _parameter.SearchResultRootEntryId == InternalListing.OfflineListing.ParentEntry.EntryId;

                    OfflineListingViewModel.Back();

                    if (goingBackFromSearchFormTabRoot)
                    {
                        base.Back();
                    }
                    break;

                default:
                    base.Back();
                    break;
            }
        }

        /// <summary>
        /// Each read wraps the child's item at the same index in a new LocalFile, with only the
        /// field for the active tab filled in.
        /// </summary>
        public override LocalFile this[int key]
        {
            get
            {
                switch (ListingType)
                {
                    case LocalFileType.OfflineFile:
                        return new LocalFile() { OfflineFile = OfflineFileListingViewModel.Listing[key] };
                    case LocalFileType.Offline:
                        return new LocalFile() { OfflineEntry = OfflineListingViewModel.Listing[key] };
                    default:
                        return base[key];
                }
            }
            set
            {
            }
        }

        public override void EntryClick(LocalFile entry)
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    // Listeners of BeforeLocalFileClicked run before the child handles the click,
                    // and only on this tab.
                    BeforeLocalFileOnClick();
                    OfflineFileListingViewModel.EntryClick(entry.OfflineFile);
                    break;
                case LocalFileType.Offline:
                    OfflineListingViewModel.EntryClick(entry.OfflineEntry);
                    break;
                default:
                    base.EntryClick(entry);
                    break;
            }
        }

        /// <summary>
        /// The current folder is written into the parameter first, so a restored screen reopens at
        /// that folder and not at the one it was first given.
        /// </summary>
        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);
            _parameter.ParentId = ParentId;
            // Stored as JSON under the key "param", which ReloadFromBundle reads back.
            bundle.Data["param"] = JsonConvert.SerializeObject(_parameter);
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);
            // If the key is missing, the parameter already held is kept. OldInit then runs in
            // either case and rebuilds both children.
            if (state.Data.ContainsKey("param"))
            {
                _parameter = JsonConvert.DeserializeObject<LocalFileListingViewModelParameter>(state.Data["param"]);
            }
            OldInit(_parameter);
        }

        public override void EntryLongClick(LocalFile entry)
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    OfflineFileListingViewModel.EntryLongClick(entry.OfflineFile);
                    break;
                case LocalFileType.Offline:
                    OfflineListingViewModel.EntryLongClick(entry.OfflineEntry);
                    break;
                default:
                    base.EntryLongClick(entry);
                    break;
            }
        }

        /// <summary>
        /// With doNotRefreshListing set, NotifyMenuChange is called here so the menu still updates;
        /// otherwise the update comes through the child's ListingUpdated and ListingOnRefreshed.
        /// </summary>
        public override void ToggleEntrySelection(LocalFile entry, bool doNotRefreshListing = false)
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    OfflineFileListingViewModel.ToggleEntrySelection(entry.OfflineFile, doNotRefreshListing);

                    if (doNotRefreshListing)
                    {
                        NotifyMenuChange();
                    }
                    break;
                case LocalFileType.Offline:
                    OfflineListingViewModel.ToggleEntrySelection(entry.OfflineEntry, doNotRefreshListing);

                    if (doNotRefreshListing)
                    {
                        NotifyMenuChange();
                    }
                    break;
                default:
                    base.ToggleEntrySelection(entry, doNotRefreshListing);
                    break;
            }
        }

        /// <summary>
        /// Answers from the active child's selection; any other ListingType reports nothing as
        /// selected.
        /// </summary>
        public override bool IsEntrySelected(LocalFile entry)
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    return OfflineFileListingViewModel.IsEntrySelected(entry.OfflineFile);
                case LocalFileType.Offline:
                    return OfflineListingViewModel.IsEntrySelected(entry.OfflineEntry);
                default:
                    return false;
            }
        }

        /// <summary>
        /// AddEntry, RemoveEntry and ClearAll act on the active child only; the inactive tab's
        /// listing is left alone.
        /// </summary>
        public override void AddEntry(LocalFile entry)
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    OfflineFileListingViewModel.AddEntry(entry.OfflineFile);
                    break;
                case LocalFileType.Offline:
                    OfflineListingViewModel.AddEntry(entry.OfflineEntry);
                    break;
                default:
                    base.AddEntry(entry);
                    break;
            }
        }

        public override void RemoveEntry(LocalFile entry)
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    OfflineFileListingViewModel.RemoveEntry(entry.OfflineFile);
                    break;
                case LocalFileType.Offline:
                    OfflineListingViewModel.RemoveEntry(entry.OfflineEntry);
                    break;
                default:
                    base.RemoveEntry(entry);
                    break;
            }
        }

        public override void ClearAll()
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    OfflineFileListingViewModel.ClearAll();
                    break;
                case LocalFileType.Offline:
                    OfflineListingViewModel.ClearAll();
                    break;
                default:
                    base.ClearAll();
                    break;
            }
        }

        #region Actions

        /// <summary>
        /// Each action below runs the matching command of the active child with a null argument.
        /// NewCamera falls back to base for other tabs, while most of the rest do nothing there.
        /// </summary>
        protected override void NewCamera()
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    OfflineFileListingViewModel.NewCameraCommand.Execute(null);
                    break;
                case LocalFileType.Offline:
                    OfflineListingViewModel.NewCameraCommand.Execute(null);
                    break;
                default:
                    base.NewCamera();
                    break;
            }
        }

        protected override void NewDocument()
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    OfflineFileListingViewModel.NewDocumentCommand.Execute(null);
                    break;
                case LocalFileType.Offline:
                    OfflineListingViewModel.NewDocumentCommand.Execute(null);
                    break;
                default:
                    break;
            }
        }

        protected override void NewFolder()
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    OfflineFileListingViewModel.NewFolderCommand.Execute(null);
                    break;
                case LocalFileType.Offline:
                    OfflineListingViewModel.NewFolderCommand.Execute(null);
                    break;
                default:
                    break;
            }
        }

        protected override void NewNote()
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    OfflineFileListingViewModel.NewNoteCommand.Execute(null);
                    break;
                case LocalFileType.Offline:
                    OfflineListingViewModel.NewNoteCommand.Execute(null);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The permission request gets an empty callback, and the photo command runs straight after
        /// the request rather than from that callback.
        /// </summary>
        protected override void NewPhoto()
        {
            EnsureGalleryPermission(() => { });

            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    OfflineFileListingViewModel.NewPhotoCommand.Execute(null);
                    break;
                case LocalFileType.Offline:
                    OfflineListingViewModel.NewPhotoCommand.Execute(null);
                    break;
                default:
                    break;
            }
        }

        protected override void NewAudio()
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    OfflineFileListingViewModel.NewAudioCommand.Execute(null);
                    break;
                case LocalFileType.Offline:
                    OfflineListingViewModel.NewAudioCommand.Execute(null);
                    break;
                default:
                    break;
            }
        }

        protected override void NewScan()
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    OfflineFileListingViewModel.NewScanCommand.Execute(null);
                    break;
                case LocalFileType.Offline:
                    OfflineListingViewModel.NewScanCommand.Execute(null);
                    break;
                default:
                    break;
            }
        }

        protected override void Move()
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    OfflineFileListingViewModel.MoveCommand.Execute(null);
                    break;
                case LocalFileType.Offline:
                    OfflineListingViewModel.MoveCommand.Execute(null);
                    break;
                default:
                    break;
            }
        }

        protected override void Copy()
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    OfflineFileListingViewModel.CopyCommand.Execute(null);
                    break;
                case LocalFileType.Offline:
                    OfflineListingViewModel.CopyCommand.Execute(null);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// No default case: for any other ListingType nothing happens, as with the other actions
        /// that have an empty default.
        /// </summary>
        protected override void MoveOrCopy()
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    OfflineFileListingViewModel.MoveOrCopyCommand.Execute(null);
                    break;
                case LocalFileType.Offline:
                    OfflineListingViewModel.MoveOrCopyCommand.Execute(null);
                    break;
            }
        }

        protected override void Delete()
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    OfflineFileListingViewModel.DeleteCommand.Execute(null);
                    break;
                case LocalFileType.Offline:
                    OfflineListingViewModel.DeleteCommand.Execute(null);
                    break;
                default:
                    break;
            }
        }

        protected override void Rename()
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    OfflineFileListingViewModel.RenameCommand.Execute(null);
                    break;
                case LocalFileType.Offline:
                    OfflineListingViewModel.RenameCommand.Execute(null);
                    break;
                default:
                    break;
            }
        }

        protected override void Share()
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    OfflineFileListingViewModel.ShareCommand.Execute(null);
                    break;
                case LocalFileType.Offline:
                    OfflineListingViewModel.ShareCommand.Execute(null);
                    break;
                default:
                    break;
            }
        }

        protected override void ShareImage()
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    OfflineFileListingViewModel.ShareImageCommand.Execute(null);
                    break;
                case LocalFileType.Offline:
                    OfflineListingViewModel.ShareImageCommand.Execute(null);
                    break;
                default:
                    break;
            }
        }

        protected override void ShareEdoc()
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    OfflineFileListingViewModel.ShareEdocCommand.Execute(null);
                    break;
                case LocalFileType.Offline:
                    OfflineListingViewModel.ShareEdocCommand.Execute(null);
                    break;
                default:
                    break;
            }
        }

        protected override void UploadLocal()
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    OfflineFileListingViewModel.UploadLocalCommand.Execute(null);
                    break;
                case LocalFileType.Offline:
                    OfflineListingViewModel.UploadLocalCommand.Execute(null);
                    break;
                default:
                    break;
            }
        }

        protected override void ShowMetadata()
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    OfflineFileListingViewModel.MetadataCommand.Execute(null);
                    break;
                case LocalFileType.Offline:
                    OfflineListingViewModel.MetadataCommand.Execute(null);
                    break;
                default:
                    break;
            }
        }

        protected override void RemoveFromOffline()
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    OfflineFileListingViewModel.RemoveFromOfflineCommand.Execute(null);
                    break;
                case LocalFileType.Offline:
                    OfflineListingViewModel.RemoveFromOfflineCommand.Execute(null);
                    break;
                default:
                    break;
            }
        }

        #endregion Actions

        #region Selected Files

        /// <summary>
        /// Selected-file tracking exists only on the OfflineFile tab; on the Offline tab this and
        /// RemoveSelectedFile do nothing.
        /// </summary>
        public void AddSelectedFile(LocalFile file)
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    OfflineFileListingViewModel.AddSelectedFile(file.OfflineFile);
                    break;

                default:
                    break;
            }
        }

        public void RemoveSelectedFile(LocalFile file)
        {
            switch (ListingType)
            {
                case LocalFileType.OfflineFile:
                    OfflineFileListingViewModel.RemoveSelectedFile(file.OfflineFile);
                    break;

                default:
                    break;
            }
        }

        #endregion Selected Files

        #region Private Methods

        /// <summary>
        /// The child is marked as shown in tabs and gets a navigation service resolved from the IoC
        /// container. It is initialized before its events are subscribed, so setup does not reach
        /// ListingOnRefreshed.
        /// </summary>
        private void InitOfflineFileListingViewModel(OfflineFileListingViewModelParameter parameter)
        {
            OfflineFileListingViewModel = new OfflineFileListingViewModel(Mvx.IoCProvider.Resolve<IMvxNavigationService>()) { ShownInTabs = true };
            OfflineFileListingViewModel.OldInit(parameter);
            OfflineFileListingViewModel.ListingUpdated += ListingOnRefreshed;
            OfflineFileListingViewModel.PropertyChanged += OnSubViewModelPropertyChanged;
        }

        /// <summary>
        /// Takes the base parameter type, because GetOfflineParameter may return something other
        /// than an OfflineListingViewModelParameter. When it is one, the typed OldInit overload
        /// runs first, then the general one.
        /// </summary>
        private void InitOfflineListingViewModel(EntryListingViewModelParameter parameter)
        {
            OfflineListingViewModel = new OfflineListingViewModel(Mvx.IoCProvider.Resolve<IMvxNavigationService>());
            if (parameter is OfflineListingViewModelParameter)
            {
                OfflineListingViewModel.OldInit(parameter as OfflineListingViewModelParameter);
            }
            OfflineListingViewModel.OldInit(parameter);
            OfflineListingViewModel.ListingUpdated += ListingOnRefreshed;
            // Only this child has a grouped listing, so only it is subscribed to
            // GroupedListingUpdated.
            OfflineListingViewModel.GroupedListingUpdated += OnOfflineListingViewModelGroupedListingUpdated;
            OfflineListingViewModel.PropertyChanged += OnSubViewModelPropertyChanged;
        }

        /// <summary>
        /// Does the shared refresh first, then tells bindings that OfflineGroupedListing, which is
        /// read from this child, has changed.
        /// </summary>
        private void OnOfflineListingViewModelGroupedListingUpdated(object sender, EventArgs e)
        {
            ListingOnRefreshed(sender, e);
            RaisePropertyChanged(() => OfflineGroupedListing);
        }
        /// <summary>
        /// Shared by both children and the combined listing, so it runs whichever source raised the
        /// update, even one from the inactive tab, and re-raises every value that depends on the
        /// active child.
        /// </summary>
        private void ListingOnRefreshed(object sender, EventArgs eventArgs)
        {
            RaisePropertyChanged(() => Initialized);
            RaisePropertyChanged(() => IsLoading);
            RaisePropertyChanged(() => IsEmpty);
            RaisePropertyChanged(() => EmptyString);
            RaisePropertyChanged(() => InitializedAndEmpty);
            RaisePropertyChanged(() => IsRoot);
            RaisePropertyChanged(() => ShouldShowFolderToggle);
            RaisePropertyChanged(() => ShouldShowFolderBack);
            RaisePropertyChanged(() => ShouldShowFolderCancel);
            RaisePropertyChanged(() => FolderName);
            RaisePropertyChanged(() => CanSearch);
            RaisePropertyChanged(() => CanAddContent);
            RaisePropertyChanged(() => ShouldUseGroupList);
            RaisePropertyChanged(() => CanShowSelect);

            NotifyMenuChange();
            // Passes the update on to this view model's own ListingUpdated listeners after the
            // bindable properties have been raised.
            OnListingUpdated(eventArgs);

            // Grouped listeners are told only while the grouped list is in use; the null check
            // covers calls made after Dispose has cleared the child.
            if (ListingType == LocalFileType.Offline && OfflineListingViewModel != null && OfflineListingViewModel.ShowAllEntries)
            {
                GroupedListingRefreshed?.Invoke();
            }
        }

        private void ShowLocalListing()
        {
            ListingType = LocalFileType.OfflineFile;
        }

        private void ShowOfflineListing()
        {
            ListingType = LocalFileType.Offline;
        }

        private void BeforeLocalFileOnClick()
        {
            BeforeLocalFileClicked?.Invoke();
        }

        #endregion Private Methods

        #region Authentication

        /// <summary>
        /// Runs only when the user is not logged in and a passcode is enabled. It prompts if the
        /// offline manager is not yet authenticated, or, on platforms other than iOS, every time
        /// the screen came from a search result.
        /// </summary>
        public void EnsureAuthenticated()
        {
            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedIn && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UsePasscode)
            {
                if (!Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated || (IsFromSearchResult && BaseApp.Platform != PlatformType.iOS))
                {
                    // Success marks the offline manager authenticated, and
                    // RunPasscodeAuthentication is passed as an alternative route. An error
                    // callback with an error shows it and then leaves the screen, a null error
                    // leaves at once, and Back is passed as the final callback.
                    Mvx.IoCProvider.Resolve<ISecurityUtil>().DeviceAuthentication(Strings.UI_ACCESS_OFFLINE_DOCUMENTS, () =>
                    {
                        Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated = true;
                    }, RunPasscodeAuthentication, (error) =>
                    {
                        if (error != null)
                        {
                            ShowError(error, ignore => Back());
                        }
                        else
                        {
                            Back();
                        }

                    }, Back);
                }
            }
        }

        /// <summary>
        /// Run the passcode screen for the repository
        /// </summary>
        private void RunPasscodeAuthentication()
        {
            // Accepting the passcode marks the offline manager authenticated; cancelling leaves
            // the screen through Back, so the content is not shown without authentication.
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

        #endregion Authentication
    }
}
