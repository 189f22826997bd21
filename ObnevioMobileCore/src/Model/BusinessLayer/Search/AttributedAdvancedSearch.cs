/*
 * Builds an advanced search from a list of search attributes. Callers fill Attributes before
 * CreateSearch, which calls CreateSearchRequest to copy them into a JSON-based request along with
 * the local repository's stream-search setting. After a successful run, the text of the first
 * basic attribute becomes the latest search term, unless it is blank.
 */
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Search;
using MvvmCross;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Search
{
    public class AttributedAdvancedSearch : Search<CreateAdvancedSearchByJsonRequest>
    {
        public List<SearchAttribute> Attributes { get; } = new List<SearchAttribute>();

        /// <summary>
        /// Invokes the CreateAdvancedSearchByJsonWS class to create an advanced search.
        /// </summary>
        /// <returns>Generated CreateAdvancedSearchByJsonWS object.</returns>
        protected override CreateSearchWS<CreateAdvancedSearchByJsonRequest> CreateSearchRequest()
        {
            var searchRequest = new CreateAdvancedSearchByJsonRequest
            {
                supportStreamedSearch = Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UseStreamSearch
            };
            // ToArray hands over a copy, so attributes added to the list afterwards do not reach
            // this request.
            searchRequest.SetAttributes(Attributes.ToArray());

            return new CreateAdvancedSearchByJsonWS { RequestData = searchRequest };
        }

        /// <summary>
        /// Update the search term in the seach manager.
        /// </summary>
        protected override void DidRunSearchSuccess()
        {
            // Only the first Basic attribute counts. The as-cast yields null if that attribute is
            // not a BasicSearchAttribute, and then nothing is recorded.
            var searchAttribute = Attributes.FirstOrDefault(
                attribute => attribute.Type == SearchType.Basic) as BasicSearchAttribute;
            if (searchAttribute != null && !string.IsNullOrWhiteSpace(searchAttribute.BasicString))
            {
                Mvx.IoCProvider.Resolve<ISearchManager>().UpdateSearchTerm(searchAttribute.BasicString);
            }
        }
    }
}
