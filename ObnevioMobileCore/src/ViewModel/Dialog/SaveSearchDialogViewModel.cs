using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Search;
using Obnevio.Mobile.Core.Resources;
using MvvmCross;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Commands;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    /// <summary>
    /// This is the result from the SaveSearchDialogViewModel
    /// </summary>
    public class SaveSearchDialogResult : BaseDialogResult
    {
        /// <summary>
        /// Gets or sets a value indicating whether overwriting on an existing saved search.
        /// true, to overwrite
        /// false, to save as a new search
        /// </summary>
        public bool IsOverwrite { get; set; }

        /// <summary>
        /// Gets or sets the SavedSearchItem.
        /// It needs to contain the information on what to save and label.
        /// </summary>
        public SavedSearchItem SavedSearchItem { get; set; }
    }

    /// <summary>
    /// View model for SaveSearch dialog.
    /// </summary>
    public class SaveSearchDialogViewModel : BaseDialogViewModel<SaveSearchDialogResult>
    {
        /// <summary>
        /// Create an instance of SaveSearchDialogViewModel.
        /// </summary>
        public SaveSearchDialogViewModel()
        {
            Title = Strings.UI_SAVE_SEARCH;
        }

        private bool _isOverwrite = false;

        /// <summary>
        /// Gets or sets a value indicating whether overwriting on an existing saved search.
        /// true, to overwrite
        /// false, to save as a new search
        /// </summary>
        public bool IsOverwrite
        {
            get
            {
                return _isOverwrite;
            }
            set
            {
                _isOverwrite = value;
                // IsNewSearch and OKEnabled derive from this flag, so they are refreshed with it.
                this.RaisePropertyChanged("IsOverwrite");
                RaisePropertyChanged(() => IsNewSearch);
                RaisePropertyChanged(() => OKEnabled);
            }
        }

        /// <summary>
        /// Gets a value indicating whether is new search.
        /// true, to save as a new search
        /// false, to overwrite
        /// </summary>
        public bool IsNewSearch
        {
            get
            {
                return !IsOverwrite;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether OK button is enabled.
        /// </summary>
        public override bool OKEnabled
        {
            get
            {
                // Overwrite needs an existing search picked; a new search needs a name that is not
                // blank.
                return (IsOverwrite) ? (SavedSearchItem != null) : (!string.IsNullOrWhiteSpace(NewSearchName));
            }
            // Setter ignores writes so OKEnabled is always computed from the current state.
            set
            {
                //Override this to allow more granular control.
            }
        }

        /// <summary>
        /// Gets a title to the New Search radio.
        /// </summary>
        public string NewSearchTitle
        {
            get { return Strings.UI_SAVE_AS_NEW_SEARCH; }
        }

        /// <summary>
        /// Gets a call back for the New Search radio.
        /// </summary>
        public ICommand NewSearchCommand
        {
            get { return new MvxCommand(() => IsOverwrite = false); }
        }

        private string _newSearchName = null;

        /// <summary>
        /// Gets or sets the name of the new saved search.
        /// </summary>
        public string NewSearchName
        {
            get
            {
                return _newSearchName;
            }
            set
            {
                _newSearchName = value;
                // Only OKEnabled depends on the name, so it is the only property raised.
                RaisePropertyChanged(() => OKEnabled);
            }
        }

        /// <summary>
        /// Gets a title to the Replace Search radio.
        /// </summary>
        public string ReplaceSearchTitle
        {
            get { return Strings.UI_REPLACE_EXISTING_SEARCH; }
        }

        /// <summary>
        /// Gets a call back for the Replace Search radio.
        /// </summary>
        public ICommand ReplaceSearchCommand
        {
            get { return new MvxCommand(() => IsOverwrite = true); }
        }

        private SavedSearchItem _savedSearchItem = null;

        /// <summary>
        /// Gets or sets the SavedSearchItem.
        /// </summary>
        public SavedSearchItem SavedSearchItem
        {
            get
            {
                return _savedSearchItem;
            }
            set
            {
                _savedSearchItem = value;
                this.RaisePropertyChanged("SavedSearchItem");
                RaisePropertyChanged(() => SavedSearchItemTitle);
                RaisePropertyChanged(() => OKEnabled);
            }
        }

        /// <summary>
        /// Gets the title of current selected saved search.
        /// </summary>
        public string SavedSearchItemTitle
        {
            get
            {
                // Falls back to a single space rather than empty, e.g. to keep the label from
                // collapsing when nothing is picked.
                return SavedSearchItem?.Title ?? " ";
            }
        }

        /// <summary>
        /// Gets a call back to present a list of all saved searches.
        /// </summary>
        public ICommand PickSavedSearchCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    var searchManager = Mvx.IoCProvider.Resolve<ISearchManager>();
                    // Does nothing until saved searches are loaded; the tap is silently ignored.
                    if (searchManager.AreSavedSearhesLoaded)
                    {
                        var savedSearches = searchManager.SavedSearches;

                        // The picker lists titles in the same order as savedSearches, so the
                        // returned index maps straight back.
                        var vm = new TextListPickerDialogViewModel(savedSearches.Select(s => s.Title))
                        {
                            Title = Strings.UI_SAVED_SEARCH_TITLE
                        };
                        DialogViewPresenter.ShowDialog<ListPickerDialogResult<ListPickerDialogItem>>(vm, result =>
                        {
                            if (!result.IsCanceled)
                            {
                                // Only a non-canceled pick changes the selection; setting it
                                // refreshes the title and OK state.
                                SavedSearchItem = savedSearches[result.SelectedIndex];
                            }
                        });
                    }
                });
            }
        }
        #region Base view model methods
        /// <summary>
        /// OK callback
        /// </summary>
        protected override void OK()
        {
            var result = new SaveSearchDialogResult
            {
                IsOverwrite = IsOverwrite,
                SavedSearchItem = (IsOverwrite) ?
                    (SavedSearchItem) :
                    (new SavedSearchItem { Name = NewSearchName, Type = ObjectOwnerType.CURRENT_USER }),
            };
            Result = result;

            base.OK();
        }
        #endregion
    }
}
