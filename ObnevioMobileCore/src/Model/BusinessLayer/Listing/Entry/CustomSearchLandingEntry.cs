/*
 * Builds a landing screen of customized buttons from the server context held by IContextManager.
 * RefreshListingTask turns either the top-level buttons or, when ButtonId is set, the children of
 * that one button into CustomSearchLandingEntry rows, fetching each icon and choosing each tap
 * action. Entries are awaited and added one at a time, so they keep the server's button order. A
 * button with an id but no search type opens another landing screen for its own children.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Customize;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Listing;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry
{
    /// <summary>
    /// One button on the landing screen; ButtonAction is null when the button has neither a search
    /// type nor an id.
    /// </summary>
    public class CustomSearchLandingEntry: UpdatableObject
    {
        public static string ListingId = "CustomSearchLanding";

        public string Title;
        public string SearchType;
        public string Id;
        public List<CustomizedButton> ButtonList;
        /// <summary>
        /// IconData holds the bytes fetched during refresh, or null if that fetch failed;
        /// IconRequest describes how the file cache can fetch the same icon later.
        /// </summary>
        public byte[] IconData;
        public FileCacheRequest IconRequest;

        public System.Action ButtonAction;

        private bool _shouldHighlight;
        /// <summary>
        /// Whether the button should be highlighted.
        /// </summary>
        public bool ShouldHighlight
        {
            get
            {
                return _shouldHighlight;
            }
            set
            {
                _shouldHighlight = value;
                // Raises the change notification on every set, even when the value is unchanged.
                OnPropertyChanged("ShouldHighlight", true);
            }
        }
    }

    public class CustomSearchLandingListing : Listing<CustomSearchLandingEntry>
    {
        public static string ListingId = "CustomSearchLanding";
        /// <summary>
        /// When set, the listing shows the child buttons of the button with this id instead of the
        /// top-level buttons.
        /// </summary>
        public string ButtonId;

        /// <summary>
        /// Cleared at the start of every refresh and refilled in button order; it is the only
        /// source for TotalRows and GetCustomButtonEntryList.
        /// </summary>
        private List<CustomSearchLandingEntry> _allSearchOptions = new List<CustomSearchLandingEntry>();

        public override async System.Threading.Tasks.Task RefreshListingTask()
        {
            if (this.IsRefreshing)
            {
                return;
            }
            _allSearchOptions.Clear();

            // With no customized buttons in the server context the list stays empty, and the
            // refresh still completes and notifies.
            if (MvvmCross.Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.CustomizedButtons != null)
            {
                if (!string.IsNullOrEmpty(ButtonId))
                {
                    var button = MvvmCross.Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.CustomizedButtons.FirstOrDefault((item) => item.Id == ButtonId);
                    foreach (var b in button.ButtonList)
                    {
                        await SetButtonEntries(b);
                    }
                }
                else
                {
                    foreach (var button in MvvmCross.Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.CustomizedButtons)
                    {
                        await SetButtonEntries(button);
                    }
                }
            }

            // Reached whether or not any buttons were found, so listeners are notified even for an
            // empty result.
            IsRefreshing = false;
            Initialized = true;
            OnRefreshed();
        }

        private async System.Threading.Tasks.Task SetButtonEntries(CustomizedButton button)
        {
            byte[] imageData = await GetButtonIcon(button.Id);
            FileCacheRequest imageRequest = GetIconRequest(button.Id);

            _allSearchOptions.Add(new CustomSearchLandingEntry()
            {
                Title = button.Label,
                Id = button.Id,
                SearchType = button.SearchType,
                ButtonAction = GetButtonAction(button.SearchType, button.Id),
                ButtonList = button.ButtonList,
                IconData = imageData,
                IconRequest = imageRequest
            });
        }

        /// <summary>
        /// Determines what action a given CustomizedButton should have.
        /// </summary>
        public System.Action GetButtonAction(string searchType, string id)
        {
            // Example: an empty searchType with id "7" opens a nested landing for button 7; a set
            // searchType opens that preconfigured search whatever the id; both empty gives null.
            if (string.IsNullOrEmpty(searchType) && !string.IsNullOrEmpty(id))
            {                
                return () => {
                        // The child screen receives the button id as ButtonId, with both highlight
                        // ids set to 0.
                        BaseViewModel.Instance.NavigatePublic<CustomSearchLandingViewModel, CustomSearchLandingParameter>(
                            new CustomSearchLandingParameter()
                            {
                                StackType = ViewModelStackType.CustomSearchLanding,
                                HighlightedGroupId = 0,
                                HighlightedChildId = 0,
                                ButtonId = id
                            }
                        );
                    };
            }
            else if (!string.IsNullOrEmpty(searchType))
            {                
                return () => {
                    MvvmCross.Mvx.IoCProvider.Resolve<ISearchManager>().NavigateToPreconfiguredSearch(searchType);
                };
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the icon data of the button with the given id.
        /// </summary>
        public async System.Threading.Tasks.Task<byte[]> GetButtonIcon(string id)
        {
            GetCustomizedButtonIconWS ws = new GetCustomizedButtonIconWS()
            {
                Id = id
            };
            // SendAsync reports failure as true, so a failed fetch yields a null icon.
            bool error = await ws.SendAsync();
            return error ? null : ws.ResponseBody;
        }

        /// <summary>
        /// Gets the file cache request for the button's icon.
        /// </summary>
        public FileCacheRequest GetIconRequest(string id)
        {
            // A non-numeric id leaves intId at 0, so every such id is passed to FileCacheRequest
            // as 0; the id "42" is passed as 42.
            int intId;
            int.TryParse(id, out intId);
            return new FileCacheRequest(intId, Contracts.FileCacheType.FormThumbnail, BaseWebService.ServerUri.ToString())
            {
                HttpRequest = new GetCustomizedButtonIconWS
                {
                    Id = id,
                    ShouldShowAlert = false
                }
            };
        }

        public System.Collections.ObjectModel.ObservableCollection<CustomSearchLandingEntry> GetCustomButtonEntryList()
        {
            // Returns a fresh copy on each call, so adding to or removing from the returned
            // collection does not change the listing's own list.
            System.Collections.ObjectModel.ObservableCollection<CustomSearchLandingEntry> returnCollection = new System.Collections.ObjectModel.ObservableCollection<CustomSearchLandingEntry>();
            foreach (var entry in _allSearchOptions)
            {
                returnCollection.Add(entry);
            }
            return returnCollection;
        }

        public override int TotalRows
        {
            get
            {
                // Counts built entries, so it is 0 before the first refresh and after a refresh
                // that found no buttons.
                return _allSearchOptions.Count;
            }
        }
    }
}
