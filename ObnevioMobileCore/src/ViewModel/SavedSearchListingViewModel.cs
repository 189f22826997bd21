/*
 * Lists saved searches by name as tappable rows and reports the one picked. The item class
 * forwards its tap to the listing's click command. That command writes the chosen name to the
 * search playground, publishes a SavedSearchListingMessage and closes the view. The constructor
 * loads the names from the resolved ISearchManager through SyncSavedSearch, which replaces the
 * list and rebuilds the rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Resources;
using Mvx = MvvmCross.Mvx;

namespace Obnevio.Mobile.Core.ViewModel
{
    /// <summary>
    /// One row: its ItemClickCommand getter wraps the shared command and passes the row itself,
    /// skipping the call when the command is absent or CanExecute is false.
    /// </summary>
    public class SavedSearchItemViewModel
    {
        private ICommand _itemClickCommand;

        public string SearchString { get; set; }

        public ICommand ItemClickCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (_itemClickCommand != null && _itemClickCommand.CanExecute(this))
                    {
                        _itemClickCommand.Execute(this);
                    }
                });
            }
            set
            {
                _itemClickCommand = value;
            }
        }

        public SavedSearchItemViewModel(string searchString, ICommand itemClickCommand)
        {
            SearchString = searchString;
            ItemClickCommand = itemClickCommand;
        }
    }
    public class SavedSearchListingViewModel : ContentViewModel
    {
        private List<string> _SavedSearches = null;
        public List<string> SavedSearches
        {
            get
            {
                return _SavedSearches;
            }
            set
            {
                _SavedSearches = value;
                // Assigning null throws, since Select runs on the new value. Both notifications
                // are raised so a view bound to either the names or the row items refreshes.
                SavedSearchItems = _SavedSearches.Select(x => new SavedSearchItemViewModel(x, SavedSearchClickItemCommand)).ToList();
                RaisePropertyChanged(() => SavedSearches);
                RaisePropertyChanged(() => SavedSearchItems);
            }
        }

        public List<SavedSearchItemViewModel> SavedSearchItems { get; set; }
        public string SearchString { get; set; }
        public ICommand SavedSearchClickItemCommand
        {
            get
            {
                return new MvxCommand<SavedSearchItemViewModel>(s =>
                {
                    SearchString = s.SearchString;
                    // Only the name string is stored as the chosen saved search. It is set before
                    // the message is published, so subscribers that read the playground see it.
                    Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.ChosenSavedSearch = SearchString;
                    var message = new SavedSearchListingMessage(this)
                    {
                        searchString = SearchString
                    };
                    Messenger.Publish(message);
                    OnCloseView(false, false);
                });
            }
        }
        public SavedSearchListingViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            SyncSavedSearch();
        }
        public string SavedSearchTitle
        {
            get
            {
                return Strings.UI_SAVED_SEARCH_TITLE;
            }
        }

        public void SyncSavedSearch()
        {
            // Only each saved search's Name is kept. With two saved searches named A and B, the
            // list becomes ["A", "B"] and two rows are built.
            SavedSearches = Mvx.IoCProvider.Resolve<ISearchManager>().SavedSearches.Select(i => i.Name).ToList();
        }
    }
}
