using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Search;
using MvvmCross;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Search
{
    /// <summary>
    /// A search that can be invoked to retrieve entries listing.
    /// </summary>
    public abstract class Search : UpdatableObject
    {
        /// <summary>
        /// Gets whether this search is in progress.
        /// </summary>
        public abstract bool InProgress { get; }

        /// <summary>
        /// Gets or sets the SearchId. It uniquely identifies a search request.
        /// </summary>
        public string SearchId { get; set; }

        /// <summary>
        /// Gets or sets the SearchCacheId. It uniquely identifies a stream search request against a user session.
        /// </summary>
        public string SearchCacheId { get; set; }

        /// <summary>
        /// Gets or sets whether the Search was a streamed search request.  A streamed search will wait until the first entries are found before returning results.
        /// </summary>
        public bool Streamed { get; set; }

        /// <summary>
        /// Invokes the CreateSearchWS class to create a search.
        /// </summary>
        public abstract void CreateSearch();

        /// <summary>
        /// Invoke RunSearchWS.
        /// </summary>
        public abstract void RunSearch();

        /// <summary>
        /// Reset the search.
        /// </summary>
        public abstract void ResetSearch();

        /// <summary>
        /// Cancel current search.
        /// </summary>
        public abstract void CancelSearch();
    }

    /// <summary>
    /// Two-step lifecycle: the create request returns a SearchId, then the run request returns a
    /// SearchCacheId. InProgress stays true while either request object is held.
    /// </summary>
    public abstract class Search<T> : Search where T : CreateSearchRequest
    {
        CreateSearchWS<T> _createSearchWS;
        RunSearchWS _runSearchWS;
        bool _isCanceled;

        /// <summary>
        /// Gets whether this search is in progress.
        /// </summary>
        public override bool InProgress => _createSearchWS != null || _runSearchWS != null;

        /// <summary>
        /// Invokes the CreateSearchWS class to create a search.
        /// </summary>
        public override void CreateSearch()
        {
            // Clears any earlier cancel so that a new create is not discarded by its callback.
            _isCanceled = false;
            _createSearchWS = CreateSearchRequest();
            _createSearchWS.AddResponseCallback((wsResult) =>
            {
                //Callback from CreateSearchWS
                if (_isCanceled)
                {
                    // The create request must be cleared before ResetSearch; otherwise InProgress
                    // stays true and ResetSearch would cancel again instead of destroying the
                    // listing.
                    _createSearchWS = null;
                    ResetSearch();
                    OnRefreshed();
                    return;
                }
                else if (!wsResult.HasError)
                {
                    // SearchId must be set before RunSearch, which sends it. _createSearchWS is
                    // cleared only afterwards, so InProgress never drops to false between the two
                    // steps.
                    SearchId = wsResult.ResponseData;
                    RunSearch();
                    _createSearchWS = null;
                }
                else
                {
                    _createSearchWS = null;
                    OnRefreshed();
                }
            });
            _createSearchWS.Send();
            // Refreshes right after sending so observers see InProgress become true.
            OnRefreshed();
        }

        /// <summary>
        /// Invoke RunSearchWS.
        /// </summary>
        public override void RunSearch()
        {
            // With RWS search the create result is used directly as the cache id and no run
            // request is sent.
            if (Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRWSSearch)
            {
                SearchCacheId = SearchId;
                DidRunSearchSuccess();
                _runSearchWS = null;
                // Clears the create request here too, because the create callback only nulls it
                // after RunSearch returns.
                _createSearchWS = null;
                OnRefreshed();
                return;
            }

            _runSearchWS = new RunSearchWS
            {
                RequestData = new RunSearchRequest
                {
                    searchId = SearchId
                }
            };
            _runSearchWS.AddResponseCallback((wsResult) =>
            {
                //Callback from RunSearchWS
                if (!wsResult.HasError)
                {
                    // On error the cache id and Streamed keep their previous values, and
                    // DidRunSearchSuccess is skipped.
                    SearchCacheId = wsResult.ResponseData.SearchCacheId;
                    Streamed = wsResult.ResponseData.Streamed;
                    DidRunSearchSuccess();
                }
                _runSearchWS = null;
                OnRefreshed();
            });
            _runSearchWS.Send();
        }

        /// <summary>
        /// subclasses can override for handling additional logic after search run successfully
        /// </summary>
        protected virtual void DidRunSearchSuccess()
        {
        }

        /// <summary>
        /// Reset the search.
        /// </summary>
        public override void ResetSearch()
        {
            //if search is still in progress, cancel it
            if (InProgress)
            {
                // CancelSearch already sends CancelSearchWS with the current SearchId, so the ids
                // are cleared only after that call.
                CancelSearch();
                SearchCacheId = null;
                SearchId = null;
            }
            else if (!string.IsNullOrWhiteSpace(SearchId))
            {
                //Invoke DestroySearchListingWS to remove the last search listing from the temp folder
                var webService = new DestroySearchListingWS
                {
                    RequestData = new DestroySearchListingRequest
                    {
                        searchId = SearchId
                    },
                    ShouldShowAlert = false
                };
                // This is a fire-and-forget cleanup with alerts suppressed; the ids are cleared
                // without waiting for the response.
                webService.Send();
                SearchCacheId = null;
                SearchId = null;
            }
        }

        /// <summary>
        /// Cancel current search.
        /// </summary>
        public override void CancelSearch()
        {
            // Sets the flag first so that a create callback arriving after this point takes the
            // reset path instead of starting a run.
            _isCanceled = true;
            if (_createSearchWS != null)
            {
                _createSearchWS.Cancel();
                _createSearchWS = null;
            }
            if (_runSearchWS != null)
            {
                _runSearchWS.Cancel();
                _runSearchWS = null;
            }
            // The server is told to cancel only when a SearchId exists, meaning the create step
            // had already returned.
            if (!string.IsNullOrWhiteSpace(SearchId))
            {
                var webservice = new CancelSearchWS
                {
                    RequestData = new CancelSearchRequest
                    {
                        searchId = SearchId
                    },
                    ShouldShowAlert = false
                };
                webservice.Send();
            }
            OnRefreshed();
        }

        /// <summary>
        /// Invokes the CreateSearchWS class to create a search.
        /// </summary>
        protected abstract CreateSearchWS<T> CreateSearchRequest();
    }
}
