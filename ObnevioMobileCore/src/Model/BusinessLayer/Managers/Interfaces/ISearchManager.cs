using System;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Search;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Listing;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    /// <summary>
    /// Contract for shared search state, including the current search and the listing view models
    /// for search and map.
    /// </summary>
    public interface ISearchManager
    {
        /// <summary>
        /// Gets whether saved seaches are loaded
        /// </summary>
        bool AreSavedSearhesLoaded { get; }

        /// <summary>
        /// The current MapListingViewModel, which maintains the state of the search map state
        /// </summary>
        MapListingViewModel CurrentMapListingViewModel { get; set; }

        /// <summary>
        /// The current Search object, which maintains search results and the originial parameters.
        /// </summary>
        Search.Search CurrentSearch { get; set; }

        /// <summary>
        /// The current SearchListingViewModel object. This corresponds to the advanced search or simple
        /// search at the root folder.
        /// </summary>
        SearchListingViewModel CurrentSearchListingViewModel { get; set; }

        /// <summary>
        /// Gets or sets the current search playground
        /// </summary>
        SearchPlayground CurrentSearchPlayground { get; set; }

        /// <summary>
        /// The current SearchResultListingViewModel object. This corresponds to the ListViewModel
        /// where the search results are displayed.
        /// </summary>
        SearchResultListingViewModel CurrentSearchResultListingViewModel { get; set; }

        /// <summary>
        /// Gets the list of default distance options.
        /// </summary>
        List<SearchDistance> DefaultDistanceOptions { get; }

        /// <summary>
        /// Gets the recently completed search terms.
        /// </summary>
        List<string> RecentSearches { get; }

        /// <summary>
        /// Gets/sets the list of saved search terms
        /// </summary>
        List<SavedSearchItem> SavedSearches { get; set; }

        /// <summary>
        /// Occurs when the current search object has changed.
        /// </summary>
        event EventHandler<Tuple<Search.Search, Search.Search>> CurrentSearchChanged;

        /// <summary>
        /// Occurs when the recent searches list has been updated.
        /// </summary>
        event EventHandler RecentSearchesUpdated;

        /// <summary>
        /// Occurs when the saved search list has been updated
        /// </summary>
        event EventHandler SavedSearchesUpdated;

        /// <summary>
        /// Ensure saved searches are loaded in async way
        /// </summary>
        void EnsureSavedSearchesLoadedAsync();

        /// <summary>
        /// reload new saved searches from server
        /// </summary>
        void RefreshSavedSearches();

        /// <summary>
        /// Clear saved searches cache
        /// </summary>
        void ResetSavedSearches();

        /// <summary>
        /// Updates the search term in the CurrentSearch Object.
        /// </summary>
        /// <param name="search">The new search term to set.</param>
        void UpdateSearchTerm(string search);

        /// <summary>
        /// Retrieve search configurations
        /// </summary>
        /// <param name="repo">repository id</param>
        /// <param name="searchType">type of search</param>
        /// <returns>PreconfiguredSearchEntity for that searchType and repo</returns>
        PreconfiguredSearchEntity GetPreConfiguredSearchEntity(string repo, string searchType);

        /// <summary>
        /// Save search configurations
        /// </summary>
        /// <param name="entity">PreconfiguredSearchEntity to be saved</param>
        void SavePreConfiguredSearchEntity(PreconfiguredSearchEntity entity);

        /// <summary>
        /// Navigate to preconfigured search
        /// </summary>
        /// <param name="searchType">type of the search to perform</param>
        void NavigateToPreconfiguredSearch(string searchType);
    }
}
