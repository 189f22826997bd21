/*
 * Holds what a search listing is opened with, adding a folder id, an advanced query, a quick
 * search string and a search name to the entry listing parameters.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;

using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Mvx = MvvmCross.Mvx;
using Obnevio.Mobile.Core.ViewModel;

namespace Obnevio.Mobile.Core.ViewModel
{
    public class SearchListingViewModelParameter : EntryListingViewModelParameter
    {
        public int CurrentFolderId { set; get; }
        public string AdvancedSearchQuery { set; get; }
        public string QuickSearchString { set; get; }
        public string SearchName { set; get; }
    }
}
