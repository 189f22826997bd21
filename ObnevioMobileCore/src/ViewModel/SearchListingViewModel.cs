using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Resources;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel
{
    /// <summary>
    /// Quick search screen: a search box with the recent search terms as suggestions, and the
    /// results of the search manager's CurrentSearch below it, paged or streamed with load-more.
    /// The screen registers itself as the search manager's current search listing, which closes
    /// any other search screen.
    /// </summary>
    public class SearchListingViewModel : EntryListingViewModel<SearchListing>, IMvxViewModel<SearchListingViewModelParameter>
    {
        private string _searchString;
        private bool _isEditing;
        private int _currentFolderId;

        private ISearchManager SearchManager => Mvx.IoCProvider.Resolve<ISearchManager>();

        /// <summary>
        /// Always read from and written to the search manager, so other screens see the same
        /// search.
        /// </summary>
        private Model.BusinessLayer.Search.Search CurrentSearch
        {
            get => SearchManager.CurrentSearch;
            set => SearchManager.CurrentSearch = value;
        }

        /// <summary>
        /// The subscriptions made here are removed in Close and Dispose, so the search manager
        /// does not keep this instance alive.
        /// </summary>
        public SearchListingViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            SearchManager.CurrentSearchChanged += OnCurrentSearchChanged;
            SearchManager.RecentSearchesUpdated += OnRecentSearchesUpdated;
            SearchManager.CurrentSearchListingViewModel = this;
            if (CurrentSearch != null)
            {
                CurrentSearch.Refreshed += OnSearchRefreshed;
            }
        }

        /// <summary>
        /// Takes the search box text, the folder a current-folder search is limited to, and
        /// starts the quick search when the parameter brings a search string.
        /// </summary>
        public void Prepare(SearchListingViewModelParameter parameter)
        {
            Prepare((EntryListingViewModelParameter)parameter);
            _currentFolderId = parameter.CurrentFolderId;
            if (!string.IsNullOrWhiteSpace(parameter.QuickSearchString))
            {
                _searchString = parameter.QuickSearchString;
                StartSearch();
            }
        }

        #region Implementation of BaseListingViewModel

        public override void RaiseToolbarPropertyChanged()
        {
        }

        public override string ID => CurrentSearch != null ? CurrentSearch.SearchCacheId : string.Empty;

        public override string EmptyString => Strings.UI_NO_RESULTS_FOUND;

        public override EntryListingType Type => EntryListingType.Search;

        #endregion

        #region Search box

        public string SearchHint => Strings.UI_SEARCHBAR_HINT;

        public string SearchString
        {
            get => _searchString;
            set
            {
                _searchString = value;
                RaisePropertyChanged(() => SearchString);
                RaisePropertyChanged(() => CanStartSearch);
            }
        }

        /// <summary>
        /// The search box has the focus.
        /// </summary>
        public bool IsEditing
        {
            get => _isEditing;
            set
            {
                _isEditing = value;
                RaisePropertyChanged(() => IsEditing);
            }
        }

        /// <summary>
        /// Whether the search box had the focus when the view was last paused, so it can take it
        /// back on resume.
        /// </summary>
        public bool WasEditing { get; set; }

        /// <summary>
        /// The recent search terms, newest first, offered as suggestions.
        /// </summary>
        public List<string> AllSearches => SearchManager.RecentSearches ?? new List<string>();

        public bool CanStartSearch => !string.IsNullOrWhiteSpace(SearchString);

        public MvxCommand StartSearchCommand => new MvxCommand(StartSearch);

        /// <summary>
        /// Empties the search box and drops the current results.
        /// </summary>
        public MvxCommand ClearCommand => new MvxCommand(() =>
        {
            SearchString = string.Empty;
            if (CurrentSearch != null)
            {
                var search = CurrentSearch;
                CurrentSearch = null;
                search.CancelSearch();
            }
            RefreshUi();
        });

        public void ShowSearchInputError()
        {
            ShowError(Strings.MSG_SEARCH_NO_SEARCH_TERM);
        }

        /// <summary>
        /// Starts a quick search for the search box text with the user's quick search options;
        /// the results arrive through the search's Refreshed event.
        /// </summary>
        private void StartSearch()
        {
            if (!CanStartSearch)
            {
                ShowSearchInputError();
                return;
            }
            var options = Mvx.IoCProvider.Resolve<IUserSettingsManager>().QuickSearchOption;
            var search = new Model.BusinessLayer.Search.QuickSearch(SearchString.Trim(), _currentFolderId, false, string.Empty, options);
            CurrentSearch = search;
            search.CreateSearch();
            IsEditing = false;
            RefreshUi();
        }

        #endregion

        #region Results

        public bool InProgress => CurrentSearch != null && CurrentSearch.InProgress;

        /// <summary>
        /// Results count as ready only when no search is running and the search has a cache id.
        /// </summary>
        public bool ShowResults => !InProgress && CurrentSearch != null && !string.IsNullOrWhiteSpace(CurrentSearch.SearchCacheId);

        public bool HasResults => ShowResults && Initialized && TotalRows > 0;

        public override bool ShouldShowMenu => base.ShouldShowMenu && ShowResults;

        public bool IsStreamed => CurrentSearch?.Streamed == true;

        /// <summary>
        /// Load-more stays available until the streamed listing reports completion.
        /// </summary>
        public bool CanLoadMore => ShowResults && IsStreamed && InternalListing?.IsCompleted == false;

        public MvxCommand LoadMoreCommand => new MvxCommand(() =>
        {
            // The next page index equals the number of pages held; asked only while the listing
            // is idle, so one page is not asked twice.
            if (CanLoadMore && InternalListing.IsIdle)
            {
                InternalListing.DownloadPage(InternalListing.Pages.Count);
            }
        });

        /// <summary>
        /// Search ids go with documents only, so the viewer can show the hits; FirstHitPageNum is
        /// 1-based.
        /// </summary>
        public override Context GetContextForEntry(Entry entry)
        {
            return new Context
            {
                ShowDocument = Context.ShowDocument,
                ShowFolder = Context.ShowFolder,
                SearchId = entry.Entity.IsDocument && CurrentSearch != null ? CurrentSearch.SearchId : string.Empty,
                MobileSearchCacheId = entry.Entity.IsDocument && CurrentSearch != null ? CurrentSearch.SearchCacheId : string.Empty,
                InitPageNum = entry.Entity.FirstHitPageNum - 1,
                InitAnnotationId = entry.Entity.AnnId
            };
        }

        protected override void InternalInit(EntryListingViewModelParameter parameter)
        {
            base.InternalInit(parameter);

            if (InternalListing != null)
            {
                InternalListing.Search = CurrentSearch;
                if (!InternalListing.Initialized)
                {
                    InternalListing.DownloadPage(0);
                }
            }
            RefreshUi();
        }

        protected override void listing_Refreshed(object sender, EventArgs e)
        {
            base.listing_Refreshed(sender, e);
            RaisePropertyChanged(() => HasResults);
            RaisePropertyChanged(() => CanLoadMore);
        }

        /// <summary>
        /// Moves the Refreshed handler from the replaced search to the new one.
        /// </summary>
        private void OnCurrentSearchChanged(object sender, Tuple<Model.BusinessLayer.Search.Search, Model.BusinessLayer.Search.Search> e)
        {
            if (e.Item1 != null)
            {
                e.Item1.Refreshed -= OnSearchRefreshed;
            }
            if (e.Item2 != null)
            {
                e.Item2.Refreshed += OnSearchRefreshed;
            }
            RefreshUi();
        }

        /// <summary>
        /// Once results are ready, the listing is rebuilt when none exists or when it belongs to
        /// another search.
        /// </summary>
        private void OnSearchRefreshed(object sender, EventArgs e)
        {
            if (ShowResults && (InternalListing == null || InternalListing.Search != CurrentSearch))
            {
                OldInit(new EntryListingViewModelParameter
                {
                    ListingID = SearchListing.GetListingID(CurrentSearch.SearchId),
                    IsFirst = Context?.IsFirst ?? false,
                    ShowDocument = true,
                    ShowFolder = true,
                    IsFromLibrary = false
                });
            }
            RefreshUi();
        }

        private void OnRecentSearchesUpdated(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => AllSearches);
        }

        private void RefreshUi()
        {
            RaisePropertyChanged(() => InProgress);
            RaisePropertyChanged(() => ShowResults);
            RaisePropertyChanged(() => HasResults);
            RaisePropertyChanged(() => ShouldShowMenu);
            RaisePropertyChanged(() => Initialized);
            RaisePropertyChanged(() => IsLoading);
            RaisePropertyChanged(() => IsEmpty);
            RaisePropertyChanged(() => IsStreamed);
            RaisePropertyChanged(() => CanLoadMore);
        }

        #endregion

        /// <summary>
        /// Called by the search manager when another search screen becomes current.
        /// </summary>
        public void Close()
        {
            Unsubscribe();
            OnCloseView(false, false);
        }

        public override void Dispose()
        {
            if (SearchManager.CurrentSearchListingViewModel == this)
            {
                SearchManager.CurrentSearchListingViewModel = null;
            }
            Unsubscribe();
            base.Dispose();
        }

        private void Unsubscribe()
        {
            SearchManager.CurrentSearchChanged -= OnCurrentSearchChanged;
            SearchManager.RecentSearchesUpdated -= OnRecentSearchesUpdated;
            if (CurrentSearch != null)
            {
                CurrentSearch.Refreshed -= OnSearchRefreshed;
            }
        }
    }
}
