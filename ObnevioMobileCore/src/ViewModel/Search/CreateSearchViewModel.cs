/*
 * Backs the search form. It reads and writes each search criterion straight through to the search
 * manager's shared playground object, so the form is a live view of state that other code can also
 * see. The criteria are the term, the quick-search option bits, the template, supplemental fields,
 * location, radius and description. Prepare stores the navigation parameter, then Initialize
 * applies it through both OldInit overloads before OldStart restores saved searches and template
 * fields and, when asked, runs the search at once. CreateSearch validates the criteria, resolves
 * coordinates for location searches, builds the search object and opens the map, folder or result
 * listing. Recent and saved search lists mirror the manager through its update events, which
 * Dispose detaches.
 */
using System;

using System.Collections.Generic;

using System.Collections.ObjectModel;

using System.Globalization;

using System.Linq;

using System.Threading.Tasks;

using Obnevio.Mobile.Core.Resources;

using Obnevio.Mobile.Core.ViewModel.Dialog;

using Obnevio.Mobile.Core.ViewModel.Listing;

using MvvmCross;

using MvvmCross.Commands;

using MvvmCross.Navigation;

namespace Obnevio.Mobile.Core.ViewModel.Search
{
	public class CreateSearchViewModel : ContentViewModel, MvvmCross.ViewModels.IMvxViewModel<CreateSearchViewModelParameter>
	{
		/// <summary>
		/// Stays null when neither a factory nor a provider is registered; CreateSearch then shows
		/// an error for typed locations, and ResetMap returns without doing anything.
		/// </summary>
		private Util.ILocationApiProvider _locationApiProvider;

		private CreateSearchViewModelParameter _createSearchViewModelParameter;

		public bool ShowFromMap { get; set; }

		public bool IsEditingSearch { get; set; }

		/// <summary>
		/// Assigned by the view from outside; OldInit invokes it only when it is already set and
		/// the shared playground holds a non-blank search term.
		/// </summary>
		public System.Action BeginEditingAction;

		/// <summary>
		/// When true, OldStart marks the search as geolocated and runs it immediately,
		/// ReloadTemplateFields returns without loading, and ShowResultListingViewModel opens the
		/// map.
		/// </summary>
		public bool ShouldRunSearch { get; set; }

		/// <summary>
		/// Public field set from saved-search data in CreateSavedSearch or by OldStart; it decides
		/// whether results open on the map and feeds SwitchToRepoFromMap.
		/// </summary>
		public bool HasGeolocation;

		/// <summary>
		/// True only when the form was opened from the map but the search carries no geolocation,
		/// e.g. ShowFromMap true and HasGeolocation false; results then go to the folder listing
		/// instead of the map.
		/// </summary>
		public bool SwitchToRepoFromMap
		{
			get
			{
				if (HasGeolocation)
				{
					return false;
				}

				return ShowGeolocationSearch;
			}
		}

		/// <summary>
		/// Both this and CurrentSearchPlayground resolve the search manager on every access, so the
		/// form keeps no copy of the criteria and every edit lands on the manager's shared objects.
		/// </summary>
		private Model.BusinessLayer.Search.Search CurrentSearch
		{
			get
			{
				return MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.ISearchManager>().CurrentSearch;
			}

			set
			{
				MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.ISearchManager>().CurrentSearch = value;
			}
		}

		private Model.BusinessLayer.Managers.SearchPlayground CurrentSearchPlayground
		{
			get
			{
				return MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.ISearchManager>().CurrentSearchPlayground;
			}
		}

		public CreateSearchViewModel(MvvmCross.Navigation.IMvxNavigationService navigationService = null)
			: base(navigationService)
		{
			// The factory is preferred; a directly registered provider is the fallback, and with
			// neither the field stays null.
			if (MvvmCross.Mvx.IoCProvider.CanResolve<Util.ILocationApiProviderFactory>())
			{
				this._locationApiProvider = MvvmCross.Mvx.IoCProvider.Resolve<Util.ILocationApiProviderFactory>().GetLocationApiProvider();
			}
			else if (MvvmCross.Mvx.IoCProvider.CanResolve<Util.ILocationApiProvider>())
			{
				this._locationApiProvider = MvvmCross.Mvx.IoCProvider.Resolve<Util.ILocationApiProvider>();
			}

			// The collections must exist before SyncRecentSearch and the saved-search handler fill
			// them.
			RecentSearches = new ObservableCollection<string>();
			SearchSuggestions = new ObservableCollection<SearchSuggestionItem>();
			SavedSearches = new ObservableCollection<Model.BusinessLayer.Search.SavedSearchItem>();

			// Subscribing before the first sync means any later manager update rebuilds
			// RecentSearches; Dispose removes this handler again.
			MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.ISearchManager>().RecentSearchesUpdated += HandleRecentSearchesUpdated;
			SyncRecentSearch();

			MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.ISearchManager>().SavedSearchesUpdated += HandleSavedSearchesUpdated;
			// The load is started but not awaited, so OldStart's SyncSavedSearch may find nothing
			// loaded yet; the list is then filled when SavedSearchesUpdated fires.
			MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.ISearchManager>().EnsureSavedSearchesLoadedAsync();
		}

		/// <summary>
		/// MvvmCross calls Prepare before Initialize; the parameter is only stored here and applied
		/// in Initialize.
		/// </summary>
		public void Prepare(CreateSearchViewModelParameter CreateSearchViewModelParameter)
		{
			_createSearchViewModelParameter = CreateSearchViewModelParameter;
		}

		public override async System.Threading.Tasks.Task Initialize()
		{
			await base.Initialize();
			// This call binds to the CreateSearchViewModelParameter overload and copies the three
			// flags. The cast on the next line limits overload resolution to ContentViewModel's
			// OldInit, whose virtual dispatch still reaches the override below, so both overloads
			// run with the same parameter. OldStart must follow both, since it reads
			// ShouldRunSearch.
			OldInit(_createSearchViewModelParameter);
			((ContentViewModel)this).OldInit(_createSearchViewModelParameter);
			OldStart();
		}

		public void OldInit(CreateSearchViewModelParameter param)
		{
			ShowFromMap = param.ShowFromMap;
			IsEditingSearch = param.IsEditingSearch;
			ShouldRunSearch = param.ShouldRunSearch;
		}

		public override void OldInit(ContentViewModelParameter param)
		{
			base.OldInit(param);
			// A non-positive folder id means none is chosen yet. It defaults to the root entry
			// when the folder stack is empty and otherwise to the current folder, so a
			// folder-scoped search has a target.
			if (CurrentSearchPlayground.CurrentFolderId <= 0)
			{
				CurrentSearchPlayground.CurrentFolderId = MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IContextManager>().FolderStackEmpty ? MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IContextManager>().RootEntry.Entity.EntryID : MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IContextManager>().CurrentFolder.Entity.EntryID;
			}

			// Lets the view enter editing mode when the shared playground already holds a term,
			// such as when the form reopens over an existing search.
			if (!string.IsNullOrWhiteSpace(SearchString) && BeginEditingAction != null)
			{
				BeginEditingAction();
			}
		}

		public void OldStart()
		{
			// Rebuilds the visible saved-search list before any search is started from this form.
			this.SyncSavedSearch();

			// The setter's equality guard skips work because HasTemplateSearch is already true, so
			// only ReloadTemplateFields has an effect here, and it returns at once when
			// ShouldRunSearch is set. Both run on the main thread because they touch bound
			// properties and collections.
			if (CurrentSearchPlayground.HasTemplateSearch)
			{
				this.InvokeOnMainThread(() =>
				{
					TemplateSearchChecked = true;
					this.ReloadTemplateFields();
				});
			}

			if (ShouldRunSearch)
			{
				// Running straight away treats the search as geolocated, so
				// ShowResultListingViewModel opens the map rather than the result listing;
				// CreateSearch itself runs on a thread-pool thread.
				HasGeolocation = true;
				Task.Run(() => CreateSearch());
			}
		}

		public override void Dispose()
		{
			// Without these removals the manager's event delegates would keep referencing this
			// instance after disposal.
			MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.ISearchManager>().RecentSearchesUpdated -= HandleRecentSearchesUpdated;
			MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.ISearchManager>().SavedSearchesUpdated -= HandleSavedSearchesUpdated;
			base.Dispose();
		}

		public string SearchButtonText
		{
			get
			{
				return Strings.UI_SEARCH;
			}
		}

		public string Title
		{
			get
			{
				return Strings.UI_SEARCH;
			}
		}

		public string CancelButtonText
		{
			get
			{
				return Strings.UI_CANCEL;
			}
		}

		public string DoneText
		{
			get
			{
				return Strings.UI_DONE;
			}
		}

		/// <summary>
		/// Location searches can always start. Otherwise a term together with at least one
		/// quick-search option, or a selected template, is enough; failing both, the supplemental
		/// field entries decide. Example: term "invoice" with every option unchecked, no template
		/// and no supplemental fields gives false.
		/// </summary>
		public bool CanStartSearch
		{
			get
			{
				if (CurrentSearchPlayground.HasGeoLocationSearch)
				{
					return true;
				}

				if (string.IsNullOrWhiteSpace(SearchString) || !IsQuickSearchOptionSelected)
				{
					if (!HasTemplateSelected)
					{
						return SupplementalFieldSearchEntries.Count > 0;
					}
				}

				return true;
			}
		}

		public bool CanClearSearchFields
		{
			get
			{
				// The baseline is all four quick-search options on, no template, no fields and no
				// text, which is what ClearSearchFieldsCommand restores; any departure, such as
				// one unchecked option, enables clearing.
				bool hasEnteredInfo = SupplementalFieldSearchEntries.Count > 0
									  || ShouldShowClear
									  || HasTemplateSelected
									  || !ShouldSearchAnnotation
									  || !ShouldSearchField
									  || !ShouldSearchName
									  || !ShouldSearchText
									  || (ShowGeoLocationDescriptionSearch && !string.IsNullOrEmpty(SearchDescriptionString));
				if (CurrentSearchPlayground.HasGeoLocationSearch)
				{
					// For location searches, the map-area option, a location text other than the
					// current-location label, or an edit in progress also counts as entered
					// information.
					return hasEnteredInfo || SearchUseCurrentMapArea || SearchLocationInput != CurrentLocationText || IsEditingSearchLocation;
				}

				return hasEnteredInfo;
			}
		}

		public bool HasPreconfiguredSearch
		{
			get
			{
				return !string.IsNullOrEmpty(CurrentSearchPlayground.PreconfiguredSearchType);
			}
		}

		#region CreateSearchCommand
		public System.Windows.Input.ICommand CreateSearchCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(this.CreateSearch);
			}
		}

		/// <summary>
		/// Steps run in a fixed order: validate, resolve coordinates, build and start the search,
		/// store the chosen options, optionally save a preconfigured search, then navigate and
		/// close. Each early exit shows an error and returns before the shared search is replaced.
		/// </summary>
		public async void CreateSearch()
		{
			if (!CanStartSearch)
			{
				this.ShowSearchInputError();
				return;
			}

			// Using the current location with no fix yet cannot produce coordinates, so the search
			// stops here.
			if (CurrentSearchPlayground.HasGeoLocationSearch && this.CurrentSearchPlayground.UseCurrentLocation && this.CurrentSearchPlayground.CurrentLocation == null)
			{
				this.ShowError(Strings.MSG_CURRENT_LOCATION_UNAVAILABLE);
				return;
			}

			// Coordinates come from one source: the map centre when the map-area option is on
			// (checked first, so it wins if both flags are set), a geocoded lookup of the typed
			// text when neither option is on, or the current location fix.
			if (CurrentSearchPlayground.HasGeoLocationSearch)
			{
				if (this.SearchUseCurrentMapArea)
				{
					this.CurrentSearchPlayground.Latitude = this.CurrentSearchPlayground.CurrentMapCenter.Item1;
					this.CurrentSearchPlayground.Longitude = this.CurrentSearchPlayground.CurrentMapCenter.Item2;
				}
				else if (!this.SearchUseCurrentLocation)
				{
					if (this._locationApiProvider == null)
					{
						this.ShowError(Strings.MSG_ERROR_MAP_API_NOT_SET);
						return;
					}

					// The current fix is passed along with the typed text; a null result means the
					// text could not be resolved, and the search is abandoned.
					var latLon = await this._locationApiProvider.DoGeoSearchAsync(this.SearchLocationInput, this.CurrentSearchPlayground.CurrentLocation);
					if (latLon == null)
					{
						this.ShowError(Strings.MSG_ERROR_SEARCH_LOCATION);
						return;
					}
					this.CurrentSearchPlayground.Latitude = latLon.Item1;
					this.CurrentSearchPlayground.Longitude = latLon.Item2;
				}
				else
				{
					// CurrentLocation is non-null here, because the check above reads the same
					// UseCurrentLocation flag and returns when the fix is missing.
					this.CurrentSearchPlayground.Latitude = this.CurrentSearchPlayground.CurrentLocation.Item1;
					this.CurrentSearchPlayground.Longitude = this.CurrentSearchPlayground.CurrentLocation.Item2;
				}
			}

			// The search object is built only after coordinates are written, so it carries the
			// resolved location; the quick-search bits are then kept in user settings for later
			// forms.
			this.CurrentSearch = this.CurrentSearchPlayground.GetSearchObject();
			this.CurrentSearch.CreateSearch();
			MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager>().QuickSearchOption = this.CurrentSearchPlayground.QuickSearchOption;

			// A preconfigured entity is saved only when a type is set and the playground asks for
			// it; Radius is null when no distance is chosen, and only the names of supplemental
			// fields are kept.
			if (!string.IsNullOrEmpty(this.CurrentSearchPlayground.PreconfiguredSearchType) && this.CurrentSearchPlayground.ShouldSavePreconfiguredSearch)
			{
				Model.BusinessLayer.Managers.Interfaces.ISearchManager searchManager = MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.ISearchManager>();
				Model.BusinessLayer.Search.PreconfiguredSearchEntity newConfiguredSearchEntity = new Model.BusinessLayer.Search.PreconfiguredSearchEntity
				{
					SearchType = this.CurrentSearchPlayground.PreconfiguredSearchType,
					TemplateId = this.TemplateSearchId,
					HasTemplate = this.HasTemplateSelected,
					SearchOption = this.CurrentSearchPlayground.QuickSearchOption,
					Radius = this.CurrentSearchPlayground.Distance?.Number,
					FieldNameList = this.SupplementalFieldSearchEntries.Select(e => e.Name).ToList()
				};
				searchManager.SavePreConfiguredSearchEntity(newConfiguredSearchEntity);
			}

			// Navigation to the result view is requested first, then this form is closed with
			// Back.
			this.ShowResultListingViewModel();
			this.Back();
		}
		#endregion

		#region DoneCommand
		public System.Windows.Input.ICommand DoneCommand
		{
			get
			{
				// Closes the form without running or changing any search.
				return new MvvmCross.Commands.MvxCommand(() => this.Back());
			}
		}
		#endregion

		/// <summary>
		/// Saved data that contains GeoLocation makes this a location search. Data-backed searches
		/// are loaded into the playground; if the form or the search is map-related, the view
		/// switches as needed and the full CreateSearch path runs with its validation. Otherwise a
		/// SavedSearch wraps the item and runs directly.
		/// </summary>
		public async void CreateSavedSearch(Model.BusinessLayer.Search.SavedSearchItem s)
		{
			if (s.Data?.Contains("GeoLocation") ?? false)
			{
				this.HasGeolocation = true;
			}
			else
			{
				this.HasGeolocation = false;
			}

			this.IsUsingSavedSearch = true;

			if (!string.IsNullOrWhiteSpace(s.Data))
			{
				await CurrentSearchPlayground.SetSearchXmlAsync(s.Data);
				// Example: opened from the folder view (ShowFromMap false) with geolocated data,
				// the map opens first. Opened from the map with non-geolocated data,
				// SwitchToRepoFromMap is true, so the folder listing opens, and
				// ShowResultListingViewModel later adds the result listing because
				// IsUsingSavedSearch is set.
				if (ShowGeolocationSearch || HasGeolocation)
				{
					if (!ShowGeolocationSearch)
					{
						SwitchToMapViewModel();
					}
					else if (this.SwitchToRepoFromMap)
					{
						SwitchToRepoViewModel();
					}

					CreateSearch();
					return;
				}
			}

			// Reached when Data is blank, or when neither the form nor the saved data is
			// map-related.
			CurrentSearch = new Model.BusinessLayer.Search.SavedSearch(s);
			CurrentSearch.CreateSearch();
			ShowResultListingViewModel();
			Back();
		}

		/// <summary>
		/// A geolocated search opens the map only when it was run immediately through
		/// ShouldRunSearch; other geolocated runs navigate nowhere here. A non-geolocated search
		/// opens the result listing unless an existing search is being edited; the map-to-folder
		/// saved-search case opens it regardless and resets IsUsingSavedSearch.
		/// </summary>
		private void ShowResultListingViewModel()
		{
			if (this.HasGeolocation)
			{
				if (this.ShouldRunSearch)
				{
					SwitchToMapViewModel();
				}
			}
			else
			{
				if (!IsEditingSearch || (this.SwitchToRepoFromMap && this.IsUsingSavedSearch))
				{
					this.IsUsingSavedSearch = false;
					this.NavigatePublic<SearchResultListingViewModel, EntryListingViewModelParameter>(new EntryListingViewModelParameter()
					{
						StackType = this.StackType,
						HighlightedGroupId = this.HighlightedGroupId,
						HighlightedChildId = this.HighlightedChildId
					});
				}
			}
		}

		/// <summary>
		/// Does nothing when the form was opened from the map or the search has no geolocation.
		/// SkipInitialSearch is set on the shared playground, and the map utility's license check
		/// is awaited before the map listing opens with no highlights.
		/// </summary>
		private async void SwitchToMapViewModel()
		{
			if (this.HasGeolocation && !this.ShowFromMap)
			{
				this.CurrentSearchPlayground.SkipInitialSearch = true;
				var p = new EntryListingViewModelParameter
				{
					ShowDocument = true,
					StackType = ViewModelStackType.Map,
					HighlightedGroupId = 0,
					HighlightedChildId = 0
				};
				await MvvmCross.Mvx.IoCProvider.Resolve<Core.Util.IEsriUtil>().IsValidEsriLicense();
				this.NavigatePublic<MapListingViewModel, EntryListingViewModelParameter>(p);
			}
		}

		/// <summary>
		/// Opens the folder listing rooted at the root entry, keeping the current highlights;
		/// SwitchToRepoFromMap is checked again so that direct calls cannot open it from a non-map
		/// form.
		/// </summary>
		private void SwitchToRepoViewModel()
		{
			if (this.SwitchToRepoFromMap)
			{
				this.NavigatePublic<FolderListingViewModel, EntryListingViewModelParameter>(new EntryListingViewModelParameter()
				{
					ListingID = Model.BusinessLayer.Listing.Entry.FolderListing.GetListingID(MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IContextManager>().RootEntry.Entity.EntryID),
					ShowDocument = true,
					ShowFolder = true,
					HighlightedGroupId = this.HighlightedGroupId,
					HighlightedChildId = this.HighlightedChildId
				});
			}
		}

		/// <summary>
		/// Called when CanStartSearch is false. With an option selected, the term must be what is
		/// missing; with no option selected, the message asks for one.
		/// </summary>
		public void ShowSearchInputError()
		{
			if (IsQuickSearchOptionSelected)
			{
				ShowError(Strings.MSG_SEARCH_NO_SEARCH_TERM);
				return;
			}

			ShowError(Strings.MSG_SEARCH_NO_OPTION_ENABLED);
		}

		#region SearchUseCurrentLocation section
		/// <summary>
		/// Location criteria exist only when the form was opened from the map.
		/// </summary>
		public bool ShowGeolocationSearch
		{
			get
			{
				return ShowFromMap;
			}
		}

		/// <summary>
		/// Turning this on replaces the location text with the current-location label; turning it
		/// off leaves the text as it is. The playground flag is written before the getter is read
		/// back.
		/// </summary>
		public bool SearchUseCurrentLocation
		{
			get
			{
				return CurrentSearchPlayground.UseCurrentLocation;
			}
			set
			{
				CurrentSearchPlayground.UseCurrentLocation = value;
				if (SearchUseCurrentLocation)
				{
					SearchLocationInput = CurrentLocationText;
					RaisePropertyChanged(() => SearchLocationInput);
					RaisePropertyChanged(() => CanClearSearchFields);
				}
			}
		}

		/// <summary>
		/// Both accessors are null-guarded: with no playground the getter reports false and the
		/// setter returns without writing anything.
		/// </summary>
		public bool SearchUseCurrentMapArea
		{
			get
			{
				return CurrentSearchPlayground?.UseCurrentMapArea ?? false;
			}
			set
			{
				var playground = CurrentSearchPlayground;
				if (playground == null)
				{
					return;
				}

				CurrentSearchPlayground.UseCurrentMapArea = value;
				if (SearchUseCurrentMapArea)
				{
					SearchLocationInput = CurrentMapAreaText;
					RaisePropertyChanged(() => SearchLocationInput);
					RaisePropertyChanged(() => CanClearSearchFields);
				}
			}
		}

		public bool DisableMap
		{
			get
			{
				return !MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager>().CanShowMapControl;
			}
		}

		public string CurrentMapAreaText
		{
			get
			{
				return Strings.UI_CURRENT_MAP_AREA;
			}
		}

		public string CurrentLocationText
		{
			get
			{
				return Strings.UI_CURRENT_LOCATION;
			}
		}

		public string SearchLocationPlaceholder
		{
			get
			{
				return Strings.UI_SEARCH_LOCATION_HINT;
			}
		}

		/// <summary>
		/// The setter does not notify for its own name; the callers that change it raise that
		/// notification themselves.
		/// </summary>
		public string SearchLocationInput
		{
			get
			{
				return CurrentSearchPlayground.SearchLocationInput;
			}
			set
			{
				CurrentSearchPlayground.SearchLocationInput = value;
				RaisePropertyChanged(() => CanClearSearchFields);
			}
		}

		private bool _isEditingSearchLocation = false;
		/// <summary>
		/// Starting an edit with the current location on clears the label so the user types over
		/// it. Ending an edit infers the mode from the text: the map-area label selects map area;
		/// blank text or the current-location label selects current location; anything else, e.g. a
		/// typed street, clears both flags so CreateSearch geocodes it.
		/// </summary>
		public bool IsEditingSearchLocation
		{
			get
			{
				return _isEditingSearchLocation;
			}
			set
			{
				_isEditingSearchLocation = value;
				this.RaisePropertyChanged("IsEditingSearchLocation");
				RaisePropertyChanged(() => CanClearSearchFields);
				if (IsEditingSearchLocation)
				{
					if (SearchUseCurrentLocation)
					{
						SearchLocationInput = "";
						RaisePropertyChanged(() => SearchLocationInput);
					}
				}
				else
				{
					this.SearchUseCurrentMapArea = SearchLocationInput == CurrentMapAreaText;

					if (this.SearchUseCurrentMapArea)
					{
						SearchUseCurrentLocation = false;
					}
					else
					{
						SearchUseCurrentLocation = string.IsNullOrWhiteSpace(this.SearchLocationInput) || (SearchLocationInput == CurrentLocationText);
					}
				}
			}
		}

		/// <summary>
		/// Trace: the location text becomes the current-location label, map area is turned off,
		/// then ending the edit re-derives the flags from that label, leaving current location on
		/// and map area off.
		/// </summary>
		public System.Windows.Input.ICommand CurrentLocationOptionClickCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(() =>
					{
						this.SearchUseCurrentLocation = true;
						this.SearchUseCurrentMapArea = false;
						this.IsEditingSearchLocation = false;
					});
			}
		}

		/// <summary>
		/// Trace: turning current location off keeps the text, turning map area on writes the
		/// map-area label, and ending the edit finds that label, so map area stays on and current
		/// location off.
		/// </summary>
		public System.Windows.Input.ICommand CurrentMapAreaOptionClickCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(() =>
					   {
						   this.SearchUseCurrentLocation = false;
						   this.SearchUseCurrentMapArea = true;
						   this.IsEditingSearchLocation = false;
					   });
			}
		}
		#endregion

		#region SearchDistance
		public Model.BusinessLayer.Managers.SearchDistance Radius
		{
			get
			{
				return CurrentSearchPlayground.Distance;
			}
			set
			{
				CurrentSearchPlayground.Distance = value;
				// The chosen distance lives on the playground; only the text shown for it needs a
				// notification.
				RaisePropertyChanged(() => RadiusText);
			}
		}

		public string RadiusText
		{
			get
			{
				// Null when no distance has been chosen.
				return Radius?.ToString();
			}
		}

		/// <summary>
		/// Item ids are positions in DefaultDistanceOptions, and the chosen index reads back from
		/// the same list, so its order must not change while the dialog is open. The current radius
		/// is marked selected by equality.
		/// </summary>
		public System.Windows.Input.ICommand PickDistanceCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(() =>
					  {
						  DialogViewPresenter.ShowDialog<ListPickerDialogResult<ListPickerDialogItem>>(new TextListPickerDialogViewModel()
						  {
							  Title = Strings.UI_RADIUS,
							  Items = MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.ISearchManager>().DefaultDistanceOptions.Select((distance, index) =>
							  {
								  return new ListPickerDialogItem()
								  {
									  ItemId = index,
									  ItemText = distance.ToString(),
									  IsSelected = Radius == distance
								  };
							  }).ToList()
						  },
						  result =>
						  {
							  if (!result.IsCanceled)
							  {
								  this.Radius = MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.ISearchManager>().DefaultDistanceOptions[result.SelectedIndex];
							  }
						  });
					  });
			}
		}
		#endregion

		/// <summary>
		/// Re-geocodes the typed location and moves the playground coordinates; with no provider or
		/// no match, the previous coordinates stay.
		/// </summary>
		public async void ResetMap()
		{
			if (this._locationApiProvider == null)
			{
				return;
			}

			//refresh searchlocation
			var tuple = await this._locationApiProvider.DoGeoSearchAsync(this.SearchLocationInput, this.CurrentSearchPlayground.CurrentLocation);
			if (tuple == null)
			{
				return;
			}

			this.CurrentSearchPlayground.Latitude = tuple.Item1;
			this.CurrentSearchPlayground.Longitude = tuple.Item2;
		}

		#region Geolocation
		/// <summary>
		/// Needs the map-opened form plus support for description search from both the server and
		/// the add-on settings.
		/// </summary>
		public bool ShowGeoLocationDescriptionSearch
		{
			get
			{
				return ShowGeolocationSearch &&
					   MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager>().ServerSupportGeoLocationDescriptionSearch &&
					   MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager>().AddonSupportGeoLocationDescriptionSearch;
			}
		}

		public string LocationSearchHeader
		{
			get
			{
				return Strings.UI_LOCATION;
			}
		}

		public string SearchDescriptionString
		{
			get
			{
				return CurrentSearchPlayground.SearchDescriptionString;
			}
			set
			{
				// Refreshes the clear button, the clear-fields state and the suggestions;
				// suggestions are matched against SearchString, not against the description.
				CurrentSearchPlayground.SearchDescriptionString = value;
				RaisePropertyChanged(() => SearchDescriptionString);
				RaisePropertyChanged(() => DescriptionShouldShowClear);
				RaisePropertyChanged(() => CanClearSearchFields);
				SyncSearchSuggestions();
			}
		}

		public string SearchDescriptionPlaceholder
		{
			get
			{
				return Strings.UI_SEARCH_DESCRIPTION;
			}
		}

		public bool DescriptionShouldShowClear
		{
			get
			{
				return !string.IsNullOrWhiteSpace(this.SearchDescriptionString);
			}
		}

		public System.Windows.Input.ICommand DescriptionClearCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(() => { this.SearchDescriptionString = string.Empty; });
			}
		}
		#endregion

		#region SearchString
		private bool _isEditing = false;
		public bool IsEditing
		{
			get
			{
				return _isEditing;
			}
			set
			{
				// Suggestions are shown only while editing, so their visibility is renotified
				// here.
				_isEditing = value;
				RaisePropertyChanged(() => IsEditing);
				RaisePropertyChanged(() => ShouldShowSearchSuggestions);
			}
		}

		public string SearchPlaceholder
		{
			get
			{
				// The map-opened form uses the type-a-term prompt; other forms use the general
				// placeholder.
				if (!ShowFromMap)
				{
					return Strings.UI_SEARCH_PLACEHOLDER;
				}

				return Strings.UI_TYPE_SEARCH_TERM;
			}
		}

		public string SearchString
		{
			get
			{
				return CurrentSearchPlayground.SearchString;
			}
			set
			{
				// Every dependent flag is notified before the suggestion list is rebuilt for the
				// new term.
				CurrentSearchPlayground.SearchString = value;
				RaisePropertyChanged(() => SearchString);
				RaisePropertyChanged(() => ShouldShowClear);
				RaisePropertyChanged(() => CanStartSearch);
				RaisePropertyChanged(() => CanClearSearchFields);
				SyncSearchSuggestions();
			}
		}

		public bool ShouldShowClear
		{
			get
			{
				return !string.IsNullOrWhiteSpace(this.SearchString);
			}
		}

		public System.Windows.Input.ICommand ClearCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(() => this.SearchString = string.Empty);
			}
		}
		#endregion

		#region SearchSuggestions
		public ObservableCollection<SearchSuggestionItem> SearchSuggestions { get; set; }

		public bool ShouldShowSearchSuggestions
		{
			get
			{
				return IsEditing && SearchSuggestions.Count > 0;
			}
		}

		/// <summary>
		/// Rebuilt on the main thread because the bound collection and highlight change. It takes
		/// up to five recent searches that contain the term case-insensitively but are not equal to
		/// it. Example: term "inv" with recent "invoice" and "invoice draft" gives both; term
		/// "invoice" gives only "invoice draft". An empty term matches every non-empty entry.
		/// </summary>
		public void SyncSearchSuggestions()
		{
			this.InvokeOnMainThread(() =>
			{
				SearchSuggestions.Clear();
				// The old highlight is dropped so it cannot point at an item no longer listed.
				HighlightedItem = null;
				foreach (var recentSearch in this.RecentSearches.Where(str => CultureInfo.CurrentCulture.CompareInfo.IndexOf(str, this.SearchString, CompareOptions.IgnoreCase) >= 0 && !string.Equals(str, this.SearchString, StringComparison.CurrentCultureIgnoreCase)).Take(5))
				{
					SearchSuggestions.Add(new SearchSuggestionItem()
					{
						Text = recentSearch
					});
				}

				RaisePropertyChanged(() => ShouldShowSearchSuggestions);
			});
		}

		private SearchSuggestionItem _highlightedItem;

		/// <summary>
		/// Moving the highlight clears IsHighlighted on the previous item first, so through this
		/// setter only the held item is flagged.
		/// </summary>
		public SearchSuggestionItem HighlightedItem
		{
			get
			{
				return _highlightedItem;
			}
			set
			{
				if (_highlightedItem != null)
				{
					_highlightedItem.IsHighlighted = false;
				}

				_highlightedItem = value;

				if (_highlightedItem != null)
				{
					_highlightedItem.IsHighlighted = true;
				}
			}
		}

		public bool HasSuggestionHighlighted
		{
			get
			{
				return _highlightedItem != null;
			}
		}

		/// <summary>
		/// Copying the text into SearchString rebuilds the suggestions, which also drops the
		/// highlight.
		/// </summary>
		public void ApplyHighlightedSuggestion()
		{
			if (_highlightedItem == null)
			{
				return;
			}

			this.SearchString = _highlightedItem.Text;
		}

		public System.Windows.Input.ICommand SearchSuggestionItemClickCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand<SearchSuggestionItem>((item) =>
				{
					this.SearchString = item.Text;
				});
			}
		}

		/// <summary>
		/// Moving up from the first suggestion removes the highlight; with nothing highlighted the
		/// command does nothing.
		/// </summary>
		public System.Windows.Input.ICommand MoveUpSuggestionCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(() =>
				{
					if (ShouldShowSearchSuggestions && this.HasSuggestionHighlighted)
					{
						var index = SearchSuggestions.IndexOf(_highlightedItem);
						if (index > 0)
						{
							HighlightedItem = SearchSuggestions[index - 1];
						}
						else
						{
							HighlightedItem = null;
						}
					}
				});
			}
		}

		/// <summary>
		/// ShouldShowSearchSuggestions implies at least one suggestion, so index 0 is present; at
		/// the last item the highlight stays put.
		/// </summary>
		public System.Windows.Input.ICommand MoveDownSuggestionCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(() =>
				{
					if (ShouldShowSearchSuggestions)
					{
						if (_highlightedItem == null)
						{
							HighlightedItem = SearchSuggestions[0];
						}
						else
						{
							var index = SearchSuggestions.IndexOf(_highlightedItem);
							if (index < SearchSuggestions.Count - 1)
							{
								HighlightedItem = SearchSuggestions[index + 1];
							}
						}
					}
				});
			}
		}
		#endregion

		public string CancelText
		{
			get
			{
				return Strings.UI_CANCEL;
			}
		}

		#region RecentSearch
		public bool HasRecentSearches
		{
			get
			{
				return this.RecentSearches.Count > 0;
			}
		}

		public ObservableCollection<string> RecentSearches { get; set; }

		protected void HandleRecentSearchesUpdated(object sender, EventArgs e)
		{
			SyncRecentSearch();
		}

		/// <summary>
		/// Copies the manager's list in its order on the caller's thread, then rebuilds the
		/// suggestions, which are drawn only from RecentSearches.
		/// </summary>
		public void SyncRecentSearch()
		{
			RecentSearches.Clear();
			foreach (var str in MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.ISearchManager>().RecentSearches)
			{
				RecentSearches.Add(str);
			}

			RaisePropertyChanged(() => HasRecentSearches);
			SyncSearchSuggestions();
		}

		public System.Windows.Input.ICommand RecentSearchClickCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand<string>((s) => { this.SearchString = s; });
			}
		}
		#endregion

		#region SearchOptions
		/// <summary>
		/// True when any bit of the AllOptions mask is set in the playground's option flags.
		/// </summary>
		public bool IsQuickSearchOptionSelected
		{
			get
			{
				return (CurrentSearchPlayground.QuickSearchOption & Model.BusinessLayer.Search.QuickSearchOption.AllOptions) > 0;
			}
		}

		public string SearchTextString
		{
			get
			{
				return Strings.UI_SEARCH_TEXT;
			}
		}

		/// <summary>
		/// Each option property sets or clears a single flag bit and leaves the others untouched,
		/// then notifies the values that read it.
		/// </summary>
		public bool ShouldSearchText
		{
			get
			{
				return (CurrentSearchPlayground.QuickSearchOption & Model.BusinessLayer.Search.QuickSearchOption.Text) > 0;
			}
			set
			{
				if (value)
				{
					this.CurrentSearchPlayground.QuickSearchOption |= Model.BusinessLayer.Search.QuickSearchOption.Text;
				}
				else
				{
					this.CurrentSearchPlayground.QuickSearchOption &= ~Model.BusinessLayer.Search.QuickSearchOption.Text;
				}

				RaisePropertyChanged(() => ShouldSearchText);
				RaisePropertyChanged(() => CanClearSearchFields);
				RaisePropertyChanged(() => CanStartSearch);
			}
		}

		public System.Windows.Input.ICommand ToggleSearchTextCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(() => { this.ShouldSearchText = !ShouldSearchText; });
			}
		}

		public string SearchFieldString
		{
			get
			{
				return Strings.UI_SEARCH_FIELD;
			}
		}

		public bool ShouldSearchField
		{
			get
			{
				return (CurrentSearchPlayground.QuickSearchOption & Model.BusinessLayer.Search.QuickSearchOption.Field) > 0;
			}
			set
			{
				if (value)
				{
					this.CurrentSearchPlayground.QuickSearchOption |= Model.BusinessLayer.Search.QuickSearchOption.Field;
				}
				else
				{
					this.CurrentSearchPlayground.QuickSearchOption &= ~Model.BusinessLayer.Search.QuickSearchOption.Field;
				}

				RaisePropertyChanged(() => ShouldSearchField);
				RaisePropertyChanged(() => CanClearSearchFields);
				RaisePropertyChanged(() => CanStartSearch);
			}
		}

		public System.Windows.Input.ICommand ToggleSearchFieldCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(() => { this.ShouldSearchField = !ShouldSearchField; });
			}
		}

		public string SearchNameString
		{
			get
			{
				return Strings.UI_SEARCH_NAME;
			}
		}

		public bool ShouldSearchName
		{
			get
			{
				return (CurrentSearchPlayground.QuickSearchOption & Model.BusinessLayer.Search.QuickSearchOption.Name) > 0;
			}
			set
			{
				if (value)
				{
					this.CurrentSearchPlayground.QuickSearchOption |= Model.BusinessLayer.Search.QuickSearchOption.Name;
				}
				else
				{
					this.CurrentSearchPlayground.QuickSearchOption &= ~Model.BusinessLayer.Search.QuickSearchOption.Name;
				}

				RaisePropertyChanged(() => ShouldSearchName);
				RaisePropertyChanged(() => CanClearSearchFields);
				RaisePropertyChanged(() => CanStartSearch);
			}
		}

		public System.Windows.Input.ICommand ToggleSearchNameCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(() => { this.ShouldSearchName = !ShouldSearchName; });
			}
		}

		public string SearchAnnotationString
		{
			get
			{
				return Strings.UI_SEARCH_ANNOTATION;
			}
		}

		public bool ShouldSearchAnnotation
		{
			get
			{
				return (CurrentSearchPlayground.QuickSearchOption & Model.BusinessLayer.Search.QuickSearchOption.Annotation) > 0;
			}
			set
			{
				if (value)
				{
					this.CurrentSearchPlayground.QuickSearchOption |= Model.BusinessLayer.Search.QuickSearchOption.Annotation;
				}
				else
				{
					this.CurrentSearchPlayground.QuickSearchOption &= ~Model.BusinessLayer.Search.QuickSearchOption.Annotation;
				}

				RaisePropertyChanged(() => ShouldSearchAnnotation);
				RaisePropertyChanged(() => CanClearSearchFields);
				RaisePropertyChanged(() => CanStartSearch);
			}
		}

		public System.Windows.Input.ICommand ToggleSearchAnnotationCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(() => { this.ShouldSearchAnnotation = !ShouldSearchAnnotation; });
			}
		}

		/// <summary>
		/// Hidden for preconfigured searches even when the add-on offers annotation search.
		/// </summary>
		public bool ShouldShowSearchAnnotation
		{
			get
			{
				return MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager>().AddonHasSearchAnnotationFeature && !HasPreconfiguredSearch;
			}
		}

		public string SearchWithInCurrentFolderString
		{
			get
			{
				return Strings.UI_SEARCH_CURRENT_FOLDER;
			}
		}

		/// <summary>
		/// CanClearSearchFields does not read this bit, so only CanStartSearch is renotified.
		/// </summary>
		public bool ShouldSearchWithInCurrentFolder
		{
			get
			{
				return (CurrentSearchPlayground.QuickSearchOption & Model.BusinessLayer.Search.QuickSearchOption.CurrentFolder) > 0;
			}
			set
			{
				if (value)
				{
					this.CurrentSearchPlayground.QuickSearchOption |= Model.BusinessLayer.Search.QuickSearchOption.CurrentFolder;
				}
				else
				{
					this.CurrentSearchPlayground.QuickSearchOption &= ~Model.BusinessLayer.Search.QuickSearchOption.CurrentFolder;
				}

				RaisePropertyChanged(() => ShouldSearchWithInCurrentFolder);
				RaisePropertyChanged(() => CanStartSearch);
			}
		}

		public System.Windows.Input.ICommand ToggleSearchWithInFolderCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(() => { this.ShouldSearchWithInCurrentFolder = !ShouldSearchWithInCurrentFolder; });
			}
		}

		public bool ShouldShowSearchWithinFolder
		{
			get
			{
				return MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager>().AddonHasSearchWithinFolderFeature;
			}
		}
		#endregion

		#region TemplateSearch
		public string TemplateSearchHeader
		{
			get
			{
				return Strings.UI_FIELDS;
			}
		}

		public bool CanDoTemplateSearch
		{
			get
			{
				return MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager>().IsWSVersion921AndUp;
			}
		}

		public string TemplateSearchTitle
		{
			get
			{
				return Strings.UI_SEARCH_TEMPLATE;
			}
		}

		/// <summary>
		/// The equality guard makes repeated sets with the same value do nothing, including the
		/// notifications.
		/// </summary>
		public bool TemplateSearchChecked
		{
			get
			{
				return this.CurrentSearchPlayground.HasTemplateSearch;
			}
			set
			{
				if (this.CurrentSearchPlayground.HasTemplateSearch != value)
				{
					this.CurrentSearchPlayground.HasTemplateSearch = value;
					RaisePropertyChanged(() => TemplateSearchChecked);
					// Example: checking the box with template id 0 on a server without no-template
					// search picks the id of AllTemplates[0]; with an empty or null template list
					// the id stays 0.
					if (!MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager>().AddonSupportNoTemplateAssignedSearch && value)
					{
						if (this.TemplateSearchId <= 0 && MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.ITemplateManager>().AllTemplates != null
							&& MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.ITemplateManager>().AllTemplates.Count > 0)
						{
							TemplateSearchId = MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.ITemplateManager>().AllTemplates[0].ID;
						}
					}
					RaisePropertyChanged(() => CanStartSearch);
					this.RaisePropertyChanged(() => HasTemplateSelected);
					this.RaisePropertyChanged(() => ShowTemplateColor);
					RaisePropertyChanged(() => CanClearSearchFields);
				}
			}
		}

		public System.Windows.Input.ICommand ToggleTemplateSearchCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(() => this.TemplateSearchChecked = !TemplateSearchChecked);
			}
		}

		public int TemplateSearchId
		{
			get
			{
				return this.CurrentSearchPlayground.TemplateSearchId;
			}
			set
			{
				this.CurrentSearchPlayground.TemplateSearchId = value;
				RaisePropertyChanged(() => TemplateSearchName);
				this.RaisePropertyChanged(() => TemplateSearchColor);
				RaisePropertyChanged(() => HasTemplateSelected);
				this.RaisePropertyChanged(() => ShowTemplateColor);
				RaisePropertyChanged(() => CanStartSearch);
			}
		}

		/// <summary>
		/// Id 0 shows the no-template label; any other id is looked up through the template
		/// manager.
		/// </summary>
		public string TemplateSearchName
		{
			get
			{
				if (TemplateSearchId == 0)
				{
					return Strings.UI_NO_TEMPLATE_ASSIGNED;
				}

				var item = MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.ITemplateManager>().GetTemplate(TemplateSearchId);
				return item.Name;
			}
		}

		/// <summary>
		/// Example: checked with id 0 is selected only when no-template search is supported;
		/// checked with id 5 is always selected.
		/// </summary>
		public bool HasTemplateSelected
		{
			get
			{
				return TemplateSearchChecked && (
					   MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager>().AddonSupportNoTemplateAssignedSearch ||
					   this.TemplateSearchId > 0);
			}
		}

		/// <summary>
		/// The colour swatch needs a real template, so id 0 never shows one.
		/// </summary>
		public bool ShowTemplateColor
		{
			get
			{
				return this.TemplateSearchChecked && this.TemplateSearchId > 0;
			}
		}

		/// <summary>
		/// A stored colour of 0 falls back to the palette by position. Example: id 7 with a
		/// ColorMap of 5 entries reads ColorMap[(7 - 1) % 5] = ColorMap[1] and converts that index
		/// to a colour.
		/// </summary>
		public int TemplateSearchColor
		{
			get
			{
				if (this.TemplateSearchId == 0)
				{
					return 0;
				}

				var template = MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.ITemplateManager>().GetTemplate(TemplateSearchId);
				int color = template.Color;
				if (color == 0)
				{
					int index = Model.BusinessLayer.Entry.ColorMap[(TemplateSearchId - 1) % Model.BusinessLayer.Entry.ColorMap.Count];
					return MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.ITemplateManager>().GetColorFromIndex(index);
				}

				return color;
			}
		}

		public System.Windows.Input.ICommand ChooseTemplateCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(() =>
				{
					TemplatePickerDialogViewModel dlg = new TemplatePickerDialogViewModel();
					dlg.Listing = new System.Collections.Generic.List<TemplatePickerDialogEntryViewModel>();
					dlg.Title = Strings.UI_CHOOSE_A_TEMPLATE;

					var templateList = MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.ITemplateManager>().AllTemplates;
					// An unnamed first template is left out of the list.
					if (templateList.Count > 0 && string.IsNullOrEmpty(templateList[0].Name))
					{
						templateList = templateList.GetRange(1, templateList.Count - 1);
					}

					// The no-template row uses id 0, matching the value TemplateSearchName and
					// TemplateSearchColor treat as none.
					if (MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager>().AddonSupportNoTemplateAssignedSearch)
					{
						dlg.Listing.Add(new TemplatePickerDialogEntryViewModel()
						{
							Name = Strings.UI_NO_TEMPLATE_ASSIGNED,
							Id = 0,
							ShowColor = false,
							IsSelected = this.TemplateSearchId == 0
						});
					}

					dlg.Listing.AddRange(templateList.Select(t =>
					{
						return new TemplatePickerDialogEntryViewModel()
						{
							Name = t.Name,
							Id = t.ID,
							TemplateColor = t.TemplateColor,
							IsSelected = this.TemplateSearchId == t.ID
						};
					}));

					// Falls back to the first row when no row is selected, e.g. when the current
					// id is not in the list.
					dlg.InitialScrollPosition = dlg.Listing.IndexOf(dlg.Listing.FirstOrDefault(item => item.IsSelected));
					if (dlg.InitialScrollPosition < 0)
					{
						dlg.InitialScrollPosition = 0;
					}

					dlg.SelectedEntry = dlg.Listing[dlg.InitialScrollPosition];

					MvvmCross.Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog(dlg,
					(TemplatePickerDialogResult result) =>
					{
						if (result.IsCanceled)
						{
							return;
						}

						// Field entries reload only when attributed search is supported, matching
						// the condition in ShowTemplateFields.
						this.TemplateSearchId = result.SelectedEntry.Id;
						if (MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager>().AddonSupportAttributedSearch)
						{
							ReloadTemplateFields();
						}

						RaisePropertyChanged(() => ShowTemplateFields);
					});
				});
			}
		}

		public bool ShowTemplateFields
		{
			get
			{
				return this.TemplateSearchId > 0 && MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager>().AddonSupportAttributedSearch;
			}
		}

		public Core.Util.RangeObservableCollection<Model.BusinessLayer.Managers.FieldSearchEntry> TemplateFieldSearchEntries
		{
			get
			{
				return this.CurrentSearchPlayground.TemplateFieldSearchEntries;
			}
		}

		/// <summary>
		/// Clears the template's field entries, then for a real template shows progress, refreshes
		/// the template, loads dynamic value lists and adds one entry per template field on the
		/// main thread in a single range add.
		/// </summary>
		private void ReloadTemplateFields()
		{
			if (this.ShouldRunSearch)
			{
				return;
			}

			this.TemplateFieldSearchEntries.Clear();
			if (this.TemplateSearchId > 0)
			{
				var token = ShowProgressDialog("", "");
				MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.ITemplateManager>().GetTemplate(this.TemplateSearchId).Update(async (template) =>
				{
					var dynamicLists = await LoadDynamicFields(template);
					// The progress dialog closes before the empty-template check, so it is
					// dismissed even when no fields follow.
					this.CloseDialog(token);
					if (template.Count == 0)
					{
						return;
					}

					this.InvokeOnMainThread(() =>
					{
						var templateList = new List<Core.Model.BusinessLayer.Managers.FieldSearchEntry>();
						foreach (var builtInField in template.Select(f => new Core.Model.BusinessLayer.Managers.FieldSearchEntry(f, this.TemplateSearchId)))
						{
							// A dynamic list is attached only when one exists for that field id
							// and has at least one value.
							if (dynamicLists.ContainsKey(builtInField.Field.ID) && dynamicLists[builtInField.Field.ID] != null && dynamicLists[builtInField.Field.ID].Count > 0)
							{
								builtInField.DynamicFieldList = dynamicLists[builtInField.Field.ID];
							}

							templateList.Add(builtInField);
						}

						this.TemplateFieldSearchEntries.AddRange(templateList);
					});
				});
			}
		}

		/// <summary>
		/// Returns an empty map for a null or empty template. It asks for form-logic values for the
		/// template with entry id 0 and no field changes, shows no alert, and keeps only keys that
		/// are fields of this template.
		/// </summary>
		private async Task<Dictionary<int, List<string>>> LoadDynamicFields(Core.Model.BusinessLayer.Metadata.Template template)
		{
			Dictionary<int, List<string>> dynamicEntryList = new Dictionary<int, List<string>>();

			if (template == null || template.Count == 0)
			{
				return dynamicEntryList;
			}

			var wsObj = new Core.Network.Metadata.GetFormLogicValuesWS();
			wsObj.RequestData = new Core.Network.Metadata.GetFormLogicValuesRequest()
			{
				entryId = 0,
				templateId = template.ID,
				fieldChanges = new List<Core.Network.Metadata.GetFormLogicValuesRequest.FieldChange>()
			};
			wsObj.ShouldShowAlert = false;

			var response = await wsObj.SendAsync();
			// ResponseData is read only when SendAsync returns false; otherwise the map stays
			// empty.
			if (!response)
			{
				foreach (var item in wsObj.ResponseData)
				{
					if (template.GetField(item.Key) != null)
					{
						dynamicEntryList.Add(item.Key, item.Value);
					}
				}
			}

			return dynamicEntryList;
		}

		public ObservableCollection<Model.BusinessLayer.Managers.FieldSearchEntry> SupplementalFieldSearchEntries
		{
			get
			{
				return this.CurrentSearchPlayground.SupplementalFieldSearchEntries;
			}
		}

		public bool CanChooseFields
		{
			get
			{
				return MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager>().AddonSupportAttributedSearch;
			}
		}

		public string ShowFieldsString
		{
			get
			{
				return Strings.UI_FIELDS;
			}
		}

		public System.Windows.Input.ICommand ShowFieldsCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(() => this.NavigatePublic<CreateSearchFieldsViewModel>());
			}
		}

		public string ChooseFieldsString
		{
			get
			{
				return Strings.UI_CHOOSE_FIELDS;
			}
		}

		public System.Windows.Input.ICommand ChooseFieldsCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(() =>
				{
					// The dialog receives the fields already chosen. Added fields get new entries
					// with template id 0; each removal drops the first entry with a matching field
					// id, and unknown ids are ignored.
					DialogViewPresenter.ShowDialog<AddRemoveFieldsDialogResult>(new AddRemoveFieldsDialogViewModel(this.SupplementalFieldSearchEntries.Select(entry => entry.Field).ToList()),
					result =>
					{
						if (result.IsCanceled)
						{
							return;
						}

						// A confirmed dialog with no changes skips the notifications.
						if (result.AddFields.Count <= 0 && result.RemoveFields.Count <= 0)
						{
							return;
						}

						foreach (var @field in result.AddFields)
						{
							var fieldInfo = MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IFieldManager>().GetFieldInfo(@field);
							this.SupplementalFieldSearchEntries.Add(new Model.BusinessLayer.Managers.FieldSearchEntry(fieldInfo, 0));
						}

						foreach (var removeField in result.RemoveFields)
						{
							Model.BusinessLayer.Managers.FieldSearchEntry entry = this.SupplementalFieldSearchEntries.FirstOrDefault(e => e.Field.ID == removeField);
							if (entry != null)
							{
								this.SupplementalFieldSearchEntries.Remove(entry);
							}
						}

						RaisePropertyChanged(() => CanStartSearch);
						RaisePropertyChanged(() => CanClearSearchFields);
					});
				});
			}
		}
		#endregion

		/// <summary>
		/// Restores the baseline that CanClearSearchFields compares against: no fields or text,
		/// template off, all four options on, current location.
		/// </summary>
		public System.Windows.Input.ICommand ClearSearchFieldsCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(() =>
				   {
					   this.SupplementalFieldSearchEntries.Clear();
					   this.SearchString = string.Empty;
					   this.IsEditing = false;
					   this.SearchDescriptionString = string.Empty;
					   this.TemplateSearchChecked = false;
					   this.ShouldSearchAnnotation = true;
					   this.ShouldSearchField = true;
					   this.ShouldSearchName = true;
					   this.ShouldSearchText = true;
					   // Reuses the current-location command so the location text and flags settle
					   // exactly as after a user click.
					   this.CurrentLocationOptionClickCommand.Execute(null);
					   // For location searches with a known fix, the search reruns at once at the
					   // current location.
					   if (CurrentSearchPlayground.HasGeoLocationSearch && CurrentSearchPlayground.CurrentLocation != null)
					   {
						   CurrentSearchPlayground.Latitude = CurrentSearchPlayground.CurrentLocation.Item1;
						   CurrentSearchPlayground.Longitude = CurrentSearchPlayground.CurrentLocation.Item2;
						   CurrentSearch = CurrentSearchPlayground.GetSearchObject();
						   CurrentSearch.CreateSearch();
					   }
					   RaisePropertyChanged(() => CanStartSearch);
					   RaisePropertyChanged(() => CanClearSearchFields);

				   });
			}
		}

		public string ClearSearchFieldsTitle
		{
			get
			{
				return Strings.UI_CLEAR;
			}
		}

		#region SavedSearch
		public string SavedSearchTitle
		{
			get
			{
				return Strings.UI_RUN_SAVED_SEARCH;
			}
		}

		public bool HasSavedSearches
		{
			get
			{
				return this.SavedSearches.Count > 0;
			}
		}

		public bool IsUsingSavedSearch { get; set; }

		public ObservableCollection<Model.BusinessLayer.Search.SavedSearchItem> SavedSearches { get; set; }

		private void HandleSavedSearchesUpdated(object sender, EventArgs e)
		{
			this.SyncSavedSearch();
		}

		/// <summary>
		/// Rebuilt on the main thread. Nothing is listed until the manager reports its saved
		/// searches loaded, and only items marked Applicable are shown.
		/// </summary>
		public void SyncSavedSearch()
		{
			this.InvokeOnMainThread(() =>
			{
				this.SavedSearches.Clear();
				if (MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.ISearchManager>().AreSavedSearhesLoaded)
				{
					foreach (var savedSearch in MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.ISearchManager>().SavedSearches)
					{
						if (savedSearch.Applicable)
						{
							this.SavedSearches.Add(savedSearch);
						}
					}
				}

				RaisePropertyChanged(() => HasSavedSearches);
			});
		}

		public System.Windows.Input.ICommand SavedSearchClickCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand<Model.BusinessLayer.Search.SavedSearchItem>(this.CreateSavedSearch);
			}
		}
		#endregion

		#region SaveSearch
		public bool CanSaveSearch
		{
			get
			{
				return MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager>().AddonSupportSaveSearch;
			}
		}

		public string SaveSearchTitle
		{
			get
			{
				return Strings.UI_SAVE_SEARCH;
			}
		}

		/// <summary>
		/// Sends the playground's current search XML together with the name, type, profile and
		/// group data from the dialog. After a successful response the manager refreshes its saved
		/// searches; the list shown here is rebuilt only when SavedSearchesUpdated fires.
		/// </summary>
		public System.Windows.Input.ICommand SaveSearchCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(() =>
				{
					DialogViewPresenter.ShowDialog<SaveSearchDialogResult>(new SaveSearchDialogViewModel(),
					result =>
					{
						if (!result.IsCanceled && result.SavedSearchItem != null)
						{
							var request = new Core.Network.Search.SaveSearchXMLWS();
							request.RequestData = new Core.Network.Search.SaveSearchXMLRequest()
							{
								groupSids = result.SavedSearchItem.GroupSids,
								overwrite = result.IsOverwrite,
								profileName = result.SavedSearchItem.ProfileName,
								profileType = result.SavedSearchItem.ProfileType,
								searchGuidString = result.SavedSearchItem.SearchGuid,
								searchName = result.SavedSearchItem.Name,
								searchXml = MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.ISearchManager>().CurrentSearchPlayground.GetSearchXml(),
								type = result.SavedSearchItem.Type
							};
							request.AddResponseCallback((wsResult) =>
							{
								if (!wsResult.HasError)
								{
									MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.ISearchManager>().RefreshSavedSearches();
								}
							});
							request.Send();
						}
					});
				});
			}
        }
        #endregion

        #region ScanBarcode
		/// <summary>
		/// Needs barcode support in the app and a camera on the device.
		/// </summary>
		public bool CanScanBarcode
		{
			get
			{
				return BaseApp.SupportBarcodeScan && MvvmCross.Mvx.IoCProvider.Resolve<Util.IDeviceUtil>().HasCamera;
			}
		}

		public System.Windows.Input.ICommand ScanCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(this.Scan);
			}
		}

		/// <summary>
		/// Returns silently when barcode scanning is unsupported, and shows an error when no camera
		/// exists or HasNoCamera is set. Scanned text becomes the search term, which refreshes the
		/// suggestions; an exception thrown while starting the scan is shown as an error message.
		/// </summary>
		public void Scan()
		{
			try
			{
				if (!BaseApp.SupportBarcodeScan)
				{
					return;
				}

				if (!MvvmCross.Mvx.IoCProvider.Resolve<Util.IDeviceUtil>().HasCamera || this.HasNoCamera)
				{
					ShowError(Strings.UI_CAMERA_NOT_FOUND_ERROR);
					return;
				}

				this.ScanBarcodeAsync((text) =>
				{
					this.SearchString = text;
				});
			}
			catch (Exception ex)
			{
				ShowError(ex.Message);
			}
		}

		public System.Windows.Input.ICommand DescriptionScanCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(this.DescriptionScan);
			}
		}

		/// <summary>
		/// Same checks as Scan, but the scanned text fills the location description instead.
		/// </summary>
		public void DescriptionScan()
		{
			try
			{
				if (!BaseApp.SupportBarcodeScan)
				{
					return;
				}

				if (!MvvmCross.Mvx.IoCProvider.Resolve<Util.IDeviceUtil>().HasCamera || this.HasNoCamera)
				{
					ShowError(Strings.UI_CAMERA_NOT_FOUND_ERROR);
					return;
				}

				this.ScanBarcodeAsync((text) =>
				{
					this.SearchDescriptionString = text;
				});
			}
			catch (Exception ex)
			{
				ShowError(ex.Message);
			}
		}

		/// <summary>
		/// Set from outside this class; when true, both scan commands report a missing camera even
		/// if the device reports one.
		/// </summary>
		public bool HasNoCamera { get; set; }
        #endregion
    }
}
