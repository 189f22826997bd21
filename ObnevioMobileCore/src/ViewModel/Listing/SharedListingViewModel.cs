/*
 * Drives the shared-links screen. It wraps a SharedListing, groups its results under headers for
 * display, and tracks three tabs (all, active and inactive), the sort order, a multi-selection,
 * and revoking links through a web service. Prepare stores the navigation parameter, and
 * Initialize later hands it to OldInit, so Prepare must run first. Each Refreshed event from the
 * listing reaches OnListingRefreshed, which raises the state properties and calls
 * SyncGroupedListing to rebuild GroupedListing and its observable mirror on the main thread.
 * Changing the tab or the sort clears the selection and regroups the results the listing already
 * holds.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.SecureShare;
using Obnevio.Mobile.Core.ViewModel.Document;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel.Listing
{
    public class SharedListingViewModel : BaseListingViewModel<SharedListing, SharedEntry>
        , IMvxViewModel<SharedListingViewModelParameter>
    {
        /// <summary>
        /// Set by Prepare(parameter) and read once, by OldInit in Initialize. It stays null if only
        /// the parameterless Prepare ran.
        /// </summary>
        private SharedListingViewModelParameter _sharedListingViewModelParameter;

        public override bool ShouldShowCheckbox => true;

        public SharedFilesTabType DefaultTab => SharedFilesTabType.AllFiles;

        public SharedFilesSortType DefaultSort => SharedFilesSortType.RecipientName;

        /// <summary>
        /// Stays false until Initialized is true, so the empty message is not shown before the
        /// first load. It is raised again after each regrouping because it depends on
        /// GroupedListing.
        /// </summary>
        public bool InitializedAndGroupEmpty => Initialized && IsGroupEmpty;

        /// <summary>
        /// Counts groups, not entries. A listing whose results all fall under one header has a
        /// count of 1.
        /// </summary>
        public bool IsGroupEmpty => GroupedListing.Count == 0;

        /// <summary>
        /// A plain property with no notification of its own, so code that assigns it raises
        /// EmptyString afterwards. SyncGroupedListing changes it only when there are no groups, so
        /// it keeps its last value otherwise.
        /// </summary>
        public string EmptyString { get; set; }

        public SharedListingViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {

        }

        /// <summary>
        /// Entry point for IMvxViewModel&lt;T&gt;. It keeps the parameter for Initialize and then
        /// runs the parameterless Prepare.
        /// </summary>
        public void Prepare(SharedListingViewModelParameter parameter)
        {
            _sharedListingViewModelParameter = parameter;
            Prepare();
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // A new listing is created on each Initialize. SetTabToActive below dereferences
            // InternalListing, so this step must come first.
            InternalListing = new SharedListing();

            // The handler is subscribed before RefreshAsTask, so the completion of the first load
            // already reaches OnListingRefreshed.
            InternalListing.Refreshed += OnListingRefreshed;

            EmptyString = Resources.Strings.UI_SHARED_EMPTY_STRING_ALL;

            // Sets the tab flags and the listing's active tab before the first load. Groups are
            // built later, when the refresh event fires.
            SetTabToActive(DefaultTab);

            OldInit(_sharedListingViewModelParameter);

            await RefreshAsTask();
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// Runs on each listing refresh. RevokeEntries also calls it directly, to regroup local
        /// changes without requesting a refresh. InitializedAndGroupEmpty is raised here using the
        /// old groups and again inside SyncGroupedListing using the new ones.
        /// </summary>
        private void OnListingRefreshed(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => Initialized);
            RaisePropertyChanged(() => IsLoading);
            RaisePropertyChanged(() => IsEmpty);
            RaisePropertyChanged(() => InitializedAndEmpty);
            RaisePropertyChanged(() => InitializedAndGroupEmpty);
            RaisePropertyChanged(() => EmptyString);
            RaisePropertyChanged(() => CanShowSelect);

            SyncGroupedListing();

            NotifyMenuChange();

            OnListingUpdated(EventArgs.Empty);
        }

        /// <summary>
        /// Adds the two flags that depend on the selection, CanRevoke and CanShowShareDetailsIcon,
        /// to the base menu notifications.
        /// </summary>
        public override void NotifyMenuChange()
        {
            base.NotifyMenuChange();

            RaisePropertyChanged(() => CanRevoke);
            RaisePropertyChanged(() => CanShowShareDetailsIcon);
        }

        /// <summary>
        /// GroupedListing is replaced on the calling thread. The observable copy is cleared and
        /// rebuilt on the main thread with one tuple per group, each holding a new
        /// ObservableCollection copied from that group's entries. For example, groups of 3 and 1
        /// entries give 2 tuples. When there are no groups, the empty text follows the current tab;
        /// a tab value outside the three cases leaves EmptyString unchanged.
        /// </summary>
        private void SyncGroupedListing()
        {
            GroupedListing = InternalListing.GroupResults();
            RaisePropertyChanged(() => GroupedListing);

            InvokeOnMainThread(() =>
            {
                ObservableGroupedListing.Clear();
                foreach (var kvp in GroupedListing)
                {
                    ObservableGroupedListing.Add(new Tuple<AdvGroupedListingHeader, System.Collections.ObjectModel.ObservableCollection<SharedEntry>>(kvp.Key, new System.Collections.ObjectModel.ObservableCollection<SharedEntry>(kvp.Value)));
                }

                if (GroupedListing.Count == 0)
                {
                    switch (InternalListing.CurrentTab)
                    {
                        case SharedFilesTabType.AllFiles:
                            EmptyString = EmptyStringAll;
                            break;
                        case SharedFilesTabType.Active:
                            EmptyString = EmptyStringActive;
                            break;
                        case SharedFilesTabType.Inactive:
                            EmptyString = EmptyStringInactive;
                            break;
                    }
                }
                RaisePropertyChanged(() => InitializedAndGroupEmpty);
                RaisePropertyChanged(() => EmptyString);
                RaisePropertyChanged(() => IsGroupEmpty);
                RaisePropertyChanged(() => ObservableGroupedListing);
            }, true);
        }

        public override string SortText => ToFriendlyString(InternalListing.CurrentSortType);

        /// <summary>
        /// Maps a sort type to its label. Any value not listed maps to string.Empty, so SortText
        /// can be blank.
        /// </summary>
        public string ToFriendlyString(SharedFilesSortType type)
        {
            switch (type)
            {
                case SharedFilesSortType.RecipientName:
                    return Resources.Strings.UI_SHARED_SHARED_WITH;
                case SharedFilesSortType.DateShared:
                    return Resources.Strings.UI_SHARED_DATE_SHARED;
                case SharedFilesSortType.Expiration:
                    return Resources.Strings.UI_SHARED_EXPIRATION;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Built again on every read. ItemId is the option's position in SortOptionList, which
        /// ChangeSortType later uses as an index. IsSelected marks only the option equal to the
        /// current sort.
        /// </summary>
        public List<ListPickerDialogItem> SortItems => InternalListing.SortOptionList.Select((SharedFilesSortType s, int i) => new ListPickerDialogItem()
                                                        {
                                                            ItemText = ToFriendlyString(s),
                                                            ItemId = i,
                                                            IsSelected = s == InternalListing.CurrentSortType
                                                        }
                                                    ).ToList();

        /// <summary>
        /// Cancelling keeps the current sort. Otherwise the picked index goes to ChangeSortType.
        /// </summary>
        public override void ShowSortOptions()
        {
            DialogViewPresenter.ShowDialog(new TextListPickerDialogViewModel()
            {
                Title = Resources.Strings.UI_SORT_BY,
                Items = SortItems,
                Style = DialogStyle.Bottom
            },
            result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                ChangeSortType(result.SelectedIndex);
            });
        }

        /// <summary>
        /// Picking the current sort does nothing: the selection is not cleared and the results are
        /// not regrouped. Otherwise the selection is cleared first, and the existing results are
        /// regrouped under the new sort; no refresh is requested.
        /// </summary>
        public override void ChangeSortType(int index)
        {
            if (InternalListing.CurrentSortType == InternalListing.SortOptionList[index])
                return;

            ClearAll();

            InternalListing.CurrentSortType = InternalListing.SortOptionList[index];
            SyncGroupedListing();

            RaisePropertyChanged(() => SortText);
        }

        public override bool UpArrow => false;

        public override bool DownArrow => false;

        /// <summary>
        /// True when at least one selected entry is not expired, so an empty selection gives false.
        /// </summary>
        public bool CanRevoke => SelectedItems.Any((SharedEntry entry) => !entry.IsExpired);

        /// <summary>
        /// A new command object is created on every read. More than one selection uses the plural
        /// message with the count; otherwise the message names the first entry's recipient, so at
        /// least one entry must be selected. After confirmation, the live SelectedItems list is
        /// passed as it stands when the user confirms.
        /// </summary>
        public ICommand RevokeEntriesCommand => new MvvmCross.Commands.MvxCommand(() =>
                                                    {
                                                        if (SelectedItems.Count > 1)
                                                        {
                                                            Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog(new MessageDialogViewModel()
                                                            {
                                                                Title = Resources.Strings.UI_SHARED_DISABLE_LINK,
                                                                Message = string.Format(Resources.Strings.UI_SHARED_DISABLE_LINKS_MULTIPLE, SelectedItems.Count),
                                                                OKText = Resources.Strings.UI_SHARED_DISABLE
                                                            },
                                                            async result =>
                                                            {
                                                                if (result.IsCanceled)
                                                                {
                                                                    return;
                                                                }

                                                                await RevokeEntries(SelectedItems);
                                                            });
                                                            return;
                                                        }
                                                        else
                                                        {
                                                            Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog(new MessageDialogViewModel()
                                                            {
                                                                Title = Resources.Strings.UI_SHARED_DISABLE_LINK,
                                                                Message = string.Format(Resources.Strings.UI_SHARED_DISABLE_LINK_SINGLE, SelectedItems[0].Recipient),
                                                                OKText = Resources.Strings.UI_SHARED_DISABLE
                                                            },
                                                            async result =>
                                                            {
                                                                if (result.IsCanceled)
                                                                {
                                                                    return;
                                                                }

                                                                await RevokeEntries(SelectedItems);
                                                            });
                                                            return;
                                                        }
                                                    });

        /// <summary>
        /// Shows a progress dialog and collects only the non-expired entries as recipients, each
        /// with its ShareId and email. All of them go in one request. For example, 3 selected
        /// entries with 1 expired send 2 recipients. The dialog is closed by its token whether or
        /// not the success branch runs.
        /// </summary>
        public async Task RevokeEntries(List<SharedEntry> selected)
        {
            string token = ShowProgressDialog("", "");
            List<ShareRecipient> toRevoke = new List<ShareRecipient>();

            foreach (var entry in selected)
            {
                if (entry.IsExpired == false)
                {
                    toRevoke.Add(new ShareRecipient()
                    {
                        ShareId = entry.ShareId,
                        RecipientEmail = entry.Recipient
                    });
                }
            }

            // The request is addressed with the repository string of the current server context.
            var wsObj = new RevokeSharesWS(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.RepoString)
            {
                RequestData = new RevokeSharesRequest()
                {
                    Recipients = toRevoke.ToArray()
                }
            };

            if (!await wsObj.SendAsync() && wsObj.ResponseData)
            {
                // Every passed entry is marked expired, including any that already were. The tab
                // grouping and CanRevoke then see the new state locally.
                foreach (var entry in selected)
                {
                    entry.IsExpired = true;
                }
                ClearAll();

                // Reuses the refresh handler to raise the properties and regroup after the local
                // change.
                OnListingRefreshed(this, EventArgs.Empty);

                // The wording follows the number of recipients sent, not the size of the
                // selection. Two selected entries with one already expired give the singular
                // message.
                ShowToast(toRevoke.Count > 1 ? EntriesRevokeSuccessfulString : EntryRevokeSuccessfulString);
            }

            CloseDialog(token);
        }

        /// <summary>
        /// The details icon is shown only for exactly one selection, which ShowShareDetailsCommand
        /// relies on when it takes the first item.
        /// </summary>
        public bool CanShowShareDetailsIcon => SelectedItems.Count == 1;

        public ICommand ShowShareDetailsCommand => new MvvmCross.Commands.MvxCommand(() =>
                                                        {
                                                            SharedEntry entry = SelectedItems.ElementAt(0);
                                                            ShareDetails(entry);
                                                        });

        public void ShareDetails(SharedEntry entry)
        {
            NavigatePublic<SecureShareDetailsViewModel, SharedEntry>(entry);
        }

        /// <summary>
        /// Adds the entry if it is absent and removes it if present, then refreshes the menu flags
        /// and tells listeners the listing changed.
        /// </summary>
        public void ToggleEntrySelection(SharedEntry entry)
        {
            if (!SelectedItems.Contains(entry))
            {
                AddEntry(entry);
            }
            else
            {
                RemoveEntry(entry);
            }

            NotifyMenuChange();
            OnListingUpdated(EventArgs.Empty);
        }

        /// <summary>
        /// A null entry is ignored. A click acts only in selection mode, where it toggles the
        /// entry; otherwise it does nothing.
        /// </summary>
        public override void EntryClick(SharedEntry entry)
        {
            if (entry == null)
            {
                return;
            }

            if (ShouldShowMenu)
            {
                ToggleEntrySelection(entry);
                return;
            }
        }

        /// <summary>
        /// In selection mode, a long press toggles the entry like a click. Otherwise it selects the
        /// entry and opens that entry's menu; DisplayAvailableMenuItems clears the selection again
        /// if the menu is cancelled.
        /// </summary>
        public override void EntryLongClick(SharedEntry entry)
        {
            if (ShouldShowMenu)
            {
                ToggleEntrySelection(entry);
            }
            else
            {
                AddEntry(entry);
                DisplayAvailableMenuItems(entry);
            }
        }

        /// <summary>
        /// The three tab flags are set together only in SetTabToActive, which leaves exactly one of
        /// them true for a known tab.
        /// </summary>
        public bool IsAllSharedFilesActive { get; set; }

        public ICommand AllSharedFilesCommand => new MvvmCross.Commands.MvxCommand(() =>
                                                    {
                                                        SetTabToActive(SharedFilesTabType.AllFiles);
                                                        SyncGroupedListing();
                                                    });

        public bool IsActiveSharedFilesActive { get; set; }

        public ICommand ActiveSharedFilesCommand => new MvvmCross.Commands.MvxCommand(() =>
                                                        {
                                                            SetTabToActive(SharedFilesTabType.Active);
                                                            SyncGroupedListing();
                                                        });

        public bool IsInactiveSharedFilesActive { get; set; }

        public ICommand InactiveSharedFilesCommand => new MvvmCross.Commands.MvxCommand(() =>
                                                        {
                                                            SetTabToActive(SharedFilesTabType.Inactive);
                                                            SyncGroupedListing();
                                                        });

        /// <summary>
        /// Updates the flags, the listing's active tab and the selection, but does not regroup. The
        /// tab commands call SyncGroupedListing afterwards. An unknown value leaves the flags
        /// unchanged but is still passed to the listing.
        /// </summary>
        private void SetTabToActive(SharedFilesTabType tabToActivate)
        {
            switch (tabToActivate)
            {
                case SharedFilesTabType.AllFiles:
                    IsAllSharedFilesActive = true;
                    IsInactiveSharedFilesActive = false;
                    IsActiveSharedFilesActive = false;
                    break;
                case SharedFilesTabType.Active:
                    IsAllSharedFilesActive = false;
                    IsActiveSharedFilesActive = true;
                    IsInactiveSharedFilesActive = false;
                    break;
                case SharedFilesTabType.Inactive:
                    IsAllSharedFilesActive = false;
                    IsActiveSharedFilesActive = false;
                    IsInactiveSharedFilesActive = true;
                    break;
                default:
                    break;
            }

            InternalListing.SetActiveTab(tabToActivate);

            ClearAll();

            RaisePropertyChanged(() => IsAllSharedFilesActive);
            RaisePropertyChanged(() => IsActiveSharedFilesActive);
            RaisePropertyChanged(() => IsInactiveSharedFilesActive);
        }

        /// <summary>
        /// The menu for a multi-selection offers only revoking, and only when CanRevoke holds.
        /// Otherwise the list is empty.
        /// </summary>
        public override List<MenuListPickerDialogItem> AvailableMenuItems()
        {
            List<MenuListPickerDialogItem> items = new List<MenuListPickerDialogItem>();

            if (CanRevoke)
            {
                items.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = RevokeEntriesCommand,
                    ItemText = Resources.Strings.UI_SHARED_DISABLE_LINK
                });
            }

            return items;
        }

        /// <summary>
        /// Revoking from here calls RevokeEntries directly, without the confirmation dialog used by
        /// RevokeEntriesCommand, and only for a non-expired entry. Share details is always offered.
        /// </summary>
        public override List<MenuListPickerDialogItem> AvailableMenuItemsFor(SharedEntry entry)
        {
            List<MenuListPickerDialogItem> items = new List<MenuListPickerDialogItem>();

            if (!entry.IsExpired)
            {
                items.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = new MvvmCross.Commands.MvxCommand(async () => await RevokeEntries(new List<SharedEntry>() { entry })),
                    ItemText = Resources.Strings.UI_SHARED_DISABLE_LINK
                });
            }

            items.Add(new MenuListPickerDialogItem()
            {
                ItemCommand = new MvvmCross.Commands.MvxCommand(() => ShareDetails(entry)),
                ItemText = Resources.Strings.UI_SHARE_DETAILS
            });

            return items;
        }

        /// <summary>
        /// Runs the chosen item's command. On cancel or a null result it clears the selection,
        /// which undoes the entry added by EntryLongClick.
        /// </summary>
        public void DisplayAvailableMenuItems(SharedEntry entry)
        {
            DialogViewPresenter.ShowDialog(new MenuListPickerDialogViewModel()
            {
                Title = Resources.Strings.UI_DOC_MORE_OPTIONS,
                Items = AvailableMenuItemsFor(entry),
            },
            (ListPickerDialogResult<MenuListPickerDialogItem> result) =>
            {
                if (result != null && result.IsCanceled == false)
                {
                    result.SelectedItem.ItemCommand.Execute(null);
                }
                else
                {
                    ClearAll();
                }
            });
        }

        public string RevokeText => Resources.Strings.UI_SHARED_DISABLE_LINK;

        public string Title => Resources.Strings.UI_SHARED_TITLE;

        public string AllSharedFilesTitle => Resources.Strings.UI_SHARED_TAB_ALL;

        public string ActiveSharedFilesTitle => Resources.Strings.UI_SHARED_TAB_ACTIVE;

        public string InactiveSharedFilesTitle => Resources.Strings.UI_SHARED_TAB_INACTIVE;

        public string DateSharedString => Resources.Strings.UI_SHARED_DATE_SHARED;

        public string ExpirationDateString => Resources.Strings.UI_SHARED_EXPIRATION;

        /// <summary>
        /// The singular and plural success messages are chosen by RevokeEntries.
        /// </summary>
        public string EntryRevokeSuccessfulString => Resources.Strings.UI_ENTRY_REVOKE_SUCCESSFUL;

        public string EntriesRevokeSuccessfulString => Resources.Strings.UI_ENTRIES_REVOKE_SUCCESSFUL;

        /// <summary>
        /// These three empty texts are chosen per tab in SyncGroupedListing when there are no
        /// groups.
        /// </summary>
        public string EmptyStringAll => Resources.Strings.UI_SHARED_EMPTY_STRING_ALL;

        public string EmptyStringActive => Resources.Strings.UI_SHARED_EMPTY_STRING_ACTIVE;

        public string EmptyStringInactive => Resources.Strings.UI_SHARED_EMPTY_STRING_INACTIVE;
    }
}
