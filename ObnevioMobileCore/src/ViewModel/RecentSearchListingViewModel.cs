/*
 * Shows the search manager's recent searches as tappable rows and reports the one picked. The
 * constructor pulls the list from the resolved ISearchManager. Setting RecentSearches rebuilds the
 * row items around the click command. A tap records the choice on the current search playground,
 * publishes a RecentSearchListingMessage and closes the view.
 */
using System.Collections.Generic;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Resources;
using Mvx = MvvmCross.Mvx;
using System.Linq;

namespace Obnevio.Mobile.Core.ViewModel
{
    public class RecentSearchListingViewModel : BaseViewModel
    {
        private List<string> _recentSearches = null;
        public List<string> RecentSearches
        {
            get
            {
                return _recentSearches;
            }
            set
            {
                _recentSearches = value;
                // Select runs on the new value, so assigning null throws here, while an empty list
                // gives no rows. Each row gets its own command instance, because the getter builds
                // one on every read.
                RecentSearchItems = _recentSearches.Select(x => new RecentSearchItem(x, RecentSearchClickItemCommand)).ToList();
                RaisePropertyChanged(() => RecentSearches);
                RaisePropertyChanged(() => RecentSearchItems);
            }
        }

        public List<RecentSearchItem> RecentSearchItems { get; set; }

        public string SearchString { get; set; }

        public ICommand RecentSearchClickItemCommand
        {
            get
            {
                return new MvxCommand<RecentSearchItem>(s =>
                {
                    SearchString = s.SearchString;
                    // The choice is stored on the shared playground before the message is
                    // published, so a subscriber that reads the playground when the message
                    // arrives sees the new value.
                    Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.ChosenRecentSearch = SearchString;
                    var message = new RecentSearchListingMessage(this)
                    {
                        searchString = SearchString
                    };
                    Messenger.Publish(message);
                    OnCloseView(false, false);
                });
            }
        }

        public RecentSearchListingViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            // Loading in the constructor fills the rows before any view binds, and
            // SyncRecentSearch can be called again later to refresh them.
            SyncRecentSearch();
        }

       public string RecentSearchTitle
        {
            get
            {
                return Strings.UI_RECENT_SEARCH_TITLE;
            }
        }

        public void SyncRecentSearch()
        {
            RecentSearches = Mvx.IoCProvider.Resolve<ISearchManager>().RecentSearches;

        }
    }
}
