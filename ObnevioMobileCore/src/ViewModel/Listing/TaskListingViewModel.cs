/*
 * Drives a task inbox screen with four tabs (owned, available, completed, drafts), for either the
 * signed-in user or one team. MvvmCross calls Prepare first, then Initialize, which subscribes to
 * eight messenger messages, decodes the team and starting counts from the parameter, and builds a
 * TaskListing in OldStart before the first Refresh. When the listing raises Refreshed,
 * OnListingRefreshed re-raises the bound properties, and SyncGroupedListing copies the listing's
 * GroupedRows into the two grouped collections the views bind to. Menu actions either act on the
 * current selection and then call ClearAll, or act on one long-pressed entry, and pass their work
 * to the operation classes. Dispose must undo every subscription made in OldInit, along with the
 * task manager listener attached in the constructor.
 */
using System;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using MvvmCross.Plugin.Messenger;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Network.Forms.DataContract.PAForms;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using System.Windows.Input;
using System.Collections.Generic;
using Obnevio.Mobile.Core.ViewModel.Forms;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Operation.FormOperation;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Operation;
using System.Linq;
using Obnevio.Mobile.Core.Network.PAForms;
using System.Collections.ObjectModel;
using Obnevio.Mobile.Core.Operation.OfflineOperation;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.ViewModel.Listing
{
    public class TaskListingViewModel : BaseListingViewModel<TaskListing, TaskEntry>, IMvxViewModel<TaskListingViewModelParameter>
    {
        #region Ctor
        /// <summary>
        /// A new GUID for each instance. It is copied into most FormViewModelParameter values, and
        /// OpenNextTaskMessageReceived ignores any message whose ViewModelId differs, so a message
        /// only acts on the listing that opened the form.
        /// </summary>
        public string ViewModelId = Guid.NewGuid().ToString();
        /// <summary>
        /// The listener is attached here rather than in Initialize, so progress properties follow
        /// the task manager from construction onwards; DisposeListener in Dispose detaches it
        /// again.
        /// </summary>
        public TaskListingViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            InitListener();
        }
        #endregion

        #region Disposle
        /// <summary>
        /// Each token is unsubscribed and then nulled, so handlers stop reaching this view model
        /// once it is disposed, and a second Dispose skips the tokens that are already cleared. The
        /// task manager listener is removed before base.Dispose runs.
        /// </summary>
        public override void Dispose()
        {
            if (_cleanHighlightedEntryToken != null)
            {
                Messenger.Unsubscribe<CleanHighlightedEntryMessage>(_cleanHighlightedEntryToken);
                _cleanHighlightedEntryToken = null;
            }

            if (_openNextTaskToken != null)
            {
                Messenger.Unsubscribe<OpenNextTaskMessage>(_openNextTaskToken);
                _openNextTaskToken = null;
            }

            if (_taskNotificationToken != null)
            {
                Messenger.Unsubscribe<TaskNotificationMessage>(_taskNotificationToken);
                _taskNotificationToken = null;
            }

            if (_updateTaskCountToken != null)
            {
                Messenger.Unsubscribe<UpdateFormUserTaskCountMessage>(_updateTaskCountToken);
                _updateTaskCountToken = null;
            }

            if (_draftNotificationToken != null)
            {
                Messenger.Unsubscribe<DraftNotificationMessage>(_draftNotificationToken);
                _draftNotificationToken = null;
            }

            if (_cachedFormNotificationToken != null)
            {
                Messenger.Unsubscribe<CachedFormNotificationMessage>(_cachedFormNotificationToken);
                _cachedFormNotificationToken = null;
            }

            if (_offlineFormSyncNotificationMessage != null)
            {
                Messenger.Unsubscribe<OfflineFormSyncNotificationMessage>(_offlineFormSyncNotificationMessage);
                _offlineFormSyncNotificationMessage = null;
            }

            if (_refreshOnlineTaskListMessage != null)
            {
                Messenger.Unsubscribe<RefreshOnlineTaskListMessage>(_refreshOnlineTaskListMessage);
                _refreshOnlineTaskListMessage = null;
            }

            DisposeListener();

            base.Dispose();
        }
        #endregion

        #region Init & Start
        /// <summary>
        /// Set only when the parameter carries team JSON. A null value means the listing is the
        /// user's own inbox, and both Title and the TeamIds filter in OldStart depend on it.
        /// </summary>
        Team _team;

        /// <summary>
        /// Each token comes from Messenger.Subscribe in OldInit(ContentViewModelParameter) and is
        /// released in Dispose; every new subscription needs a matching field and Dispose block.
        /// </summary>
        MvxSubscriptionToken _cleanHighlightedEntryToken;
        MvxSubscriptionToken _openNextTaskToken;
        MvxSubscriptionToken _updateTaskCountToken;
        MvxSubscriptionToken _taskNotificationToken;
        MvxSubscriptionToken _draftNotificationToken;
        MvxSubscriptionToken _cachedFormNotificationToken;
        MvxSubscriptionToken _offlineFormSyncNotificationMessage;
        MvxSubscriptionToken _refreshOnlineTaskListMessage;

        /// <summary>
        /// Stored by Prepare and read in Initialize, so Prepare must run first, as the MvvmCross
        /// navigation lifecycle does.
        /// </summary>
        private TaskListingViewModelParameter _taskListingViewModelParameter;
        /// <summary>
        /// The entry most recently opened through EntryClick. CachedFormNotificationMessageReceived
        /// refreshes only this entry's cached form state.
        /// </summary>
        private TaskEntry _lastClickedEntry;

        public void Prepare(TaskListingViewModelParameter parameter)
        {
            _taskListingViewModelParameter = parameter;
        }

        /// <summary>
        /// The order matters. Subscriptions come first, then the team and counts, and OldStart
        /// last, because OldStart needs _team. The cast selects the ContentViewModelParameter
        /// override rather than the overload that takes TaskListingViewModelParameter. While
        /// InternalListing is still null, the Refresh triggered by the TaskOwnedCount setter only
        /// raises two notifications and then returns.
        /// </summary>
        public async override Task Initialize()
        {
            await base.Initialize();
            OldInit((ContentViewModelParameter)_taskListingViewModelParameter);
            OldInit(_taskListingViewModelParameter);
            OldStart();
        }
        /// <summary>
        /// Sets the initial sort label, which OldStart later overwrites from the listing's sort
        /// type, then registers the eight handlers whose tokens Dispose releases.
        /// </summary>
        public override void OldInit(ContentViewModelParameter p)
        {
            base.OldInit(p);
            SortText = Strings.UI_DATE_ASSIGNED;

            _cleanHighlightedEntryToken = Messenger.Subscribe<CleanHighlightedEntryMessage>(CleanHighlightedEntryMessageReceived);
            _openNextTaskToken = Messenger.Subscribe<OpenNextTaskMessage>(OpenNextTaskMessageReceived);
            _updateTaskCountToken = Messenger.Subscribe<UpdateFormUserTaskCountMessage>(UpdateFormUserTaskCountMessageReceived);
            _taskNotificationToken = Messenger.Subscribe<TaskNotificationMessage>(TaskNotificationMessageReceived);
            _draftNotificationToken = Messenger.Subscribe<DraftNotificationMessage>(DraftNotificationMessageReceived);
            _cachedFormNotificationToken = Messenger.Subscribe<CachedFormNotificationMessage>(CachedFormNotificationMessageReceived);
            _offlineFormSyncNotificationMessage = Messenger.Subscribe<OfflineFormSyncNotificationMessage>(OfflineFormSyncNotificationMessageReceived);
            _refreshOnlineTaskListMessage = Messenger.Subscribe<RefreshOnlineTaskListMessage>(RefreshOnlineTaskListMessageReceived);
        }

        /// <summary>
        /// Blank or whitespace JSON leaves _team unchanged. If both strings are present, PAJson
        /// wins because it is assigned second. The counts are copied as given, and a changed owned
        /// count goes through the setter's Refresh. A null parameter throws here.
        /// </summary>
        public void OldInit(TaskListingViewModelParameter p)
        {
            if (!string.IsNullOrWhiteSpace(p.OldFormJson))
            {
                _team = new Team { FormTeamDC = JsonConvert.DeserializeObject<TeamDC>(p.OldFormJson) };
            }

            if (!string.IsNullOrWhiteSpace(p.PAJson))
            {
                _team = new Team { PATeamDC = JsonConvert.DeserializeObject<SimpleTeamDC>(p.PAJson) };
            }

            TaskOwnedCount = p.OwnedCount;
            TaskAvailableCount = p.AvailableCount;
        }

        /// <summary>
        /// Detaches the old listing's Refreshed handler before replacing the listing, so a
        /// discarded listing can no longer call back. The handler is attached again just before
        /// Refresh, so the first load's event is caught.
        /// </summary>
        public void OldStart()
        {
            if (InternalListing != null)
            {
                InternalListing.Refreshed -= OnListingRefreshed;
            }
            InternalListing = new TaskListing();
            // TeamIds is set only when the team has an id. The team branch of RefreshTaskCount
            // reads TeamIds[0], so it depends on this.
            if (_team?.Id != null)
            {
                InternalListing.TeamIds = new List<int> { _team.Id.Value };
            }

            if (_team?.Name != null)
            {
                // The team name is stored as a one-element JSON array, for example a team named
                // Sales gives ["Sales"].
                InternalListing.TeamName = JsonConvert.SerializeObject(new List<string> { _team?.Name });
            }

            // Writes the backing field rather than SearchString, so restoring the listing's filter
            // does not start the search debounce timer. The search bar opens already shown when a
            // filter is present.
            _searchString = InternalListing.SearchFilter;
            _shouldShowSearchBar = !string.IsNullOrWhiteSpace(_searchString);

            SortText = InternalListing.CurrentSortType.ToFriendlyString();

            UpdateSelfTaskCount();
            InternalListing.Refreshed += OnListingRefreshed;

            Refresh();
        }

        #endregion

        #region Binding <Property>

        #region Title
        /// <summary>
        /// Returns the team's name when a team was passed, which can be null if the team has no
        /// name; otherwise it returns the pending-tasks caption.
        /// </summary>
        public string Title
        {
            get
            {
                if (_team != null)
                {
                    return _team.Name;
                }
                else
                {
                    return Strings.UI_PENDING_TASKS;
                }
            }
        }
        #endregion
        #region Empty Text

        /// <summary>
        /// The search-specific empty message appears only after the listing has initialized with a
        /// non-blank filter; in every other case the generic empty text is shown.
        /// </summary>
        public override string EmptyString
        {
            get
            {
                if (InternalListing != null && InternalListing.Initialized == true && !string.IsNullOrWhiteSpace(InternalListing.SearchFilter))
                {
                    return Strings.UI_NO_TASK_FOUND_SEARCH;
                }

                return Strings.UI_EMPTY_TASKS;
            }
        }
        #endregion

        #region If Tasklisting For Team

        /// <summary>
        /// Returns false before OldStart has created the listing, so handlers that run early treat
        /// the screen as a personal inbox.
        /// </summary>
        public bool ForTeam
        {
            get
            {
                if (InternalListing == null)
                {
                    return false;
                }
                else
                {
                    return InternalListing.ForTeam;
                }
            }
        }

        #endregion

        #endregion
        #region  Update Tabs

        /// <summary>
        /// The settings manager is resolved on every read, so the value follows the current
        /// settings instead of a copy taken at construction.
        /// </summary>
        public bool IsFormsVersion100AndUp
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormsVersion100AndUp;
            }
        }

        /// <summary>
        /// True when the PA setting or the forms version flag is set; the view uses this to decide
        /// whether all tabs are shown.
        /// </summary>
        public bool ShouldShowAllTabs
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA || Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormsVersion100AndUp;
            }
        }

        /// <summary>
        /// Team listings label this tab as assigned and personal listings as my tasks; iOS gets the
        /// uppercase variants. This getter reads InternalListing without a null check, so it may
        /// only be bound once OldStart has run.
        /// </summary>
        public string TaskOwnedTitle
        {
            get
            {
                if (!InternalListing.ForTeam)
                {
                    if (BaseApp.Platform != PlatformType.iOS)
                    {
                        return Strings.UI_MY_TASKS;
                    }
                    else
                    {
                        return Strings.UI_MY_TASKS_UPPERCASE;
                    }
                }
                else
                {
                    if (BaseApp.Platform != PlatformType.iOS)
                    {
                        return Strings.UI_ASSIGNED;
                    }
                    else
                    {
                        return Strings.UI_ASSIGNED_UPPERCASE;
                    }

                }
            }
        }

        public string TaskAvailableTitle
        {
            get
            {
                if (BaseApp.Platform != PlatformType.iOS)
                {
                    return Strings.UI_AVAILABLE;
                }
                else
                {
                    return Strings.UI_AVAILABLE_UPPERCASE;
                }
            }
        }

        public string TaskCompletedTitle
        {
            get
            {
                if (BaseApp.Platform != PlatformType.iOS)
                {
                    return Strings.UI_COMPLETED;
                }
                else
                {
                    return Strings.UI_COMPLETED_UPPERCASE;
                }
            }
        }

        public string TaskDraftTitle
        {
            get
            {
                if (BaseApp.Platform != PlatformType.iOS)
                {
                    return Strings.UI_DRAFTS;
                }
                else
                {
                    return Strings.UI_DRAFT_UPPERCASE;
                }
            }
        }
        #endregion

        #region Task Tabs
        /// <summary>
        /// The four tab flags come from three listing booleans, with IsDraft taking priority, then
        /// Completed, then TaskOwned. Exactly one flag is true for any combination. For example,
        /// IsDraft=false, Completed=false and TaskOwned=false means the available tab.
        /// </summary>
        public bool IsTaskOwnedTabActive
        {
            get { return !InternalListing.IsDraft && !InternalListing.Completed && InternalListing.TaskOwned; }
        }
        public bool IsTaskAvailableTabActive
        {
            get { return !InternalListing.IsDraft && !InternalListing.Completed && !InternalListing.TaskOwned; }
        }
        public bool IsTaskCompletedTabActive
        {
            get { return !InternalListing.IsDraft && InternalListing.Completed; }
        }

        public bool IsTaskDraftTabActive
        {
            get { return InternalListing.IsDraft; }
        }

        /// <summary>
        /// Each get returns a new command. Flags change and the list reloads only when the tapped
        /// tab is not already active; tapping the active tab just shows the search button again.
        /// </summary>
        public ICommand TaskOwnedTabCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (!IsTaskOwnedTabActive)
                    {
                        InternalListing.Completed = false;
                        InternalListing.TaskOwned = true;
                        InternalListing.IsDraft = false;

                        RefreshAfterSwitchTab();
                    }

                    ShouldShowSearchButton = true;
                });
            }
        }

        public ICommand TaskAvailableTabCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (!IsTaskAvailableTabActive)
                    {
                        InternalListing.Completed = false;
                        InternalListing.TaskOwned = false;
                        InternalListing.IsDraft = false;

                        RefreshAfterSwitchTab();
                    }

                    ShouldShowSearchButton = true;
                });
            }
        }

        public ICommand TaskCompletedTabCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (!IsTaskCompletedTabActive)
                    {
                        InternalListing.Completed = true;
                        InternalListing.IsDraft = false;
                        InternalListing.TaskOwned = false;

                        RefreshAfterSwitchTab();
                    }

                    ShouldShowSearchButton = true;
                });
            }
        }

        /// <summary>
        /// Only IsDraft is set, because it overrides the other two flags. Leaving the draft tab
        /// through another tab command resets all three. The search button and bar are hidden, but
        /// the listing's SearchFilter is left as it was.
        /// </summary>
        public ICommand TaskDraftTabCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (!IsTaskDraftTabActive)
                    {
                        InternalListing.IsDraft = true;

                        RefreshAfterSwitchTab();
                    }

                    ShouldShowSearchButton = false;
                    ShouldShowSearchBar = false;
                });
            }
        }

        /// <summary>
        /// Notifies all four tab flags plus CanSyncAll, which depends on the tab. It then resets
        /// the sort to the listing's DefaultSortType and updates SortText before Refresh, so the
        /// reload uses the new sort.
        /// </summary>
        private void RefreshAfterSwitchTab()
        {
            RaisePropertyChanged(() => IsTaskOwnedTabActive);
            RaisePropertyChanged(() => IsTaskAvailableTabActive);
            RaisePropertyChanged(() => IsTaskCompletedTabActive);
            RaisePropertyChanged(() => IsTaskDraftTabActive);
            RaisePropertyChanged(() => CanSyncAll);

            InternalListing.CurrentSortType = InternalListing.DefaultSortType;
            SortText = InternalListing.CurrentSortType.ToFriendlyString();

            Refresh();
        }

        #endregion

        #region Task Tab Count
        private int _taskOwnedCount;
        /// <summary>
        /// A change in value triggers Refresh before the field is written, so a new owned count
        /// reloads the list and calls ClearAll. For example, going from 3 to 5 reloads once, and
        /// setting 5 again does not. The tab title is re-raised along with the count.
        /// </summary>
        public int TaskOwnedCount
        {
            get { return _taskOwnedCount; }
            set
            {
                if (_taskOwnedCount != value)
                {
                    Refresh();
                }
                _taskOwnedCount = value;
                RaisePropertyChanged("TaskOwnedCount");
                RaisePropertyChanged(() => TaskOwnedTitle);
            }
        }
        private int _taskAvailableCount;
        /// <summary>
        /// Unlike the owned count, setting this never reloads the list, and it always raises
        /// notifications even when the value is unchanged.
        /// </summary>
        public int TaskAvailableCount
        {
            get { return _taskAvailableCount; }
            set
            {
                _taskAvailableCount = value;
                RaisePropertyChanged("TaskAvailableCount");
                RaisePropertyChanged(() => TaskAvailableTitle);
            }
        }

        /// <summary>
        /// Team listings skip this; for them, the count text and its visibility flag are not
        /// re-raised here.
        /// </summary>
        private void UpdateSelfTaskCount()
        {
            if (!InternalListing.ForTeam)
            {
                RaisePropertyChanged(() => TaskCountText);
                RaisePropertyChanged(() => ShouldShowTaskCount);
            }
        }

        /// <summary>
        /// Ignored before the listing exists and for team listings, whose counts come from
        /// GetTeamWS in RefreshTaskCount. Available is set before owned, so any Refresh started by
        /// the owned setter runs after both counts are updated.
        /// </summary>
        public void UpdateFormUserTaskCountMessageReceived(UpdateFormUserTaskCountMessage msg)
        {
            if (InternalListing == null) return;
            if (!InternalListing.ForTeam)
            {
                TaskAvailableCount = msg.TaskAvailableCount;
                TaskOwnedCount = msg.TaskOwnedCount;
            }
        }

        /// <summary>
        /// Takes one of three paths. Team listings query the team for its two task counts with
        /// alerts suppressed, then poll the form manager without waiting for the reply. Personal PA
        /// listings call GetPAMyTaskCountWS. Personal forms listings call GetUserWS with the first
        /// form server's Sid, and return without a request when no server settings exist.
        /// </summary>
        public void RefreshTaskCount()
        {
            if (ForTeam)
            {
                var t = new GetTeamWS
                {
                    Id = this.InternalListing.TeamIds[0],
                    TeamFields = "name,id,description,yourAdminRights,yourMemberRights,myTaskOwnedCount,myTaskAvailableCount",
                    MemberFields = "none",
                    RoleFields = "none",
                    UserFields = "none",
                    ShouldShowAlert = false
                };
                // Counts are applied only when the request succeeds and the server sent a value;
                // on error or missing values the current counts stay as they are.
                t.AddResponseCallback(response =>
                {
                    if (!response.HasError)
                    {
                        if (response.ResponseData.MyTaskOwnedCount.HasValue)
                            TaskOwnedCount = response.ResponseData.MyTaskOwnedCount.Value;
                        if (response.ResponseData.MyTaskAvailableCount.HasValue)
                            TaskAvailableCount = response.ResponseData.MyTaskAvailableCount.Value;
                    }
                });
                t.Send();
                Mvx.IoCProvider.Resolve<IFormManager>().Poll(null);
            }
            else
            {
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
                {
                    var t = new GetPAMyTaskCountWS();
                    t.AddResponseCallback(response =>
                    {
                        TaskCountReceived(response);
                    });
                    t.Send();
                }
                else
                {
                    if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings == null) return;
                    var t = new GetUserWS
                    {
                        Sid = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.Sid,
                        UserFields = "all",
                        ShouldShowAlert = false
                    };
                    t.AddResponseCallback(response =>
                    {
                        TaskCountReceived(response);
                    });
                    t.Send();
                }
            }
        }

        /// <summary>
        /// Shared by the PA and forms replies, since both carry TaskCountDC data. Missing counts
        /// become 0. Rather than setting its own properties, it publishes
        /// UpdateFormUserTaskCountMessage, which reaches every subscribed listing, this one
        /// included. For example, owned=null and available=4 sets TaskCount to 0 and publishes
        /// owned 0 and available 4.
        /// </summary>
        private void TaskCountReceived<T>(IWebService<T> response) where T : TaskCountDC
        {
            if (!response.HasError)
            {
                Mvx.IoCProvider.Resolve<IFormManager>().TaskCount = response.ResponseData.MyTaskOwnedCount.GetValueOrDefault();
                Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new UpdateFormUserTaskCountMessage(this)
                {
                    TaskAvailableCount = response.ResponseData.MyTaskAvailableCount.GetValueOrDefault(),
                    TaskOwnedCount = response.ResponseData.MyTaskOwnedCount.GetValueOrDefault()
                });
            }
        }
        #endregion

        #region Task Notification
        /// <summary>
        /// Ignored until the listing has loaded. The completed tab only fetches fresh counts.
        /// Refresh messages reload through the listing itself, without ClearAll or a count fetch,
        /// while Reassign runs the full Refresh. The remaining types update rows and counts
        /// locally.
        /// </summary>
        public void TaskNotificationMessageReceived(TaskNotificationMessage msg)
        {
            if (!InternalListing.Initialized) return;
            if (IsTaskCompletedTabActive)
            {
                RefreshTaskCount();
                return;
            }

            if (msg.Type == TaskNotiicationActionType.Refresh)
            {
                InternalListing.RefreshListing();
                return;
            }

            if (msg.Type == TaskNotiicationActionType.Reassign)
            {
                Refresh();
                return;
            }

            // In every case both flags are set together. DueDateModified reloads only when the
            // sort is SortType.DueDate, so DueDateDes does not trigger it.
            bool changeOwned = false, changeAvailable = false;
            switch (msg.Type)
            {
                case TaskNotiicationActionType.Claim:
                    if (IsTaskAvailableTabActive)
                    {
                        changeOwned = true;
                        changeAvailable = true;
                    }
                    break;
                case TaskNotiicationActionType.Release:
                    if (IsTaskOwnedTabActive)
                    {
                        changeOwned = true;
                        changeAvailable = true;
                    }
                    break;
                case TaskNotiicationActionType.DueDateModified:
                    if (InternalListing.CurrentSortType == SortType.DueDate)
                    {
                        Refresh();
                    }
                    break;
                case TaskNotiicationActionType.Complete:
                    if (IsTaskDraftTabActive || IsTaskOwnedTabActive)
                    {
                        changeOwned = true;
                        changeAvailable = true;
                    }
                    break;
            }


            // Only ids that the listing actually removed are counted. The grouped views and
            // empty-state flags are then resynced.
            int removeCount = 0;

            if (changeOwned)
            {
                foreach (var id in msg.ResumeIds)
                {
                    if (InternalListing.RemoveTask(id))
                    {
                        removeCount++;
                    }
                }
                SyncGroupedListing();
                RaisePropertyChanged(() => IsEmpty);
                RaisePropertyChanged(() => InitializedAndEmpty);
                OnListingUpdated(EventArgs.Empty);

                // Counts move between tabs by the number of removed rows. For example, a Claim of
                // 3 ids on the available tab where 2 rows were found changes available from 10 to
                // 8 and owned from 5 to 7, and adds 2 to TaskCount. A Release or Complete on the
                // owned tab moves counts the other way. A Complete on the draft tab removes rows
                // but changes no count.
                if (IsTaskAvailableTabActive)
                {
                    TaskAvailableCount -= removeCount;
                }
                else if (IsTaskOwnedTabActive)
                {
                    TaskOwnedCount -= removeCount;
                    Mvx.IoCProvider.Resolve<IFormManager>().TaskCount -= removeCount;
                }
            }

            if (changeAvailable)
            {
                if (IsTaskAvailableTabActive)
                {
                    // Because the TaskOwnedCount setter calls Refresh on any change, a nonzero
                    // removeCount here also reloads the list.
                    TaskOwnedCount += removeCount;
                    Mvx.IoCProvider.Resolve<IFormManager>().TaskCount += removeCount;
                }
                else if (IsTaskOwnedTabActive)
                {
                    TaskAvailableCount += removeCount;
                }
            }
        }
        #endregion

        #region Grouped
        /// <summary>
        /// Lets grouped views pass the tapped row as the command parameter, which goes through the
        /// same EntryClick logic as the flat list.
        /// </summary>
        public ICommand GroupEntryClickCommand
        {
            get
            {
                return new MvxCommand<TaskEntry>(this.EntryClick);
            }
        }

        /// <summary>
        /// The progress banner properties are raised even before the listing exists. After that,
        /// ClearAll runs, counts are fetched again, and the base class reloads the listing.
        /// </summary>
        protected override void Refresh()
        {
            RaisePropertyChanged(() => ShouldShowTask);
            RaisePropertyChanged(() => TaskBarTitle);
            if (InternalListing == null) return;
            ClearAll();
            RefreshTaskCount();

            base.Refresh();
        }
        #endregion

        #region LoadMore
        /// <summary>
        /// Re-raised in OnListingRefreshed, so it updates after every page load.
        /// </summary>
        public bool HasNextPage
        {
            get
            {
                return !InternalListing.ListingCompleted;
            }
        }

        /// <summary>
        /// The method group is bound to the listing instance that exists when the getter runs, so a
        /// command fetched before OldStart replaces the listing still points at the old one.
        /// </summary>
        public ICommand DownloadNextPageCommand
        {
            get
            {
                return new MvxCommand(InternalListing.DownloadNextPage);
            }
        }
        #endregion

        #region Entry Interaction

        /// <summary>
        /// In selection mode a tap toggles the row instead of opening it. If the row has a cached
        /// online form, a dialog offers Recover, which reopens the cached parameter, or Discard,
        /// which opens the task fresh; both choices then delete the cached form. The highlight at
        /// the end is set whatever the dialog result, and is skipped when the row is already
        /// highlighted.
        /// </summary>
        public override void EntryClick(TaskEntry row)
        {
            if (ShouldShowMenu)
            {
                ToggleItem(row);
                OnListingUpdated(EventArgs.Empty);
                return;
            }
            else
            {
                if (row.HasCachedForm)
                {
                    Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog(
                        new MessageDialogViewModel()
                        {
                            ShowTitle = false,
                            OKText = Strings.UI_RECOVER,
                            CancelText = Strings.UI_DISCARD,
                            Message = Strings.MSG_RECOVER_CACHED_FORM,
                            ShowOK = true,
                            ShowCancel = true,
                        }, (MessageDialogResult result) =>
                        {
                            if (result.IsCanceled)
                            {
                                OpenTask(row);
                            }
                            else
                            {
                                NavigatePublic<FormViewModel, FormViewModelParameter>(row.CachedOnlineForm.param);
                            }
                            Mvx.IoCProvider.Resolve<IOnlineCachedFormManager>().RemoveCachedOnlineForms(row.CachedOnlineForm.Id);
                        });
                }
                else
                {
                    OpenTask(row);
                }
            }
            if (row.ShouldHighlight) return;
            _lastClickedEntry = row;
            HighlightedEntry = row;
            OnListingUpdated(new UpdateEntryHighlightEventArgs());
        }

        /// <summary>
        /// The first non-null of WorkerResume, Submission, Draft and PATask decides the form type,
        /// in that order; an entry with none of them opens nothing. A draft that carries a worker
        /// resume opens as a WorkerResume form with the draft suffix, for example a title of Leave
        /// request becomes Leave request followed by " - " and the draft label. PA tasks get no
        /// ViewModelId.
        /// </summary>
        private void OpenTask(TaskEntry row)
        {
            if (row.WorkerResume != null)
            {
                NavigatePublic<FormViewModel, FormViewModelParameter>(new FormViewModelParameter
                {
                    ViewModelId = ViewModelId,
                    Type = FormType.WorkerResume,
                    ResumeId = row.WorkerResume.ResumeId,
                    DraftId = row.WorkerResume.DraftId.GetValueOrDefault(),
                    MainInstanceId = row.WorkerResume.Instance.ID.GetValueOrDefault(),
                    WorkerResumeJson = JsonConvert.SerializeObject(row.WorkerResume),
                    Title = row.Title,
                    RequestBy = GetType().Name,
                });
            }
            else if (row.Submission != null)
            {
                NavigatePublic<FormViewModel, FormViewModelParameter>(new FormViewModelParameter
                {
                    ViewModelId = ViewModelId,
                    Type = FormType.Submission,
                    SubmissionId = row.Submission.Id,
                    MainInstanceId = row.Submission.MainInstance.ID.GetValueOrDefault(),
                    SubmissionJson = JsonConvert.SerializeObject(row.Submission),
                    Title = row.Title,
                    RequestBy = GetType().Name,
                });
            }
            else if (row.Draft != null)
            {
                var p = new FormViewModelParameter
                {
                    ViewModelId = ViewModelId,
                    Type = FormType.Draft,
                    FormId = row.Draft.Entity.FormId.GetValueOrDefault(),
                    DraftId = row.Draft.InstanceId,
                    ResumeId = row.Draft.ResumeId,
                    Title = row.Title,
                };
                if (row.Draft.Entity?.WorkerResume != null)
                {
                    p.Title += " - " + Strings.UI_DRAFT;
                    p.Type = FormType.WorkerResume;
                    p.MainInstanceId = row.Draft.Entity.WorkerResume.Instance.ID.GetValueOrDefault();
                }

                NavigatePublic<FormViewModel, FormViewModelParameter>(p);
            }
            else if (row.PATask != null)
            {
                NavigatePublic<FormViewModel, FormViewModelParameter>(new FormViewModelParameter
                {
                    Title = row.Title + (InternalListing.IsDraft ? " - " + Strings.UI_DRAFT : ""),
                    Type = FormType.PATask,
                    PATask = row.PATask
                });
            }
        }

        /// <summary>
        /// Does nothing on the completed tab, where ShouldShowCheckbox is false. In selection mode
        /// a long press toggles the row. Otherwise it shows this entry's own action menu, skipped
        /// when the menu is empty, and runs the chosen item's command.
        /// </summary>
        public override void EntryLongClick(TaskEntry row)
        {
            if (!ShouldShowCheckbox) return;
            if (ShouldShowMenu)
            {
                ToggleItem(row);
                OnListingUpdated(EventArgs.Empty);
            }
            else
            {
                var items = AvailableMenuItemsFor(row);
                if (items.Count == 0) return;
                this.DialogViewPresenter.ShowDialog(
                    new MenuListPickerDialogViewModel()
                    {
                        Title = row.Title,
                        Items = items
                    },
                (ListPickerDialogResult<MenuListPickerDialogItem> result) =>
                {
                    if (result != null && !result.IsCanceled)
                    {
                        result.SelectedItem.ItemCommand.Execute(null);
                    }
                });
            }
        }

        /// <summary>
        /// With RemovePrevious set, each id is removed and the entry returned by the last removal
        /// becomes the next task. The owned count then drops by the number of ids sent, not by the
        /// number removed. Without it, the next task is the one after the last id, and the previous
        /// entry is ignored. The next task opens through EntryClick, so in selection mode it is
        /// toggled instead.
        /// </summary>
        private void OpenNextTaskMessageReceived(OpenNextTaskMessage msg)
        {
            if (msg.ViewModelId != ViewModelId) return;
            TaskEntry nextTask = null;
            if (msg.RemovePrevious)
            {
                foreach (string str in msg.ResumeIds)
                {
                    nextTask = InternalListing.RemoveCompleteTaskReturnNext(str);
                }

                TaskOwnedCount -= msg.ResumeIds.Count;
                UpdateSelfTaskCount();
                SyncGroupedListing();
                RaisePropertyChanged(() => IsEmpty);
                RaisePropertyChanged(() => InitializedAndEmpty);
            }
            else
            {
                TaskEntry prev = null;
                nextTask = InternalListing.GetNextTask(msg.ResumeIds.Last(), out prev);
            }
            OnListingUpdated(EventArgs.Empty);
            if (nextTask != null && msg.ShouldOpenNextTask)
            {
                EntryClick(nextTask);
            }
        }

        /// <summary>
        /// A TaskEntry sender marks a change to one entry, so only the grouped collection is
        /// re-raised. Any other sender means the whole listing changed, so every dependent property
        /// is raised and the grouped views are resynced.
        /// </summary>
        private void OnListingRefreshed(object sender, EventArgs e)
        {
            if (sender is TaskEntry)
            {
                RaisePropertyChanged(() => ObservableGroupedListing);
                return;
            }
            RaisePropertyChanged(() => Initialized);
            RaisePropertyChanged(() => IsLoading);
            RaisePropertyChanged(() => IsEmpty);
            RaisePropertyChanged(() => EmptyString);
            RaisePropertyChanged(() => InitializedAndEmpty);
            RaisePropertyChanged(() => HasNextPage);
            RaisePropertyChanged(() => CanShowSelect);
            RaisePropertyChanged(() => ShouldShowTask);
            RaisePropertyChanged(() => TaskBarTitle);
            SyncGroupedListing();
            OnListingUpdated(EventArgs.Empty);
        }

        #endregion

        #region GroupedRows
        /// <summary>
        /// Maps each group header to the same List instances held in GroupedRows, because lists are
        /// assigned by reference. It is rebuilt in GroupedRows key order on every sync, unlike
        /// ObservableGroupedListing, which holds copies in ObservableCollections.
        /// </summary>
        public Dictionary<AdvGroupedListingHeader, List<TaskEntry>> TaskGroupedListing { get; set; } = new Dictionary<AdvGroupedListingHeader, List<TaskEntry>>();
        /// <summary>
        /// Runs on the main thread while holding a lock on GroupedRows. In
        /// ObservableGroupedListing, groups whose title disappeared are removed and new groups are
        /// appended at the end; existing groups only receive rows past their current length, so
        /// rows that were replaced or removed inside a group stay as they were. For example, if
        /// GroupedRows has keys [Today, Yesterday] and the view has [Yesterday], the result is
        /// [Yesterday, Today].
        /// </summary>
        private void SyncGroupedListing()
        {
            InvokeOnMainThread(() =>
            {
                // currently it's not super efficient
                lock (InternalListing.GroupedRows)
                {
                    if (InternalListing.GroupedRows.Count == 0)
                    {
                        ObservableGroupedListing.Clear();
                        TaskGroupedListing.Clear();
                        // Remove all object
                    }
                    else
                    {
                        foreach (var o in ObservableGroupedListing.ToList())
                        {
                            //remove each object if not in the dictionary
                            if (InternalListing.GroupedRows.ContainsKey(o.Item1.Title) == false)
                            {
                                ObservableGroupedListing.Remove(o);
                            }
                            else
                            {
                                var newValue = InternalListing.GroupedRows[o.Item1.Title];
                                if (o.Item2.Count < newValue.Count)
                                {
                                    for (int i = o.Item2.Count; i < newValue.Count; i++)
                                    {
                                        o.Item2.Add(newValue[i]);
                                    }
                                }
                            }
                        }

                        // add all the header that is not in the result
                        foreach (var k in InternalListing.GroupedRows.Keys.Where(s => ObservableGroupedListing.All(k => k.Item1.Title != s)))
                        {
                            // The arrows follow the same ascending and descending sets as UpArrow
                            // and DownArrow. Only the group matching the first GroupedRows key
                            // shows its header.
                            var tuple = new Tuple<AdvGroupedListingHeader, ObservableCollection<TaskEntry>>(new AdvGroupedListingHeader()
                            {
                                Title = k,
                                UpArrow = InternalListing.CurrentSortType == SortType.DateCompletedAsc || InternalListing.CurrentSortType == SortType.DateAsc || InternalListing.CurrentSortType == SortType.CreationDateAsc || InternalListing.CurrentSortType == SortType.DueDate,
                                DownArrow = InternalListing.CurrentSortType == SortType.DateCompletedDes || InternalListing.CurrentSortType == SortType.DateDes || InternalListing.CurrentSortType == SortType.CreationDateDes || InternalListing.CurrentSortType == SortType.DueDateDes,
                                SortString = InternalListing.CurrentSortType.ToFriendlyString(),
                                ShowHeader = InternalListing.GroupedRows.Keys.FirstOrDefault() == k,
                            }, new ObservableCollection<TaskEntry>());
                            foreach (var val in InternalListing.GroupedRows[k])
                            {
                                tuple.Item2.Add(val);
                            }
                            ObservableGroupedListing.Add(tuple);
                        }

                        // The dictionary copy removes stale titles, points surviving headers at
                        // the current lists, and adds new headers with the same arrow and header
                        // flags as above.
                        foreach (var o in TaskGroupedListing.Keys.ToList())
                        {
                            //remove each object if not in the dictionary
                            if (InternalListing.GroupedRows.ContainsKey(o.Title) == false)
                            {
                                TaskGroupedListing.Remove(o);
                            }
                            else
                            {
                                TaskGroupedListing[o] = InternalListing.GroupedRows[o.Title];
                            }
                        }

                        // add all the header that is not in the result
                        foreach (var k in InternalListing.GroupedRows.Keys.Where(s => TaskGroupedListing.Keys.All(k => k.Title != s)))
                        {
                            TaskGroupedListing.Add(new AdvGroupedListingHeader()
                            {
                                Title = k,
                                UpArrow = InternalListing.CurrentSortType == SortType.DateCompletedAsc || InternalListing.CurrentSortType == SortType.DateAsc || InternalListing.CurrentSortType == SortType.CreationDateAsc || InternalListing.CurrentSortType == SortType.DueDate,
                                DownArrow = InternalListing.CurrentSortType == SortType.DateCompletedDes || InternalListing.CurrentSortType == SortType.DateDes || InternalListing.CurrentSortType == SortType.CreationDateDes || InternalListing.CurrentSortType == SortType.DueDateDes,
                                SortString = InternalListing.CurrentSortType.ToFriendlyString(),
                                ShowHeader = InternalListing.GroupedRows.Keys.FirstOrDefault() == k,
                            }, InternalListing.GroupedRows[k]);
                        }
                        // Every remaining title exists in orderedTitles, so IndexOf never returns
                        // -1 here. Clearing and adding back in that order makes enumeration follow
                        // GroupedRows order, as long as the dictionary keeps insertion order.
                        var orderedTitles = InternalListing.GroupedRows.Keys.ToList();
                        var orderedGroups = TaskGroupedListing.OrderBy(p => orderedTitles.IndexOf(p.Key.Title)).ToList();
                        TaskGroupedListing.Clear();
                        foreach (var pair in orderedGroups)
                        {
                            TaskGroupedListing.Add(pair.Key, pair.Value);
                        }
                    }

                    // After a sync, the displayed rows can be different instances that represent
                    // the same entry. The first IsSameAs match that is a new instance takes over
                    // the highlight, and the setter clears the flag on the old object.
                    if (HighlightedEntry != null)
                    {
                        // We have to do this because the object reference will change after sync.
                        // So need to pick the new object.
                        foreach (var tuple in ObservableGroupedListing)
                        {
                            var m = tuple.Item2.FirstOrDefault(tp => tp.IsSameAs(HighlightedEntry));
                            if (m != null && m != HighlightedEntry)
                            {
                                HighlightedEntry = m;
                                break;
                            }
                        }
                    }
                }
                RaisePropertyChanged(() => TaskGroupedListing);
            }, true);
        }
        #endregion

        #region Highlight
        /// <summary>
        /// Static, so one highlighted entry is shared by every instance of this view model;
        /// highlighting a row in one listing clears the flag on another listing's row.
        /// </summary>
        private static TaskEntry _highlightedEntry;
        /// <summary>
        /// Assigning the current value does nothing. Otherwise the old entry loses ShouldHighlight
        /// before the new one gains it, so at most one entry referenced here is flagged.
        /// </summary>
        public TaskEntry HighlightedEntry
        {
            get { return _highlightedEntry; }
            set
            {
                if (_highlightedEntry == value)
                {
                    return;
                }
                if (_highlightedEntry != null)
                {
                    _highlightedEntry.ShouldHighlight = false;
                }
                _highlightedEntry = value;
                if (_highlightedEntry != null)
                {
                    _highlightedEntry.ShouldHighlight = true;
                }
            }
        }

        /// <summary>
        /// The message is matched against the entry's kind: a worker resume by string id, a
        /// submission by numeric id, a draft by its resume id or form id, and a PA task by its id
        /// as text. The highlight update event is raised whenever an entry was highlighted, even if
        /// nothing matched.
        /// </summary>
        private void CleanHighlightedEntryMessageReceived(CleanHighlightedEntryMessage msg)
        {
            if (HighlightedEntry != null)
            {
                if (HighlightedEntry.WorkerResume != null && HighlightedEntry.WorkerResume.ResumeId == msg.StringEntryId)
                {
                    HighlightedEntry = null;
                }
                else if (HighlightedEntry.Submission != null && HighlightedEntry.Submission.Id == msg.EntryID)
                {
                    HighlightedEntry = null;
                }
                else if (HighlightedEntry.Draft != null)
                {
                    if (HighlightedEntry.Draft.Entity.WorkerResume != null)
                    {
                        if (msg.StringEntryId == HighlightedEntry.Draft.Entity.WorkerResume.ResumeId)
                        {
                            HighlightedEntry = null;
                        }
                    }
                    else if (msg.EntryID == HighlightedEntry.Draft.Entity.FormId.GetValueOrDefault())
                    {
                        HighlightedEntry = null;
                    }
                }
                else if (HighlightedEntry.PATask != null)
                {
                    if (msg.StringEntryId == HighlightedEntry.PATask.Id.ToString())
                    {
                        HighlightedEntry = null;
                    }
                }
                OnListingUpdated(new UpdateEntryHighlightEventArgs());
            }
        }
        #endregion

        #region Search Bar
        public string SearchPlaceHolder
        {
            get { return Strings.UI_INBOX_SEARCH_PLACEHOLDER; }
        }

        /// <summary>
        /// Every change restarts the debounce timer, so the filter is applied only after input
        /// pauses.
        /// </summary>
        public string SearchString
        {
            get { return _searchString; }
            set
            {
                _searchString = value;
                RaisePropertyChanged(() => SearchString);
                RaisePropertyChanged(() => ShouldShowClear);

                StartTimer();
            }
        }

        /// <summary>
        /// Milliseconds. Typing three characters within one second produces a single search, one
        /// second after the last key.
        /// </summary>
        const int TIMEOUT = 1000;
        readonly object _timerLock = new object();
        PclTimer _timer;
        string _searchString;
        /// <summary>
        /// The lock keeps StartTimer and CancelTimer from racing over _timer; any pending timer is
        /// disposed before a new one is created, so only the latest change fires.
        /// </summary>
        private void StartTimer()
        {
            lock (_timerLock)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                }
                _timer = new PclTimer(OnTimerFire, null, TIMEOUT, 0);
            }
        }
        private void CancelTimer()
        {
            lock (_timerLock)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }
        private void OnTimerFire(object state)
        {
            StartSearchCommand.Execute(null);
        }
        /// <summary>
        /// Cancels the pending timer so a manual search and the debounce cannot both run. The
        /// filter is applied and the list reloaded only when the text differs from the listing's
        /// current filter, so repeating the same text does nothing.
        /// </summary>
        public ICommand StartSearchCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    CancelTimer();
                    if (InternalListing != null && InternalListing.SearchFilter != SearchString)
                    {
                        InternalListing.SearchFilter = SearchString;
                        Refresh();
                    }
                });
            }
        }

        public bool ShouldShowClear
        {
            get { return !string.IsNullOrWhiteSpace(SearchString); }
        }

        bool _shouldShowSearchBar;
        public bool ShouldShowSearchBar
        {
            get { return _shouldShowSearchBar; }
            set
            {
                _shouldShowSearchBar = value;
                RaisePropertyChanged(() => ShouldShowSearchBar);
            }
        }

        /// <summary>
        /// Starts true; the draft tab command hides it, and the other tab commands show it again.
        /// </summary>
        bool _shouldShowSearchButton = true;
        public bool ShouldShowSearchButton
        {
            get { return _shouldShowSearchButton; }
            set
            {
                _shouldShowSearchButton = value;
                RaisePropertyChanged(() => ShouldShowSearchButton);
            }
        }

        public ICommand ShowSearchBarCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShouldShowSearchBar = true;
                });
            }
        }

        /// <summary>
        /// The cleared filter takes effect through the debounce, one second later.
        /// </summary>
        public ICommand ClearCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    SearchString = string.Empty;
                });
            }
        }

        /// <summary>
        /// Setting an empty string starts the debounce timer, and the immediate search that follows
        /// cancels it, so the empty filter applies at once.
        /// </summary>
        public ICommand CancelSearchCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShouldShowSearchBar = false;
                    SearchString = string.Empty;
                    StartSearchCommand.Execute(null);
                });
            }
        }
        #endregion
        #region Sort
        /// <summary>
        /// SortType.DueDate counts as ascending and DueDateDes as descending; any sort type outside
        /// these two sets shows neither arrow.
        /// </summary>
        public override bool UpArrow
        {
            get
            {
                return InternalListing.CurrentSortType ==
                    SortType.DateCompletedAsc ||
                    InternalListing.CurrentSortType == SortType.DateAsc ||
                    InternalListing.CurrentSortType == SortType.CreationDateAsc ||
                    InternalListing.CurrentSortType == SortType.DueDate;
            }
        }

        public override bool DownArrow
        {
            get
            {
                return InternalListing.CurrentSortType ==
                    SortType.DateCompletedDes ||
                    InternalListing.CurrentSortType == SortType.DateDes ||
                    InternalListing.CurrentSortType == SortType.CreationDateDes ||
                    InternalListing.CurrentSortType == SortType.DueDateDes;
            }
        }

        public string SortLabel
        {
            get { return Strings.UI_SORT_BY; }
        }

        public List<string> SortOptions
        {
            get
            {
                return InternalListing.SortOptionList.Select(tp => tp.ToFriendlyString()).ToList();
            }
        }

        /// <summary>
        /// ItemId is the position in SortOptionList, which is the index ChangeSortType later
        /// receives. For example, with options [DateDes, DueDate] and DueDate current, item 1 is
        /// marked selected.
        /// </summary>
        public List<ListPickerDialogItem> SortItems
        {
            get
            {
                return InternalListing.SortOptionList.Select((s, i) =>
                    new ListPickerDialogItem
                    {
                        ItemText = s.ToFriendlyString(),
                        ItemId = i,
                        IsSelected = s == InternalListing.CurrentSortType
                    }).ToList();
            }
        }

        /// <summary>
        /// A cancelled picker leaves the sort unchanged.
        /// </summary>
        public override void ShowSortOptions()
        {
            this.DialogViewPresenter.ShowDialog(
                    new TextListPickerDialogViewModel()
                    {
                        Title = Strings.UI_SORT_BY,
                        Items = SortItems,
                        Style = DialogStyle.Bottom,
                    },
                    (ListPickerDialogResult<ListPickerDialogItem> result) =>
                    {
                        if (result.IsCanceled) return;
                        ChangeSortType(result.SelectedIndex);
                    });
        }

        /// <summary>
        /// Picking the current sort does nothing. The index must be within SortOptionList. ClearAll
        /// runs before the sort type changes, and Refresh reloads with the new order.
        /// </summary>
        public override void ChangeSortType(int index)
        {

            if (InternalListing.CurrentSortType == InternalListing.SortOptionList[index])
            {
                return;
            }
            ClearAll();

            InternalListing.CurrentSortType = InternalListing.SortOptionList[index];
            SortText = InternalListing.CurrentSortType.ToFriendlyString();
            Refresh();
        }

        /// <summary>
        /// Swaps each sort type with its opposite direction, for example DueDate and DueDateDes.
        /// Sort types without a pair return early, with no clearing or reload.
        /// </summary>
        public override void ChangeDirection()
        {
            switch (InternalListing.CurrentSortType)
            {
                case SortType.DateDes:
                    InternalListing.CurrentSortType = SortType.DateAsc;
                    break;
                case SortType.DateAsc:
                    InternalListing.CurrentSortType = SortType.DateDes;
                    break;
                case SortType.DateCompletedAsc:
                    InternalListing.CurrentSortType = SortType.DateCompletedDes;
                    break;
                case SortType.DateCompletedDes:
                    InternalListing.CurrentSortType = SortType.DateCompletedAsc;
                    break;
                case SortType.CreationDateAsc:
                    InternalListing.CurrentSortType = SortType.CreationDateDes;
                    break;
                case SortType.CreationDateDes:
                    InternalListing.CurrentSortType = SortType.CreationDateAsc;
                    break;
                case SortType.DueDate:
                    InternalListing.CurrentSortType = SortType.DueDateDes;
                    break;
                case SortType.DueDateDes:
                    InternalListing.CurrentSortType = SortType.DueDate;
                    break;
                default:
                    return;

            }
            ClearAll();
            SortText = InternalListing.CurrentSortType.ToFriendlyString();
            Refresh();
        }

        /// <summary>
        /// On the completed tab this is false, which makes EntryLongClick a no-op.
        /// </summary>
        public override bool ShouldShowCheckbox
        {
            get
            {
                return !IsTaskCompletedTabActive;
            }
        }
        #endregion
        #region Menu
        /// <summary>
        /// Raises every Can* flag that the bulk action bar binds to, so selection changes update
        /// the visible actions.
        /// </summary>
        public override void NotifyMenuChange()
        {
            base.NotifyMenuChange();
            RaisePropertyChanged(() => CanClaim);
            RaisePropertyChanged(() => CanReassign);
            RaisePropertyChanged(() => CanUnclaim);
            RaisePropertyChanged(() => CanEditDueDate);
            RaisePropertyChanged(() => CanDiscardDraft);
            RaisePropertyChanged(() => CanMakeOffline);
            RaisePropertyChanged(() => CanSyncDrafts);
            RaisePropertyChanged(() => CanDirectApprove);
            RaisePropertyChanged(() => CanDirectReject);
            RaisePropertyChanged(() => CanDirectSubmit);

        }
        /// <summary>
        /// Builds the bulk menu in a fixed order. Each item uses a selection-based command that
        /// acts on a copy of the selection and then calls ClearAll.
        /// </summary>
        public override List<MenuListPickerDialogItem> AvailableMenuItems()
        {
            var items = new List<MenuListPickerDialogItem>();
            if (CanClaim)
            {
                items.Add(new MenuListPickerDialogItem { ItemCommand = ClaimTaskCommand, ItemText = ClaimTaskText });
            }
            if (CanUnclaim)
            {
                items.Add(new MenuListPickerDialogItem { ItemCommand = UnclaimTaskCommand, ItemText = UnclaimTaskText });
            }
            if (CanReassign)
            {
                items.Add(new MenuListPickerDialogItem { ItemCommand = ReassignTaskCommand, ItemText = ReassignTaskText });
            }
            if (CanEditDueDate)
            {
                items.Add(new MenuListPickerDialogItem { ItemCommand = EditDueDateTaskCommand, ItemText = EditDueDateTaskText });
            }
            if (CanDiscardDraft)
            {
                items.Add(new MenuListPickerDialogItem { ItemCommand = DiscardDraftTaskCommand, ItemText = DiscardDraftTaskText });
            }
            if (CanMakeOffline)
            {
                items.Add(new MenuListPickerDialogItem { ItemCommand = MakeOfflineCommand, ItemText = MakeOfflineText });
            }
            if (CanUpdateRelatedTables)
            {
                items.Add(new MenuListPickerDialogItem { ItemCommand = UpdateRelatedTablesCommand, ItemText = UpdateRelatedTablesText });
            }
            if (CanSyncDrafts)
            {
                items.Add(new MenuListPickerDialogItem { ItemCommand = SyncDraftsCommand, ItemText = SyncDraftsText });
            }
            if (CanDirectApprove)
            {
                items.Add(new MenuListPickerDialogItem { ItemCommand = DirectApproveCommand, ItemText = ApproveText });
            }
            if (CanDirectReject)
            {
                items.Add(new MenuListPickerDialogItem { ItemCommand = DirectRejectCommand, ItemText = RejectText });
            }
            if (CanDirectSubmit)
            {
                items.Add(new MenuListPickerDialogItem { ItemCommand = DirectSubmitCommand, ItemText = SubmitText });
            }
            return items;
        }

        /// <summary>
        /// Only claim, unclaim, reassign, due date, discard and make-offline count towards this
        /// flag.
        /// </summary>
        public override bool HaveMoreActions
        {
            get
            {
                return (this.CanClaim || this.CanUnclaim || this.CanReassign || this.CanEditDueDate
                    || this.CanDiscardDraft || this.CanMakeOffline);
            }
        }

        /// <summary>
        /// Each command wraps a one-element array of the long-pressed entry and, unlike the bulk
        /// commands, does not call ClearAll. Direct actions use the entry's own button labels.
        /// Discard is marked destructive.
        /// </summary>
        public override List<MenuListPickerDialogItem> AvailableMenuItemsFor(TaskEntry entry)
        {
            var items = new List<MenuListPickerDialogItem>();
            var entries = new[] { entry };
            if (entry.ClaimRight)
            {
                items.Add(new MenuListPickerDialogItem
                {
                    ItemCommand = new MvxCommand(() =>
                    {
                        ClaimTask(entries);
                    }),
                    ItemText = ClaimTaskText
                });
            }

            if (entry.UnclaimRight)
            {
                items.Add(new MenuListPickerDialogItem
                {
                    ItemCommand = new MvxCommand(() =>
                    {
                        UnclaimTask(entries);
                    }),
                    ItemText = UnclaimTaskText
                });
            }

            if (entry.ReassignRight)
            {
                items.Add(new MenuListPickerDialogItem
                {
                    ItemCommand = new MvxCommand(() =>
                    {
                        ReassignTask(entries);
                    }),
                    ItemText = ReassignTaskText
                });
            }

            if (entry.EditDueDateRight)
            {
                items.Add(new MenuListPickerDialogItem
                {
                    ItemCommand = new MvxCommand(() =>
                       {
                           EditDueDateTask(entries);
                       }),
                    ItemText = EditDueDateTaskText
                });
            }

            if (CanMakeOfflineFor(entry))
            {
                items.Add(new MenuListPickerDialogItem
                {
                    ItemCommand = new MvxCommand(() =>
                       {
                           MakeOffline(entries);
                       }),
                    ItemText = MakeOfflineText
                });
            }

            if (entry.DiscardDraftRight)
            {
                items.Add(new MenuListPickerDialogItem
                {
                    ItemCommand = new MvxCommand(() =>
                       {
                           DiscardDraftTask(entries);
                       }),
                    ItemText = DiscardDraftTaskText,
                    IsDestructive = true
                });
            }

            if (CanUpdateRelatedTablesFor(entry))
            {
                items.Add(new MenuListPickerDialogItem
                {
                    ItemCommand = new MvxCommand(() =>
                    {
                        UpdateRelatedTables(entries);
                    }),
                    ItemText = UpdateRelatedTablesText
                });
            }

            if (CanSyncDraftFor(entry))
            {
                items.Add(new MenuListPickerDialogItem
                {
                    ItemCommand = new MvxCommand(() =>
                    {
                        SyncDrafts(entries);
                    }),
                    ItemText = SyncDraftsText
                });
            }

            if (CanDirectApproveFor(entry))
            {
                items.Add(new MenuListPickerDialogItem
                {
                    ItemCommand = new MvxCommand(() =>
                    {
                        DirectAct(entry, entry.ApproveText);
                    }),
                    ItemText = entry.ApproveText
                });
            }

            if (CanDirectRejectFor(entry))
            {
                items.Add(new MenuListPickerDialogItem
                {
                    ItemCommand = new MvxCommand(() =>
                    {
                        DirectAct(entry, entry.RejectText);
                    }),
                    ItemText = entry.RejectText
                });
            }

            if (CanDirectSubmitFor(entry))
            {
                items.Add(new MenuListPickerDialogItem
                {
                    ItemCommand = new MvxCommand(() =>
                    {
                        DirectAct(entry, entry.SubmitText);
                    }),
                    ItemText = entry.SubmitText
                });
            }

            return items;
        }

        /// <summary>
        /// Counts only claim, unclaim, reassign and discard rights.
        /// </summary>
        public override bool HaveMoreActionsFor(TaskEntry entry)
        {
            return entry.ClaimRight || entry.UnclaimRight || entry.ReassignRight || entry.DiscardDraftRight;
        }
        #region Reassign
        /// <summary>
        /// With nothing selected the result is false. If every entry has unrestricted reassign, it
        /// is true. If every entry is team-only, it is true only when all share the first entry's
        /// TeamId, taken from the draft's worker resume on the draft tab. For example, TeamIds 7
        /// and 7 give true and 7 and 9 give false; a mixed selection gives false.
        /// </summary>
        public bool CanReassign
        {
            get
            {
                if (SelectedCount == 0) return false;
                if (SelectedItems.All(item => item.ReassignRight && !item.TeamOnlyReassignRight))
                {
                    return true;
                }
                else if (SelectedItems.All(item => item.ReassignRight && item.TeamOnlyReassignRight))
                {
                    if (IsTaskDraftTabActive)
                    {
                        long? DraftTeamId = SelectedItems[0].Draft.Entity.WorkerResume.TeamId;
                        if (SelectedItems.All(item => item.Draft.Entity.WorkerResume.TeamId == DraftTeamId))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        long? ResumeTeamId = SelectedItems[0].WorkerResume.TeamId;
                        if (SelectedItems.All(item => item.WorkerResume.TeamId == ResumeTeamId))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        public string ReassignTaskText
        {
            get { return Strings.UI_REASSIGN_TASK; }
        }

        public ICommand ReassignTaskCommand
        {
            get
            {
                return new MvxCommand(this.ReassignTask);
            }
        }

        /// <summary>
        /// SelectedItems is copied with ToArray before ClearAll, so clearing the selection does not
        /// change the entries being reassigned. The other bulk actions follow the same pattern.
        /// </summary>
        void ReassignTask()
        {
            ReassignTask(SelectedItems.ToArray());
            ClearAll();
        }

        /// <summary>
        /// TeamOnly comes from the first entry alone, which CanReassign makes consistent across the
        /// selection. In PA mode the tasks are passed as they are; otherwise the worker resumes,
        /// taken from drafts on the draft tab, are serialized to JSON for the navigation parameter.
        /// </summary>
        void ReassignTask(TaskEntry[] entries)
        {
            var reassignp = new FormReassignViewModelParameter
            {
                TeamOnly = entries[0].TeamOnlyReassignRight,
            };
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                reassignp.PATasks = entries.Select(entry => entry.PATask).ToList();
            }
            else
            {
                List<WorkerResumeDC> WorkerResumeDCs = IsTaskDraftTabActive ? entries.Select(draft => draft.Draft.Entity.WorkerResume).ToList() : entries.Select(workResume => workResume.WorkerResume).ToList();
                reassignp.SerializedWorkResumeDCs = JsonConvert.SerializeObject(WorkerResumeDCs);
            }
            NavigatePublic<FormReassignViewModel, FormReassignViewModelParameter>(reassignp);
        }
        #endregion

        #region Claim
        /// <summary>
        /// An empty selection gives false; otherwise every selected entry must carry the right.
        /// Unclaim, due date, discard and sync drafts follow the same rule.
        /// </summary>
        public bool CanClaim
        {
            get
            {
                if (SelectedCount > 0)
                {
                    return SelectedItems.All(item => item.ClaimRight);
                }
                return false;
            }
        }

        public string ClaimTaskText
        {
            get { return Strings.UI_FORM_TASK_CLAIM; }
        }

        public ICommand ClaimTaskCommand
        {
            get
            {
                return new MvxCommand(this.ClaimTask);
            }
        }

        void ClaimTask()
        {
            ClaimTask(SelectedItems.ToArray());
            ClearAll();
        }

        /// <summary>
        /// In PA mode PA tasks are sent. Otherwise worker resumes are sent, and on the draft tab
        /// they come from each draft's entity, so draft entries without one would pass null.
        /// Unclaim and due-date edits choose their inputs the same way.
        /// </summary>
        void ClaimTask(TaskEntry[] entries)
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                ClaimTaskOperation.ClaimPAtasks(entries.Select(entry => entry.PATask).ToArray());
            }
            else
            {
                ClaimTaskOperation.ClaimTasks(IsTaskDraftTabActive ? entries.Select(entry => entry.Draft.Entity.WorkerResume).ToArray() : entries.Select(entry => entry.WorkerResume).ToArray());
            }
        }
        #endregion

        #region Unclaim
        public bool CanUnclaim
        {
            get
            {
                if (SelectedCount > 0)
                {
                    return SelectedItems.All(item => item.UnclaimRight);
                }
                return false;
            }
        }

        public string UnclaimTaskText
        {
            get { return Strings.UI_FORM_TASK_UNCLAIM; }
        }

        public ICommand UnclaimTaskCommand
        {
            get
            {
                return new MvxCommand(this.UnclaimTask);
            }
        }

        void UnclaimTask()
        {
            UnclaimTask(SelectedItems.ToArray());
            ClearAll();
        }

        void UnclaimTask(TaskEntry[] entries)
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                UnclaimTaskOperation.ReleaseTasks(entries.Select(entry => entry.PATask).ToArray());
            }
            else
            {
                UnclaimTaskOperation.ReleaseTasks(IsTaskDraftTabActive ? entries.Select(entry => entry.Draft.Entity.WorkerResume).ToArray() : entries.Select(entry => entry.WorkerResume).ToArray());
            }
        }
        #endregion

        #region Edit duedate
        public bool CanEditDueDate
        {
            get
            {
                if (SelectedCount > 0)
                {
                    return SelectedItems.All(item => item.EditDueDateRight);
                }
                return false;
            }
        }

        public string EditDueDateTaskText
        {
            get { return Strings.UI_EDIT_DUE_DATE; }
        }

        public ICommand EditDueDateTaskCommand
        {
            get
            {
                return new MvxCommand(this.EditDueDateTask);
            }
        }

        void EditDueDateTask()
        {
            EditDueDateTask(SelectedItems.ToArray());
            ClearAll();
        }

        void EditDueDateTask(TaskEntry[] entries)
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                EditDueDateOperation.EditDueDate(entries.Select(entry => entry.PATask).ToArray());
            }
            else
            {
                EditDueDateOperation.EditDueDate(IsTaskDraftTabActive ? entries.Select(entry => entry.Draft.Entity.WorkerResume).ToArray() : entries.Select(entry => entry.WorkerResume).ToArray());
            }
        }

        #endregion
        #region Discard Draft
        public bool CanDiscardDraft
        {
            get
            {
                if (SelectedCount > 0)
                {
                    return SelectedItems.All(item => item.DiscardDraftRight);
                }
                return false;
            }
        }

        public string DiscardDraftTaskText
        {
            get { return Strings.UI_FORM_TASK_DISCARD_DRAFT; }
        }

        public ICommand DiscardDraftTaskCommand
        {
            get
            {
                return new MvxCommand(this.DiscardDraftTask);
            }
        }

        void DiscardDraftTask()
        {
            DiscardDraftTask(SelectedItems.ToArray());
            ClearAll();
        }
        /// <summary>
        /// Forms drafts are discarded by DraftId, with a missing id becoming 0; PA drafts are
        /// discarded by task id.
        /// </summary>
        void DiscardDraftTask(TaskEntry[] entries)
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                DiscardDraftsOperation.DiscardPADrafts(entries.Select(entry => entry.PATask.Id).ToList());
            }
            else
            {
                DiscardDraftsOperation.DiscardDrafts(entries.Select(entry => entry.DraftId.GetValueOrDefault()).ToArray());
            }
        }
        #endregion

        #region Make Offline
        /// <summary>
        /// Limited to the owned and draft tabs and to servers that support offline forms. Each
        /// entry is checked with IsOfflineCapable, not CanMakeOfflineFor.
        /// </summary>
        public bool CanMakeOffline
        {
            get
            {
                if (IsTaskOwnedTabActive || IsTaskDraftTabActive)
                {
                    if (SelectedCount > 0 && Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormsSupportOfflineForms)
                    {
                        return SelectedItems.All(IsOfflineCapable);
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Always false in PA mode. On the owned tab, a worker resume qualifies when offline forms
        /// are supported and either auto-offline is unsupported or its step is marked AutoOffline.
        /// On the draft tab, a draft qualifies on version 101 or later when its business process
        /// appears in the listing's BussinessProcessList.
        /// </summary>
        public bool CanMakeOfflineFor(TaskEntry entry)
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                return false;
            }
            if (((IsTaskOwnedTabActive && Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormsSupportOfflineForms &&
               entry.WorkerResume != null &&
               ((Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormsSupportAutoOffline && entry.WorkerResume.WorkerInstance?.Step?.AutoOffline == true) || !Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormsSupportAutoOffline)) ||
               (IsTaskDraftTabActive && entry.Draft != null && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormsVersion101AndUp && entry.Draft != null && InternalListing.BussinessProcessList.Where(bpdc => { return bpdc.Id == entry.Draft.Entity.BusinessProcessId; }).Count() > 0)))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region MakeOffline Text
        public string MakeOfflineText
        {
            get { return Strings.UI_MAKE_OFFLINE; }
        }

        public ICommand MakeOfflineCommand
        {
            get
            {
                return new MvxCommand(this.MakeOffline);
            }
        }

        void MakeOffline()
        {
            MakeOffline(SelectedItems.ToArray());
            ClearAll();
        }

        /// <summary>
        /// Splits the entries into two batches. Drafts without a worker resume save their entities,
        /// while drafts with one add that resume to the plain worker resumes. For example, one
        /// plain draft, one authoring draft and two resumes lead to two calls: one entity, then
        /// three resumes. An empty batch is not sent.
        /// </summary>
        void MakeOffline(TaskEntry[] entries)
        {
            var nonauthoringDrafts = entries.Where(entry => entry.Draft != null && !entry.Draft.HasWorkerResume).Select(entry => entry.Draft.Entity).ToList();
            var auhoringDrafts = entries.Where(entry => entry.Draft != null && entry.Draft.HasWorkerResume).Select(entry => entry.Draft.Entity.WorkerResume).ToList();
            var WorkerResumeDCs = entries.Where(entry => entry.WorkerResume != null).Select(entry => entry.WorkerResume).ToList();
            WorkerResumeDCs.AddRange(auhoringDrafts);
            if (nonauthoringDrafts.Count > 0)
                OfflineSaveOperation.OfflineSave(nonauthoringDrafts, null, false);
            if (WorkerResumeDCs.Count > 0)
                OfflineSaveOperation.OfflineSave(WorkerResumeDCs, null, false);
        }
        #endregion

        #region UpdateOfflineLookupTable
        /// <summary>
        /// Unlike the other bulk checks this uses Any, so one qualifying entry in the selection is
        /// enough to show the action.
        /// </summary>
        public bool CanUpdateRelatedTables
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormsSupportOfflineForms && IsTaskAvailableTabActive && SelectedCount > 0 && SelectedItems.Any(CanUpdateRelatedTablesFor);
            }
        }

        /// <summary>
        /// A null FormId fails the greater-than-zero test, since a lifted comparison with null is
        /// false. The lookup manager is asked whether the current form URL and form id have lookup
        /// rules.
        /// </summary>
        public bool CanUpdateRelatedTablesFor(TaskEntry entry)
        {
            if (IsTaskAvailableTabActive && Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormsSupportOfflineForms)
            {
                if (entry.WorkerResume != null && entry.WorkerResume.FormId > 0)
                {
                    return Mvx.IoCProvider.Resolve<IOfflineLookupManager>().HasLookupRules(Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormUrl, entry.WorkerResume.FormId.Value);
                }
            }
            return false;
        }

        public string UpdateRelatedTablesText
        {
            get { return Strings.UI_UPDATE_RELATED_TABLES; }
        }

        public ICommand UpdateRelatedTablesCommand
        {
            get
            {
                return new MvxCommand(this.UpdateRelatedTables);
            }
        }

        public void UpdateRelatedTables()
        {
            UpdateRelatedTables(SelectedItems.ToArray());
            ClearAll();
        }

        /// <summary>
        /// Form ids are deduplicated, keeping the first resume id for each form, so the two arrays
        /// stay aligned by index. For example, forms [12, 12, 30] with resumes [a, b, c] give [12,
        /// 30] and [a, c]. Entries with a form id are included without checking for lookup rules.
        /// </summary>
        public void UpdateRelatedTables(TaskEntry[] entries)
        {
            List<int> FormIds = new List<int>();
            List<string> ResumeIds = new List<string>();

            foreach (var entry in entries)
            {
                if (entry.WorkerResume != null && entry.WorkerResume.FormId > 0)
                {
                    if (!FormIds.Contains(entry.WorkerResume.FormId.Value))
                    {
                        FormIds.Add(entry.WorkerResume.FormId.Value);
                        ResumeIds.Add(entry.WorkerResume.ResumeId);
                    }
                }
            }

            OfflineUpdateFormLookupTableOperation.UpdateFormLookupTable(FormIds.ToArray(), ResumeIds.ToArray());
        }
        #endregion

        #region Sync All
        /// <summary>
        /// Depends on the active tab, which is why RefreshAfterSwitchTab raises it.
        /// </summary>
        public bool CanSyncAll
        {
            get
            {
                return (IsTaskDraftTabActive || IsTaskOwnedTabActive) && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormsVersion101AndUp;
            }
        }

        public bool CanSyncDrafts
        {
            get
            {
                if (SelectedCount > 0)
                {
                    return SelectedItems.All(item => item.SyncDraftRight);
                }
                return false;
            }
        }

        public string SyncDraftsText
        {
            get { return Strings.UI_SYNC; }
        }

        public ICommand SyncDraftsCommand
        {
            get
            {
                return new MvxCommand(this.SyncDrafts);
            }
        }

        void SyncDrafts()
        {
            SyncDrafts(SelectedItems.ToArray());
            ClearAll();
        }

        public ICommand SyncAllCommand
        {
            get
            {
                return new MvxCommand(this.SyncAll);
            }
        }

        /// <summary>
        /// Syncs through OfflineSync(true) without using the selection, then calls ClearAll.
        /// </summary>
        void SyncAll()
        {
            OfflineSyncDraftOperation.OfflineSync(true);
            ClearAll();
        }

        void SyncDrafts(TaskEntry[] entries)
        {
            OfflineSyncDraftOperation.OfflineSyncMannuallyFromOnlineInstances(entries.ToList());
        }

        /// <summary>
        /// Requires the owned or draft tab, offline support and the entry's sync right, and then
        /// the same conditions as CanMakeOfflineFor.
        /// </summary>
        public bool CanSyncDraftFor(TaskEntry entry)
        {
            if (IsTaskOwnedTabActive || IsTaskDraftTabActive)
            {
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormsSupportOfflineForms && entry.SyncDraftRight)
                {
                    return CanMakeOfflineFor(entry);
                }
            }
            return false;
        }

        #endregion
        #region Direct Act
        /// <summary>
        /// Taken from the first selected entry, or empty when nothing is selected. The bulk direct
        /// actions use this label for the whole selection, which CanDirectApprove limits to one
        /// process and step.
        /// </summary>
        public string ApproveText
        {
            get
            {
                if (SelectedItems.Count > 0)
                {
                    return SelectedItems[0].ApproveText;
                }

                return "";
            }
        }

        public string RejectText
        {
            get
            {
                if (SelectedItems.Count > 0)
                {
                    return SelectedItems[0].RejectText;
                }

                return "";
            }
        }

        public string SubmitText
        {
            get
            {
                if (SelectedItems.Count > 0)
                {
                    return SelectedItems[0].SubmitText;
                }

                return "";
            }
        }

        public ICommand DirectApproveCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DirectAct(ApproveText);
                });
            }
        }

        public ICommand DirectRejectCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DirectAct(RejectText);
                });
            }
        }

        public ICommand DirectSubmitCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DirectAct(SubmitText);
                });
            }
        }

        /// <summary>
        /// In PA mode this needs the direct-approve right and an approve label. In forms mode it
        /// needs version 104 or later, a non-draft entry on the owned or available tab, and a step
        /// with direct approval and ApprovalBool set; a null WorkerResume makes the comparison
        /// false. Reject and submit use RejectBool and SubmitBool in the same way.
        /// </summary>
        public bool CanDirectApproveFor(TaskEntry entry)
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                return entry.PATask.DirectApproveRight && entry.PATask.userTaskStepProps.ApproveText != null;
            }
            else
            {
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormsVersion104AndUp)
                {
                    if (!entry.DraftId.HasValue)
                    {
                        if (IsTaskOwnedTabActive || IsTaskAvailableTabActive)
                        {
                            if (entry.WorkerResume?.WorkerInstance.Step.DirectApproval == true)
                            {
                                return entry.WorkerResume?.WorkerInstance.Step.ApprovalBool == true;
                            }
                        }
                    }
                }
            }
            return false;
        }
        public bool CanDirectRejectFor(TaskEntry entry)
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                return entry.PATask.DirectApproveRight && entry.PATask.userTaskStepProps.RejectText != null;
            }
            else
            {
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormsVersion104AndUp)
                {
                    if (!entry.DraftId.HasValue)
                    {
                        if (IsTaskOwnedTabActive || IsTaskAvailableTabActive)
                        {
                            if (entry.WorkerResume?.WorkerInstance.Step.DirectApproval == true)
                            {
                                return entry.WorkerResume?.WorkerInstance.Step.RejectBool == true;
                            }
                        }
                    }
                }
            }
            return false;
        }
        public bool CanDirectSubmitFor(TaskEntry entry)
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                return entry.PATask.DirectApproveRight && entry.PATask.userTaskStepProps.SubmitText != null;
            }
            else
            {
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormsVersion104AndUp)
                {
                    if (!entry.DraftId.HasValue)
                    {
                        if (IsTaskOwnedTabActive || IsTaskAvailableTabActive)
                        {
                            if (entry.WorkerResume?.WorkerInstance.Step.DirectApproval == true)
                            {
                                return entry.WorkerResume?.WorkerInstance.Step.SubmitBool == true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Each entry must allow the action, and all of them must share the first entry's step and
        /// process; an empty selection fails before the list is indexed.
        /// </summary>
        public bool CanDirectApprove
        {
            get
            {
                return SelectedCount > 0 && SelectedItems.All(item => CanDirectApproveFor(item)) && AreForSameProcessSameStep(SelectedItems);
            }
        }

        public bool CanDirectReject
        {
            get
            {
                return SelectedCount > 0 && SelectedItems.All(item => CanDirectRejectFor(item)) && AreForSameProcessSameStep(SelectedItems);
            }
        }

        public bool CanDirectSubmit
        {
            get
            {
                return SelectedCount > 0 && SelectedItems.All(item => CanDirectSubmitFor(item)) && AreForSameProcessSameStep(SelectedItems);
            }
        }
        /// <summary>
        /// Acts on one entry only, using the label of the menu item that was chosen.
        /// </summary>
        public void DirectAct(TaskEntry entry, string actionString)
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                DirectApprovalTasksOperation.DirectAct(new TaskView[] { entry.PATask }, actionString);
            }
            else
            {
                DirectApprovalTasksOperation.DirectAct(new WorkerResumeDC[] { entry.WorkerResume }, actionString);
            }
        }

        public void DirectAct(string actionString)
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                DirectApprovalTasksOperation.DirectAct(SelectedItems.Select(entry => entry.PATask).ToArray(), actionString);
            }
            else
            {
                DirectApprovalTasksOperation.DirectAct(SelectedItems.Select(entry => entry.WorkerResume).ToArray(), actionString);
            }
        }

        /// <summary>
        /// Compares every item with the first item's step id and process id, so the list must be
        /// non-empty. For example, steps [4, 4] in processes [2, 2] give true, and steps [4, 5]
        /// give false.
        /// </summary>
        bool AreForSameProcessSameStep(List<TaskEntry> list)
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                return !list.Any(t => t.PATask.RuntimeStepId != list[0].PATask.RuntimeStepId) && !list.Any(t => t.PATask.ProcessId != list[0].PATask.ProcessId);
            }
            else
            {
                return !list.Any(t => t.WorkerResume.StepId != list[0].WorkerResume.StepId) && !list.Any(t => t.WorkerResume.Instance.ProcessId != list[0].WorkerResume.Instance.ProcessId);
            }
        }

        #endregion
        #endregion

        #region Draft Related
        /// <summary>
        /// On the draft tab, or after a draft sync, the listing reloads. Otherwise discarded drafts
        /// are removed by draft id or PA id, and a saved draft adds only the first id, together
        /// with the resume id for forms. Separately, discarded forms drafts trigger an offline sync
        /// when the auto-sync setting is on.
        /// </summary>
        private void DraftNotificationMessageReceived(DraftNotificationMessage message)
        {
            if (IsTaskDraftTabActive || message.DraftsSynced)
            {
                InternalListing.RefreshListing();
            }
            else if (message.DraftsDiscarded)
            {
                if (message.DraftIds != null)
                {
                    InternalListing.RemoveDrafts(message.DraftIds.ToList());
                }
                else if (message.PATaskIds != null)
                {
                    InternalListing.RemoveDrafts(message.PATaskIds.ToList());
                }
            }
            else if (message.DraftsSaved)
            {
                if (message.DraftIds != null)
                {
                    InternalListing.AddDraft(message.DraftIds[0], message.ResumeId);
                }
                else if (message.PATaskIds != null)
                {
                    InternalListing.AddDraft(message.PATaskIds[0]);
                }
            }

            if (message.DraftsDiscarded && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.AutoSyncOfflineDocuments && message.DraftIds != null)
            {
                OfflineSyncDraftOperation.OfflineSyncAsOnlineDraftChanged(message.DraftIds.ToList());
            }
        }
        #endregion
        #region Progress

        /// <summary>
        /// Read live from IsFormSyncRunning; the empty setter ignores any value that is written.
        /// </summary>
        public virtual bool ShouldShowTask
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormSyncRunning;
            }
            set { }
        }

        public virtual string TaskBarTitle
        {
            get
            {
                return Strings.UI_SYNCING;
            }
        }

        public virtual string ButtonString
        {
            get { return ""; }
        }

        /// <summary>
        /// Each progress property falls back when the task manager has no detail progress model:
        /// empty text, 0 progress and a maximum of 100, so a bar shows 0 of 100.
        /// </summary>
        public virtual string ProgressPercentText
        {
            get
            {
                if (Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel == null)
                    return "";
                return Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel.ProgressPercentText;
            }
        }

        public virtual string ProgressDetailText
        {

            get
            {
                if (Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel == null)
                    return "";
                return Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel.ProgressDetailText;
            }
        }


        public virtual int Progress
        {
            get
            {
                if (Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel == null)
                    return 0;
                return Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel.Progress;
            }
        }

        public virtual int Max
        {
            get
            {
                if (Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel == null)
                    return 100;
                return Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel.Max;
            }
        }

        /// <summary>
        /// Marks the details as visible when a progress model exists, then asks the task manager to
        /// show its dialog again in either case.
        /// </summary>
        public virtual ICommand ShowDetailsCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel != null)
                        Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel.ShowDetails = true;
                    Mvx.IoCProvider.Resolve<ITaskManager>().ResumeTaskDialog();
                });
            }
        }

        /// <summary>
        /// A ShouldShowTask change re-raises only that flag; any other task manager change
        /// re-raises the banner and all progress fields.
        /// </summary>
        protected virtual void PropertyChangedCall(object o, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ShouldShowTask")
            {
                RaisePropertyChanged(() => ShouldShowTask);
                return;
            }
            RaisePropertyChanged(() => ShouldShowTask);
            RaisePropertyChanged(() => TaskBarTitle);
            RaisePropertyChanged(() => ProgressPercentText);
            RaisePropertyChanged(() => ProgressDetailText);
            RaisePropertyChanged(() => Max);
            RaisePropertyChanged(() => Progress);
        }

        /// <summary>
        /// Detaching before attaching keeps exactly one subscription even if this runs more than
        /// once.
        /// </summary>
        protected virtual void InitListener()
        {
            Mvx.IoCProvider.Resolve<ITaskManager>().PropertyChanged -= PropertyChangedCall;
            Mvx.IoCProvider.Resolve<ITaskManager>().PropertyChanged += PropertyChangedCall;
        }

        protected virtual void DisposeListener()
        {
            Mvx.IoCProvider.Resolve<ITaskManager>().PropertyChanged -= PropertyChangedCall;
        }
        #endregion

        #region CachedOnlineForm
        /// <summary>
        /// Only the last clicked entry is refreshed, because it is the only one whose cached form
        /// the recover dialog can have changed.
        /// </summary>
        private void CachedFormNotificationMessageReceived(CachedFormNotificationMessage msg)
        {
            if (_lastClickedEntry != null) _lastClickedEntry.RefreshCachedOnlineForm();
        }
        #endregion

        #region Offline
        private void OfflineFormSyncNotificationMessageReceived(OfflineFormSyncNotificationMessage msg)
        {
            RaisePropertyChanged(() => ShouldShowTask);
            RaisePropertyChanged(() => TaskBarTitle);
        }
        #endregion

        #region Auxiliary
        private void RefreshOnlineTaskListMessageReceived(RefreshOnlineTaskListMessage msg)
        {
            Refresh();
        }

        /// <summary>
        /// A worker resume is capable when auto-offline is unsupported or its step is marked
        /// AutoOffline; if it is not, the draft check still runs. A draft is capable when its
        /// business process is listed. Unlike CanMakeOfflineFor, there is no tab, PA or version
        /// check here.
        /// </summary>
        private bool IsOfflineCapable(TaskEntry item)
        {
            if (item.WorkerResume != null)
            {
                if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormsSupportAutoOffline ||
                    item.WorkerResume.WorkerInstance?.Step?.AutoOffline == true)
                    return true;
            }
            if (item.Draft != null)
            { return (InternalListing.BussinessProcessList.Count((bpdc) => bpdc.Id == item.Draft.Entity.BusinessProcessId) > 0); }
            return false;
        }
        #endregion
    }
}
