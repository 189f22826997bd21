/*
 * Builds an advanced search from one query string: the constructor stores it, and
 * CreateSearchRequest wraps it in a CreateAdvancedSearchWS request that the Search base class
 * sends and follows with a run.
 */
using Obnevio.Mobile.Core.Network.Search;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Search
{
    public class AdvancedSearch : Search<CreateAdvancedSearchRequest>
    {
        /// <summary>
        /// Set once in the constructor, so every call to CreateSearchRequest sends this same query.
        /// </summary>
        readonly string _searchQuery;

        public AdvancedSearch(string searchQuery)
        {
            _searchQuery = searchQuery;
        }

        /// <summary>
        /// Invokes the CreateAdvancedSearchWS class to create an advanced search.
        /// </summary>
        protected override CreateSearchWS<CreateAdvancedSearchRequest> CreateSearchRequest()
        {
            return new CreateAdvancedSearchWS
            { 
                RequestData = new CreateAdvancedSearchRequest
                {
                    searchQuery = _searchQuery
                }
            };
        }
    }
}
