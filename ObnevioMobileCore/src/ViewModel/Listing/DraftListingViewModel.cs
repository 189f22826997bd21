/*
 * Backs the drafts screen. It owns a DraftListing, turns that listing's Refreshed event into
 * property-change notifications, and turns taps either into navigation to FormViewModel or, while
 * the selection menu is showing, into selection toggles. Search text waits on a timer that then
 * runs StartSearchCommand, and the listing is refreshed only when its filter actually changes.
 * OldInit makes Messenger subscriptions that refresh the list or clear the highlighted draft, and
 * Dispose removes them. Prepare must run before Initialize so the stored parameter reaches
 * base.OldInit. Bulk actions act on a copy of SelectedItems and then clear the selection, while
 * per-entry actions capture a one-element array.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Operation.FormOperation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Forms;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel.Listing
{
    /// <summary>
    /// Drafts for a form listing.
    /// </summary>
    public class DraftListingViewModel : BaseListingViewModel<DraftListing, Draft>, IMvxViewModel<ContentViewModelParameter>
    {
        /// <summary>
        /// A fresh GUID for each instance; it travels in the FormViewModelParameter that EntryClick
        /// builds.
        /// </summary>
        public string ViewModelId = Guid.NewGuid().ToString();
        private MvxSubscriptionToken _refreshDraftToken;
        /// <summary>
        /// Static, so every instance of this view model shares one highlighted draft, and it
        /// outlives any single instance.
        /// </summary>
        private static Draft _highlightedEntry;
        private MvxSubscriptionToken _cleanHighlightedEntryToken;
        private MvxSubscriptionToken _draftNotificationToken;
        private ContentViewModelParameter _parameter;

        public Draft HighlightedEntry
        {
            get
            {
                return _highlightedEntry;
            }
            set
            {
                // Assigning the draft that is already highlighted does nothing, so no extra
                // listing update is raised.
                if (_highlightedEntry == value)
                {
                    return;
                }

                // Clears the flag on the previous draft before replacing it, so this setter leaves
                // at most one draft flagged.
                if (_highlightedEntry != null)
                {
                    _highlightedEntry.ShouldHighlight = false;
                }
                _highlightedEntry = value;
                if (_highlightedEntry != null)
                {
                    _highlightedEntry.ShouldHighlight = true;
                }
                OnListingUpdated(new UpdateEntryHighlightEventArgs());
            }
        }

        public string Title { get { return Strings.UI_MY_DRAFTS; } }

        public override string EmptyString
        {
            get
            {
                // Loading wins over emptiness, so the empty-list text never shows while loading. A
                // loaded list that has rows yields an empty string.
                if (this.IsLoading) { return Strings.UI_LOADING; }
                if (this.IsEmpty) { return Strings.UI_NO_FORM_DRAFTS_FOUND; }
                return string.Empty;
            }
        }

        #region Search
        private string _searchString = string.Empty;
        private readonly object _timerLock = new object();

        public string SearchPlaceHolder => Strings.UI_FORM_SEARCH_PLACEHOLDER;

        public string SearchString
        {
            get { return _searchString; }
            set
            {
                _searchString = value;
                RaisePropertyChanged(() => SearchString);
                RaisePropertyChanged(() => ShouldShowClear);
                // Each change restarts the timer, so the search runs only once typing pauses.
                StartTimer();
            }
        }

        /// <summary>
        /// Whitespace-only text counts as empty, so "  " hides the clear button.
        /// </summary>
        public bool ShouldShowClear => !string.IsNullOrWhiteSpace(SearchString);

        private bool _shouldShowSearchBar = false;
        public bool ShouldShowSearchBar
        {
            get { return _shouldShowSearchBar; }
            set
            {
                _shouldShowSearchBar = value;
                RaisePropertyChanged(() => this.ShouldShowSearchBar);
            }
        }

        public ICommand ShowSearchBarCommand
        {
            // Each read of this property builds a new command; the other command properties here
            // work the same way.
            get { return new MvxCommand(() => { ShouldShowSearchBar = true; }); }
        }

        public ICommand StartSearchCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Cancels any pending timer so that a manual search isn't followed by a
                    // second, timer-driven one.
                    CancelTimer();
                    // Skips the refresh when the text already matches the filter. For example,
                    // with filter "abc" and SearchString "abc", nothing happens.
                    if (InternalListing != null && !InternalListing.Filter.Equals(SearchString))
                    {
                        InternalListing.Filter = SearchString;
                        InternalListing.RefreshListing();
                    }
                });
            }
        }

        public ICommand ClearCommand
        {
            get { return new MvxCommand(() => { SearchString = string.Empty; }); }
        }

        public ICommand CancelSearchCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShouldShowSearchBar = false;
                    // Clearing the text starts the timer through the SearchString setter. The
                    // immediate search on the next line cancels that timer and applies the empty
                    // filter at once.
                    SearchString = string.Empty;
                    StartSearchCommand.Execute(null);
                });
            }
        }

        private PclTimer _timer = null;

        private void StartTimer()
        {
            lock (_timerLock)
            {
                // Disposes the previous timer so only the newest one is kept. The lock stops
                // StartTimer and CancelTimer from racing on _timer.
                if (_timer != null)
                {
                    _timer.Dispose();
                }
                _timer = new PclTimer(
                    OnTimerFire, null, /* delay */1000, 0);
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

        /// <summary>
        /// Runs as the timer callback and reuses StartSearchCommand, which also cancels and drops
        /// this timer.
        /// </summary>
        private void OnTimerFire(object state)
        {
            StartSearchCommand.Execute(null);
        }
        #endregion

        public DraftListingViewModel(IMvxNavigationService navigationService = null) : base(navigationService) { }

        /// <summary>
        /// Each token is unsubscribed and then set to null, so a second Dispose call skips the
        /// Unsubscribe calls.
        /// </summary>
        public override void Dispose()
        {
            if (_refreshDraftToken != null)
            {
                Messenger.Unsubscribe<RefreshDraftMessage>(_refreshDraftToken);
                _refreshDraftToken = null;
            }

            if (_cleanHighlightedEntryToken != null)
            {
                Messenger.Unsubscribe<CleanHighlightedEntryMessage>(_cleanHighlightedEntryToken);
                _cleanHighlightedEntryToken = null;
            }

            if (_draftNotificationToken != null)
            {
                Messenger.Unsubscribe<DraftNotificationMessage>(_draftNotificationToken);
                _draftNotificationToken = null;
            }

            base.Dispose();
        }

        public void Prepare(ContentViewModelParameter parameter)
        {
            // Kept until Initialize, which hands it to base.OldInit, so Prepare has to run first.
            _parameter = parameter;
            base.Prepare();
        }

        public override async System.Threading.Tasks.Task Initialize()
        {
            await base.Initialize();

            // The local setup runs before the base OldInit receives the parameter.
            this.OldInit();
            base.OldInit(_parameter);
        }

        public void OldInit()
        {
            // Detaches the handler from any previous listing, so a replaced DraftListing can no
            // longer call OnListingRefreshed.
            if (InternalListing != null) { InternalListing.Refreshed -= OnListingRefreshed; }
            InternalListing = new DraftListing();
            InternalListing.Refreshed += OnListingRefreshed;

            Refresh();

            // The tokens are kept so Dispose can unsubscribe these three handlers.
            this._refreshDraftToken = Messenger.Subscribe<RefreshDraftMessage>(RefreshDraftMessageReceived);
            this._cleanHighlightedEntryToken = Messenger.Subscribe<CleanHighlightedEntryMessage>(CleanHighlightedEntryMessageReceived);
            this._draftNotificationToken = Messenger.Subscribe<DraftNotificationMessage>(DraftNotificationMessageReceived);
        }

        private void CleanHighlightedEntryMessageReceived(CleanHighlightedEntryMessage msg)
        {
            // Worker-resume drafts are matched by their string ResumeId, and other drafts by
            // FormId with null treated as 0. So a message with EntryID 0 clears a highlighted
            // draft that has no FormId.
            if (HighlightedEntry != null)
            {
                if (HighlightedEntry.Entity.WorkerResume != null)
                {
                    if (msg.StringEntryId == HighlightedEntry.Entity.WorkerResume.ResumeId)
                        HighlightedEntry = null;
                }
                else if (msg.EntryID == (HighlightedEntry.Entity.FormId ?? 0))
                {
                    HighlightedEntry = null;
                }
            }
        }

        private void RefreshDraftMessageReceived(RefreshDraftMessage message)
        {
            Refresh();
        }

        private void DraftNotificationMessageReceived(DraftNotificationMessage message)
        {
            // Refresh is delayed by 300 on a timer that isn't stored, so CancelTimer and
            // _timerLock don't affect it.
            new PclTimer(delegate
            {
                Refresh();
            }, null, /* delay */ 300, 0);
        }

        /// <summary>
        /// Combines the two states for bindings; OnListingRefreshed raises its change notification.
        /// </summary>
        public bool IsEmptyOrLoading { get { return IsEmpty || IsLoading; } }

        public override void EntryClick(Draft row)
        {
            if (row == null) { return; }
            // While the selection menu is showing, a tap toggles the row's selection instead of
            // opening it.
            if (ShouldShowMenu)
            {
                ToggleItem(row);
                OnListingUpdated(EventArgs.Empty);
                return;
            }

            // Set before navigating; CleanHighlightedEntryMessageReceived clears it when a message
            // with a matching id arrives.
            this.HighlightedEntry = row;

            // navigate to form
            var param = new FormViewModelParameter
            {
                ViewModelId = ViewModelId,
                Type = FormType.Draft,
                FormId = row.Entity.FormId ?? 0,
                DraftId = row.InstanceId,
                ResumeId = row.ResumeId,
                Title = row.Title,
            };
            // A worker-resume draft opens as FormType.WorkerResume. Its title gets the draft label
            // as a suffix, and MainInstanceId comes from the resume's instance, or 0 when that has
            // no ID.
            if (row.Entity?.WorkerResume != null)
            {
                param.Title += " - " + Strings.UI_DRAFT;
                param.Type = FormType.WorkerResume;
                param.MainInstanceId = row.Entity.WorkerResume.Instance.ID ?? 0;
            }
            this.NavigatePublic<FormViewModel, FormViewModelParameter>(param);
        }

        public override void EntryClick(int pos)
        {
            // Positions out of range, and rows without an entity, are ignored. For example, with
            // TotalRows 5, pos 5 returns at once.
            if (pos < 0 || pos >= InternalListing.TotalRows || this[pos] == null || this[pos].Entity == null) { return; }
            this.EntryClick(this[pos]);
        }

        public override void EntryLongClick(Draft row)
        {
            if (row == null) { return; }
            if (ShouldShowMenu)
            {
                ToggleItem(row);
                OnListingUpdated(EventArgs.Empty);
            }
            else
            {
                // The items come from the per-entry AvailableMenuItemsFor, not from the
                // selection-based AvailableMenuItems.
                List<MenuListPickerDialogItem> menuItems = this.AvailableMenuItemsFor(row);
                if (menuItems.Count == 0) { return; }

                DialogViewPresenter.ShowDialog(new MenuListPickerDialogViewModel()
                {
                    Title = row.Title,
                    Items = menuItems,
                }, result =>
                {
                    // Only a confirmed choice runs its command; a null or cancelled result does
                    // nothing.
                    if (result != null && !result.IsCanceled) { result.SelectedItem.ItemCommand.Execute(null); }
                });
            }
        }

        public override void EntryLongClick(int pos)
        {
            if (pos < 0 || pos >= InternalListing.TotalRows || this[pos] == null || this[pos].Entity == null) { return; }
            var entry = this[pos];
            this.EntryLongClick(entry);
        }

        private void OnListingRefreshed(object sender, EventArgs e)
        {
            // A failed refresh shows the error with a callback that runs BackCommand, and raises
            // none of the notifications below.
            if (e is ErrorEventArgs)
            {
                ShowError((e as ErrorEventArgs).Error, delegate
                {
                    BackCommand.Execute(null);
                });
            }
            else
            {
                // Every state that depends on the listing is raised again, since one refresh can
                // change loading, emptiness and the select option together.
                RaisePropertyChanged(() => Initialized);
                RaisePropertyChanged(() => IsLoading);
                RaisePropertyChanged(() => IsEmpty);
                RaisePropertyChanged(() => InitializedAndEmpty);
                RaisePropertyChanged(() => IsEmptyOrLoading);
                RaisePropertyChanged(() => EmptyString);
                RaisePropertyChanged(() => CanShowSelect);
                // Passed by ref so the listing can replace the stored draft. Writing the field
                // this way bypasses the HighlightedEntry setter and its ShouldHighlight handling.
                if (InternalListing != null && HighlightedEntry != null)
                    InternalListing.SetHighlightDraft(ref _highlightedEntry);

                OnListingUpdated(e);
            }
        }

        public override void NotifyMenuChange()
        {
            base.NotifyMenuChange();

            // These Can* properties depend on the current selection, so they are raised again
            // whenever the menu state changes.
            RaisePropertyChanged(() => CanDelete);
            RaisePropertyChanged(() => CanClaim);
            RaisePropertyChanged(() => CanUnclaim);
            RaisePropertyChanged(() => CanEditDueDate);
            RaisePropertyChanged(() => CanReassign);
        }

        #region Action on entry
        public override bool ShouldShowCheckbox => true;

        /// <summary>
        /// Builds the bulk menu for the selection in a fixed order: claim, unclaim, reassign, edit
        /// due date, delete. Each item appears only when its Can* property is true, so with nothing
        /// selected the list is empty.
        /// </summary>
        public override List<MenuListPickerDialogItem> AvailableMenuItems()
        {
            List<MenuListPickerDialogItem> menuItems = new List<MenuListPickerDialogItem>();
            if (this.CanClaim)
            {
                menuItems.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = ClaimTaskCommand,
                    ItemText = ClaimTaskText,
                });
            }
            if (this.CanUnclaim)
            {
                menuItems.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = UnclaimTaskCommand,
                    ItemText = UnclaimTaskText,
                });
            }
            if (this.CanReassign)
            {
                menuItems.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = ReassignTaskCommand,
                    ItemText = ReassignTaskText,
                });
            }
            if (this.CanEditDueDate)
            {
                menuItems.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = EditDueDateTaskCommand,
                    ItemText = EditDueDateTaskText,
                });
            }
            if (this.CanDelete)
            {
                menuItems.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = DeleteCommand,
                    ItemText = DeleteText,
                });
            }
            return menuItems;
        }

        public override bool HaveMoreActions => SelectedCount > 0;

        /// <summary>
        /// Unlike the bulk menu, this always offers delete, marked destructive, so the list it
        /// returns is never empty. Each command closes over a one-element array that holds entry.
        /// </summary>
        public override List<MenuListPickerDialogItem> AvailableMenuItemsFor(Draft entry)
        {
            List<MenuListPickerDialogItem> menuItems = new List<MenuListPickerDialogItem>();
            var entries = new[] { entry };
            if (entry.ClaimRight)
            {
                menuItems.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = new MvxCommand(() => ClaimTask(entries)),
                    ItemText = ClaimTaskText,
                });
            }
            if (entry.UnclaimRight)
            {
                menuItems.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = new MvxCommand(() => UnclaimTask(entries)),
                    ItemText = UnclaimTaskText,
                });
            }
            if (entry.ReassignRight)
            {
                menuItems.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = new MvxCommand(() => ReassignTask(entries)),
                    ItemText = ReassignTaskText,
                });
            }
            if (entry.EditDueDateRight)
            {
                menuItems.Add(new MenuListPickerDialogItem()
                {
                    ItemCommand = new MvxCommand(() => EditDueDateTask(entries)),
                    ItemText = EditDueDateTaskText,
                });
            }
            menuItems.Add(new MenuListPickerDialogItem()
            {
                ItemCommand = new MvxCommand(() => DeleteDrafts(entries)),
                ItemText = DeleteText,
                IsDestructive = true,
            });
            return menuItems;
        }

        /// <summary>
        /// Always true because AvailableMenuItemsFor always includes the delete item.
        /// </summary>
        public override bool HaveMoreActionsFor(Draft entry)
        {
            return true;
        }

        public bool CanReassign
        {
            get
            {
                // Passes when every selected draft has unrestricted reassign rights, or when every
                // one is team-only and all share the first item's TeamId; any mix returns false.
                // For example, team-only drafts with TeamIds 4 and 4 pass, but 4 and 7 do not.
                if (SelectedCount == 0) { return false; }
                else if (SelectedItems.All(item => item.ReassignRight && !item.TeamOnlyReassignRight)) { return true; }
                else if (SelectedItems.All(item => item.ReassignRight && item.TeamOnlyReassignRight))
                {
                    int? teamId = SelectedItems[0].Entity.WorkerResume.TeamId;
                    if (SelectedItems.All(item => item.Entity.WorkerResume.TeamId == teamId)) { return true; }
                }

                return false;
            }
        }

        public string ReassignTaskText { get { return Strings.UI_REASSIGN_TASK; } }

        public ICommand ReassignTaskCommand
        {
            get { return new MvxCommand(ReassignTask); }
        }

        private void ReassignTask()
        {
            // ToArray copies the selection before ClearAll empties it; ClaimTask, UnclaimTask and
            // EditDueDateTask use the same order.
            ReassignTask(SelectedItems.ToArray());
            ClearAll();
        }

        /// <summary>
        /// TeamOnly is read from the first entry only. CanReassign ensures the selected entries
        /// agree on it, and the per-entry menu passes a single draft.
        /// </summary>
        private void ReassignTask(Draft[] entries)
        {
            var workerResumes = entries.Select(entry => entry.Entity.WorkerResume).ToList();
            // The worker resumes are passed as a JSON string inside the navigation parameter.
            this.NavigatePublic<FormReassignViewModel, FormReassignViewModelParameter>(new FormReassignViewModelParameter
            {
                SerializedWorkResumeDCs = JsonConvert.SerializeObject(workerResumes),
                TeamOnly = entries[0].TeamOnlyReassignRight,
            });
        }

        public bool CanClaim
        {
            get
            {
                return SelectedCount > 0 && SelectedItems.All(item => item.ClaimRight);
            }
        }

        public string ClaimTaskText { get { return Strings.UI_FORM_TASK_CLAIM; } }

        public ICommand ClaimTaskCommand
        {
            get { return new MvxCommand(ClaimTask); }
        }

        private void ClaimTask()
        {
            ClaimTask(SelectedItems.ToArray());
            ClearAll();
        }

        private void ClaimTask(Draft[] entries)
        {
            // Each draft is passed on as its WorkerResume, not as the draft itself; unclaim and
            // edit-due-date do the same.
            ClaimTaskOperation.ClaimTasks(entries.Select(entry => entry.Entity.WorkerResume).ToArray());
        }

        public bool CanUnclaim
        {
            get
            {
                return SelectedCount > 0 && SelectedItems.All(item => item.UnclaimRight);
            }
        }
        
        public string UnclaimTaskText { get { return Strings.UI_FORM_TASK_UNCLAIM; } }

        public ICommand UnclaimTaskCommand
        {
            get { return new MvxCommand(UnclaimTask); }
        }

        private void UnclaimTask()
        {
            this.UnclaimTask(SelectedItems.ToArray());
            ClearAll();
        }

        private void UnclaimTask(Draft[] entries)
        {
            UnclaimTaskOperation.ReleaseTasks(entries.Select(entry => entry.Entity.WorkerResume).ToArray());
        }

        public bool CanEditDueDate
        {
            get
            {
                return SelectedCount > 0 && SelectedItems.All(item => item.EditDueDateRight);
            }
        }

        public string EditDueDateTaskText { get { return Strings.UI_EDIT_DUE_DATE; } }

        public ICommand EditDueDateTaskCommand
        {
            get
            {
                return new MvxCommand(EditDueDateTask);
            }
        }

        private void EditDueDateTask()
        {
            EditDueDateTask(SelectedItems.ToArray());
            ClearAll();
        }

        private void EditDueDateTask(Draft[] entries)
        {
            EditDueDateOperation.EditDueDate(entries.Select(entry => entry.Entity.WorkerResume).ToArray());
        }

        public bool CanDelete
        {
            get
            {
                // Any non-empty selection can be deleted; no per-draft right is checked.
                return SelectedCount > 0;
            }
        }

        public ICommand DeleteCommand
        {
            get { return new MvxCommand(Delete); }
        }

        public string DeleteText { get { return Strings.UI_FORM_DELETE; } }

        public void DeleteDraft(Draft entry)
        {
            // Drafts are discarded by Entity.Id, the same key that DeleteDrafts and Delete use.
            DiscardDraftsOperation.DiscardDrafts(new[] { entry.Entity.Id });
        }

        public void DeleteDrafts(Draft[] entries)
        {
            DiscardDraftsOperation.DiscardDrafts(entries.Select(entry => entry.Entity.Id).ToArray());
        }

        private void Delete()
        {
            // The ids are collected from the selection before ClearAll runs.
            DiscardDraftsOperation.DiscardDrafts(SelectedItems.Select(entry => entry.Entity.Id).ToArray());
            this.ClearAll();
        }
        #endregion
    }
}
