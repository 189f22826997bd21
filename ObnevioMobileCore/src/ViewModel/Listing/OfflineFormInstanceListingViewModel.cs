/*
 * Shows the locally stored form instances for offline use, split into Inbox, Draft and Outbox
 * tabs, and offers the actions that can be taken on them: open, upload, discard, rename, sync with
 * the server and refresh lookup tables. The selected tab and the sort order for each tab are saved
 * in the user's local settings and read back when the screen opens. The listing object loads the
 * rows and raises Refreshed, and the handler then updates the bound properties and rebuilds the
 * grouped dictionary that the view shows. Refresh messages from the messenger reload the screen,
 * and a web service call fetches the online worker resumes that CanSyncFor needs for task
 * instances. Each action works on either the current multi-selection or a single entry from the
 * long-press menu, and both paths end in the same array-based methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Operation.OfflineOperation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Forms;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Listing
{
    /// <summary>
    /// View model for the offline instance listing. MvvmCross calls Prepare with a Parameter and
    /// then calls Initialize.
    /// </summary>
    public class OfflineFormInstanceListingViewModel : BaseListingViewModel<OfflineFormInstanceListing, FormInstanceEntity>, IMvxViewModel<OfflineFormInstanceListingViewModel.Parameter>
    {
        /// <summary>
        /// Starts empty in OldInit and is replaced only when the worker resume request succeeds.
        /// Until then, CanSyncFor returns false for non-draft task instances that have no DraftId.
        /// </summary>
        private List<WorkerResumeDC> onlineWorkerResumeDCList;
        /// <summary>
        /// Holds the messenger subscription so that Dispose can unsubscribe it and the handler
        /// stops running after the screen is gone.
        /// </summary>
        private MvxSubscriptionToken _token;
        /// <summary>
        /// Copied from the navigation parameter. When it is true, EnsureAuthenticated asks for
        /// device authentication even if the offline manager is already marked authenticated.
        /// </summary>
        private bool IsFromSearchResult;
        public class Parameter : ContentViewModelParameter
        {
            /// <summary>
            /// Offline form whose instances are listed. With 0, the listing is not limited to one
            /// form, and every refresh message reloads it.
            /// </summary>
            public int OfflineFormId { get; set; }
            public bool IsFromSearchResult { get; set; }
        }

        public string Title { get; set; }
        private Parameter _parameter;

        /// <summary>
        /// Bound by the view so it can show one placeholder while rows are loading and when there
        /// are none. OnListingRefreshed raises its change.
        /// </summary>
        public bool IsEmptyOrLoading => IsEmpty || IsLoading;

        public OfflineFormInstanceListingViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
        }

        /// <summary>
        /// Runs before Initialize, so the parameter is stored here and used only once Initialize
        /// calls OldInit.
        /// </summary>
        public void Prepare(Parameter parameter)
        {
            _parameter = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            OldInit(_parameter);
        }

        /// <summary>
        /// The order matters here. The tab flags must be set before AdjustCurrentSort, which picks
        /// a sort by the active tab. The Refreshed handler must be attached before RefreshListing
        /// so the first load updates the bindings. A stored tab value outside 0–2 matches no case
        /// and leaves the flags as the new listing set them.
        /// </summary>
        public void OldInit(Parameter p)
        {
            base.OldInit(p);
            onlineWorkerResumeDCList = new List<WorkerResumeDC>();
            // Starts the worker resume request and does not wait for it. The callback fills
            // onlineWorkerResumeDCList later.
            GetWorkerResumesAsync();
            Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultOfflineSection = 1;
            var offlineForm = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineForm(p.OfflineFormId);
            // Uses the generic offline forms title when the form id does not resolve to a stored
            // form.
            Title = offlineForm?.DisplayName ?? Strings.UI_OFFLINE_FORMS;
            InternalListing = new OfflineFormInstanceListing();
            switch (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultOfflineFormTab)
            {
                case 0:
                    InternalListing.ShowInbox = true;
                    InternalListing.ShowDraft = false;
                    InternalListing.ShowOutbox = false;
                    break;
                case 1:
                    InternalListing.ShowInbox = false;
                    InternalListing.ShowDraft = true;
                    InternalListing.ShowOutbox = false;
                    break;
                case 2:
                    InternalListing.ShowInbox = false;
                    InternalListing.ShowDraft = false;
                    InternalListing.ShowOutbox = true;
                    break;
            }
            AdjustCurrentSort();
            InternalListing.OfflineFormId = p.OfflineFormId;
            InternalListing.Refreshed += OnListingRefreshed;
            InternalListing.RefreshListing();
            IsFromSearchResult = p.IsFromSearchResult;
            // Subscribes only after the first refresh has started, so refresh messages are handled
            // only once the listing and its form id are in place.
            _token = Messenger.Subscribe<OfflineFormInstanceListingRefreshMessage>(OfflineFormInstanceListingRefreshMessageReceived);
        }

        /// <summary>
        /// Reloads when the listing covers all forms (id 0) or when the message names this
        /// listing's form. For example, a message for form 7 refreshes a listing of form 7, is
        /// ignored by a listing of form 3, and refreshes a listing with id 0.
        /// </summary>
        private void OfflineFormInstanceListingRefreshMessageReceived(OfflineFormInstanceListingRefreshMessage message)
        {
            if (InternalListing.OfflineFormId == 0)
            {
                Refresh();
            }
            else if (message.OfflineFormEntityId == InternalListing.OfflineFormId)
            {
                Refresh();
            }
        }

        /// <summary>
        /// Unsubscribes before the base dispose and nulls the token, so a second Dispose does not
        /// unsubscribe again.
        /// </summary>
        public override void Dispose()
        {
            if (_token != null)
            {
                Messenger.Unsubscribe<OfflineFormInstanceListingRefreshMessage>(_token);
                _token = null;
            }
            base.Dispose();
        }

        /// <summary>
        /// Runs each time the listing finishes loading. It raises every state property that depends
        /// on the rows. SyncGroupedListing runs before OnListingUpdated, so listeners see the
        /// grouped dictionary already matching the new rows.
        /// </summary>
        private void OnListingRefreshed(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => Initialized);
            RaisePropertyChanged(() => IsLoading);
            RaisePropertyChanged(() => IsEmpty);
            RaisePropertyChanged(() => InitializedAndEmpty);
            RaisePropertyChanged(() => IsEmptyOrLoading);
            RaisePropertyChanged(() => EmptyString);
            RaisePropertyChanged(() => CanShowSelect);
            NotifyMenuChange();
            SyncGroupedListing();
            OnListingUpdated(EventArgs.Empty);
        }

        /// <summary>
        /// Gives the empty-list message for the active tab. Outbox is the fallback, and it is also
        /// returned when no tab flag is set.
        /// </summary>
        public override string EmptyString
        {
            get
            {
                if (IsTabInboxActive)
                {
                    return Strings.UI_EMPTY_LOCAL_TASKS;
                }
                else if(IsTabDraftActive)
                {
                    return Strings.UI_EMPTY_LOCAL_DRAFTS;
                } else
                {
                    return Strings.UI_EMPTY_OFFLINE_SUBMISSIONS;
                }
            }
        }

        /// <summary>
        /// In selection mode, a tap toggles the entry instead of opening it. Entries that are
        /// uploading cannot be opened. Drafts open as StartDraft and use the offline form only when
        /// it resolves. Other entries read the offline form directly to fill the process id and
        /// title.
        /// </summary>
        public override void EntryClick(FormInstanceEntity entry)
        {
            if (ShouldShowMenu)
            {
                ToggleItemCommand.Execute(entry);
                OnListingUpdated(EventArgs.Empty);
                return;
            }
            if (entry.IsUploadingStatus)
            {
                return;
            }
            OfflineFormEntity offlineFormEntity;
            FormViewModelParameter parameter;
            if (entry is DraftFormInstanceEntity)
            {
                offlineFormEntity = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineForm(entry.OfflineFormId);
                parameter = new FormViewModelParameter()
                {
                    Title = string.IsNullOrEmpty(entry.DisplayName) ? offlineFormEntity?.DisplayName : entry.DisplayName,
                    IsOffline = true,
                    OfflineFormId = offlineFormEntity?.Id ?? entry.OfflineFormId,
                    OfflineInstanceId = entry.Id,
                    Type = FormType.StartDraft
                };
                this.NavigatePublic<FormViewModel, FormViewModelParameter>(parameter);
            }
            else
            {
                offlineFormEntity = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineForm(entry.OfflineFormId);
                parameter = new FormViewModelParameter()
                {
                    BusinessProcessId = offlineFormEntity.BusinessProcessId,
                    Title = offlineFormEntity.DisplayName,
                    IsOffline = true,
                    OfflineFormId = offlineFormEntity.Id,
                    OfflineInstanceId = entry.Id,
                    Type = FormType.Start
                };
                // A task instance whose offline form is an offline task opens as a worker resume,
                // carrying the stored resume data and resume id instead of starting a new
                // instance.
                if (entry is TaskInstanceEntity && offlineFormEntity is OfflineTaskEntity)
                {
                    parameter.Type = FormType.WorkerResume;
                    parameter.WorkerResumeJson = (offlineFormEntity as OfflineTaskEntity).WorkerResumeData;
                    parameter.ResumeId = (offlineFormEntity as OfflineTaskEntity).WorkerResumeId;
                }
                this.NavigatePublic<FormViewModel, FormViewModelParameter>(parameter);
            }
        }

        /// <summary>
        /// In selection mode, a long press toggles the entry like a tap. Otherwise it shows a menu
        /// built by AvailableMenuItemsFor for this entry alone. The chosen item's command runs only
        /// when the dialog returns a non-canceled result.
        /// </summary>
        public override void EntryLongClick(FormInstanceEntity entry)
        {
            if (ShouldShowMenu)
            {
                ToggleItemCommand.Execute(entry);
                OnListingUpdated(EventArgs.Empty);
                return;
            }
            Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog<ListPickerDialogResult<MenuListPickerDialogItem>>(
                new MenuListPickerDialogViewModel
                {
                    Title = ContextMenuTitle,
                    Items = AvailableMenuItemsFor(entry),
                    CancelText = CancelText
                },
                (result) =>
                {
                    if ((result != null) && (!result.IsCanceled))
                    {
                        result.SelectedItem.ItemCommand.Execute(null);
                    }
                });
        }

        public string TabInboxTitle => Strings.UI_INBOX;

        public string TabDraftTitle => Strings.UI_DRAFT;

        public string TabOutboxTitle => Strings.UI_OUTBOX;

        /// <summary>
        /// The three flags are read from the listing, and all are false while InternalListing is
        /// null. The tab commands and OldInit set exactly one of them to true.
        /// </summary>
        public bool IsTabInboxActive => InternalListing != null && InternalListing.ShowInbox;
        public bool IsTabDraftActive => InternalListing != null && InternalListing.ShowDraft;
        public bool IsTabOutboxActive => InternalListing != null && InternalListing.ShowOutbox;

        /// <summary>
        /// A new command is created on each read of the property. Tapping the already active tab
        /// does nothing. Otherwise the tab index (0 inbox, 1 draft, 2 outbox) is saved for OldInit
        /// to restore next time.
        /// </summary>
        public ICommand TabInboxCommand => new MvxCommand(() =>
        {
            if (!IsTabInboxActive)
            {
                InternalListing.ShowInbox = true;
                InternalListing.ShowDraft = false;
                InternalListing.ShowOutbox = false;
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultOfflineFormTab = 0;
                RefreshAfterSwitchTab();
            }
        });

        /// <summary>
        /// Switches to drafts and saves tab index 1. Both steps run in the same call, so their
        /// order does not change what the next OldInit reads.
        /// </summary>
        public ICommand TabDraftCommand => new MvxCommand(() =>
        {
            if (!IsTabDraftActive)
            {
                InternalListing.ShowInbox = false;
                InternalListing.ShowDraft = true;
                InternalListing.ShowOutbox = false;
                RefreshAfterSwitchTab();
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultOfflineFormTab = 1;
            }
        });

        /// <summary>
        /// Switches to the outbox and saves tab index 2, which OldInit maps back to ShowOutbox.
        /// </summary>
        public ICommand TabOutboxCommand => new MvxCommand(() =>
        {
            if (!IsTabOutboxActive)
            {
                InternalListing.ShowInbox = false;
                InternalListing.ShowDraft = false;
                InternalListing.ShowOutbox = true;
                RefreshAfterSwitchTab();
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultOfflineFormTab = 2;
            }
        });

        /// <summary>
        /// Clears the selection so that no rows from the old tab stay selected. It notifies the
        /// tab-dependent bindings, including CanSyncAll, which is false on the outbox. It then
        /// fixes the sort for the new tab before reloading.
        /// </summary>
        private void RefreshAfterSwitchTab()
        {
            ClearAll();
            RaisePropertyChanged(() => IsTabInboxActive);
            RaisePropertyChanged(() => IsTabDraftActive);
            RaisePropertyChanged(() => IsTabOutboxActive);
            RaisePropertyChanged(() => ShowSort);
            RaisePropertyChanged(() => CanSyncAll);
            AdjustCurrentSort();
            Refresh();
        }

        /// <summary>
        /// The up arrow means ascending date order. Every other sort type shows neither arrow.
        /// </summary>
        public override bool UpArrow => InternalListing.CurrentSortType == OfflineFormInstanceListing.SortType.DateAsc;

        public override bool DownArrow => InternalListing.CurrentSortType == OfflineFormInstanceListing.SortType.DateDes;

        public string SortLabel => Strings.UI_SORT_BY;

        /// <summary>
        /// Maps a sort type to its display label. DateAsc and DateDes share one label, and the
        /// arrows show the direction. On platforms other than iOS the label is upper-cased, so
        /// Status gives the UI_STATUS text in capitals on Android and as written on iOS.
        /// </summary>
        public string ToFriendlyString(OfflineFormInstanceListing.SortType sortType)
        {
            string result = "";
            switch (sortType)
            {
                case OfflineFormInstanceListing.SortType.Status:
                    result = Strings.UI_STATUS;
                    break;
                case OfflineFormInstanceListing.SortType.Modified:
                    result = Strings.UI_PROPERTY_LASTMODIFIED;
                    break;
                case OfflineFormInstanceListing.SortType.Created:
                    result = Strings.UI_CREATED;
                    break;
                case OfflineFormInstanceListing.SortType.DateAsc:
                    result = Strings.UI_DATE_ASSIGNED;
                    break;
                case OfflineFormInstanceListing.SortType.DateDes:
                    result = Strings.UI_DATE_ASSIGNED;
                    break;
                case OfflineFormInstanceListing.SortType.Priority:
                    result = Strings.UI_PRIORITY;
                    break;
                case OfflineFormInstanceListing.SortType.Process:
                    result = Strings.UI_PROCESS;
                    break;
                case OfflineFormInstanceListing.SortType.Initiator:
                    result = Strings.UI_STARTED_BY;
                    break;
                case OfflineFormInstanceListing.SortType.DueDate:
                    result = Strings.UI_DUE_DATE;
                    break;
                case OfflineFormInstanceListing.SortType.Team:
                    result = Strings.UI_TEAM;
                    break;
                case OfflineFormInstanceListing.SortType.Server:
                    result = Strings.UI_SERVER;
                    break;
                default:
                    result = "";
                    break;
            }
            if (BaseApp.Platform != PlatformType.iOS)
            {
                result = result.ToUpper();
            }
            return result;
        }

        public bool ShowSort => true;

        public List<string> SortOptions
        {
            get
            {
                // Turns the listing's sort options into display labels in the same order, so
                // position i in this list is option i.
                return InternalListing.SortOptionList.Select<OfflineFormInstanceListing.SortType, string>(new Func<OfflineFormInstanceListing.SortType, string>(this.ToFriendlyString)).ToList<string>();
            }
        }

        /// <summary>
        /// Each dialog item's ItemId is its index in SortOptionList, and only the current sort type
        /// is marked as selected. ChangeSortType later resolves the chosen index against the same
        /// list.
        /// </summary>
        public List<ListPickerDialogItem> SortItems => InternalListing.SortOptionList.Select((s, i) => new ListPickerDialogItem()
        {
            ItemText = ToFriendlyString(s),
            ItemId = i,
            IsSelected = s == InternalListing.CurrentSortType
        }).ToList();

        /// <summary>
        /// Shows the sort choices as a bottom dialog. A canceled result leaves the sort unchanged,
        /// and any other result passes the selected index to ChangeSortType.
        /// </summary>
        public override void ShowSortOptions()
        {
            DialogViewPresenter.ShowDialog<ListPickerDialogResult<ListPickerDialogItem>>(
                new TextListPickerDialogViewModel()
                {
                    Title = Strings.UI_SORT_BY,
                    Items = SortItems,
                    Style = DialogStyle.Bottom
                },
                (result) =>
                {
                    if (result.IsCanceled)
                    {
                        return;
                    }
                    ChangeSortType(result.SelectedIndex);
                });
        }

        /// <summary>
        /// The index must be valid for SortOptionList. Choosing the current sort returns early, so
        /// the screen does not reload. Otherwise the selection is cleared, the label updated, the
        /// choice saved as an int for the active tab, and the listing reloaded.
        /// </summary>
        public override void ChangeSortType(int index)
        {
            if (InternalListing.CurrentSortType == InternalListing.SortOptionList[index])
            {
                return;
            }
            ClearAll();
            InternalListing.CurrentSortType = InternalListing.SortOptionList[index];
            SortText = ToFriendlyString(InternalListing.CurrentSortType);
            if (IsTabInboxActive)
            {
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultOfflineInboxSort = (int)InternalListing.CurrentSortType;
            }
            else if (IsTabDraftActive)
            {
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultOfflineDraftSort = (int)InternalListing.CurrentSortType;
            }
            else if (IsTabOutboxActive)
            {
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultOfflineOutboxSort = (int)InternalListing.CurrentSortType;
            }
            Refresh();
        }

        /// <summary>
        /// Flips the direction only for the two date sorts. For any other sort type it returns
        /// before saving or refreshing, so that call changes nothing.
        /// </summary>
        public override void ChangeDirection()
        {
            switch (InternalListing.CurrentSortType)
            {
                case OfflineFormInstanceListing.SortType.DateDes:
                    InternalListing.CurrentSortType = OfflineFormInstanceListing.SortType.DateAsc;
                    break;
                case OfflineFormInstanceListing.SortType.DateAsc:
                    InternalListing.CurrentSortType = OfflineFormInstanceListing.SortType.DateDes;
                    break;
                default:
                    return;
            }
            // Saves the flipped date sort for the active tab, so AdjustCurrentSort restores the
            // same direction the next time the tab opens.
            if (IsTabInboxActive)
            {
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultOfflineInboxSort = (int)InternalListing.CurrentSortType;
            }
            else if (IsTabDraftActive)
            {
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultOfflineDraftSort = (int)InternalListing.CurrentSortType;
            }
            else if (IsTabOutboxActive)
            {
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultOfflineOutboxSort = (int)InternalListing.CurrentSortType;
            }
            Refresh();
        }

        /// <summary>
        /// Replaces the current sort only when the active tab's option list does not contain it.
        /// The replacement comes from that tab's saved setting, cast back to SortType as is. When
        /// the saved value is -1 or lower, the defaults are DateDes for the inbox and Modified for
        /// drafts and outbox. SortText is refreshed in every case.
        /// </summary>
        private void AdjustCurrentSort()
        {
            if (!InternalListing.SortOptionList.Contains(InternalListing.CurrentSortType))
            {
                if (IsTabInboxActive)
                {
                    var defaultSort = Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultOfflineInboxSort;
                    if (defaultSort > -1)
                    {
                        InternalListing.CurrentSortType = (OfflineFormInstanceListing.SortType)defaultSort;
                    }
                    else
                    {
                        InternalListing.CurrentSortType = OfflineFormInstanceListing.SortType.DateDes;
                    }
                }
                else if (IsTabDraftActive)
                {
                    var defaultSort = Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultOfflineDraftSort;
                    if (defaultSort > -1)
                    {
                        InternalListing.CurrentSortType = (OfflineFormInstanceListing.SortType)defaultSort;
                    }
                    else
                    {
                        InternalListing.CurrentSortType = OfflineFormInstanceListing.SortType.Modified;
                    }
                }
                else if (IsTabOutboxActive)
                {
                    var defaultSort = Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultOfflineOutboxSort;
                    if (defaultSort > -1)
                    {
                        InternalListing.CurrentSortType = (OfflineFormInstanceListing.SortType)defaultSort;
                    }
                    else
                    {
                        InternalListing.CurrentSortType = OfflineFormInstanceListing.SortType.Modified;
                    }
                }
            }
            SortText = ToFriendlyString(InternalListing.CurrentSortType);
        }

        public override bool ShouldShowCheckbox => true;

        /// <summary>
        /// Adds the availability flags of this screen's actions to the base notification, so the
        /// selection toolbar updates whenever the selection changes.
        /// </summary>
        public override void NotifyMenuChange()
        {
            base.NotifyMenuChange();
            RaisePropertyChanged(() => CanUpload);
            RaisePropertyChanged(() => CanDiscard);
            RaisePropertyChanged(() => CanRename);
            RaisePropertyChanged(() => CanSync);
        }

        /// <summary>
        /// Builds the action menu for the current selection, in the fixed order upload, discard,
        /// rename, sync, update related tables. Only actions whose Can property is true are
        /// included, so an empty selection gives an empty list.
        /// </summary>
        public override List<MenuListPickerDialogItem> AvailableMenuItems()
        {
            var result = new List<MenuListPickerDialogItem>();
            if (CanUpload)
            {
                result.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = UploadCommand,
                    ItemText = UploadText
                });
            }
            if (CanDiscard)
            {
                result.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = DiscardCommand,
                    ItemText = DiscardText
                });
            }
            if (CanRename)
            {
                result.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = RenameCommand,
                    ItemText = RenameText
                });
            }
            if (CanSync)
            {
                result.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = SyncCommand,
                    ItemText = SyncText
                });
            }
            if (CanUpdateRelatedTables)
            {
                result.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = UpdateRelatedTablesCommand,
                    ItemText = UpdateRelatedTablesText
                });
            }
            return result;
        }

        public override bool HaveMoreActions => true;

        /// <summary>
        /// Builds the long-press menu for one entry. Each command captures a one-element array and
        /// calls the same array overloads as the multi-select commands, so both paths share one
        /// implementation and this path leaves the selection untouched.
        /// </summary>
        public override List<MenuListPickerDialogItem> AvailableMenuItemsFor(FormInstanceEntity entry)
        {
            var result = new List<MenuListPickerDialogItem>();
            var singleSelectedEntries = new[] { entry };
            if (CanUploadFor(entry))
            {
                result.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = new MvxCommand(() =>
                    {
                        Upload(singleSelectedEntries);
                    }),
                    ItemText = UploadText
                });
            }
            if (CanDiscardFor(entry))
            {
                result.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = new MvxCommand(() =>
                    {
                        Discard(singleSelectedEntries);
                    }),
                    ItemText = DiscardText
                });
            }
            if (CanRenameFor(entry))
            {
                result.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = new MvxCommand(() =>
                    {
                        ShowRenameDialogWithDefaultValue(singleSelectedEntries);
                    }),
                    ItemText = RenameText
                });
            }
            if (CanSyncFor(entry))
            {
                result.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = new MvxCommand(() =>
                    {
                        SyncDrafts(singleSelectedEntries);
                    }),
                    ItemText = SyncText
                });
            }
            if (CanUpdateRelatedTablesFor(entry))
            {
                result.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = new MvxCommand(() =>
                    {
                        UpdateRelatedTables(singleSelectedEntries);
                    }),
                    ItemText = UpdateRelatedTablesText
                });
            }
            return result;
        }

        public override bool HaveMoreActionsFor(FormInstanceEntity entry)
        {
            return true;
        }

        /// <summary>
        /// True only when the offline form exists, has not expired, and came from the same server
        /// as the first configured form server. Both URLs have '/' trimmed from their ends and are
        /// compared ignoring case, so a value ending in '/' matches the same value without it. It
        /// is false when no server URL is configured.
        /// </summary>
        public bool IsFormReadyToUpload(int formId)
        {
            var offlineForm = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineForm(formId);
            var serverUrl = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings?.ServerUrl?.Trim('/');
            var offlineServerUrl = offlineForm?.FormsServerUrl.Trim('/');
            if ((offlineForm != null) && (!offlineForm.Expired))
            {
                return serverUrl?.Equals(offlineServerUrl, StringComparison.OrdinalIgnoreCase) ?? false;
            }
            return false;
        }

        public bool CanUpload
        {
            get
            {
                // True when at least one selected item can be uploaded. Upload still submits the
                // whole selection.
                return SelectedItems.Any<FormInstanceEntity>(item => {
                    return IsFormReadyToUpload(item.OfflineFormId)
                        && (item.CurrentStatus == FormInstanceEntity.Status.ReadyToSubmit || item.CurrentStatus == FormInstanceEntity.Status.Error);
                });
            }
        }
        /// <summary>
        /// An entry can be uploaded when its form passes IsFormReadyToUpload and the entry is ready
        /// to submit or has failed before, so failed uploads can be retried.
        /// </summary>
        public bool CanUploadFor(FormInstanceEntity entry)
        {
            return IsFormReadyToUpload(entry.OfflineFormId)
                        && (entry.CurrentStatus == FormInstanceEntity.Status.ReadyToSubmit || entry.CurrentStatus == FormInstanceEntity.Status.Error);
        }

        public string UploadText => Strings.UI_UPLOAD;

        public ICommand UploadCommand => new MvxCommand(Upload);

        /// <summary>
        /// ToArray copies the selection before ClearAll empties it, so the submit still gets the
        /// entries.
        /// </summary>
        public void Upload()
        {
            Upload(SelectedItems.ToArray());
            ClearAll();
        }

        /// <summary>
        /// Hands all given entries to the offline form manager in one Submit call.
        /// </summary>
        public void Upload(FormInstanceEntity[] entries)
        {
            Mvx.IoCProvider.Resolve<IOfflineFormManager>().Submit(entries.ToList());
        }

        public bool CanDiscard
        {
            get
            {
                return SelectedCount > 0;
            }
        }

        public bool CanDiscardFor(FormInstanceEntity entry)
        {
            return true;
        }

        public string DiscardText => Strings.UI_DISCARD;

        public ICommand DiscardCommand => new MvxCommand(Discard);

        /// <summary>
        /// The selection is copied before ClearAll runs. The confirmation dialog's callback
        /// therefore still has the entries after the selection is gone.
        /// </summary>
        public void Discard()
        {
            Discard(SelectedItems.ToArray());
            ClearAll();
        }

        /// <summary>
        /// Nothing is removed until the user confirms. After confirming, each instance is removed
        /// by id and the listing is reloaded once.
        /// </summary>
        public void Discard(FormInstanceEntity[] entries)
        {
            DialogViewPresenter.ShowDialog<MessageDialogResult>(
                new MessageDialogViewModel
                {
                    Title = Strings.UI_CONFIRM,
                    Message = Strings.MSG_OFFLINE_FORM_INSTANCE_REMOVE_CONFIRMATION,
                },
                (result) =>
                {
                    if (!result.IsCanceled)
                    {
                        foreach (var entry in entries)
                        {
                            Mvx.IoCProvider.Resolve<IOfflineFormManager>().RemoveFormInstance(entry.Id);
                        }
                        Refresh();
                    }
                });
        }

        public bool CanRename
        {
            get
            {
                // Rename needs exactly one selected item, and that item must pass CanRenameFor.
                return SelectedCount == 1 && SelectedItems.Any<FormInstanceEntity>(item => { return CanRenameFor(item); });
            }
        }

        public string RenameText => Strings.UI_RENAME;

        public ICommand RenameCommand => new MvxCommand(Rename);

        public void Rename()
        {
            ShowRenameDialogWithDefaultValue(SelectedItems.ToArray());
            ClearAll();
        }

        /// <summary>
        /// Only entries in draft status can be renamed. Task instances whose offline form is an
        /// offline task are excluded even when they are drafts.
        /// </summary>
        public bool CanRenameFor(FormInstanceEntity entry)
        {
            var offlineForm = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineForm(entry.OfflineFormId);
            return !(entry is TaskInstanceEntity && offlineForm is OfflineTaskEntity) && entry.IsDraftStatus;
        }

        public bool CanSync
        {
            get
            {
                return SelectedCount == 1 && SelectedItems.Any<FormInstanceEntity>(item => { return CanSyncFor(item); });
            }
        }

        /// <summary>
        /// Sync-all needs a forms login on server version 1.0.1 or later. It is offered only on the
        /// inbox and draft tabs.
        /// </summary>
        public bool CanSyncAll
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormLoggedIn
                    && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormsVersion101AndUp
                    && (IsTabDraftActive || IsTabInboxActive);
            }
        }

        public ICommand SyncCommand => new MvxCommand(Sync);

        public ICommand SyncAllCommand => new MvxCommand(SyncAll);

        /// <summary>
        /// As with Upload, the selection is copied before it is cleared.
        /// </summary>
        public void Sync()
        {
            SyncDrafts(SelectedItems.ToArray());
            ClearAll();
        }

        public void SyncAll()
        {
            SyncAllDrafts();
            ClearAll();
        }

        /// <summary>
        /// Requires a forms login, the inbox or draft tab, and an entry that has not expired. An
        /// entry with a DraftId syncs only when its user SID matches the logged-in SID. A task in
        /// draft status is checked the same way. Other tasks need an online worker resume with the
        /// same resume id that has a DraftId. Non-task entries need their form's server URL to
        /// match the logged-in one, with trailing '/' trimmed and case ignored.
        /// </summary>
        public bool CanSyncFor(FormInstanceEntity entry)
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormLoggedIn
                    && (IsTabDraftActive || IsTabInboxActive)
                    && !entry.IsExpired)
            {
                var loggedInSid = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.Sid;
                if (entry.DraftId != null)
                {
                    return entry.FormUserSid == loggedInSid;
                }
                else
                {
                    if (entry is TaskInstanceEntity)
                    {
                        if (entry.IsDraftStatus)
                        {
                            return entry.FormUserSid == loggedInSid;
                        }
                        else
                        {
                            var offlineTask = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineForm(entry.OfflineFormId) as OfflineTaskEntity;
                            // Uses the list fetched by GetWorkerResumesAsync. If the response has
                            // not arrived yet, no match is found and the method returns false.
                            var onlineWorkerResumeDC = onlineWorkerResumeDCList.FirstOrDefault<WorkerResumeDC>(e => e.ResumeId == offlineTask.WorkerResumeId);
                            if (onlineWorkerResumeDC == null)
                            {
                                return false;
                            }
                            else
                            {
                                return onlineWorkerResumeDC.DraftId != null;
                            }
                        }
                    }
                    else
                    {
                        var offlineFormEntity = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineForm(entry.OfflineFormId);
                        var serverUrl = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.ServerUrl.Trim('/');
                        var offlineServerUrl = offlineFormEntity.FormsServerUrl.Trim('/');
                        return Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormLoggedIn && serverUrl.Equals(offlineServerUrl,StringComparison.CurrentCultureIgnoreCase);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Works only with exactly one entry and returns for any other count. The dialog starts
        /// with the current name. On confirm, the text is trimmed, stored on the entry and saved
        /// through the offline form manager. A null or canceled result changes nothing.
        /// </summary>
        public void ShowRenameDialogWithDefaultValue(FormInstanceEntity[] entries)
        {
            if (entries.Count() != 1)
            {
                return;
            }
            DialogViewPresenter.ShowDialog<TextboxDialogResult>(
                new TextboxDialogViewModel
                {
                    Title = Strings.UI_RENAME,
                    Hint = Strings.UI_ENTRY_NAME,
                    Text = entries[0].DisplayName,
                    EmptyErrorMessage = Strings.MSG_EMPTY_ENTRY_NAME
                },
                result =>
                {
                    if ((result == null) || (result.IsCanceled))
                    {
                        return;
                    }
                    result.Text = result.Text.Trim();
                    entries[0].DisplayName = result.Text;
                    Mvx.IoCProvider.Resolve<IOfflineFormManager>().SaveOfflineFormInstance(entries[0]);
                });
        }

        /// <summary>
        /// Passes the given entries, copied into a list, to the manual offline draft sync
        /// operation.
        /// </summary>
        public void SyncDrafts(FormInstanceEntity[] entries)
        {
            var filterDrafts = entries.ToList();
            OfflineSyncDraftOperation.OfflineSyncMannuallyFromOfflineInstances(filterDrafts);
        }

        public void SyncAllDrafts()
        {
            // Starts the offline sync operation for all drafts, with the argument true.
            OfflineSyncDraftOperation.OfflineSync(true);
        }

        /// <summary>
        /// Needs a forms login and at least one selected item for which CanUpdateRelatedTablesFor
        /// is true.
        /// </summary>
        public bool CanUpdateRelatedTables
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormLoggedIn
                    && SelectedCount > 0
                    && SelectedItems.Any(CanUpdateRelatedTablesFor);
            }
        }

        /// <summary>
        /// True when the entry's offline form comes from the configured server and has a positive
        /// form id, and the lookup manager reports lookup rules for it. Unlike IsFormReadyToUpload,
        /// the URLs are not trimmed here, so they must match exactly apart from case.
        /// </summary>
        public bool CanUpdateRelatedTablesFor(FormInstanceEntity entry)
        {
            var offlineForm = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineForm(entry.OfflineFormId);
            if (offlineForm != null)
            {
                var serverUrl = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings?.ServerUrl;
                var offlineServerUrl = offlineForm.FormsServerUrl;
                if ((serverUrl?.Equals(offlineServerUrl, StringComparison.OrdinalIgnoreCase) ?? false)
                    && (offlineForm.FormId > 0)
                   )
                {
                    return Mvx.IoCProvider.Resolve<IOfflineLookupManager>().HasLookupRules(Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormUrl, offlineForm.FormId);
                }
            }
            return false;
        }

        public string UpdateRelatedTablesText => Strings.UI_UPDATE_RELATED_TABLES;

        public ICommand UpdateRelatedTablesCommand => new MvxCommand(UpdateRelatedTables);

        public void UpdateRelatedTables()
        {
            UpdateRelatedTables(SelectedItems.ToArray());
            ClearAll();
        }

        /// <summary>
        /// Builds two parallel arrays for the lookup table update, one slot per distinct form id.
        /// The matching slot holds the worker resume id for an offline task and an empty string for
        /// other forms. For example, entries of forms 5, 5 and 7, where 7 is a task with resume R,
        /// give [5, 7] and ["", R].
        /// </summary>
        public void UpdateRelatedTables(FormInstanceEntity[] entries)
        {
            var formIdList = new List<int>();
            var resumeIdList = new List<string>();
            foreach (var entry in entries)
            {
                var offlineForm = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineForm(entry.OfflineFormId);
                if (offlineForm != null)
                {
                    var serverUrl = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings?.ServerUrl;
                    var offlineServerUrl = offlineForm.FormsServerUrl;
                    // The Contains check keeps each form id once, so both arrays stay the same
                    // length and index i refers to the same form in each.
                    if ((serverUrl?.Equals(offlineServerUrl, StringComparison.OrdinalIgnoreCase) ?? false)
                        && (offlineForm.FormId > 0)
                        && (!formIdList.Contains(offlineForm.FormId))
                       )
                    {
                        formIdList.Add(offlineForm.FormId);
                        if (offlineForm is OfflineTaskEntity)
                        {
                            var offlineWorkerResumeForm = offlineForm as OfflineTaskEntity; // resume form for task
                            resumeIdList.Add(offlineWorkerResumeForm.WorkerResumeId);
                        }
                        else
                        {
                            resumeIdList.Add("");
                        }
                    }
                }
            }
            OfflineUpdateFormLookupTableOperation.UpdateFormLookupTable(formIdList.ToArray(), resumeIdList.ToArray());
        }

        /// <summary>
        /// Grouped rows for the view, keyed by header objects whose Title matches a key of
        /// InternalListing.GroupedRows.
        /// </summary>
        public Dictionary<AdvGroupedListingHeader, List<FormInstanceEntity>> OfflineFormInstanceGroupedListing { get; set; }
        /// <summary>
        /// Brings the grouped dictionary in line with the listing's groups. Headers whose titles
        /// still exist are kept, with only their rows replaced. Headers whose titles are gone are
        /// removed, and new titles get a new header. The groups are then put into the listing's
        /// title order. When there are no groups at all, the dictionary is simply cleared.
        /// </summary>
        private void SyncGroupedListing()
        {
            if (OfflineFormInstanceGroupedListing == null)
            {
                OfflineFormInstanceGroupedListing = new Dictionary<AdvGroupedListingHeader, List<FormInstanceEntity>>();
            }
            if (InternalListing.GroupedRows.Count == 0)
            {
                OfflineFormInstanceGroupedListing.Clear();
            }
            else
            {
                // Loops over a copy of the keys, because the loop removes and reassigns entries in
                // the dictionary it is reading.
                foreach (var key in OfflineFormInstanceGroupedListing.Keys.ToList())
                {
                    if (!InternalListing.GroupedRows.ContainsKey(key.Title))
                    {
                        OfflineFormInstanceGroupedListing.Remove(key);
                    }
                    else
                    {
                        OfflineFormInstanceGroupedListing[key] = InternalListing.GroupedRows[key.Title];
                    }
                }
                // A new header is built only for titles that no existing header has. Its arrows
                // and sort label come from the current sort, and ShowHeader is true only for the
                // listing's first group title.
                foreach (var keyTitle in InternalListing.GroupedRows.Keys.Where<string>(s => OfflineFormInstanceGroupedListing.Keys.All(k => k.Title != s)))
                {
                    OfflineFormInstanceGroupedListing.Add(new AdvGroupedListingHeader()
                    {
                        Title = keyTitle,
                        UpArrow = InternalListing.CurrentSortType == OfflineFormInstanceListing.SortType.DateAsc,
                        DownArrow = InternalListing.CurrentSortType == OfflineFormInstanceListing.SortType.DateDes,
                        ShowHeader = (InternalListing.GroupedRows.Keys).FirstOrDefault<string>() == keyTitle,
                        SortString = ToFriendlyString(InternalListing.CurrentSortType)
                    }, InternalListing.GroupedRows[keyTitle]);
                }
                var orderedTitles = InternalListing.GroupedRows.Keys.ToList();
                // ToList takes the ordered pairs before Clear runs. Without it, the deferred
                // OrderBy would read the dictionary after it had been emptied.
                var orderedGroups = OfflineFormInstanceGroupedListing.OrderBy(p => orderedTitles.IndexOf(p.Key.Title)).ToList();
                // The dictionary is emptied and filled again in title order, so that the order of
                // entries follows the listing's group order.
                OfflineFormInstanceGroupedListing.Clear();
                foreach (var pair in orderedGroups)
                {
                    OfflineFormInstanceGroupedListing.Add(pair.Key, pair.Value);
                }
            }
            RaisePropertyChanged<Dictionary<AdvGroupedListingHeader, List<FormInstanceEntity>>>((() => OfflineFormInstanceGroupedListing));
        }

        /// <summary>
        /// Sends the worker resume request without waiting for it. On success the callback replaces
        /// onlineWorkerResumeDCList. On error the previous list stays, which is empty after
        /// OldInit.
        /// </summary>
        private void GetWorkerResumesAsync()
        {
            var getWorkerResumeWS = new GetWorkerResumesWS()
            {
                FilterByAssignedUsers = "self",
                InstanceMode = "all",
                InstanceFields = "id,bpName,processId,initiator,startDate,endDate,status,title,currentStepNames,lastUpdateTime,bpId",
                SortThenBy = "date_des",
                WorkerMode = "all",
                Limit = -1,
                Offline = "onlyAutoOffline",
                WorkerFields = "status,instanceId,updateDate,currentPriority,updateTimeagoDate",
                WorkerResumeMode = "all",
                WorkerResumeFields = "all"
            };
            getWorkerResumeWS.AddResponseCallback(response =>
            {
                if (!response.HasError)
                {
                    onlineWorkerResumeDCList = response.ResponseData.WorkerResumeDCList;
                }
            });
            getWorkerResumeWS.Send();
        }

        /// <summary>
        /// Asks for authentication only when the user is not logged in and a passcode is enabled.
        /// Within that case, it asks when the offline manager is not yet authenticated or when the
        /// screen was opened from a search result. Success marks the offline manager as
        /// authenticated. The passcode dialog is passed as another callback. The error callback
        /// shows the error and goes back once it is dismissed, and the last callback goes back.
        /// </summary>
        public void EnsureAuthenticated()
        {
            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedIn && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UsePasscode)
            {
                if (!Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated || IsFromSearchResult)
                {
                    Mvx.IoCProvider.Resolve<ISecurityUtil>().DeviceAuthentication(
                        Strings.UI_ACCESS_OFFLINE_DOCUMENTS,
                        () =>
                        {
                            Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated = true;
                        },
                        RunPasscodeAuthentication,
                        error =>
                        {
                            ShowError(error, _ =>
                            {
                                Back();
                            });
                        },
                        Back
                    );
                }
            }
        }

        /// <summary>
        /// Shows the passcode dialog in authentication style. Any non-canceled result marks the
        /// offline manager as authenticated, and canceling leaves the screen.
        /// </summary>
        private void RunPasscodeAuthentication()
        {
            DialogViewPresenter.ShowDialog<PasscodeDialogResult>(
            new PasscodeDialogViewModel(PasscodeDialogStyle.Authentication),
            result =>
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
    }
}
