/*
 * Holds the app's search state: the open search view models, the current search and its
 * playground, saved searches, recent search terms and preconfigured searches. Assigning a non-null
 * search listing, result listing or map listing view model first closes and clears every view
 * model already held, so at most one non-null listing is kept after such an assignment. Saved
 * searches are fetched through one in-flight web service at a time, and listeners learn of changes
 * through SavedSearchesUpdated. Recent terms live in a dictionary mirrored to a repository and
 * capped at ten entries. Preconfigured searches are fetched from a web service, copied onto a
 * fresh playground, and end in navigation to the map or the search editor.
 */
using System;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Search;
using System.Collections.Generic;
using Obnevio.Mobile.Core.ViewModel.Search;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Model.BusinessLayer.Search;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Model.DataAccessLayer;
using System.Linq;
using MvvmCross;
using Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
    public class SearchManager : ISearchManager
    {
        private static SearchManager _instance;
        /// <summary>
        /// Created on first access, and the constructor then reads the recent and preconfigured
        /// search repositories.
        /// </summary>
        public static SearchManager Instance => _instance != null ? _instance : (_instance = new SearchManager());

        /// <summary>
        /// Index 1 (5 miles) is the fallback radius in setFromPreconfiguredSearch when the server
        /// gives no positive radius.
        /// </summary>
        public List<SearchDistance> DefaultDistanceOptions { get; } = new List<SearchDistance>()
        {
            new SearchDistance() { Number = 1, Unit = DistanceUnit.Mile },
            new SearchDistance() { Number = 5, Unit = DistanceUnit.Mile },
            new SearchDistance() { Number = 10, Unit = DistanceUnit.Mile }
        };

        #region Current Search
        SearchListingViewModel _currentSearchListingViewModel;
        /// <summary>
        /// Assigning the same instance returns early, so the view model being assigned is never
        /// closed on itself. A non-null value closes and nulls all three held view models, this one
        /// included. For example, if a map listing is held and a new search listing is assigned,
        /// the map view model's Close() runs and its field becomes null. Assigning null clears only
        /// this field.
        /// </summary>
        public SearchListingViewModel CurrentSearchListingViewModel
        {
            get
            {
                return _currentSearchListingViewModel;
            }

            set
            {
                if (_currentSearchListingViewModel == value)
                {
                    return;
                }

                // assign new viewmodel
                if (value != null)
                {
                    if (_currentSearchListingViewModel != null)
                    {
                        _currentSearchListingViewModel.Close();
                        _currentSearchListingViewModel = null;
                    }
                    if (_currentSearchResultListingViewModel != null)
                    {
                        _currentSearchResultListingViewModel.Close();
                        _currentSearchResultListingViewModel = null;
                    }
                    if (_currentMapListingViewModel != null)
                    {
                        _currentMapListingViewModel.Close();
                        _currentMapListingViewModel = null;
                    }
                    
                }
                // assign viewmodel
                _currentSearchListingViewModel = value;
            }
        }

        SearchResultListingViewModel _currentSearchResultListingViewModel;
        /// <summary>
        /// Follows the same close-all-then-assign rule as CurrentSearchListingViewModel. Any
        /// previously held view model of any of the three kinds is closed before the new one is
        /// stored.
        /// </summary>
        public SearchResultListingViewModel CurrentSearchResultListingViewModel
        {
            get
            {
                return _currentSearchResultListingViewModel;
            }

            set
            {
                if (_currentSearchResultListingViewModel == value)
                {
                    return;
                }

                // assign new viewmodel
                if (value != null)
                {
                    if (_currentSearchListingViewModel != null)
                    {
                        _currentSearchListingViewModel.Close();
                        _currentSearchListingViewModel = null;
                    }
                    if (_currentSearchResultListingViewModel != null)
                    {
                        _currentSearchResultListingViewModel.Close();
                        _currentSearchResultListingViewModel = null;
                    }
                    if (_currentMapListingViewModel != null)
                    {
                        _currentMapListingViewModel.Close();
                        _currentMapListingViewModel = null;
                    }
                }
                // assign viewmodel
                _currentSearchResultListingViewModel = value;
            }
        }

        MapListingViewModel _currentMapListingViewModel;
        /// <summary>
        /// Follows the same close-all-then-assign rule as the other two listing view models, so a
        /// new map listing replaces and closes any search or result listing.
        /// </summary>
        public MapListingViewModel CurrentMapListingViewModel
        {
            get
            {
                return _currentMapListingViewModel;
            }

            set
            {
                if (_currentMapListingViewModel == value)
                {
                    return;
                }

                // assign new viewmodel
                if (value != null)
                {
                    if (_currentSearchListingViewModel != null)
                    {
                        _currentSearchListingViewModel.Close();
                        _currentSearchListingViewModel = null;
                    }
                    if (_currentSearchResultListingViewModel != null)
                    {
                        _currentSearchResultListingViewModel.Close();
                        _currentSearchResultListingViewModel = null;
                    }
                    if (_currentMapListingViewModel != null)
                    {
                        _currentMapListingViewModel.Close();
                        _currentMapListingViewModel = null;
                    }
                }
                // assign viewmodel
                _currentMapListingViewModel = value;
            }
        }


        Search.Search _currentSearch;
        /// <summary>
        /// The setter raises CurrentSearchChanged on every assignment, even when the value does not
        /// change. The tuple carries the previous search first and the new one second.
        /// </summary>
        public Search.Search CurrentSearch
        {
            get
            {
                return _currentSearch;
            }
            set
            {
                Search.Search lastSearch = _currentSearch;
                _currentSearch = value;

                CurrentSearchChanged?.Invoke(this, new Tuple<Search.Search, Search.Search>(lastSearch, value));
            }
        }
        public event EventHandler<Tuple<Search.Search, Search.Search>> CurrentSearchChanged;

        /// <summary>
        /// NavigateToPreconfiguredSearch replaces this with a new instance before
        /// setFromPreconfiguredSearch fills it. That path writes through the ISearchManager
        /// resolved from the container.
        /// </summary>
        public SearchPlayground CurrentSearchPlayground { get; set; }
        #endregion

        #region Saved Search
        public List<SavedSearchItem> SavedSearches { get; set; }
        /// <summary>
        /// A null SavedSearches means not loaded. EnsureSavedSearchesLoadedAsync uses this check as
        /// its guard, and ResetSavedSearches and RefreshSavedSearches set the list back to null.
        /// </summary>
        public bool AreSavedSearhesLoaded => SavedSearches != null;
        public event EventHandler SavedSearchesUpdated;

        /// <summary>
        /// Holds the request in progress. While it is non-null, a second load is skipped, and
        /// ResetSavedSearches can cancel it.
        /// </summary>
        private BaseWebService _inflightWs;

        /// <summary>
        /// Declared async void, so callers cannot await it and get no signal of failure. Every
        /// exception is swallowed after the in-flight request is cleared. When the add-on lacks
        /// saved search support, no request is sent and an empty list stands in.
        /// </summary>
        public async void EnsureSavedSearchesLoadedAsync()
        {
            try
            {
                bool supportsSavedSearch = Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportsSavedSearch;
                if (supportsSavedSearch)
                {
                    // A load starts only when none is running and the list is still null. Repeated
                    // calls while loading, or after loading, do nothing.
                    if (_inflightWs == null && !AreSavedSearhesLoaded)
                    {
                        // The detailed service is chosen when the add-on supports detailed saved
                        // searches, and the plain one otherwise.
                        if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportDetailedSavedSearch)
                        {
                            _inflightWs = new GetDetailedSavedSearchesWS();
                        }
                        else
                        {
                            _inflightWs = new GetSavedSearchesWS();
                        }

                        await _inflightWs.SendAsync();
                        // The request is cleared after it completes so a later call can start a
                        // new load. The update event is raised only after a successful send.
                        _inflightWs = null;

                        SavedSearchesUpdated?.Invoke(this, EventArgs.Empty);
                    }
                }
                else
                {
                    // init SavedSearches as empty since configured that way
                    if (SavedSearches == null)
                    {
                        // Set only when the list is still null, so the update event fires once
                        // rather than on every call.
                        SavedSearches = new List<SavedSearchItem>();
                        SavedSearchesUpdated?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
            catch (Exception)
            {
                // Clearing the request lets the next call retry. No update event is raised on
                // failure.
                _inflightWs = null;
            }
        }

        /// <summary>
        /// Cancels any running request first, so a late response cannot follow the reset. It then
        /// nulls the list and notifies listeners of the unloaded state.
        /// </summary>
        public void ResetSavedSearches()
        {
            if (_inflightWs != null)
            {
                _inflightWs.Cancel();
                _inflightWs = null;
            }

            SavedSearches = null;
            SavedSearchesUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Nulls the list so the load guard passes. If a request is already in flight, the load
        /// call returns without sending another.
        /// </summary>
        public void RefreshSavedSearches()
        {
            SavedSearches = null;
            EnsureSavedSearchesLoadedAsync();
        }

        #endregion

        #region Recent Search
        /// <summary>
        /// Keyed by RecentSearchEntity.Id, and this dictionary is also the lock object for all
        /// recent-search access. It holds entries of every repository and user, not just the
        /// current one.
        /// </summary>
        Dictionary<int, RecentSearchEntity> _recentSearches = new Dictionary<int, RecentSearchEntity>();
        RecentSearchRepository _recentSearchRepository = new RecentSearchRepository();

        /// <summary>
        /// Loads every stored entity regardless of repository or user. An entry with a repeated Id
        /// overwrites the earlier one.
        /// </summary>
        private void InitRecentSearch()
        {
            var searches = _recentSearchRepository.GetEntities();
            foreach (RecentSearchEntity s in searches)
            {
                _recentSearches[s.Id] = s;
            }
        }

        public event EventHandler RecentSearchesUpdated;
        private void OnRecentSearchesUpdated()
        {
            RecentSearchesUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Uses the repository GUID, falling back to the repository name when the GUID is null.
        /// </summary>
        private string CurRepoId
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoGUID ?? Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName;
            }
        }

        /// <summary>
        /// Returns a new list on each call, holding only entries whose repository and user match
        /// the settings manager's current ones. The texts come newest first by LastSearchTime.
        /// </summary>
        public List<string> RecentSearches
        {
            get
            {
                lock (_recentSearches)
                {
                    return _recentSearches.Values
                        .Where(r => r.RepositoryKey == Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurRepoId && r.UserKey == Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurUserId)
                        .OrderByDescending(e => e.LastSearchTime)
                        .Select(e => e.Text)
                        .ToList();
                }
            }
        }

        /// <summary>
        /// Blank or whitespace-only input is ignored. The key comes from the trimmed text, so " foo
        /// " and "foo" both pass "foo" to GetCurrentEntityId. A known key only gets its timestamp
        /// refreshed. A new key gets an entity stamped with the current repository, user and UTC
        /// time. RecentSearchesUpdated is raised after the lock is released.
        /// </summary>
        public void UpdateSearchTerm(string search)
        {
            if (string.IsNullOrWhiteSpace(search))
            {
                return; // we don't save empty queries as recent searches
            }

            lock (_recentSearches)
            {
                var text = search.Trim();
                var entityId = RecentSearchEntity.GetCurrentEntityId(text);

                if (_recentSearches.ContainsKey(entityId))
                {
                    _recentSearches[entityId].LastSearchTime = System.DateTime.UtcNow;
                }
                else
                {
                    _recentSearches.Add(entityId, new RecentSearchEntity()
                    {
                        Id = entityId,
                        RepositoryKey = Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurRepoId,
                        UserKey = Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurUserId,
                        Text = text,
                        LastSearchTime = System.DateTime.UtcNow
                    });
                }

                // Saved after both the update and the insert paths so the repository matches the
                // dictionary before trimming.
                _recentSearchRepository.SaveEntity(_recentSearches[entityId]);
                TrimOldSearch();
            }
            OnRecentSearchesUpdated();
        }

        /// <summary>
        /// The cap counts the whole dictionary across all repositories and users, not each user
        /// separately.
        /// </summary>
        const int MaxRecentSearches = 10;

        /// <summary>
        /// Runs while UpdateSearchTerm holds the dictionary lock. With 12 entries, Count -
        /// MaxRecentSearches = 2, so the two oldest by LastSearchTime are removed from both the
        /// dictionary and the repository.
        /// </summary>
        private void TrimOldSearch()
        {
            if (_recentSearches.Count > MaxRecentSearches)
            {
                var searchesToRemove = _recentSearches.Values
                    .OrderBy(e => e.LastSearchTime)
                    .Take(_recentSearches.Count - MaxRecentSearches)
                    .ToList();

                foreach (var entity in searchesToRemove)
                {
                    _recentSearches.Remove(entity.Id);
                    _recentSearchRepository.DeleteEntity(entity.Id);
                }
            }
        }
        #endregion


        #region PreConfigured Search
        readonly PreConfiguredSearchRepository _preConfiguredSearchRepository = new PreConfiguredSearchRepository();

        /// <summary>
        /// The in-memory copy that GetPreConfiguredSearchEntity searches. It is replaced or edited
        /// only under lock(this).
        /// </summary>
        private List<PreconfiguredSearchEntity> _preconfiguredSearchCache = new List<PreconfiguredSearchEntity>();

        public SearchManager()
        {
            InitRecentSearch();
            // Recent searches load first, then the preconfigured cache, both synchronously during
            // construction.
            ReloadFromDatabase();
        }
        private void ReloadFromDatabase()
        {
            lock (this)
            {
                _preconfiguredSearchCache = _preConfiguredSearchRepository.GetEntities().ToList();
            }
        }

        /// <summary>
        /// The progress dialog stays open until the response callback runs, and it closes on both
        /// success and error. On error, nothing else happens. Send() is not awaited, so this method
        /// returns before the response arrives.
        /// </summary>
        public void NavigateToPreconfiguredSearch(string searchType)
        {
            var dialogToken = BaseViewModel.Instance.ShowProgressDialog("", "", null, false);
            GetPreconfiguredSearchWS ws = new GetPreconfiguredSearchWS();
            ws.RequestData = new GetPreconfiguredSearchRequest()
            {
                searchType = searchType
            };

            ws.AddResponseCallback((res) =>
            {
                BaseViewModel.Instance.CloseDialog(dialogToken);

                if (!ws.HasError)
                {
                    var existingEntity = GetPreConfiguredSearchEntity(Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName, searchType);
                    

                    // A fresh playground drops any state from an earlier search before the
                    // response is copied in. ShouldSavePreconfiguredSearch mirrors the response's
                    // ShowSearchMenu flag.
                    Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground = new SearchPlayground()
                    {
                        PreconfiguredSearchType = searchType,
                        ShouldSavePreconfiguredSearch = ws.ResponseData.ShowSearchMenu,
                    };
                    setFromPreconfiguredSearch(res.ResponseData);
                }
            });

            ws.Send();
        }

        /// <summary>
        /// Returns the first cached entry matching both repository and search type, or null. It
        /// reads the cache without taking the lock.
        /// </summary>
        public PreconfiguredSearchEntity GetPreConfiguredSearchEntity(string repo, string searchType)
        {
            return this._preconfiguredSearchCache.FirstOrDefault(p => p.Repository.Equals(repo) && p.SearchType.Equals(searchType));
        }

        /// <summary>
        /// Expects CurrentSearchPlayground to be non-null, as set just before by
        /// NavigateToPreconfiguredSearch. Template fields carry the server's value. Supplemental
        /// fields are added empty. Field names that the field manager cannot resolve are skipped.
        /// </summary>
        private async void setFromPreconfiguredSearch(PreconfiguredSearch search)
        {
            if (search.Template != null && !string.IsNullOrEmpty(search.Template.TemplateName))
            {
                // Matches by exact template name. If no template matches, template search stays
                // off and the template's fields are ignored.
                var template = Mvx.IoCProvider.Resolve<ITemplateManager>().AllTemplates.FirstOrDefault(tmp =>
                {
                    return tmp.Name.Equals(search.Template.TemplateName);
                });

                if (template != null)
                {
                    Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.HasTemplateSearch = true;
                    Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.TemplateSearchId = template.ID;
                    if (search.Template.Fields != null)
                    {
                        foreach (PreconfiguredSearchField field in search.Template.Fields)
                        {
                            FieldInfo templateField = Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldInfo(field?.FieldName);
                            if (templateField != null)
                            {
                                Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.TemplateFieldSearchEntries.Add(
                                new FieldSearchEntry(templateField, 0) { Value = field?.FieldValue });
                            }
                        }
                    }
                }
            }

            // The supplemental collection is replaced only when the field list has at least one
            // item. An empty list leaves the fresh playground's value untouched.
            if (search.FieldList != null && search.FieldList.Count > 0)
            {
                Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.SupplementalFieldSearchEntries = new System.Collections.ObjectModel.ObservableCollection<FieldSearchEntry>();
                foreach (var field in search.FieldList)
                {
                    var templateField = Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldInfo(field.FieldName);
                    if (templateField != null)
                    {
                        Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.SupplementalFieldSearchEntries.Add(
                        new FieldSearchEntry(templateField, 0));
                    }
                }
            }

            if (search.ShowMap)
            {
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().CanShowMapControl)
                {
                    Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.HasGeoLocationSearch = true;
                    Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.UseCurrentLocation = true;
                    // A radius of 3 gives 3 miles. A null or zero radius falls back to
                    // DefaultDistanceOptions[1], which is 5 miles.
                    Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.Distance = search.Radius.HasValue && search.Radius.Value > 0 ?
                        new SearchDistance() { Unit = DistanceUnit.Mile, Number = search.Radius.Value } : Mvx.IoCProvider.Resolve<ISearchManager>().DefaultDistanceOptions[1];
                    BaseViewModel.Instance.NavigatePublic<MapListingViewModel, EntryListingViewModelParameter>(new EntryListingViewModelParameter
                    {
                        ShowDocument = true,
                        StackType = ViewModelStackType.Map
                    });
                }
                else
                {
                    BaseViewModel.Instance.ShowError(Strings.MSG_ERROR_MAP_API_NOT_SET);
                }
                // Returning here skips the search editor navigation in both the map and error
                // branches.
                return;
            }

            // When the server asks to show the search menu, the editor opens without running the
            // search. Otherwise it runs immediately.
            BaseViewModel.Instance.NavigatePublic<CreateSearchViewModel, CreateSearchViewModelParameter>(
                    new CreateSearchViewModelParameter
                    {
                        ShowFromMap = false,
                        IsEditingSearch = false,
                        ShouldRunSearch = !search.ShowSearchMenu
                    });
        }

        /// <summary>
        /// Applies a stored entity to the current playground the same way the server response is
        /// applied. The map branch reads entity.Radius.Value, which throws if Radius is null, so
        /// showMap needs a radius. This branch does not check CanShowMapControl.
        /// </summary>
        private void setFromPreconfiguredSearchEntity(PreconfiguredSearchEntity entity, bool showMap)
        {
            Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.QuickSearchOption = entity.SearchOption;

            if (entity.HasTemplate)
            {
                Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.HasTemplateSearch = true;
                Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.TemplateSearchId = entity.TemplateId;
            }

            if (entity.FieldNameList != null)
            {
                // Here any non-null field name list, even an empty one, replaces the supplemental
                // collection.
                Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.SupplementalFieldSearchEntries = new System.Collections.ObjectModel.ObservableCollection<FieldSearchEntry>();
                foreach (string fname in entity.FieldNameList)
                {
                    var templateField = Mvx.IoCProvider.Resolve<IFieldManager>().GetFieldInfo(fname);
                    if (templateField != null)
                    {
                        Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.SupplementalFieldSearchEntries.Add(
                        new FieldSearchEntry(templateField, 0));
                    }
                }
            }

            if (showMap)
            {
                Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.HasGeoLocationSearch = true;
                Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.UseCurrentLocation = true;
                Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.Distance = new SearchDistance() { Unit = DistanceUnit.Mile, Number = entity.Radius.Value };

                BaseViewModel.Instance.NavigatePublic<MapListingViewModel, EntryListingViewModelParameter>(new EntryListingViewModelParameter
                {
                    ShowDocument = true,
                    StackType = ViewModelStackType.Map
                });
                return;
            }

            BaseViewModel.Instance.NavigatePublic<CreateSearchViewModel, CreateSearchViewModelParameter>(
            new CreateSearchViewModelParameter
            {
                ShowFromMap = false,
                IsEditingSearch = false
            });
        }


        /// <summary>
        /// Keeps one entry per repository and search type: a matching entry is deleted from both
        /// the repository and the cache before the new one is saved and added. The lookup runs
        /// before the lock is taken.
        /// </summary>
        public void SavePreConfiguredSearchEntity(PreconfiguredSearchEntity entity)
        {
            var existingEntity = GetPreConfiguredSearchEntity(entity.Repository, entity.SearchType);

            lock (this)
            {
                if (existingEntity != null)
                {
                    _preConfiguredSearchRepository.DeleteEntity(existingEntity.Id);
                    _preconfiguredSearchCache.Remove(existingEntity);
                }
                _preConfiguredSearchRepository.SaveEntity(entity);
                _preconfiguredSearchCache.Add(entity);
            }
        }

        #endregion
    }
}
