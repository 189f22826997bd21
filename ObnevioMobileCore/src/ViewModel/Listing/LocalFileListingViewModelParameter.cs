using System.Linq;

namespace Obnevio.Mobile.Core.ViewModel.Listing
{
    /// <summary>
    /// Defines the variables that will be passed to the Offline Document/Folder page
    /// </summary>
    public class LocalFileListingViewModelParameter : ContentViewModelParameter
    {
        /// <summary>
        /// Unique identifier for each offline entry
        /// </summary>
        public int ParentId { get; set; }

        /// <summary>
        /// unique identifier for each entry
        /// </summary>
        public string ListingID { get; set; }

        /// <summary>
        /// Should documents be shown in the list for offline entries
        /// </summary>
        public bool ShowDocument { get; set; }

        /// <summary>
        /// Should folders be shown in the list for offline entries
        /// </summary>
        public bool ShowFolder { get; set; }

        /// <summary>
        /// This is to indicate if the offline entries are from offline library page
        /// If they are from library then the headers are not populated in the downloads page
        /// If they are not from library we populate the headers in the downloads page
        /// </summary>
        public bool IsFromLibrary { get; set; }

        /// <summary>
        /// This is to indicate the scroll position of the offline entry when entered from previous page
        /// </summary>
        public int ScrollPosition { get; set; }

        /// <summary>
        /// This is indicate whether we have reached the new search listing page
        /// </summary>
        public bool IsFromSearchResult { get; set; }

        /// <summary>
        /// Unique identifier of repository where a search occured
        /// </summary>
        public int SearchResultRootEntryId { get; set; }

        /// <summary>
        /// Get the Folder viewmodel parameter for offline folders from the current offline parameter object
        /// </summary>
        public static OfflineFileListingViewModelParameter GetOfflineFileParameter(LocalFileListingViewModelParameter parameter)
        {
            // Only ParentId and IsFromSearchResult are set explicitly here. ListingID, the show
            // flags, ScrollPosition and SearchResultRootEntryId are not assigned by this method.
            // Add any field the offline file view needs to the initializer.
            var offlineFilePageParameter = new OfflineFileListingViewModelParameter(parameter)
            {
                ParentId = parameter.ParentId,
                IsFromSearchResult = parameter.IsFromSearchResult,
            };
            return offlineFilePageParameter;
        }


        /// <summary>
        /// Builds the listing parameter for the offline or search listing page from this offline
        /// parameter. The return type is the base listing parameter, so callers get a search-aware
        /// object only when the source came from a search.
        /// </summary>
        public static EntryListingViewModelParameter GetOfflineParameter(LocalFileListingViewModelParameter parameter)
        {
            // Search context decides the concrete type. A search result yields the offline listing
            // parameter carrying the search fields. Any other source yields a plain entry listing
            // parameter, where IsFromSearchResult and SearchResultRootEntryId are not set from the
            // source.
            if (parameter.IsFromSearchResult)
            {
                var offlineParameter = new OfflineListingViewModelParameter(parameter)
                {
                    ListingID = parameter.ListingID,
                    ShowDocument = parameter.ShowDocument,
                    ShowFolder = parameter.ShowFolder,
                    IsFromLibrary = parameter.IsFromLibrary,
                    ScrollPosition = parameter.ScrollPosition,
                    IsFromSearchResult = parameter.IsFromSearchResult,
                    SearchResultRootEntryId = parameter.SearchResultRootEntryId,
                };
                return offlineParameter;
            }
            else
            {
                // ScrollPosition is copied so the listing can restore where the user was when they
                // return from the previous page.
                var offlineParameter = new EntryListingViewModelParameter(parameter)
                {
                    ListingID = parameter.ListingID,
                    ShowDocument = parameter.ShowDocument,
                    ShowFolder = parameter.ShowFolder,
                    IsFromLibrary = parameter.IsFromLibrary,
                    ScrollPosition = parameter.ScrollPosition,
                };
                return offlineParameter;
            }

        }
    }
}
