/*
 * Lists pending worker-resume tasks from a listing shared through IFormManager, grouped under
 * headers for display. OldInit must run first: it picks up the shared listing, restores its search
 * text, subscribes to its refreshes and to two messenger messages, and starts a refresh. Each
 * refresh rebuilds the grouped dictionary and the task count badge, and typing in the search box
 * restarts a one-second timer that then applies the filter. Opening a task navigates to a form and
 * highlights the row. The form can later send messages back, matched by ViewModelId, to remove
 * finished tasks and open the next one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Forms;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.ViewModel.Listing
{
    public class WorkerResumeListingViewModel : BaseListingViewModel<WorkerResumeListing, WorkerResume>
    {
        /// <summary>
        /// A new GUID per instance; it goes into the form parameter so OpenNextTaskMessage replies
        /// can be matched to the list that opened the form.
        /// </summary>
        public string ViewModelId = Guid.NewGuid().ToString();
        private int _taskCount;

        public WorkerResumeListingViewModel() : base(null)
        {
        }

        /// <summary>
        /// Static, so the highlighted task is shared by all instances of this view model.
        /// </summary>
        private static WorkerResume _highlightedEntry;
        public WorkerResume HighlightedEntry
        {
            get => _highlightedEntry;
            // Moves the ShouldHighlight flag from the old row to the new one; assigning the row
            // already highlighted does nothing, and null only clears the old row.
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

        public string Title
        {
            get { return Strings.UI_PENDING_TASKS; }
        }

        public string SearchPlaceHolder
        {
            get { return Strings.UI_INBOX_SEARCH_PLACEHOLDER; }
        }

        private MvxSubscriptionToken _cleanHighlightedEntryToken;
        private MvxSubscriptionToken _openNextTaskToken;

        public string SearchString
        {
            get => _searchString;

            set
            {
                _searchString = value;
                RaisePropertyChanged(() => SearchString);
                RaisePropertyChanged(() => ShouldShowClear);
                // Each change restarts the debounce timer instead of searching at once.
                StartTimer();
            }
        }

        private PclTimer _timer;
        private readonly object _timerLock = new object();
        private void StartTimer()
        {
            // The lock serialises replacing and clearing _timer, since CancelTimer also runs from
            // the timer's callback path.
            lock (_timerLock)
            {
                // Each call disposes any pending timer, so typing three characters within a second
                // leaves only the last timer to fire the search.
                _timer?.Dispose();

                _timer = new PclTimer(OnTimerFire, null, 1000, 0);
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

        public ICommand StartSearchCommand
        {
            get => new MvxCommand(() =>
            {
                // Cancels any pending timer so a manual search is not repeated when it fires; the
                // listing refreshes only if the filter actually changed, for example from "ab" to
                // "abc".
                CancelTimer();
                if (InternalListing != null && InternalListing.SearchFilter != SearchString)
                {
                    InternalListing.SearchFilter = SearchString;
                    Refresh();
                }
            });
        }

        public bool ShouldShowClear
        {
            get => !string.IsNullOrWhiteSpace(SearchString);
        }

        private bool _shouldShowSearchBar;
        public bool ShouldShowSearchBar
        {
            get => _shouldShowSearchBar;
            set
            {
                _shouldShowSearchBar = value;
                RaisePropertyChanged(() => ShouldShowSearchBar);
            }
        }

        public ICommand ShowSearchBarCommand
        {
            get => new MvxCommand(() =>
            {
                ShouldShowSearchBar = true;
            });
        }

        public ICommand ClearCommand
        {
            get => new MvxCommand(() =>
            {
                SearchString = string.Empty;
            });
        }

        public ICommand CancelSearchCommand
        {
            get => new MvxCommand(() =>
            {
                ShouldShowSearchBar = false;
                // Clearing through the setter starts a timer, but the immediate search cancels it
                // and applies the empty filter at once.
                SearchString = string.Empty;
                StartSearchCommand.Execute(null);
            });
        }

        public override bool UpArrow => false;

        public override bool DownArrow => false;

        public string SortLabel => Strings.UI_SORT_BY;

        public List<string> SortOptions
        {
            get { return InternalListing.SortOptionList.Select((tp) => tp.ToFriendlyString()).ToList(); }
        }

        private string _searchString;

        public Dictionary<AdvGroupedListingHeader, List<WorkerResume>> WorkerResumeGroupedListing { get; set; }

        public string NumberText
        {
            get { return _taskCount.ToString(); }
        }

        public bool IsNumberTextVisible
        {
            get { return _taskCount > 0; }
        }

        public override string EmptyString
        {
            get
            {
                // A non-blank filter on an initialized listing gets the no-results-for-search
                // message; otherwise the generic empty-tasks text is shown.
                if (InternalListing != null && InternalListing.Initialized && !string.IsNullOrWhiteSpace(InternalListing.SearchFilter))
                {
                    return Strings.UI_NO_TASK_FOUND_SEARCH;
                }else
                {
                    return Strings.UI_EMPTY_TASKS;
                }
            }
        }

        public ICommand GroupEntryClickCommand
        {
            get => new MvxCommand<WorkerResume>(EntryClick);
        }

        public bool HasNextPage
        {
            get => !InternalListing.ListingCompleted;
        }

        public ICommand DownloadNextPageCommand
        {
            // The command wraps the DownloadNextPage method of whichever listing is set when the
            // property is read.
            get => new MvxCommand(InternalListing.DownloadNextPage);
        }

        public override void EntryClick(int pos)
        {
            EntryClick(this[pos]);
        }

        public override void EntryClick(WorkerResume wr)
        {
            // A row that is already highlighted is not opened again.
            if (wr.ShouldHighlight)
            {
                return;
            }

            // The form gets the entity serialized as JSON plus this list's ViewModelId; a missing
            // instance ID becomes 0 through GetValueOrDefault.
            var parameter = new FormViewModelParameter
            {
                ViewModelId = ViewModelId,
                Type = FormType.WorkerResume,
                ResumeId = wr.Entity.ResumeId,
                MainInstanceId = wr.Entity.Instance.ID.GetValueOrDefault(),
                WorkerResumeJson = JsonConvert.SerializeObject(wr.Entity),
                Title = wr.Title,
                RequestBy = GetType().Name
            };

            NavigatePublic<FormViewModel, FormViewModelParameter>(parameter);

            // The row is highlighted after navigation is requested, then listeners are told to
            // redraw highlight state.
            HighlightedEntry = wr;

            OnListingUpdated(new UpdateEntryHighlightEventArgs());
        }

        public override void Dispose()
        {
            // Detaches from the shared listing and releases both messenger subscriptions taken in
            // OldInit.
            if (InternalListing != null)
            {
                InternalListing.Refreshed -= OnListingRefreshed;
            }

            base.Dispose();
            Messenger.Unsubscribe<CleanHighlightedEntryMessage>(_cleanHighlightedEntryToken);
            Messenger.Unsubscribe<OpenNextTaskMessage>(_openNextTaskToken);
        }

        public override void OldInit(ContentViewModelParameter p)
        {
            base.OldInit(p);
            SortText = Strings.UI_DATE_ASSIGNED;

            if (InternalListing != null)
            {
                // Detaching first keeps a repeated OldInit from subscribing twice to the same
                // listing.
                InternalListing.Refreshed -= OnListingRefreshed;
            }

            InternalListing = Mvx.IoCProvider.Resolve<IFormManager>().SharedWorkerResumeListing;

            // Backing fields are set directly so restoring the saved filter does not start the
            // search timer; the bar stays open when a filter is active.
            _searchString = InternalListing.SearchFilter;
            _shouldShowSearchBar = !string.IsNullOrWhiteSpace(_searchString);

            SortText = InternalListing.CurrentSortType.ToFriendlyString();
            InternalListing.Refreshed += OnListingRefreshed;

            InternalListing.RefreshListing();

            _cleanHighlightedEntryToken = Messenger.Subscribe<CleanHighlightedEntryMessage>(CleanHighlightedEntryMessageReceived);
            _openNextTaskToken = Messenger.Subscribe<OpenNextTaskMessage>(OpenNextTaskMessageReceived);
        }

        private void CleanHighlightedEntryMessageReceived(CleanHighlightedEntryMessage msg)
        {
            // Only a matching resume ID clears the highlight, but listeners are notified on every
            // message.
            if (HighlightedEntry != null && msg.StringEntryId == HighlightedEntry.Entity.ResumeId)
            {
                HighlightedEntry = null;
            }

            OnListingUpdated(new UpdateEntryHighlightEventArgs());
        }

        private void OpenNextTaskMessageReceived(OpenNextTaskMessage msg)
        {
            // Messages meant for a list other than the one that opened the form are ignored.
            if (msg.ViewModelId != ViewModelId)
            {
                return;
            }

            WorkerResume wr = null;
            foreach(string resumeId in msg.ResumeIds)
            {
                // wr keeps only the value returned for the last ID in the message.
                wr = InternalListing.RemoveCompleteTask(resumeId);
            }
            // The badge drops by the number of removed IDs; for example, 5 tasks minus 2 IDs gives
            // 3. The result is written back to IFormManager.
            _taskCount -= msg.ResumeIds.Count;
            Mvx.IoCProvider.Resolve<IFormManager>().TaskCount = _taskCount;
            RaisePropertyChanged(() => NumberText);
            RaisePropertyChanged(() => IsNumberTextVisible);

            SyncGroupedListing();
            RaisePropertyChanged(() => IsEmpty);
            RaisePropertyChanged(() => InitializedAndEmpty);
            OnListingUpdated(EventArgs.Empty);

            // The returned row is opened through EntryClick only when the message asks for it.
            if (wr != null && msg.ShouldOpenNextTask)
            {
                EntryClick(wr);
            }
        }

        private void OnListingRefreshed(object sender, EventArgs e)
        {
            // A refresh sent by a single WorkerResume only needs the grouped listing rebound.
            if (sender is WorkerResume)
            {
                RaisePropertyChanged(() => WorkerResumeGroupedListing);
                return;
            }

            RaisePropertyChanged(() => Initialized);
            RaisePropertyChanged(() => IsLoading);
            RaisePropertyChanged(() => IsEmpty);
            RaisePropertyChanged(() => EmptyString);
            RaisePropertyChanged(() => InitializedAndEmpty);
            RaisePropertyChanged(() => HasNextPage);

            // While a filter is active, or before any complete total arrives on an unfinished
            // listing, the count is taken from the value stored in IFormManager instead of this
            // listing's totals.
            if (!string.IsNullOrWhiteSpace(InternalListing.SearchFilter) || (InternalListing.CompleteTotalRows <= 0 && !InternalListing.ListingCompleted))
            {
                _taskCount = Mvx.IoCProvider.Resolve<IFormManager>().TaskCount;
            }
            else
            {
                // Otherwise CompleteTotalRows wins when positive, else TotalRows is used: with
                // CompleteTotalRows 0, a completed listing and TotalRows 4, the badge shows 4.
                _taskCount = InternalListing.CompleteTotalRows > 0 ? InternalListing.CompleteTotalRows : InternalListing.TotalRows;
                Mvx.IoCProvider.Resolve<IFormManager>().TaskCount = _taskCount;
                RaisePropertyChanged(() => NumberText);
                RaisePropertyChanged(() => IsNumberTextVisible);
            }

            SyncGroupedListing();
            OnListingUpdated(EventArgs.Empty);
        }

        private void SyncGroupedListing()
        {
            // The dictionary is updated in place so existing header objects are kept for groups
            // that remain.
            if (WorkerResumeGroupedListing == null)
            {
                WorkerResumeGroupedListing = new Dictionary<AdvGroupedListingHeader, List<WorkerResume>>();
            }

            if (InternalListing.GroupedRows.Count == 0)
            {
                WorkerResumeGroupedListing.Clear();
            }
            else
            {
                foreach (AdvGroupedListingHeader k in WorkerResumeGroupedListing.Keys.ToList())
                {
                    if (!InternalListing.GroupedRows.ContainsKey(k.Title))
                    {
                        WorkerResumeGroupedListing.Remove(k);
                    }
                    else
                    {
                        WorkerResumeGroupedListing[k] = InternalListing.GroupedRows[k.Title];
                    }
                }

                foreach (String s in InternalListing.GroupedRows.Keys.Where(s => WorkerResumeGroupedListing.Keys.All(k => k.Title != s)))
                {
                    // New groups get a header, and ShowHeader is set only when the group's title
                    // is the first key of GroupedRows.
                    WorkerResumeGroupedListing.Add(new AdvGroupedListingHeader
                    {
                        Title = s,
                        UpArrow = false,
                        DownArrow = false,
                        ShowHeader = (WorkerResumeGroupedListing.Keys.FirstOrDefault(k => k.Title == s) == null
                            && InternalListing.GroupedRows.Keys.FirstOrDefault() == s),
                        SortString = InternalListing.CurrentSortType.ToFriendlyString()
                    }, InternalListing.GroupedRows[s]);
                }
                // Sorts the pairs by each title's position among the GroupedRows keys and re-adds
                // them in that order; keys [Today, Older] put Today first.
                var orderedTitles = InternalListing.GroupedRows.Keys.ToList();
                var orderedGroups = WorkerResumeGroupedListing.OrderBy(p => orderedTitles.IndexOf(p.Key.Title)).ToList();
                WorkerResumeGroupedListing.Clear();
                foreach (var pair in orderedGroups)
                {
                    WorkerResumeGroupedListing.Add(pair.Key, pair.Value);
                }
            }

            if (HighlightedEntry != null)
            {
                foreach (var list in WorkerResumeGroupedListing.Values)
                {
                    // Rows may be new objects after a refresh, so the highlight moves to the row
                    // with the same instance ID. This runs on the main thread because the setter
                    // changes row flags the UI shows.
                    var row = list.FirstOrDefault(wr => wr.Entity.Instance.ID == HighlightedEntry.Entity.Instance.ID);
                    if (row != null && row != HighlightedEntry)
                    {
                        InvokeOnMainThread(() => HighlightedEntry = row);
                        break;
                    }
                }
            }

            RaisePropertyChanged(() => WorkerResumeGroupedListing);
        }

        /// <summary>
        /// ItemId is the option's index in SortOptionList, which ShowSortOptions passes back to
        /// ChangeSortType as SelectedIndex.
        /// </summary>
        public List<ListPickerDialogItem> SortItems => InternalListing.SortOptionList.Select((s, i) => new ListPickerDialogItem { ItemText = s.ToFriendlyString(), ItemId = i, IsSelected = s == InternalListing.CurrentSortType }).ToList();

        public override void ShowSortOptions()
        {
            DialogViewPresenter.ShowDialog<ListPickerDialogResult<ListPickerDialogItem>>(new TextListPickerDialogViewModel
            {
                Title = Strings.UI_SORT_BY,
                Items = SortItems,
                Style = DialogStyle.Bottom
            }, result =>
            {
                // A canceled dialog leaves the sort unchanged.
                if (result.IsCanceled)
                {
                    return;
                }

                ChangeSortType(result.SelectedIndex);
            });
        }

        public override void ChangeSortType(int index)
        {
            // Choosing the current sort does nothing; any other choice updates the label and
            // reloads the listing.
            if (InternalListing.CurrentSortType == InternalListing.SortOptionList[index])
            {
                return;
            }

            InternalListing.CurrentSortType = InternalListing.SortOptionList[index];
            SortText = InternalListing.CurrentSortType.ToFriendlyString();
            InternalListing.RefreshListing();
        }
    }
}
