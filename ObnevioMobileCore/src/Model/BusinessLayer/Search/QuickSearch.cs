/*
 * Runs a quick search for a text string. The constructor captures the string, a folder id, the
 * template choice and the option flags. CreateSearchRequest turns each flag into a boolean on a
 * CreateQuickSearchRequest, picks the folder to search and adds the repository's stream-search
 * setting. After a successful run the string is saved as the latest search term.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Search;
using MvvmCross;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Search
{
    /// <summary>
    /// Profiles the quick search process. Searches for entries based on a specified search string.
    /// </summary>
    public class QuickSearch : Search<CreateQuickSearchRequest>
    {
        readonly string _searchString;
        readonly int _currentFolderId;
        readonly string _templateSearchName;
        readonly bool _useTemplateSearch;
        readonly QuickSearchOption _option;

        public QuickSearch(string searchString, int currentFolderId, bool useTemplateSearch, string templateSearchName, QuickSearchOption option)
        {
            _searchString = searchString;
            _currentFolderId = currentFolderId;
            _useTemplateSearch = useTemplateSearch;
            _templateSearchName = templateSearchName;
            _option = option;
        }

        /// <summary>
        /// Invokes the QuickSearchWS class to create a quick search.
        /// </summary>
        protected override CreateSearchWS<CreateQuickSearchRequest> CreateSearchRequest()
        {
            // (_option & flag) > 0 tests whether that flag bit is set. With SearchCurrentFolder
            // set, the given folder id is used; otherwise the root entry's id comes from the
            // context manager.
            var entryId = (_option & QuickSearchOption.SearchCurrentFolder) > 0
                ? _currentFolderId
                : Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.EntryID;

            // searchCurrentFolder depends on the chosen id, not on the option: an id of 1 sends
            // false even when SearchCurrentFolder is set, and any other id sends true.
            return new CreateQuickSearchWS
            {
                RequestData = new CreateQuickSearchRequest
                {
                    searchText = (_option & QuickSearchOption.Text) > 0,
                    searchNames = (_option & QuickSearchOption.Name) > 0,
                    searchAnnotations = (_option & QuickSearchOption.Annotation) > 0,
                    searchCurrentFolder = entryId != 1,
                    searchFields = (_option & QuickSearchOption.Field) > 0,
                    currentFolderString = entryId.ToString(),
                    searchString = _searchString,
                    templateSearchName = _templateSearchName,
                    notemplateassigned = _useTemplateSearch && string.IsNullOrWhiteSpace(_templateSearchName),
                    supportStreamedSearch = Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UseStreamSearch
                }
            };
        }

        protected override void DidRunSearchSuccess()
        {
            // The raw string is recorded even if it is blank.
            Mvx.IoCProvider.Resolve<ISearchManager>().UpdateSearchTerm(_searchString);
        }
    }
}
