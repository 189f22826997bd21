/*
 * Runs a search saved under a name. CreateSearchRequest always sends the saved item's name. When
 * the user settings manager reports detailed saved-search support, it also sends the item's guid,
 * owner type, global flag and first group SID.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Search;
using MvvmCross;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Search
{
    public class SavedSearch : Search<CreateSavedSearchRequest>
    {
        readonly SavedSearchItem _savedSearch;

        public SavedSearch(SavedSearchItem savedSearch)
        {
            _savedSearch = savedSearch;
        }

        /// <summary>
        /// Invokes the CreateSavedSearchWS class to create a saved search.
        /// </summary>
        /// <returns>Generated CreateSavedSearchWS object.</returns>
        protected override CreateSearchWS<CreateSavedSearchRequest> CreateSearchRequest()
        {
            var searchRequest = new CreateSavedSearchRequest
            {
                searchName = _savedSearch.Name
            };
            // Without this support, the request carries only the search name.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportDetailedSavedSearch)
            {
                searchRequest.searchGuidString = _savedSearch.SearchGuid;
                searchRequest.type = (int)_savedSearch.Type;
                searchRequest.isGlobal = _savedSearch.IsGlobalType;
                // A null or empty GroupSids array skips this step. When there are several SIDs,
                // only the first is sent.
                if (_savedSearch.GroupSids?.Length > 0)
                {
                    searchRequest.groupSid = _savedSearch.GroupSids[0];
                }
            }
            return new CreateSavedSearchWS { RequestData = searchRequest };
        }
    }
}
