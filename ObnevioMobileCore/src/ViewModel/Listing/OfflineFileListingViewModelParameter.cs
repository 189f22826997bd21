/*
 * Carries navigation data for an offline file listing: a parent ID, selected entry IDs and flags
 * for move or copy, picker and search-result modes, on top of the base content parameter.
 */
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.ViewModel.Listing
{
    public class OfflineFileListingViewModelParameter : ContentViewModelParameter
    {
        public int ParentId { get; set; }

        public bool IsMoveOrCopy { get; set; }

        public List<int> SelectedEntryIDs { get; set; }

        public bool IsPickerMode { get; set; }

        public bool IsFromSearchResult { get; set; }

        public OfflineFileListingViewModelParameter()
        {
        }

        public OfflineFileListingViewModelParameter(ContentViewModelParameter parameter) : base(parameter)
        {
        }
    }
}
