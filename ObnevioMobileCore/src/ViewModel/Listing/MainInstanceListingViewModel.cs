/*
 * Drives a history list of main instances that is backed by a shared listing object from the form
 * manager, not by a list this class owns. MvvmCross calls Prepare and then Initialize, and
 * Initialize runs OldInit with the stored parameter. OldInit picks the listing type and sort,
 * hooks the listing's Refreshed event and starts a load. Each refresh raises the state properties
 * and rebuilds MainInstanceGroupedListing, keeping the highlighted entry in step. Search input is
 * delayed by a timer, and tab or sort changes reset state and reload through Refresh.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Forms;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel.Listing
{
    public class MainInstanceListingViewModel : BaseListingViewModel<MainInstanceListing, MainInstance>, IMvxViewModel<ContentViewModelParameter>
    {
        private MvxSubscriptionToken _token;

        /// <summary>
        /// Static, so every instance of this view model shares one highlighted entry, and it
        /// survives when the view model is recreated.
        /// </summary>
        private static MainInstance _highlightedEntry;

        public MainInstance HighlightedEntry
        {
            get { return _highlightedEntry; }
            // Moves the ShouldHighlight flag from the old entry to the new one, so at most one
            // entry through this property is flagged; null clears it.
            set
            {
                if (_highlightedEntry == value) return;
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
            get
            {
                return Strings.UI_HISTORY;
            }
        }

        public MainInstanceListingViewModel(IMvxNavigationService navigationService = null)
            : base(navigationService)
        {
            // The token is kept so Dispose can unsubscribe; a RefreshFormInstanceMessage reloads
            // the listing.
            _token = Messenger.Subscribe<RefreshFormInstanceMessage>(RefreshInstanceMessageReceived);
        }

        /// <summary>
        /// The listing comes from the form manager and is not owned here, so the Refreshed handler
        /// is detached to stop it calling into a disposed view model.
        /// </summary>
        public override void Dispose()
        {
            if (_token != null)
            {
                Messenger.Unsubscribe<RefreshFormInstanceMessage>(_token);
                _token = null;
            }

            if (InternalListing != null)
            {
                InternalListing.Refreshed -= OnListingRefreshed;
            }

            base.Dispose();
            Messenger.Unsubscribe<CleanHighlightedEntryMessage>(_cleanHighlightedEntryToken);
        }

        private MvxSubscriptionToken _cleanHighlightedEntryToken;
        private PclTimer _timer;
        private object _timerLock = new object();

        private ContentViewModelParameter _parameter;
        public void Prepare(ContentViewModelParameter parameter)
        {
            _parameter = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            OldInit(_parameter);
        }
        /// <summary>
        /// Detaching first keeps repeated calls from attaching OnListingRefreshed twice. When tabs
        /// are shown, a General listing is switched to StartedByMe, because General has no tab, and
        /// its sort is reset to that type's default.
        /// </summary>
        public override void OldInit(ContentViewModelParameter p)
        {
            base.OldInit(p);
            SortText = Strings.UI_DATE_ASSIGNED;
            if (InternalListing != null)
            {
                InternalListing.Refreshed -= OnListingRefreshed;
            }
            InternalListing = Mvx.IoCProvider.Resolve<IFormManager>().SharedMainInstanceListing;
            if (ShouldShowTabs && InternalListing.Type == MainInstanceListing.ListType.General)
            {
                InternalListing.Type = MainInstanceListing.ListType.StartedByMe;
                InternalListing.CurrentSortType = InternalListing.DefaultSortType;
            }
            // This overwrites the default SortText set above with the listing's actual sort.
            SortText = InternalListing.CurrentSortType.ToFriendlyString();
            // The backing field is set directly because the SearchString setter would start the
            // search timer again.
            _searchString = InternalListing.SearchFilter;
            _shouldShowSearchBar = !string.IsNullOrWhiteSpace(_searchString);

            // The handler is attached before RefreshListing so the first refresh result is not
            // missed.
            InternalListing.Refreshed += OnListingRefreshed;
            InternalListing.RefreshListing();

            _cleanHighlightedEntryToken = Messenger.Subscribe<CleanHighlightedEntryMessage>(CleanHighlightedEntryMessageReceived);
        }

        #region Bottom Tabs

        /// <summary>
        /// The user settings manager is resolved again on each read.
        /// </summary>
        public bool ShouldShowTabs => Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormsVersion100AndUp;

        public string StartedByMeTitle
        {
            get
            {
                // Android shows the uppercase tab title, and other platforms show the normal case.
                if (BaseApp.Platform != PlatformType.Android)
                    return Strings.UI_STARTED_BY_ME;

                return Strings.UI_STARTED_BY_ME_UPPERCASE;
            }
        }

        public string InvolvingMeTitle
        {
            get
            {
                if (BaseApp.Platform != PlatformType.Android)
                    return Strings.UI_INVOLVING_ME;

                return Strings.UI_INVOLVING_ME_UPPERCASE;
            }
        }

        public bool IsStartedByMeTabActive
        {
            get
            {
                return InternalListing.Type == MainInstanceListing.ListType.StartedByMe;
            }
        }

        public bool IsInvolvingMeTabActive
        {
            get
            {
                return InternalListing.Type == MainInstanceListing.ListType.InvolvingMe;
            }
        }

        /// <summary>
        /// Runs only when this tab is not already active, so tapping the current tab does not
        /// reload.
        /// </summary>
        public ICommand StartedByMeTabCommand => new MvxCommand(() =>
        {
            if (!IsStartedByMeTabActive)
            {
                InternalListing.Type = MainInstanceListing.ListType.StartedByMe;
                RefreshAfterSwitchTab();
            }
        });

        public ICommand InvolvingMeTabCommand => new MvxCommand(() =>
        {
            if (!IsInvolvingMeTabActive)
            {
                InternalListing.Type = MainInstanceListing.ListType.InvolvingMe;
                RefreshAfterSwitchTab();
            }
        });

        /// <summary>
        /// Both flags are raised because switching changes each of them. The sort returns to the
        /// new type's default before the reload.
        /// </summary>
        private void RefreshAfterSwitchTab()
        {
            RaisePropertyChanged(() => IsStartedByMeTabActive);
            RaisePropertyChanged(() => IsInvolvingMeTabActive);
            InternalListing.CurrentSortType = InternalListing.DefaultSortType;
            Refresh();
        }

        #endregion

        #region Search Bar

        public string SearchPlaceHolder
        {
            get { return Strings.UI_INBOX_SEARCH_PLACEHOLDER; }
        }
        private string _searchString;
        /// <summary>
        /// Every assignment, even of the same text, restarts the search delay.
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
        /// Any pending timer is disposed so only the latest keystroke can fire the search. Typing
        /// "a" then "ab" quickly drops the "a" timer, and one search runs for "ab". The lock orders
        /// this with CancelTimer, which the timer callback reaches through StartSearchCommand.
        /// </summary>
        private void StartTimer()
        {
            lock (_timerLock)
            {
                if (_timer != null) _timer.Dispose();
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

        /// <summary>
        /// Cancelling first stops a pending timer from running the search a second time. The reload
        /// happens only when the filter actually changes, so a timer fire followed by an explicit
        /// search gives one refresh.
        /// </summary>
        public ICommand StartSearchCommand => new MvxCommand(() =>
        {
            CancelTimer();

            //start search
            if (InternalListing != null && InternalListing.SearchFilter != SearchString)
            {
                InternalListing.SearchFilter = SearchString;
                Refresh();
            }
        });

        public bool ShouldShowClear => !string.IsNullOrWhiteSpace(SearchString);

        private bool _shouldShowSearchBar;
        public bool ShouldShowSearchBar
        {
            get { return _shouldShowSearchBar; }
            set
            {
                _shouldShowSearchBar = value;
                RaisePropertyChanged(() => ShouldShowSearchBar);
            }
        }

        public ICommand ShowSearchBarCommand => new MvxCommand(() =>
        {
            ShouldShowSearchBar = true;
        });

        public ICommand ClearCommand => new MvxCommand(() =>
        {
            SearchString = string.Empty;
        });

        /// <summary>
        /// Clearing SearchString starts a timer, and the immediate search then cancels it. The
        /// reload happens only if a filter was applied.
        /// </summary>
        public ICommand CancelSearchCommand => new MvxCommand(() =>
        {
            ShouldShowSearchBar = false;
            SearchString = string.Empty;
            StartSearchCommand.Execute(null);
        });

        #endregion

        #region Sorting

        public override bool UpArrow { get; }
        public override bool DownArrow { get; }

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

        public List<ListPickerDialogItem> SortItems
        {
            get
            {
                // ItemId is the position in SortOptionList, and ChangeSortType uses that position
                // to map the picked item back to a sort type.
                return InternalListing.SortOptionList.Select((s, i) =>
                    new ListPickerDialogItem
                    {
                        ItemText = s.ToFriendlyString(),
                        ItemId = i,
                        IsSelected = (s == InternalListing.CurrentSortType)
                    }).ToList();
            }
        }

        public override void ShowSortOptions()
        {
            DialogViewPresenter.ShowDialog<ListPickerDialogResult<ListPickerDialogItem>>(new TextListPickerDialogViewModel
            {
                Title = Strings.UI_SORT_BY,
                Items = SortItems,
                Style = DialogStyle.Bottom
            }, result =>
            {
                // A cancelled dialog leaves the sort unchanged.
                if (result.IsCanceled)
                {
                    return;
                }

                ChangeSortType(result.SelectedIndex);
            });
        }

        /// <summary>
        /// The index points into SortOptionList, and picking the current type does nothing. With
        /// options [A, B] and A current, index 1 sets B, updates SortText and reloads.
        /// </summary>
        public override void ChangeSortType(int index)
        {
            if (InternalListing.CurrentSortType == InternalListing.SortOptionList[index]) return;
            InternalListing.CurrentSortType = InternalListing.SortOptionList[index];
            SortText = InternalListing.CurrentSortType.ToFriendlyString();
            Refresh();
        }

        #endregion

        public Dictionary<AdvGroupedListingHeader, List<MainInstance>> MainInstanceGroupedListing { get; set; }

        public override string EmptyString
        {
            get
            {
                //Check initialized to prevent display empty string instead of continous loading view 
                if (InternalListing != null && InternalListing.Initialized)
                {
                    if (!string.IsNullOrWhiteSpace(InternalListing.SearchFilter))
                        return Strings.UI_NO_HISTORY_FOUND_SEARCH;
                }


                return Strings.UI_EMPTY_HISTORY;
            }
        }

        #region Listing Event Handling

        public ICommand GroupEntryClickCommand => new MvxCommand<MainInstance>(EntryClick);

        public bool HasNextPage
        {
            get { return !InternalListing.ListingCompleted; }
        }

        /// <summary>
        /// A new command is built on each read and binds to whatever InternalListing is at that
        /// moment.
        /// </summary>
        public ICommand DownloadNextPageCommand => new MvxCommand(InternalListing.DownloadNextPage);

        public override void EntryClick(int pos)
        {
            EntryClick(this[pos]);
        }

        /// <summary>
        /// Clicking the entry that is already highlighted is ignored, so repeated taps do not
        /// navigate twice. The whole entity goes to the detail view as JSON, and a null ID becomes
        /// 0.
        /// </summary>
        public override void EntryClick(MainInstance instance)
        {
            if (instance.ShouldHighlight) return;
            HighlightedEntry = instance;
            this.NavigatePublic<InstanceInformationViewModel, InstanceInformationViewModelParameter>(new InstanceInformationViewModelParameter
            {
                InstanceId = instance.Entity.ID.GetValueOrDefault(),
                Type = FormType.Instance,
                MainInstacneJson = JsonConvert.SerializeObject(instance.Entity),
                RequestBy = GetType().Name,
            });
        }
        #endregion

        #region Message Handling
        private void CleanHighlightedEntryMessageReceived(CleanHighlightedEntryMessage msg)
        {
            if (HighlightedEntry != null)
            {
                // Only a message for the highlighted entry's ID clears it. The update event is
                // raised either way so views redraw highlights.
                if (msg.EntryID == HighlightedEntry.Entity.ID)
                {
                    HighlightedEntry = null;
                }
            }

            OnListingUpdated(new UpdateEntryHighlightEventArgs());
        }

        private void RefreshInstanceMessageReceived(RefreshFormInstanceMessage message)
        {
            Refresh();
        }

        /// <summary>
        /// State properties are raised first so bindings see the new loading and empty state before
        /// the groups are rebuilt.
        /// </summary>
        private void OnListingRefreshed(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => Initialized);
            RaisePropertyChanged(() => IsLoading);
            RaisePropertyChanged(() => IsEmpty);
            RaisePropertyChanged(() => EmptyString);
            RaisePropertyChanged(() => InitializedAndEmpty);
            RaisePropertyChanged(() => HasNextPage);
            SyncGroupedListing();
            OnListingUpdated(EventArgs.Empty);
        }

        /// <summary>
        /// Header objects are kept by title and only their row lists are replaced. Headers whose
        /// titles are gone are removed, new titles get headers, and then everything is reordered to
        /// the listing's key order. With headers {Today, Older} and rows {Yesterday, Today}, Older
        /// is dropped, Today keeps its header with new rows, and Yesterday is added, giving
        /// Yesterday then Today.
        /// </summary>
        private void SyncGroupedListing()
        {
            if (MainInstanceGroupedListing == null)
            {
                MainInstanceGroupedListing = new Dictionary<AdvGroupedListingHeader, List<MainInstance>>();
            }

            if (InternalListing.GroupedRows.Count == 0)
            {
                MainInstanceGroupedListing.Clear();
            }
            else
            {
                // The keys are copied so the dictionary can be changed inside the loop.
                foreach (var key in MainInstanceGroupedListing.Keys.ToList())
                {
                    if (!InternalListing.GroupedRows.ContainsKey(key.Title))
                    {
                        MainInstanceGroupedListing.Remove(key);
                    }
                    else MainInstanceGroupedListing[key] = InternalListing.GroupedRows[key.Title];
                }
                foreach (var key in InternalListing.GroupedRows.Keys.Where(s => MainInstanceGroupedListing.Keys.All(k => k.Title != s)))
                {
                    MainInstanceGroupedListing.Add(new AdvGroupedListingHeader
                    {
                        Title = key,
                        UpArrow = false,
                        DownArrow = false,
                        ShowHeader = InternalListing.GroupedRows.Keys.FirstOrDefault() == key,
                        SortString = InternalListing.CurrentSortType.ToFriendlyString()
                    }, InternalListing.GroupedRows[key]);
                }
                var orderedTitles = InternalListing.GroupedRows.Keys.ToList();
                // After the steps above, every remaining title is in GroupedRows, so IndexOf finds
                // a position for each group.
                var orderedGroups = MainInstanceGroupedListing.OrderBy(p => orderedTitles.IndexOf(p.Key.Title)).ToList();
                MainInstanceGroupedListing.Clear();
                foreach (var pair in orderedGroups)
                {
                    MainInstanceGroupedListing.Add(pair.Key, pair.Value);
                }
            }

            //sync highlighted entry...remembe grouped entries are new objects every refresh
            if (HighlightedEntry != null)
            {
                // The entry with the highlighted ID is looked up again in the new rows and the
                // highlight is moved to it on the main thread. The search stops at the first
                // match.
                foreach (List<MainInstance> rowList in MainInstanceGroupedListing.Values)
                {
                    var row = rowList.FirstOrDefault(wr => wr.Entity.ID == HighlightedEntry.Entity.ID);
                    if (row != null && row != HighlightedEntry)
                    {
                        InvokeOnMainThread(() => HighlightedEntry = row);
                        break;
                    }
                }
            }

            //force ui refresh
            RaisePropertyChanged(() => MainInstanceGroupedListing);
        }
        #endregion
    }
}
