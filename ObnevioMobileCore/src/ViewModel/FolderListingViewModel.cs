/*
 * Drives the listing of one folder. It gives the view the folder and ancestor names, the sort
 * options and the permission flags, and it turns toolbar actions into dialogs, navigation or web
 * service calls. Listing pages arrive through refresh events and are copied into one group of null
 * placeholders, so the view can show the full row count before every page has loaded. A sort
 * change clears and refreshes the listing, and it may also update a shared default sort. In picker
 * mode the same view model browses folders by running its initialization again on another folder
 * instead of navigating. The context manager's folder stack is pushed during initialization and
 * popped on back, and the create actions ignore repeat calls that come within 500 ms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using System.Windows.Input;
using Obnevio.Mobile.Core.Network;
using MvvmCross;
using MvvmCross.ViewModels;
using MvvmCross.Commands;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using System.Collections.ObjectModel;
using MvvmCross.Plugin.Messenger;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Network.Upload;
using Obnevio.Mobile.Core.ViewModel.Upload;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using Obnevio.Mobile.Core.ViewModel.Document;
using Obnevio.Mobile.Core.Network.Entry.Path;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.ViewModel.Search;

namespace Obnevio.Mobile.Core.ViewModel
{
    /// <summary>
    /// A view model for a folder listing.
    /// </summary>
    public class FolderListingViewModel : EntryListingViewModel<FolderListing>
    {
        /// <summary>
        /// Token for the close-entry subscription. The field keeps the subscription alive, and
        /// Dispose uses it to unsubscribe.
        /// </summary>
        private MvxSubscriptionToken _token = null;
        /// <summary>
        /// Token for the scroll-request subscription. Dispose releases it the same way as the
        /// close-entry token.
        /// </summary>
        private MvxSubscriptionToken _scrollToken = null;

        /// <summary>
        /// Copied from the init parameter. When true, clicking a folder or going back runs
        /// initialization again on another folder, and clicks on documents are ignored.
        /// </summary>
        private bool _isPickerMode = false;
        /// <summary>
        /// The last init parameter. Picker-mode navigation changes its ListingID in place and
        /// passes the same object back to OldInit.
        /// </summary>
        private EntryListingViewModelParameter _parameter;

        /// <summary>
        /// Resolves the settings manager on every read, so the value follows the current user's
        /// feature rights.
        /// </summary>
        public override bool CanSearch { get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Search); } }
        /// <summary>
        /// Also false while the listing is empty. OnListingUpdated raises a change for it so the
        /// view notices when rows appear or disappear.
        /// </summary>
        public bool CanSort { get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportRepositorySorting && !IsEmpty; } }

        public override void ShowSortOptions()
        {
            // Shows a bottom-style list of SortItems. A canceled dialog leaves the sort unchanged.
            // The selected ItemId is the sort type's integer value, which is what ChangeSortType
            // expects.
            DialogViewPresenter.ShowDialog(new TextListPickerDialogViewModel()
            {
                Title = Strings.UI_SORT_BY,
                Items = SortItems,
                Style = DialogStyle.Bottom
            }, result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }
                ChangeSortType(result.SelectedItem.ItemId);
            });
        }



        /// <summary>
        /// Builds a new command on every read. It passes the clicked entry to EntryClick(Entry), so
        /// picker-mode rules apply to grouped rows too.
        /// </summary>
        public ICommand GroupEntryClickCommand { get { return new MvxCommand<Entry>(EntryClick); } }

        /// <summary>
        /// True when the listing's parent entry equals the root entry kept by the context manager.
        /// </summary>
        public override bool IsRoot { get { return InternalListing.ParentEntry == Mvx.IoCProvider.Resolve<IContextManager>().RootEntry; } }

        public string FolderName
        {
            get
            {
                // Falls back to the all-files label when there is no parent entry, when its name
                // is null or empty, or when its entry ID is 1.
                if (InternalListing.ParentEntry != null && !string.IsNullOrEmpty(InternalListing.ParentEntry.Entity.Name) && InternalListing.ParentEntry.Entity.EntryID != 1)
                {
                    return InternalListing.ParentEntry.Entity.Name;
                }
                else
                {
                    return Strings.UI_ALL_FILES;
                }
            }
        }

        public string ParentFolderName
        {
            get
            {
                // Returns an empty string, not the all-files label, when there is no parent entry
                // or its ParentID is zero or negative.
                if (InternalListing.ParentEntry == null || InternalListing.ParentEntry.Entity.ParentID <= 0)
                {
                    return "";
                }
                // The entry manager may return null for this ID. That case gets the all-files
                // label below, as do an empty name and an entry ID of 1.
                var parent = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(InternalListing.ParentEntry.Entity.ParentID);
                if (parent != null && !string.IsNullOrEmpty(parent.Entity.Name) && parent.Entity.EntryID != 1)
                {
                    return parent.Entity.Name;
                }
                return Strings.UI_ALL_FILES;
            }
        }

        public List<Entry> Ancestors
        {
            get
            {
                if (InternalListing.ParentEntry == null)
                {
                    return new List<Entry>();
                }
                // Reverses the list returned by GetAncestors before handing it to the view and the
                // ancestor picker.
                var ancestors = InternalListing.ParentEntry.GetAncestors();
                ancestors.Reverse();
                return ancestors;
            }
        }

        public ICommand AncestorCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Lists every ancestor by name, with the entry ID as the item ID. Picking one
                    // opens that entry through EntryClickCommand. Cancelling does nothing.
                    DialogViewPresenter.ShowDialog(new TextListPickerDialogViewModel()
                    {
                        Title = Strings.UI_FOLDER,
                        Items =
                            Ancestors.Select(
                                    e => new ListPickerDialogItem()
                                    {
                                        ItemId = e.Entity.EntryID,
                                        ItemText = e.Entity.Name
                                    })
                                .ToList()
                    }, result =>
                    {
                        if (!result.IsCanceled)
                        {
                            // The entry is looked up again by the selected ID, not taken from the
                            // Ancestors list.
                            EntryClickCommand.Execute(Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(result.SelectedItem.ItemId));
                        }
                    });
                });
            }
        }

        public override void KeyboardCommand(string entryName, int rowHint)
        {
            // Asks the server which row of the current listing matches a typed name, starting near
            // rowHint. The sort sent is the current sort type shifted by a fixed offset.
            GetListingRowNumberByNameWS wsObj = new GetListingRowNumberByNameWS()
            {
                RequestData = new GetListingRowNumberByNameWSRequest()
                {
                    listingId = SourceListing.ListingID,
                    entryName = entryName,
                    rowHint = rowHint,
                    lsort = (int)SourceListing.CurrentSortType - 22
                }
            };
            wsObj.AddResponseCallback(
                res =>
                {
                    // The server answers with a 1-based row number, and 0 means no match. For
                    // example, a reply of 12 scrolls to position 11.
                    if (!res.HasError && res.ResponseData != 0)
                    {
                        OnScrollListToPosition(new ScollListToPositionEventArgs()
                        {
                            Position = res.ResponseData - 1
                        });
                    }
                });
            wsObj.Send();
        }

        public bool HasAncestors
        {
            get
            {
                var ancestors = Ancestors;
                return ancestors != null && ancestors.Count > 0;
            }
        }

        public List<ListPickerDialogItem> SortItems
        {
            get
            {
                return
                            this.InternalListing.SortOptionList.Select((s, i) =>
                            {
                                // A sort type is marked selected when it differs from the current
                                // one only in its lowest bit. For example, values 4 and 5 both
                                // give 5 after "| 1", so either direction marks the same item.
                                return new ListPickerDialogItem()
                                {
                                    ItemText = s.ToFriendlyString(),
                                    ItemId = (int)s,
                                    IsSelected = (((int)s | 1) == ((int)InternalListing.CurrentSortType | 1))
                                };
                            }).ToList();
            }
        }

        /// <summary>
        /// Does nothing when the requested sort equals the current one, so repeated picks do not
        /// reload the listing.
        /// </summary>
        public override void ChangeSortType(int sort)
        {
            if ((int)InternalListing.CurrentSortType == sort)
            {
                return;
            }
            // When sorting is not kept per folder, the new sort also becomes the static
            // EntryListing.DefaultSort, which ApplySortingtoAll compares against when other
            // folders initialize.
            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().ListSortingDifferentForEachFolder)
            {
                EntryListing.DefaultSort = (SortType)sort;
            }
            InternalListing.CurrentSortType = (SortType)sort;
            // Clearing the pages before RefreshListing makes every page load again under the new
            // order, not keep rows sorted the old way.
            InternalListing.ClearListing(true);
            InternalListing.RefreshListing();
            SortText = InternalListing.CurrentSortType.ToFriendlyString();
        }

        public override void ChangeDirection()
        {
            // If none of DateDes's bits are set in the current sort, it moves to the next value.
            // The relevance ranking type is excluded from that step. If all of DateDes's bits are
            // set, it moves to the previous value. Any other value leaves the sort unchanged.
            if ((InternalListing.CurrentSortType & SortType.DateDes) == 0 && InternalListing.CurrentSortType != SortType.RelevanceRanking_Desc_HitCount_Desc_Repo)
            {
                this.ChangeSortType((int)InternalListing.CurrentSortType + 1);
            }
            else if ((InternalListing.CurrentSortType & SortType.DateDes) == SortType.DateDes)
            {
                this.ChangeSortType((int)InternalListing.CurrentSortType - 1);
            }
        }

        /// <summary>
        /// Runs the base handling first, then refreshes HasAncestors. Only refresh events that
        /// carry a page number start a grouped-listing sync.
        /// </summary>
        protected override void listing_Refreshed(object sender, EventArgs e)
        {
            base.listing_Refreshed(sender, e);
            RaisePropertyChanged(() => HasAncestors);
            if (e is ListingRefreshedEventArgs<Entry>)
            {
                SyncGroupedListing(((ListingRefreshedEventArgs<Entry>)e).RefreshedPageNum);
            }
        }

        /// <summary>
        /// Copies one loaded page into the grouped listing on the main thread. A number of -1, or a
        /// page that is not loaded, means the current rows are no longer valid.
        /// </summary>
        void SyncGroupedListing(int number)
        {
            InvokeOnMainThread(() =>
            {
                // Locks the page dictionary so the page cannot change while its rows are copied
                // into the slots.
                lock (InternalListing.Pages)
                {
                    // Reset path: every slot in GroupedListing is set to null, but the observable
                    // collection keeps its entries until a page sync overwrites them.
                    if (number == -1 || !InternalListing.Pages.ContainsKey(number))
                    {

                        foreach (var d in GroupedListing)
                        {
                            for (int i = 0; i < d.Value.Count; i++)
                            {
                                d.Value[i] = null;
                            }
                        }

                        // Reuses the first observable group, or builds a header whose visibility
                        // depends on the server version. Each later sync updates this same group.
                        var tuple = this.ObservableGroupedListing.FirstOrDefault() ?? new Tuple<AdvGroupedListingHeader, ObservableCollection<Entry>>(
                        new AdvGroupedListingHeader() { UpArrow = UpArrow, DownArrow = DownArrow, ShowHeader = Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp, CanShow = Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp, SortString = InternalListing.CurrentSortType.ToFriendlyString() },
                      new ObservableCollection<Entry>()
                      );

                        // Raises a change for ObservableGroupedListing only when the arrows or the
                        // sort text differ. The return below also skips the GroupedListing
                        // notification at the end.
                        if (tuple.Item1.UpArrow != UpArrow || tuple.Item1.DownArrow != DownArrow || tuple.Item1.SortString != this.InternalListing.CurrentSortType.ToFriendlyString())
                        {
                            tuple.Item1.UpArrow = UpArrow;
                            tuple.Item1.DownArrow = DownArrow;
                            tuple.Item1.SortString = this.InternalListing.CurrentSortType.ToFriendlyString();
                            RaisePropertyChanged(() => ObservableGroupedListing);
                        }
                        return;
                    }
                    else
                    {

                        // Page path: the same first-group-or-new logic, but here the header fields
                        // are always overwritten.
                        var tuple = this.ObservableGroupedListing.FirstOrDefault() ?? new Tuple<AdvGroupedListingHeader, ObservableCollection<Entry>>(
                          new AdvGroupedListingHeader() { UpArrow = UpArrow, DownArrow = DownArrow, ShowHeader = Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp, CanShow = Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp, SortString = InternalListing.CurrentSortType.ToFriendlyString() },
                          new ObservableCollection<Entry>()
                          );

                        tuple.Item1.UpArrow = UpArrow;
                        tuple.Item1.DownArrow = DownArrow;
                        tuple.Item1.SortString = this.InternalListing.CurrentSortType.ToFriendlyString();

                        // Resizes the placeholder collection to TotalRows with nulls. For example,
                        // with 120 slots and 100 total rows, 20 slots are removed from the end.
                        if (tuple.Item2.Count < InternalListing.TotalRows)
                        {
                            //Extend placeholder space
                            for (int i = tuple.Item2.Count; i < InternalListing.TotalRows; i++)
                            {
                                tuple.Item2.Add(null);
                            }
                        }
                        else
                        {
                            //Shorten placeholder space
                            for (int i = tuple.Item2.Count - InternalListing.TotalRows; i > 0; i--)
                            {
                                tuple.Item2.RemoveAt(tuple.Item2.Count - 1);
                            }
                        }

                        // A page starts at its number times PageSize. With a PageSize of 50, page
                        // 2 fills slots 100 to 149.
                        var pos = number * InternalListing.PageSize;
                        foreach (var entry in InternalListing.Pages[number].Rows)
                        {
                            tuple.Item2[pos] = entry;
                            pos++;
                        }
                        // The group is added to the observable collection only once, so later
                        // syncs update it in place.
                        if (!ObservableGroupedListing.Contains(tuple))
                        {
                            ObservableGroupedListing.Add(tuple);
                        }

                        // GroupedListing, keyed by header, stores a separate copy of the slots,
                        // made with ToList, each time a page is synced.
                        if (!GroupedListing.ContainsKey(tuple.Item1))
                        {
                            GroupedListing.Add(tuple.Item1, tuple.Item2.ToList());
                        }
                        else
                        {
                            GroupedListing[tuple.Item1] = tuple.Item2.ToList();
                        }
                    }
                }
                // Runs only on the page path, because the reset path returns before reaching it.
                RaisePropertyChanged(() => GroupedListing);
            }, true);
        }

        /// <summary>
        /// Stored in the context manager, not in this view model, so any reader of the context
        /// manager sees the same flag.
        /// </summary>
        public bool ShouldLogOutImmediately { get { return Mvx.IoCProvider.Resolve<IContextManager>().ShouldLogOutImmediately; } set { Mvx.IoCProvider.Resolve<IContextManager>().ShouldLogOutImmediately = value; } }

        /// <summary>
        /// Needs permission to create a folder or a document, and is false while ShouldShowMenu is
        /// true.
        /// </summary>
        public override bool CanAddContent
        {
            get
            {
                return (CanCreateFolder || CanCreateDocument) && !ShouldShowMenu;
            }
        }

        /// <summary>
        /// Needs server version 1020 or higher, the export feature, a user that is not read-only,
        /// and exports not being disabled.
        /// </summary>
        public override bool CanExportBriefCase { get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1020AndUp && Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Export) && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsReadOnly && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().DisableExports; } }
        public override bool CanCreateFolder
        {
            get
            {
                // The null-conditional chain compared with true turns a missing listing or parent
                // entry into false.
                return this.InternalListing?.ParentEntry?.CanCreateFolder == true;
            }
        }
        public override bool CanCreateDocument
        {
            get
            {
                // The folder's own permission must be combined with the user's import feature
                // right.
                return this.InternalListing?.ParentEntry?.CanCreateDocument == true && Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Import);
            }
        }

        public override bool CanImportEdoc { get { return CanCreateDocument; } }


        public bool ShouldShowAudioRecordButton
        {
            get
            {
                // Hidden on devices where BaseApp.isPixelBook is set, even when import is allowed.
                return !BaseApp.isPixelBook && CanImportEdoc;
            }
        }
        public override bool CanTakePicture
        {
            get
            {
                // Also needs a camera reported by the device utility.
                return CanCreateDocument && Mvx.IoCProvider.Resolve<IDeviceUtil>().HasCamera;
            }
        }

        public override bool CanScan { get { return CanCreateDocument && Mvx.IoCProvider.Resolve<IDeviceUtil>().CanScan; } }

        public override bool CanAddNote { get { return CanImportEdoc; } }

        /// <summary>
        /// Each cloud-import flag needs both import permission and the matching provider to be
        /// configured. OnCISListProvidersUpdated raises changes when providers change.
        /// </summary>
        public override bool CanImportFromOneDrive { get { return CanImportEdoc && Mvx.IoCProvider.Resolve<IUserSettingsManager>().OneDriveConfigured; } }

        public override bool CanImportFromOneDriveBusiness { get { return CanImportEdoc && Mvx.IoCProvider.Resolve<IUserSettingsManager>().OneDriveBusinessConfigured; } }

        public override bool CanImportFromGoogleDrive
        {
            get
            {
                return CanImportEdoc && Mvx.IoCProvider.Resolve<IUserSettingsManager>().GoogleDriveConfigured;
            }
        }

        /// <summary>
        /// Controls the go-to-path action, which depends on a server add-on.
        /// </summary>
        public bool CanGoTo { get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasEntryPathFeature; } }

        /// <summary>
        /// Maps a list position to its entry through the indexer and uses the same click rules.
        /// </summary>
        public override void EntryClick(int pos)
        {
            EntryClick(this[pos]);
        }

        public override void EntryClick(Entry row)
        {
            // In picker mode a document click is ignored. A folder click reloads this view model
            // on that folder, not navigating to a new view.
            if (_isPickerMode)
            {
                if (row.Entity.IsDocument)
                {
                    return;
                }
                // Changes the shared parameter to point at the clicked folder's listing before
                // running initialization again.
                _parameter.ListingID = FolderListing.GetListingID(row.Entity.EntryID);
                OldInit(_parameter);
                return;
            }
            base.EntryClick(row);
        }

        public ICommand SearchCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Limits the new search to the current folder by setting the shared search
                    // playground before navigating.
                    Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground = new SearchPlayground()
                    {
                        CurrentFolderId = InternalListing.ParentEntry.Entity.EntryID
                    };
                    NavigatePublic<CreateSearchViewModel, CreateSearchViewModelParameter>(new CreateSearchViewModelParameter()
                    {
                        StackType = this.StackType,
                        HighlightedGroupId = this.HighlightedGroupId,
                        HighlightedChildId = this.HighlightedChildId,
                        ShowFromMap = false,
                        IsEditingSearch = false
                    });
                });
            }
        }

        public string GoToText { get { return Strings.UI_GO_TO_ENTRY; } }

        public ICommand GoToCommand { get { return new MvxCommand(() => { GoTo(); }); } }

        public FolderListingViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            // Closes this view when a close message names this folder's parent entry, for example
            // after the folder was deleted.
            _token = Messenger.Subscribe<CloseEntryMessage>(m =>
            {
                if (this.InternalListing != null && this.InternalListing.ParentEntry != null && m.EntriesToClose.Contains(this.InternalListing.ParentEntry))
                {
                    OnCloseView();
                }
            });
            // Registers the settings listener right away. Dispose calls DisposeListener to remove
            // it.
            InitListener();
            _scrollToken = Messenger.Subscribe<ScrollFolderListingMessage>(ScrollFolderListingMessageReceived);
        }

        protected override void InitListener()
        {
            base.InitListener();
            // Keeps the cloud-import flags up to date when the provider list changes.
            Mvx.IoCProvider.Resolve<IUserSettingsManager>().CISListProvidersUpdated += OnCISListProvidersUpdated;
        }

        protected override void DisposeListener()
        {
            base.DisposeListener();
            Mvx.IoCProvider.Resolve<IUserSettingsManager>().CISListProvidersUpdated -= OnCISListProvidersUpdated;
        }

        private void OnCISListProvidersUpdated(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => CanImportFromOneDrive);
            RaisePropertyChanged(() => CanImportFromGoogleDrive);
        }

        public void ScrollFolderListingMessageReceived(ScrollFolderListingMessage message)
        {
            // Scrolls only when the message targets this folder. Other folder listings that are
            // open ignore it.
            if (this.InternalListing != null && this.InternalListing.ParentEntry != null && this.InternalListing.ParentEntry.Entity.EntryID == message.FolderEntryId)
            {
                OnScrollListToPosition(new ScollListToPositionEventArgs()
                {
                    Position = message.RowNum
                });
            }
        }

        /// <summary>
        /// Returns true only when a shared default sort exists and this listing differs from it. In
        /// that case ChangeSortType clears and reloads the listing.
        /// </summary>
        public bool ApplySortingtoAll()
        {
            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().ListSortingDifferentForEachFolder && InternalListing != null && InternalListing.CurrentSortType != EntryListing.DefaultSort)
            {
                this.ChangeSortType((int)EntryListing.DefaultSort);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Picker mode and the parameter are stored before the base initialization. Folder clicks
        /// and back navigation read them later.
        /// </summary>
        protected override void InternalInit(EntryListingViewModelParameter parameter)
        {
            this._isPickerMode = parameter.IsPickerMode;
            _parameter = parameter;
            base.InternalInit(parameter);
            RaisePropertyChanged(() => IsRoot);
            RaisePropertyChanged(() => FolderName);
            RaisePropertyChanged(() => ParentFolderName);
            // A listing created from an ID alone gets its parent entry from the folder ID encoded
            // in the listing ID.
            if (InternalListing != null && InternalListing.ParentEntry == null)
            {
                InternalListing.ParentEntry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(FolderListing.GetFolderId(InternalListing.ListingID));
            }
            // Picker mode always reloads, because the same instance is initialized again for each
            // folder.
            if (_isPickerMode)
            {
                this.Refresh();
            }
            // When the default sort was applied, the listing reloads, and the page sync, the
            // folder push and the SortText update below are skipped.
            if (this.ApplySortingtoAll())
            {
                return;
            }
            // Syncs every page that is already loaded, working from a snapshot of the page
            // numbers.
            var keys = new List<int>(InternalListing.Pages.Keys);
            foreach (var i in keys)
            {
                SyncGroupedListing(i);
            }
            if (InternalListing != null)
            {
                // Pushes this folder onto the context manager's stack, which Back and PopBackStack
                // pop.
                Mvx.IoCProvider.Resolve<IContextManager>().PushFolder(InternalListing.ParentEntry);
                SortText = InternalListing.CurrentSortType.ToFriendlyString();
            }
        }


        /// <summary>
        /// CanSort depends on IsEmpty, so it is raised again whenever the listing changes.
        /// </summary>
        protected override void OnListingUpdated(EventArgs e)
        {
            base.OnListingUpdated(e);
            RaisePropertyChanged(() => CanSort);
        }

        public string ConfirmText
        {
            get
            {
                return Strings.UI_SELECT;
            }
        }

        public Action ShareExtensionConfirmAction { get; set; }

        public ICommand ShareExtensionConfirmCommand
        {
            get
            {
                return new MvxCommand(() =>
               {
                   // Shows an access-denied error when the folder does not allow importing.
                   if (!CanImportEdoc)
                   {
                       this.ShowError(Strings.MSG_ACCESS_DENIED);
                       return;
                   }
                   // The share view model may not exist. When it does, its target folder is set to
                   // this folder before the confirm action runs.
                   var vm = Mvx.IoCProvider.Resolve<IExtensionService>().SharedShareExtensionViewModel;
                   if (vm != null)
                   {
                       vm.RepositoryFolder = this.InternalListing.ParentEntry;
                   }

                   // The caller supplies this action, and it may be unset.
                   ShareExtensionConfirmAction?.Invoke();
               });
            }
        }

        public override void Dispose()
        {
            // Removes the settings listener and both messenger subscriptions, then empties the
            // grouped collections before the base class cleans up.
            DisposeListener();
            if (this._token != null)
            {
                this.Messenger.Unsubscribe<CloseEntryMessage>(_token);
                _token = null;
            }
            ObservableGroupedListing.Clear();
            GroupedListing.Clear();
            if (this._scrollToken != null)
            {
                this.Messenger.Unsubscribe<ScrollFolderListingMessage>(_scrollToken);
                _scrollToken = null;
            }
            base.Dispose();
        }

        public Entry Entry
        {
            get
            {
                // Returns the listing's parent entry, or null before a listing exists.
                if (InternalListing != null)
                {
                    return InternalListing.ParentEntry;
                }
                return null;
            }
        }

        public override string EmptyString
        {
            get
            {
                // The empty message depends on picker mode and, outside it, on whether the
                // platform is Windows.
                if (!this._isPickerMode)
                {
                    return BaseApp.Platform == PlatformType.Windows ? Strings.UI_EMPTY_FOLDER_WIN : Strings.UI_EMPTY_FOLDER;
                }
                return Strings.UI_EMPTY_FOLDER_PICKER;
            }
        }

        public override string ID
        {
            get { return InternalListing.ParentEntry.Entity.EntryID.ToString(); }
        }

        public override EntryListingType Type
        {
            get { return EntryListingType.Folder; }
        }

        public override Entry PickerRootEntry
        {
            get { return InternalListing.ParentEntry; }
        }

        /// <summary>
        /// Time of the last accepted create action. It starts at construction time, so a create
        /// action within 500 ms of construction is skipped.
        /// </summary>
        DateTime lastoperationtime = DateTime.Now;

        private bool SkipOperation()
        {
            // Skips calls less than 500 ms from the last accepted one. A skipped call does not
            // move the time, so taps at 0, 300 and 600 ms run the first and third. Math.Abs also
            // covers a clock set backwards.
            if (Math.Abs((this.lastoperationtime - DateTime.Now).TotalMilliseconds) < 500)
            {
                return true;
            }
            this.lastoperationtime = DateTime.Now;
            return false;
        }

        protected override void NewFolder()
        {
            if (SkipOperation())
            {
                return;
            }

            // The operation reports the new folder's 1-based position, which is turned into a
            // 0-based scroll target.
            CreateFolderOperation.CreateFolder(InternalListing, i =>
            {
                OnScrollListToPosition(new ScollListToPositionEventArgs()
                {
                    Position = i - 1
                });
            });
        }

        protected override void NewDocument()
        {
            if (SkipOperation())
            {
                return;
            }


            // Opens the new-document screen with this folder as parent and the listing's suggested
            // name, in upload mode.
            NavigatePublic<NewDocumentViewModel, NewDocumentViewModelRequest>(new NewDocumentViewModelRequest()
            {
                ParentFolderId = InternalListing.ParentEntry.Entity.EntryID,
                SuggestedName = InternalListing.SuggestedNewDocumentName,
                IsUploading = true
            });
        }

        protected override void NewAudio()
        {
            if (SkipOperation())
            {
                return;
            }

            // After recording, the audio file is queued for import into this folder. The folder ID
            // is read when the dialog closes.
            DialogViewPresenter.ShowDialog(new AudioRecorderDialogViewModel(), result =>
            {
                if (!result.IsCanceled)
                {
                    int parentId = this.InternalListing.ParentEntry.Entity.EntryID;
                    UrlViewModel.Queue(new ImportEdocContext() { IsAudio = true, Type = ImportContextType.Edoc, Path = result.Path, Extension = result.Extension, MimeType = result.MimeType, ParentId = parentId, SuggestedFileName = result.Filename });
                }
            });
        }

        protected override void NewBriefCase()
        {

        }

        protected override void NewPhoto()
        {
            if (SkipOperation())
            {
                return;
            }


            // Navigation to the album list happens only inside the permission callback.
            EnsureGalleryPermission(() =>
            {
                NavigatePublic<AlbumListViewModel, NewDocumentViewModelRequest>(new NewDocumentViewModelRequest()
                {
                    ParentFolderId = InternalListing.ParentEntry.Entity.EntryID,
                    SuggestedName = InternalListing.SuggestedNewDocumentName,
                    IsUploading = true
                });
            });
        }

        protected override void NewCamera()
        {
            if (SkipOperation())
            {
                return;
            }


            // The request marks the document as opened from the camera. Navigation waits for the
            // camera permission callback.
            EnsureCameraPermission(() =>
            {
                NavigatePublic<CameraViewModel, NewDocumentViewModelRequest>(new NewDocumentViewModelRequest()
                {
                    ParentFolderId = InternalListing.ParentEntry.Entity.EntryID,
                    SuggestedName = InternalListing.SuggestedNewDocumentName,
                    IsUploading = true,
                    IsInitiallyOpenedFromCamera = true
                });
            }
            );
        }

        protected override void NewScan()
        {
            if (SkipOperation())
            {
                return;
            }

            // Opens the scanner list with the same parent folder and suggested name as the other
            // create actions.
            NavigatePublic<ScannerListViewModel, NewDocumentViewModelRequest>(new NewDocumentViewModelRequest()
            {
                ParentFolderId = InternalListing.ParentEntry.Entity.EntryID,
                SuggestedName = InternalListing.SuggestedNewDocumentName,
                IsUploading = true
            });
        }

        protected override void NewNote()
        {
            if (SkipOperation())
            {
                return;
            }


            // Same request as NewDocument, with IsNote set.
            NavigatePublic<NewDocumentViewModel, NewDocumentViewModelRequest>(new NewDocumentViewModelRequest()
            {
                ParentFolderId = InternalListing.ParentEntry.Entity.EntryID,
                SuggestedName = InternalListing.SuggestedNewDocumentName,
                IsNote = true,
                IsUploading = true
            });
        }

        public string SuggestedNewDocumentName
        {
            get
            {
                // Null when there is no listing yet.
                return InternalListing?.SuggestedNewDocumentName;
            }
        }

        private async Task<string> BeginImport()
        {
            // Starts a cloud import for this folder. The server returns a token that the upload
            // and return links carry.
            BeginExternalImportWS wsObj = new BeginExternalImportWS()
            {
                RequestData = new BeginExternalImportRequest()
                {
                    folderId = InternalListing.ParentEntry.Entity.EntryID,
                },
                ShouldShowAlert = true
            };
            var res = await wsObj.SendAsync();
            // The upload flag is set before the result is checked. It stays set only when
            // SendAsync returns false and a token is returned, and is cleared when null is
            // returned.
            Mvx.IoCProvider.Resolve<IRwsManager>().IsDoingCisUpload = true;
            if (!res)
            {
                return wsObj.ResponseData.ImportToken;
            }
            Mvx.IoCProvider.Resolve<IRwsManager>().IsDoingCisUpload = false;
            return null;
        }

        /// <summary>
        /// Builds the browse address for the cloud import service. It carries an upload link, a
        /// return link back into the app, and, when connected to the cloud, user and locale query
        /// parameters.
        /// </summary>
        private async Task<string> GetCISUrl(string importToken, CloudImportType type)
        {
            string parameters = "";
            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud)
            {
                var language = "";
                var locale = "";
                var timezone = "";
                GetAcsGlobalizationSettingsWS result = new GetAcsGlobalizationSettingsWS();
                // The request is awaited, so the globalization settings are known before the URL
                // is built. When the request fails, those parameters are simply left out.
                await result.SendAsync();
                if (!result.HasError)
                {
                    language = result.ResponseData.EffectiveLanguage;
                    locale = result.ResponseData.EffectiveLocale;
                    timezone = result.ResponseData.EffectiveTimeZone;
                }
                var userid = Mvx.IoCProvider.Resolve<IUserSettingsManager>().PAUserId;
                var accountId = Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile.CustomerId;
                // Each parameter is added only when it is non-empty, and it is escaped. For
                // example, a language of en-US adds "&language=en-US", and an empty timezone adds
                // nothing.
                parameters =
                (string.IsNullOrEmpty(language) ? "" : "&language=" + Uri.EscapeDataString(language))
                + (string.IsNullOrEmpty(locale) ? "" : "&locale=" + Uri.EscapeDataString(locale))
                + (string.IsNullOrEmpty(timezone) ? "" : "&timezone=" + Uri.EscapeDataString(timezone))
                + (string.IsNullOrEmpty(userid) ? "" : "&userId=" + Uri.EscapeDataString(userid))
                + (string.IsNullOrEmpty(accountId) ? "" : "&accountId=" + Uri.EscapeDataString(accountId))
                ;
            }

            // Any type other than OneDrive for Business or Google Drive uses the OneDrive path.
            var providerType = type == CloudImportType.OneDriveBusiness ? "OneDriveBusiness" : type == CloudImportType.GoogleDrive ? "GoogleDrive" : "OneDrive";
            var browseLink = $"{BaseWebService.CloudImportServiceUri}Home/{providerType}/Browse";

            var fileUploadWS = new FileUploadWS();
            // The upload link targets the file upload service on the real server, with the import
            // token as a query value.
            Uri uri = new Uri(fileUploadWS.RealServerUri, fileUploadWS.ServiceRelativePath);
            var uploadLink = $"{uri}?importToken={Uri.EscapeDataString(importToken)}";
            // The return link uses the app's own scheme and carries the token and this folder's
            // ID, so the app can tie the finished import to the folder.
            var returnLink = $"lfmobile://CISUpload/index?token={Uri.EscapeDataString(importToken)}&folderId={InternalListing.ParentEntry.Entity.EntryID}";
            // Both links are escaped because they are passed as query values. The leading "&" of
            // each extra parameter joins it to the query.
            return $"{browseLink}?UploadLink={Uri.EscapeDataString(uploadLink)}&ReturnLink={Uri.EscapeDataString(returnLink)}{parameters}";
        }

        /// <summary>
        /// Async void, like the other cloud imports. It applies the debounce, gets a token, and
        /// opens the browse page only when the token is not blank.
        /// </summary>
        protected override async void NewOneDrive()
        {
            if (SkipOperation())
            {
                return;
            }
            // A null token, from a failed begin call, stops the flow without opening a page.
            var importToken = await BeginImport();

            if (!string.IsNullOrWhiteSpace(importToken))
            {
                var patronUrl = await GetCISUrl(importToken, CloudImportType.OneDrive);
                this.ShowWebPage(patronUrl);
            }
        }

        protected override async void NewOneDriveBusiness()
        {
            if (SkipOperation())
            {
                return;
            }
            var importToken = await BeginImport();

            if (!string.IsNullOrWhiteSpace(importToken))
            {
                var patronUrl = await GetCISUrl(importToken, CloudImportType.OneDriveBusiness);
                this.ShowWebPage(patronUrl);
            }
        }

        protected override async void NewGoogleDrive()
        {
            if (SkipOperation())
            {
                return;
            }
            var importToken = await BeginImport();

            if (!string.IsNullOrWhiteSpace(importToken))
            {
                var patronUrl = await GetCISUrl(importToken, CloudImportType.GoogleDrive);
                this.ShowWebPage(patronUrl);
            }
        }

        /// <summary>
        /// Works only when exactly one entry is selected.
        /// </summary>
        protected override void Rename()
        {
            if (!IsSingleEntrySelected)
            {
                return;
            }
            // As with NewFolder, the operation reports the renamed entry's 1-based position for
            // scrolling.
            var op = RenameEntryOperation.RenameEntry(First, InternalListing, i =>
             {
                 OnScrollListToPosition(new ScollListToPositionEventArgs()
                 {
                     Position = i - 1
                 });
             });
            // On success the selection is cleared. If a document view is shown at the top right,
            // its Name is set from OldEntryName and a change is raised, on the main thread.
            op.OperationCompleted += (sender, e) =>
            {
                if (!op.IsCanceled)
                {
                    this.ClearAll();
                    InvokeOnMainThread(() =>
                    {
                        if (Mvx.IoCProvider.Resolve<IViewModelUtil>().GetTopRightViewModel() is DocumentViewModel viewmodel)
                        {
                            viewmodel.Name = viewmodel.OldEntryName;
                            viewmodel.RaisePropertyChanged(() => viewmodel.Name);
                        }
                    }, true);
                }
                else
                {
                    this.SyncSelected();
                }
            };
            // A cancel through either event syncs the selection back to the list.
            op.OperationCanceled += (sender, e) =>
            {
                this.SyncSelected();
            };
        }

        /// <summary>
        /// Raises every toolbar-bound property, so a view can refresh its header in one call.
        /// </summary>
        public override void RaiseToolbarPropertyChanged()
        {
            RaisePropertyChanged(() => IsRoot);
            RaisePropertyChanged(() => HasAncestors);
            RaisePropertyChanged(() => FolderName);
            RaisePropertyChanged(() => ParentFolderName);
            RaisePropertyChanged(() => CanAddContent);
        }

        /// <summary>
        /// Pops the folder only when the stack is not empty, after the base class pops the
        /// navigation stack.
        /// </summary>
        public override void PopBackStack()
        {
            base.PopBackStack();
            if (!Mvx.IoCProvider.Resolve<IContextManager>().FolderStackEmpty)
            {
                Mvx.IoCProvider.Resolve<IContextManager>().PopFolder();
            }
        }
        /// <summary>
        /// Handles back button.
        /// </summary>
        public override void Back()
        {

            //side effect: pops the folder off the stack!
            if (!Mvx.IoCProvider.Resolve<IContextManager>().FolderStackEmpty)
            {
                // The folder being left is read before the pop. If the highlighted entry points to
                // it, the highlight is cleared.
                var previous = Mvx.IoCProvider.Resolve<IContextManager>().CurrentFolder;
                Mvx.IoCProvider.Resolve<IContextManager>().PopFolder();
                if (this.HighlightedEntry != null && this.HighlightedEntry.GetTargetEntry(true) == previous)
                {
                    this.HighlightedEntry = null;
                }
            }

            // At the root, picker mode falls back to normal back handling, which leaves the
            // picker.
            if (_isPickerMode)
            {
                if (IsRoot)
                {
                    base.Back();
                    return;
                }
                // Below the root, the listing is reloaded on the parent folder.
                _parameter.ListingID = FolderListing.GetListingID(InternalListing.ParentEntry.Entity.ParentID);
                // The same parameter object is reused, now pointing at the parent folder's
                // listing.
                OldInit(_parameter);
                return;
            }
            base.Back();
        }

        protected void GoTo()
        {
            // Asks for an entry path. A blank answer shows an error and opens the dialog again,
            // and a cancel ends the flow.
            DialogViewPresenter.ShowDialog(new TextboxDialogViewModel()
            {
                Title = GoToText,
                Message = Strings.UI_GO_TO_ENTRY_DIALOG_MESSAGE,
                Hint = Strings.UI_GO_TO_PATH_PLACEFOLDER
            }, result =>
            {

                if (!result.IsCanceled)
                {
                    if (string.IsNullOrWhiteSpace(result.Text))
                    {
                        this.ShowError(Strings.MSG_ENTRY_PATH_EMPTY, ignore =>
                        {
                            GoTo();//try again
                        });
                        return;
                    }
                    else
                    {
                        GoTo(result.Text);
                    }
                }
            });
        }

        protected void GoTo(string path)
        {
            // Resolves the path on the server. An ID of 0 means nothing was found. Any other ID
            // clears the selection and opens the entry through EntryClick on the main thread, so
            // picker-mode rules still apply.
            GetEntryIdFromPathWS wsObj = new GetEntryIdFromPathWS()
            {
                RequestData = new GetEntryIdFromPathRequest()
                {
                    path = path
                }
            };
            wsObj.AddResponseCallback(result =>
            {
                if (!result.HasError)
                {
                    int entryId = wsObj.ResponseData;
                    // A response with an error shows nothing here, while a zero ID shows the
                    // not-found message.
                    if (entryId == 0)
                    {
                        this.ShowError(Strings.MSG_ENTRY_NOT_FOUND);
                    }
                    else
                    {
                        this.ClearAll();
                        InvokeOnMainThread(() =>
                        {
                            this.EntryClick(Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(entryId));
                        }, true);
                    }
                }

            });
            wsObj.Send();
        }

    }
}
