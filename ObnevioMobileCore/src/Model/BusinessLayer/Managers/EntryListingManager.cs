using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
    /// <summary>
    /// Keeps one listing dictionary per repository. Inside it, the key combines listing id,
    /// repository and the folder/document flags, so one listing id with different flags gives
    /// separate listings.
    /// </summary>
    public class EntryListingManager : IEntryListingManager
    {
        private static EntryListingManager _instance;
        private Dictionary<string,Dictionary<string,EntryListing>> _caches = new Dictionary<string, Dictionary<string, EntryListing>>();
        private Dictionary<string,EntryListing> _currentListingCache = null; 
        private MvxSubscriptionToken _logoutToken;
        public static EntryListingManager Instance
        {
            get {
                return _instance ?? (_instance = new EntryListingManager());
            }
        }
        public EntryListingManager()
        {
            _logoutToken = Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<LogoutMessage>(HandleLogout);
        }

        /// <summary>
        /// Gets or create a new listing of type <typeparamref name="T"/> .
        /// </summary>
        /// <typeparam name="T"> The type of listing to get or create.</typeparam>
        /// <param name="listingId">The ID of the listing to get.</param>
        /// <param name="showDocument">Boolean value indicating if document should be shown.</param>
        /// <param name="showFolder">Boolean value indicating if folder should be shown.</param>
        /// <param name="repoId">The ID of the repository the listing is associated with.</param>
        /// <param name="sort">The sort to use for the listing.</param>
        /// <returns>The listing.</returns>
        public T GetListing<T>(string listingId, bool showDocument = true, bool showFolder = true, string repoId = null, SortType sort = SortType.Name_Asc_Repo) where T : EntryListing, new()
        {
            lock (_caches)
            {
                // The current-repository cache always follows the logged-in repository (or the
                // offline one), even when repoId names another repository. RemoveListingFromCache
                // and ClearFolderPickerListings do nothing while this cache is null.
                var currentRepoId = GetRepositoryId(listingId, null);
                _currentListingCache = GetCacheForRepository(currentRepoId);
                // An explicit repoId stores the listing in that repository's dictionary without
                // changing _currentListingCache.
                Dictionary<string, EntryListing> cache = repoId != null ? GetCacheForRepository(repoId) : _currentListingCache;

                // For example, listing "abc" in repository "r1" with folders shown and documents
                // hidden gives the key "abcr1_TrueFalse".
                var cacheKey = GetCacheKeyForListing(listingId, repoId, showFolder, showDocument);
                if (!cache.ContainsKey(cacheKey))
                {
                    // The header id is the hash of the cache key. It matches the key within one
                    // process run, but string hashes are not guaranteed to stay the same across
                    // runs.
                    var id = GetEntityHeaderIDForListing(listingId, repoId ?? currentRepoId, showFolder, showDocument);
                    var header = new EntryListingHeaderEntity { Id = id, ListingID = listingId, ShowDocument = showDocument, ShowFolder = showFolder, RespositoryID = repoId??currentRepoId };

                    var listing = new T();

                    // The sort is chosen only when the listing is created. A listing already in
                    // the cache keeps its current sort whatever the caller passes.
                    if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().ListSortingDifferentForEachFolder)
                    {
                        listing.CurrentSortType = sort;
                    }
                    else
                    {
                        listing.CurrentSortType = EntryListing.DefaultSort;
                    }
					
                    listing.Init(header);
                    cache[cacheKey] = listing;
                }

                // The cast throws if the listing under this key was created with a different T.
                return (T)cache[cacheKey];
            }
        }

        /// <summary>
        ///     Removes all listing associated with the folder picker.
        /// </summary>
        public void ClearFolderPickerListings()
        {
            lock (_caches)
            {
                // Folder-picker listings are folder listings that show folders but not documents.
                // Their keys are copied into a list first, because removing entries while
                // enumerating the dictionary would throw.
                if (_currentListingCache == null)
                {
                    return;
                }
                var cache = GetCacheForRepository(GetRepositoryId(null, null));
                foreach (var key in cache.Values.Where(l => l is FolderListing && !l.ShowDocument && l.ShowFolder)
                    .Select(l=>GetCacheKeyForListing(l)).ToList())
                {
                    cache.Remove(key);
                }  
            }
        }

        /// <summary>
        ///  Refreshes listings of the given repo with the same listing ID if they exist.
        /// </summary>
        /// <param name="listingId">The listing id.</param>
        /// <param name="repoId">The ID of repository the listing is associated with.</param>
        public void RefreshListingsIfExist(string listingId, string repoId = null)
        {
            lock (_caches)
            {
                // With no repoId, the logged-in repository is used. The offline listing always
                // resolves to the empty-string repository.
                foreach (var el in GetCacheForRepository(GetRepositoryId(listingId,repoId)).Values.Where(el => el.ListingID == listingId).ToList())
                {
                    el.RefreshListing();
                }
            }
        }

        /// <summary>
        /// Refreshes all listings associated with the repository, except for search listings.
        /// </summary>
        /// <param name="repoId">The repository id.</param>
        public void RefreshAllListings(string repoId = null)
        {
            lock (_caches)
            {
                // The repository is the logged-in one (GUID, else name), or string.Empty when
                // nobody is logged in.
                var repo = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn ? Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoGUID ?? Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName : string.Empty;
                // The values are copied with ToList because RemoveListingFromCache changes the
                // dictionary inside the loop.
                foreach (var el in GetCacheForRepository(repo).Values.ToList())
                {
                    if (el.ListingID != null && !(el is SearchListing))
                    {
                        el.RefreshListing();
                    }
                    else
                    {
                        // Search listings and listings without an id are dropped instead of
                        // refreshed, so the next GetListing builds them fresh.
                        RemoveListingFromCache(el);
                    }
                }
            }
        }
        /// <summary>
        ///     Removes a listing object from cache.
        ///     The listing object will be removed from cache regardless of the state.
        /// </summary>
        /// <param name="listing">the listing to remove.</param>
        public void RemoveListingFromCache(EntryListing listing)
        {
            // Is null after logout until the next GetListing, so removal does nothing then. The
            // key is rebuilt without a repoId, so it uses the logged-in repository.
            if (_currentListingCache != null)
            {
                lock (_caches)
                {
                    var cache = GetCacheForRepository(GetRepositoryId(listing.ListingID, null));
                    if (cache.ContainsKey(GetCacheKeyForListing(listing)))
                    {
                        cache.Remove(GetCacheKeyForListing(listing));
                    }
                }
            }
        }
        /// <summary>
        ///     Updates a page of the listing with the page number and the associated entryIds.
        /// </summary>
        ///<typeparam name="T"> The type of listing to get or create.</typeparam>
        /// <param name="listingId">Id of the listing.</param>
        /// <param name="pageNum">The page number to update.</param>
        /// <param name="total">The total number of rows in the listing, including unloaded rows.</param>
        /// <param name="entryIds">The list of entryIds associated with this listing page.</param>
        /// <param name="showDocument">Boolean value indicating if document should be shown.</param>
        /// <param name="showFolder">Boolean value indicating if folder should be shown.</param>
        /// <param name="repoId">The repository the listing is associated with.</param>
        public void UpdateListingPage<T> (string listingId, int pageNum, int total, List<int> entryIds, bool showDocument = true, bool showFolder = true,string repoId = null) where T:EntryListing,new()
        {
            lock (_caches)
            {
                // Creates the listing with the default sort if it is not cached yet.
                var listing = GetListing<T>(listingId,showDocument,showFolder, repoId);

                var currentRepoId = GetRepositoryId(listingId, repoId);

                if (total != listing.TotalRows)
                {
                    listing.TotalRows = total;
                }
                listing.TotalRows = total;
                // Each entry id is resolved through IEntryManager in page order, and the page is
                // marked as loaded.
                listing.UpdateSinglePage(pageNum,
                    new ListingPage<Entry>(entryIds.Select(e=> Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(e)).ToList()){IsLoading = false});
            }
        }

        /// <summary>
        /// Callers must hold the lock on _caches. An empty dictionary is created the first time a
        /// repository is used.
        /// </summary>
        private Dictionary<string,EntryListing> GetCacheForRepository(string repoId)
        {
            if (!_caches.ContainsKey(repoId))
            {
                _caches[repoId] = new Dictionary<string, EntryListing>();
            }
            return _caches[repoId];
        }
        private int GetEntityHeaderIDForListing(string listingId, string repoId = null, bool showFolder = true, bool showDocument = true)
        {
            return GetCacheKeyForListing(listingId, repoId, showFolder, showDocument).GetHashCode();
        }
        private string GetCacheKeyForListing(string listingId, string repoId = null, bool showFolder = true, bool showDocument = true)
        {
            return $"{listingId}{GetRepositoryId(listingId,repoId)}_{showFolder}{showDocument}";
        }
        private string GetCacheKeyForListing(EntryListing listing, string repoId = null)
        {
            return GetCacheKeyForListing(listing.ListingID, repoId, listing.ShowFolder,listing.ShowDocument);
        }
        private string GetRepositoryId(string listingId, string repoId)
        {
            // The offline listing always maps to string.Empty, whatever repoId is given.
            if(listingId == OfflineListing.GetListingID(0))
            {
                return string.Empty;
            }
            if (!string.IsNullOrEmpty(repoId))
            {
                return repoId;
            }
            return Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn ? Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoGUID ?? Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName : string.Empty;
        }

        private void HandleLogout(LogoutMessage message)
        {
            // Switching forms server keeps all cached listings.
            if (message.IsSwitchingFormsServer)
            {
                return;
            }
            // Only the logging-out repository's listings are cleared. Other repositories'
            // dictionaries stay as they are.
            if (message.RepoId != null && _caches.ContainsKey(message.RepoId))
            {
                _caches[message.RepoId].Clear();
            }
            _currentListingCache = null;
        }
    }
}
