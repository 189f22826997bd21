using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Listing
{
    /// <summary>
    /// A parameter class for everything extends <see cref="BaseListingViewModel"/>
    /// </summary>
    public class OfflineListingViewModelParameter : EntryListingViewModelParameter
    {
        /// <summary>
        /// Is this from a saved search result?
        /// </summary>
        public bool IsFromSearchResult { get; set; }

        /// <summary>
        /// Id of the root entry of the saved search result.
        /// </summary>
        public int SearchResultRootEntryId { get; set; }


        public OfflineListingViewModelParameter()
        {
        }

        /// <summary>
        /// Passes the shared content parameter values to the base class; the offline fields keep
        /// their defaults.
        /// </summary>
        public OfflineListingViewModelParameter(ContentViewModelParameter parameter) : base(parameter)
        {
        }
    }
}
