/*
 * A map location picker: the user sets a point from the device location, a text search or
 * suggestion, a long press, or a preset list, and the point is reverse-geocoded to an address and
 * saved. Prepare stores the navigation parameter and Initialize runs OldInit, which starts the
 * location watcher and then fills the state from the parameter, from the entry's metadata or from
 * the active new document. Location fixes and metadata loads both end in CheckAndSetInitLocation,
 * which centers the map once under lock(this), guarded by _locationSet and _lastLocationLoading.
 * The view supplies SetMapViewAction and GetMapSizeFunc. SaveCommand writes the point either to an
 * existing entry through a web service or into the new document's metadata.
 */
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Network.Metadata;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Location;
using MvvmCross.ViewModels;
using MvvmCross;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace Obnevio.Mobile.Core.ViewModel.Metadata
{
    using Metadata = Obnevio.Mobile.Core.Model.BusinessLayer.Metadata.Metadata;

    public class AddressViewModel : ContentViewModel, IMvxViewModel<AddressViewModelParameter>
    {
        /// <summary>
        /// Resolved for every instance, but only started, read and stopped when no
        /// IAsyncLocationWatcher is registered.
        /// </summary>
        IMvxLocationWatcher _locationWatcher = Mvx.IoCProvider.Resolve<IMvxLocationWatcher>();
        /// <summary>
        /// Null when the container has no IAsyncLocationWatcher; StartLocationWatcher and Dispose
        /// then fall back to _locationWatcher.
        /// </summary>
        IAsyncLocationWatcher _asyncLocationWatcher;
        /// <summary>
        /// Null when neither a factory nor a provider is registered; search, autocomplete and
        /// reverse geocoding are then skipped or report MSG_ERROR_MAP_API_NOT_SET.
        /// </summary>
        ILocationApiProvider _locationApiProvider;
        /// <summary>
        /// Metadata of the active new document, used when EntryId is 0; SaveCommand loads it if
        /// OldInit did not.
        /// </summary>
        Metadata newDocMetadata;
        Metadata _entryMetadata;
        AddressViewModelParameter _addressViewModelParameter;
        /// <summary>
        /// Set by the view; receives a (latitude, longitude) tuple and a zoom level, and is always
        /// invoked through InvokeOnMainThread.
        /// </summary>
        public Action<Tuple<double, double>, double> SetMapViewAction;
        /// <summary>
        /// Becomes true once the map has been centered on the initial location, so later location
        /// fixes no longer move the map.
        /// </summary>
        bool _locationSet;

        /// <summary>
        /// A value above zero selects the existing-entry path in OldInit, SaveCommand and
        /// CanClearLocation; zero means a new document.
        /// </summary>
        public int EntryId { get; set; }
        bool _hasLocation;
        /// <summary>
        /// Starts true so that location fixes arriving before the parameter or metadata are applied
        /// do not center the map on the device location first.
        /// </summary>
        bool _lastLocationLoading = true;
        
        /// <summary>
        /// Location services are optional: each one is resolved only if registered, and a provider
        /// factory takes precedence over a directly registered provider.
        /// </summary>
        public AddressViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            if (Mvx.IoCProvider.CanResolve<IAsyncLocationWatcher>())
            {
                _asyncLocationWatcher = Mvx.IoCProvider.Resolve<IAsyncLocationWatcher>();
            }
            if (Mvx.IoCProvider.CanResolve<ILocationApiProviderFactory>())
            {
                _locationApiProvider = Mvx.IoCProvider.Resolve<ILocationApiProviderFactory>().GetLocationApiProvider();
            }
            else if (Mvx.IoCProvider.CanResolve<ILocationApiProvider>())
            {
                _locationApiProvider = Mvx.IoCProvider.Resolve<ILocationApiProvider>();
            }
            // Default zoom; GetIdealZoomLevelForDistance treats it as the upper bound.
            ZoomLevel = 15;
            SearchSuggestions = new ObservableCollection<string>();
            RaisePropertyChanged(() => SearchLocationInput);
        }

        /// <summary>
        /// Called by MvvmCross navigation before Initialize; the parameter may be null, and OldInit
        /// handles that case.
        /// </summary>
        public void Prepare(AddressViewModelParameter parameter)
        {
            _addressViewModelParameter = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // OldInit is async void, so Initialize completes before the watcher start, dialogs or
            // metadata loads finish.
            OldInit(_addressViewModelParameter);
        }

        /// <summary>
        /// Starts the watcher only if it is not already running, with one-minute and 100-meter
        /// update thresholds and an error callback that ignores errors, then immediately feeds the
        /// latest known location to LocationChanged.
        /// </summary>
        public async Task StartLocationWatcher()
        {
            if(_asyncLocationWatcher != null)
            {
                if(!_asyncLocationWatcher.Started)
                {
                    _asyncLocationWatcher.Start(new MvxLocationOptions { TimeBetweenUpdates = TimeSpan.FromMinutes(1), MovementThresholdInM = 100 }, LocationChanged, error => { });
                }
                // The current location may be null; LocationChanged then only clears HasLocation.
                LocationChanged(await _asyncLocationWatcher.GetCurrentLocationAsync());
            }
            else
            {
                if (!_locationWatcher.Started)
                {
                    _locationWatcher.Start(new MvxLocationOptions { TimeBetweenUpdates = TimeSpan.FromMinutes(1), MovementThresholdInM = 100 }, LocationChanged, error => { });
                }
                LocationChanged(_locationWatcher.CurrentLocation);
            }
        }

        /// <summary>
        /// Stops whichever watcher StartLocationWatcher used and detaches from the entry metadata
        /// so its Refreshed event no longer reaches this view model.
        /// </summary>
        public override void Dispose()
        {
            if (_asyncLocationWatcher != null)
            {
                _asyncLocationWatcher.Stop();
            }
            else
            {
                _locationWatcher.Stop();
            }
            if (_entryMetadata != null)
            {
                _entryMetadata.Refreshed -= OnMetadataRefreshed;
            }
            base.Dispose();
        }

        /// <summary>
        /// Takes one of three paths: explicit coordinates in the parameter; an optional pick from
        /// preset locations followed by loading an entry or new document; or, with no parameter,
        /// centering on the device location.
        /// </summary>
        public async void OldInit(AddressViewModelParameter parameter)
        {
            await StartLocationWatcher();
            // HasData means the caller gave one point and address, so current-location mode is
            // turned off and the map centers on that point.
            if (parameter?.HasData ?? false)
            {
                SearchUseCurrentLocation = false;
                SearchCenter = new Tuple<double, double>(parameter.Latitude, parameter.Longitude);
                ShowSearchCenter = true;
                Address = parameter.Address;
                // Clearing the loading flag before CheckAndSetInitLocation lets it center on
                // SearchCenter right away, because ShowSearchCenter is already true.
                _lastLocationLoading = false;
                CheckAndSetInitLocation();
            }
            else
            {
                // Coordinates and Locations are JSON lists matched by index: the item chosen at
                // index i in the dialog uses the point at index i.
                var coordinates = parameter?.Coordinates == null ? null : JsonConvert.DeserializeObject<List<Tuple<double, double>>>(parameter.Coordinates);
                var locations = parameter?.Locations == null ? null : JsonConvert.DeserializeObject<List<ListPickerDialogItem>>(parameter.Locations);
                if (coordinates?.Count > 0)
                {
                    if (locations?.Count > 0)
                    {
                        // The dialog shows an OK button on every platform except iOS.
                        bool showOk = BaseApp.Platform != PlatformType.iOS;
                        var result = await Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialogAsync<ListPickerDialogResult<ListPickerDialogItem>>(
                            new TextRadioListDialogViewModel { Title = Strings.UI_LOCATION, Message = " ", ShowOK = showOk, Items = locations, CanCancelFromOutside = false });
                        if (!result.IsCanceled)
                        {
                            var point = coordinates[result.SelectedIndex];
                            string addressLookedUp;
                            // Choosing the entry labelled as the current location needs a reverse
                            // geocode; any other entry's text already is the address.
                            if (result.SelectedItem.ItemText == Strings.UI_CURRENT_LOCATION)
                            {
                                addressLookedUp = _locationApiProvider == null ? null : await _locationApiProvider.DoAddressSearchAsync(point);
                            }
                            else
                            {
                                addressLookedUp = locations[result.SelectedIndex].ItemText;
                            }

                            InvokeOnMainThread(() =>
                            {
                                SetMapViewAction.Invoke(point, 15);
                            });
                            ShowSearchCenter = true;
                            SearchCenter = point;
                            _addressLookedUp = true;
                            // The chained assignment makes Address equal to the input, so
                            // AddressLookedUp reports true whenever the found address is not
                            // empty.
                            Address = SearchLocationInput = addressLookedUp;
                            RaisePropertyChanged(() => AddressLookedUp);
                            RaisePropertyChanged(() => SearchCenterString);
                        }
                    }
                }
                // This runs whether or not the preset dialog was shown or canceled.
                if (parameter != null)
                {
                    // An existing entry: its metadata loads asynchronously, and the map is
                    // centered later from OnMetadataRefreshed.
                    if (parameter.EntryId > 0)
                    {
                        EntryId = parameter.EntryId;
                        RaisePropertyChanged(() => CanClearLocation);
                        GetFromMetadata();
                    }
                    else
                    {
                        if (Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument != null)
                        {
                            newDocMetadata = Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.Metadata;
                        }
                        // Returning here leaves _lastLocationLoading true, so location fixes do
                        // not center the map.
                        if (newDocMetadata == null)
                        {
                            return;
                        }

                        newDocMetadata.HideRulesError = false;
                        // A metadata error is shown and the screen navigates back once the message
                        // is dismissed.
                        if (newDocMetadata.HasError)
                        {
                            ShowError(newDocMetadata.Error, (result) =>
                            {
                                Back();
                            });
                            return;
                        }
                        PopulateFromMetadata(newDocMetadata);
                    }
                }
                else
                {
                    // With no parameter there is nothing to load, so centering on the current
                    // location is allowed as soon as a fix exists.
                    _lastLocationLoading = false;
                    CheckAndSetInitLocation();
                }
            }
        }

        /// <summary>
        /// Builds metadata for the entry with fields and properties; nothing is applied here,
        /// because PopulateFromMetadata runs when the Refreshed event fires.
        /// </summary>
        void GetFromMetadata()
        {
            var entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(EntryId);
            var metadata = new Metadata(entry, MetadataFlags.FETCH_FIELDS | MetadataFlags.FETCH_PROPERTIES);

            // Kept so Dispose can detach; the loaded metadata goes into the shared cache.
            _entryMetadata = metadata;
            metadata.Refreshed += OnMetadataRefreshed;

        }

        /// <summary>
        /// Shares the lock(this) used by PopulateFromMetadata and CheckAndSetInitLocation; C# locks
        /// are re-entrant, so the nested lock in PopulateFromMetadata does not block.
        /// </summary>
        void OnMetadataRefreshed(object sender, EventArgs e)
        {
            lock (this)
            {
                // If the sender is not Metadata, this gives null, and PopulateFromMetadata then
                // only clears the loading flag.
                var metadata = sender as Metadata;
                PopulateFromMetadata(metadata);
            }
        }

        /// <summary>
        /// Uses the stored geometry only when it is a non-empty Point2D; any other geometry leaves
        /// the map to center on the current location.
        /// </summary>
        void PopulateFromMetadata(Metadata metadata)
        {
            lock (this)
            {
                if (metadata?.Properties?.GeometryObject is Point2D)
                {
                    var point = metadata.Properties.GeometryObject as Point2D;
                    if (!point.IsEmpty)
                    {
                        // Point2D holds longitude in X and latitude in Y, while the tuples here
                        // are (latitude, longitude); for example P.X 4.9 and P.Y 52.37 give
                        // (52.37, 4.9).
                        SearchCenter = new Tuple<double, double>(point.P.Y, point.P.X);
                        ShowSearchCenter = true;
                        LocationDescription = metadata.Properties.GeometryText;
                        SearchUseCurrentLocation = false;
                        // Starts a reverse geocode without waiting, and only if no address has
                        // been looked up yet.
                        UpdateAddress(SearchCenter);
                        RaisePropertyChanged(() => LocationDescription);
                    }
                }
                // The flag is cleared even when no point was found, so the map can fall back to
                // the device location.
                _lastLocationLoading = false;
                if (!_locationSet)
                {
                    InternalCheckAndSetInitLocation();
                }
            }
        }

        /// <summary>
        /// Set to the first map center chosen and passed to DoGeoSearchAsync as the search bias.
        /// </summary>
        public Tuple<double, double> MapCenter { get; set; }
        public double ZoomLevel { get; set; }

        /// <summary>
        /// Each read builds a new command. A long press drops any typed search and pinned address
        /// and starts a fresh reverse geocode for the pressed point.
        /// </summary>
        public ICommand MapLongClickedCommand
        {
            get
            {
                return new MvxCommand<Tuple<double, double>>((point) =>
                {
                    if(point != null)
                    {
                        IsEditingSearchLocation = false;
                        RaisePropertyChanged(() => ShouldNotEditSearchBar);
                        SearchCenter = point;
                        _addressLookedUp = false;
                        Address = null;
                        SearchUseCurrentLocation = false;
                        ShowSearchCenter = true;
                        UpdateAddress(point);
                    }
                });
            }
        }

        /// <summary>
        /// Wrapper that is not awaited, used where callers start a lookup without waiting for it.
        /// </summary>
        public async void UpdateAddress(Tuple<double, double> point)
        {
            await UpdateAddressAsync(point);
        }

        /// <summary>
        /// Skips the lookup while _addressLookedUp is true, so repeated calls for the same point
        /// reach the provider only once.
        /// </summary>
        private async Task UpdateAddressAsync(Tuple<double, double> point)
        {
            if (!_addressLookedUp)
            {
                if (_locationApiProvider != null)
                {
                    Address = await _locationApiProvider.DoAddressSearchAsync(point);
                    // The SearchLocationInput setter resets _addressLookedUp to false, which is
                    // why the flag is set again on the next line and not before this assignment.
                    SearchLocationInput = Address;
                }
                // Set even without a provider, so no retry happens until the input or the point
                // changes.
                _addressLookedUp = true;
                RaisePropertyChanged(() => SearchCenterString);
                RaisePropertyChanged(() => SearchLocationInput);
            }
            RaisePropertyChanged(() => AddressLookedUp);
        }

        /// <summary>
        /// Centers on the pinned search point if one is shown, otherwise on the device location;
        /// with neither, it returns without setting _locationSet so a later call can try again.
        /// </summary>
        void InternalCheckAndSetInitLocation()
        {
            var loc = ShowSearchCenter ? SearchCenter : CurrentLocation;
            if (loc == null)
            {
                return;
            }
            _locationSet = true;
            MapCenter = loc;
            // With nothing pinned, the device location becomes the search center, so SaveCommand
            // has a point to save.
            if(SearchCenter == null)
            {
                SearchCenter = CurrentLocation;
            }
            // If the view has not attached its map callback yet, centering is added to
            // InitActions; the closure captures loc, so the deferred call uses the point chosen
            // now.
            if (SetMapViewAction == null)
            {
                InitActions.Add(() =>
                {
                    InvokeOnMainThread(() =>
                    {
                        SetMapViewAction.Invoke(loc, 15);
                    });
                });
            }
            else
            {
                InvokeOnMainThread(() =>
                {
                    SetMapViewAction.Invoke(loc, 15);
                });
            }
        }

        /// <summary>
        /// Centers at most once, and not while the parameter or metadata is still being applied.
        /// </summary>
        void CheckAndSetInitLocation()
        {
            lock (this)
            {
                if (!_locationSet)
                {
                    if (_lastLocationLoading)
                    {
                        return;
                    }
                    InternalCheckAndSetInitLocation();
                }
            }
        }

        /// <summary>
        /// Called both by the watcher and directly by StartLocationWatcher. A null fix clears
        /// HasLocation but keeps the last CurrentLocation.
        /// </summary>
        void LocationChanged(MvxGeoLocation mvxGeoLocation)
        {
            if (mvxGeoLocation != null)
            {
                CurrentLocation = new Tuple<double, double>(mvxGeoLocation.Coordinates.Latitude, mvxGeoLocation.Coordinates.Longitude);
                HasLocation = true;
                CheckAndSetInitLocation();
            }
            else
            {
                HasLocation = false;
            }
        }

        public bool HasLocation
        {
            get
            {
                return _hasLocation;
            }
            set
            {
                _hasLocation = value;
                RaisePropertyChanged(() => HasLocation);
            }
        }

        /// <summary>
        /// Latest device position as (latitude, longitude), or null before the first fix.
        /// </summary>
        Tuple<double, double> _currentLocation;
        public Tuple<double, double> CurrentLocation
        {
            get
            {
                return _currentLocation;
            }
            set
            {
                _currentLocation = value;
                RaisePropertyChanged(() => CurrentLocation);
            }
        }

        /// <summary>
        /// The setter raises SearchCenterString but not its own name, because bindings read the
        /// mode through the displayed center text.
        /// </summary>
        bool _searchUseCurrentLocation;
        public bool SearchUseCurrentLocation {
            get
            {
                return _searchUseCurrentLocation;
            }
            set
            {
                _searchUseCurrentLocation = value;
                RaisePropertyChanged(() => SearchCenterString);
            }
        }

        public string CurrentLocationText { get { return Strings.UI_CURRENT_LOCATION; } }

        public string SearchLocationPlaceholder { get { return Strings.UI_SEARCH_LOCATION_HINT; } }
        /// <summary>
        /// A plain auto-property without change notification, so callers raise SearchCenterString
        /// or AddressLookedUp themselves after setting it.
        /// </summary>
        public string Address { get; set; }

        string _searchLocationInput;
        /// <summary>
        /// Every assignment, including those made by code, marks the address as not looked up.
        /// </summary>
        public string SearchLocationInput
        {
            get
            {
                return _searchLocationInput;
            }
            set
            {
                _searchLocationInput = value;
                _addressLookedUp = false;
                RaisePropertyChanged(() => AddressLookedUp);
                RaisePropertyChanged(() => SearchLocationInput);
                RaisePropertyChanged(() => CanClearSearch);
                // The suppression flag is one-shot: the next change to the input clears it.
                if (PreventSearchSuggestions)
                {
                    PreventSearchSuggestions = false;
                }
            }
        }

        string _locationDescription;
        public string LocationDescription
        {
            get
            {
                return _locationDescription;
            }
            set
            {
                _locationDescription = value;
                RaisePropertyChanged(() => CanClearDescription);
            }
        }

        /// <summary>
        /// When editing ends, a blank input or one equal to the current-location label switches to
        /// current-location mode and clears the input; for example "" gives
        /// SearchUseCurrentLocation true and SearchCenter equal to CurrentLocation, while "Main St"
        /// gives false and leaves SearchCenter unchanged.
        /// </summary>
        bool _isEditingSearchLocation;
        public bool IsEditingSearchLocation
        {
            get
            {
                return _isEditingSearchLocation;
            }
            set
            {
                _isEditingSearchLocation = value;
                RaisePropertyChanged(() => IsEditingSearchLocation);
                RaisePropertyChanged(() => ShouldShowSearchSuggestions);
                if (!IsEditingSearchLocation && SearchUseCurrentLocation)
                {
                    SearchUseCurrentLocation = string.IsNullOrWhiteSpace(SearchLocationInput) || SearchLocationInput == CurrentLocationText;
                    if (SearchUseCurrentLocation)
                    {
                        SearchLocationInput = "";
                        SearchCenter = CurrentLocation;
                    }
                }
                else if (!IsEditingSearchLocation)
                {
                    SearchUseCurrentLocation = string.IsNullOrWhiteSpace(SearchLocationInput) || SearchLocationInput == CurrentLocationText;
                    if (SearchUseCurrentLocation)
                    {
                        SearchLocationInput = "";
                        SearchCenter = CurrentLocation;
                    }
                }
            }
        }

        /// <summary>
        /// The flag set first is evaluated again by the IsEditingSearchLocation setter, so it stays
        /// true only when the input is blank or equals the current-location label.
        /// </summary>
        public ICommand CurrentLocationOptionClickCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    SearchUseCurrentLocation = true;
                    IsEditingSearchLocation = false;
                });
            }
        }

        bool _showSearchCenter;
        public bool ShowSearchCenter
        {
            get
            {
                return _showSearchCenter;
            }
            set
            {
                _showSearchCenter = value;
                RaisePropertyChanged(() => ShowSearchCenter);
            }
        }

        /// <summary>
        /// Pinned point as (latitude, longitude); the setter also raises SearchCenterString because
        /// that text is built from this value.
        /// </summary>
        Tuple<double, double> _searchCenter;
        public Tuple<double, double> SearchCenter
        {
            get
            {
                return _searchCenter;
            }
            set
            {
                _searchCenter = value;
                RaisePropertyChanged(() => SearchCenter);
                RaisePropertyChanged(() => SearchCenterString);
            }
        }

        /// <summary>
        /// Shows the current-location label, then the address, then raw coordinates; for example
        /// with Address null and SearchCenter (52.37, 4.9) it shows "52.37, 4.9", and with
        /// SearchCenter also null it shows ", ".
        /// </summary>
        public string SearchCenterString
        {
            get
            {
                return SearchUseCurrentLocation ? CurrentLocationText : (Address ?? $"{SearchCenter?.Item1}, {SearchCenter?.Item2}");
            }
        }
        bool _addressLookedUp;
        /// <summary>
        /// Computed from Address and the input text, not from the _addressLookedUp field; for
        /// example Address "Main St" with input "Main St" gives true.
        /// </summary>
        public bool AddressLookedUp
        {
            get
            {
                return !string.IsNullOrEmpty(Address) && (Address == SearchLocationInput);
            }
        }

        public ICommand EditCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    IsEditingSearchLocation = true;
                });
            }
        }

        /// <summary>
        /// Set by EditDescriptionCommand; while it is true and the description is not blank,
        /// SearchCommand and SaveCommand keep the user's description.
        /// </summary>
        public bool UserEditedAddress { get; set; }
        public ICommand SearchCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    // ResetToCurrentLocation makes the next search run do nothing and then clears
                    // itself.
                    if(ResetToCurrentLocation)
                    {
                        ResetToCurrentLocation = false;
                        return;
                    }
                    if (!SearchUseCurrentLocation && !string.IsNullOrEmpty(SearchLocationInput)) 
                    {
                        if (_locationApiProvider == null)
                        {
                            ShowError(Strings.MSG_ERROR_MAP_API_NOT_SET);
                            return;
                        }
                        // The result holds latitude, longitude and a text, and the search is
                        // biased toward MapCenter.
                        var result = await _locationApiProvider.DoGeoSearchAsync(SearchLocationInput, MapCenter);
                        if (result == null)
                        {
                            ShowError(Strings.MSG_ERROR_SEARCH_LOCATION);
                            return;
                        } 
                        var point = new Tuple<double, double>(result.Item1, result.Item2);
                        InvokeOnMainThread(() =>
                        {
                            SetMapViewAction.Invoke(point, 15);
                        });
                        ShowSearchCenter = true;
                        _addressLookedUp = false;
                        // Address is cleared before the description is chosen, so a result without
                        // a description part leaves LocationDescription null.
                        Address = null;
                        SearchCenter = point;
                        // The result text is split on '-': part 0 is the address and part 1 the
                        // description; for example "Main St 1-Downtown" gives the address "Main St
                        // 1" and the description "Downtown".
                        var values = result.Item3.Split('-');
                        if (string.IsNullOrEmpty(LocationDescription) || !UserEditedAddress)
                        {
                            LocationDescription = values.Length > 1 ? values[1] : Address;
                        }
                        // An empty address part falls back to a reverse geocode of the found
                        // point.
                        if (!string.IsNullOrEmpty(values[0]))
                        {
                            _addressLookedUp = true;
                            Address = SearchLocationInput = values[0];
                            RaisePropertyChanged(() => AddressLookedUp);
                        }
                        else
                        {
                            UpdateAddress(point);
                        }
                        RaisePropertyChanged(() => LocationDescription);
                    }
                    else
                    {
                        // In current-location mode, or with an empty input, the pin is hidden and
                        // the address cleared, while SearchCenter keeps its value.
                        ShowSearchCenter = false;
                        Address = null;
                    }

                    RaisePropertyChanged(() => SearchCenterString);
                });
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    // Current-location mode needs a device fix; otherwise a pinned point is
                    // required.
                    if (SearchUseCurrentLocation) {
                        if (CurrentLocation == null) {
                            ShowError(Strings.MSG_CURRENT_LOCATION_UNAVAILABLE);
                            return;
                        }
                    }
                    else if (SearchCenter == null) {
                        ShowError(Strings.MSG_ERROR_SEARCH_LOCATION);
                        return;
                    }
                    // The point is (latitude, longitude) whichever mode chose it.
                    var result = SearchUseCurrentLocation ? CurrentLocation : SearchCenter;
                    // Waits for the lookup, so the description below is taken from the address of
                    // the saved point.
                    await UpdateAddressAsync(result);
                    // The address replaces the description unless the user has typed a non-blank
                    // one.
                    if (string.IsNullOrWhiteSpace(LocationDescription) || !UserEditedAddress)
                    {
                        LocationDescription = Address;
                        RaisePropertyChanged(() => LocationDescription);
                    }
                    if (EntryId > 0)
                    {
                        // The service takes x as longitude and y as latitude, so the tuple items
                        // are swapped here.
                        var ws = new SetEntryGeometryPropertyAsGeoPointWS()
                        {
                            RequestData = new SetEntryGeometryPropertyAsGeoPointRequest()
                            {
                                entryId = EntryId,
                                x = result.Item2,
                                y = result.Item1,
                                text = LocationDescription
                            }
                        };
                        // On success the cached metadata is refreshed with the full flag set, and
                        // the screen goes back only if the entry is in the cache; the toast
                        // appears on every successful response. An error response does nothing.
                        ws.AddResponseCallback((response) =>
                        {
                            if (!response.HasError)
                            {
                                if (Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache.ContainsKey(EntryId))
                                {
                                    Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache[EntryId].UpdateEntryMetadata(MetadataFlags.FETCH_FIELDS | MetadataFlags.FETCH_TAGS | MetadataFlags.FETCH_LINKS | MetadataFlags.FETCH_PROPERTIES| MetadataFlags.FETCH_DIGITALSIGNATURE);
                                    Back();
                                }
                                ShowToast(Strings.UI_LOCATION_SAVE_SUCCESS, ToastType.Save, ToastDuration.Long);
                            }
                        });
                        // Send runs on a thread-pool thread, and the command waits for it to
                        // return.
                        await Task.Run(() =>
                        {
                            ws.Send();
                        });
                    }
                    else
                    {
                        // A new document is updated locally with no network call; if there is no
                        // active document, the screen just goes back.
                        if (newDocMetadata == null && Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument != null)
                        {
                            newDocMetadata = Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.Metadata;
                        }
                        newDocMetadata?.SetGeoLocation(result, LocationDescription);
                        Back();
                    }
                });
            }
        }

        public string SatelliteText { get { return Strings.UI_SATELLITE; } }

        public string RoadText { get { return Strings.UI_ROAD; } }

        bool _showSatellite;
        public bool ShowSatellite
        {
            get
            {
                return _showSatellite;
            }
            set
            {
                _showSatellite = value;
                RaisePropertyChanged(() => ShowSatellite);
            }
        }

        public ICommand SatelliteCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShowSatellite = true;
                });
            }
        }

        public ICommand RoadCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShowSatellite = false;
                });
            }
        }

        /// <summary>
        /// Supplied by the view; while it is null, GetIdealZoomLevelForDistance returns ZoomLevel
        /// unchanged.
        /// </summary>
        public Func<Tuple<double, double>> GetMapSizeFunc { get; set; }

        #region Auto Tracking current location
        /// <summary>
        /// Takes the smaller of ZoomLevel and a positive zoom computed by MathUtil for a zero
        /// distance and the map size; for example ZoomLevel 15 and a computed 12 give 12, while a
        /// computed 0 or 17 gives 15.
        /// </summary>
        int GetIdealZoomLevelForDistance()
        {
            int targetZoomLevel = (int)ZoomLevel;
            if (GetMapSizeFunc != null)
            {
                var mapSize = GetMapSizeFunc.Invoke();
                var azoomLevel = MathUtil.CalculateZoomLevelToFitCircle((double)0, mapSize.Item1, mapSize.Item2);
                if (azoomLevel > 0 && azoomLevel < targetZoomLevel)
                {
                    targetZoomLevel = azoomLevel;
                }
            }
            return targetZoomLevel;
        }

        public bool ResetToCurrentLocation { get; set; }

        bool _isTracking;
        /// <summary>
        /// Setting the same value does nothing. Turning tracking on with a known location recenters
        /// on the device position at zoom 15, unless a search pin is shown.
        /// </summary>
        public bool IsTracking
        {
            get
            {
                return _isTracking;
            }
            set
            {
                if (_isTracking == value)
                {
                    return;
                }
                _isTracking = value;
                if (IsTracking && CurrentLocation != null)
                {
                    InvokeOnMainThread(() =>
                    {
                        var targetZoomLevel = GetIdealZoomLevelForDistance();
                        if (!ShowSearchCenter)
                        {
                            SetMapViewAction?.Invoke(CurrentLocation, 15);
                        }
                    }, true);
                }
                RaisePropertyChanged(() => IsTracking);
            }
        }

        public ICommand ToggleTrackingCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    IsTracking = !IsTracking;
                });
            }
        }
        #endregion

        #region Search Suggestion
        public ObservableCollection<string> SearchSuggestions { get; set; }
        /// <summary>
        /// Fetches suggestions only while the user is editing, suppression is off and a provider
        /// exists; the Apple map provider gets none. The suppression flag is cleared after every
        /// call.
        /// </summary>
        public void SyncSearchSuggestions()
        {
            if (IsEditingSearchLocation && !PreventSearchSuggestions && _locationApiProvider != null)
            {
                InvokeOnMainThread(async () =>
                {
                    string[] result = null;
                    switch (Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurrentMapProvider)
                    {
                        case MapProviderType.Bing:
                            result = await _locationApiProvider?.Autocomplete(SearchLocationInput, CurrentLocation);
                            break;
                        case MapProviderType.Apple:
                            result = null;
                            break;
                        case MapProviderType.Google:
                            result = await _locationApiProvider?.Autocomplete(SearchLocationInput, CurrentLocation);
                            break;
                        case MapProviderType.Esri:
                            result = await _locationApiProvider?.Autocomplete(SearchLocationInput, CurrentLocation);
                            break;
                    }
                    // Keeps the first copy of each text and at most five items; for example A, B,
                    // A, C, D, E, F becomes A, B, C, D, E.
                    Dictionary<int, string> set = new Dictionary<int, string>();
                    if (result != null)
                    {
                        // The list is cleared only when results arrive, so a null result keeps the
                        // previous suggestions.
                        SearchSuggestions.Clear();
                        for (int i = 0; i < result.Length; i++)
                        {
                            var r = result[i];
                            if (!set.ContainsValue(r)) //additional check to circumvent distinct issues
                            {
                                SearchSuggestions.Add(r);
                                set.Add(i, r);
                            }
                            if (set.Count >= 5)
                            {
                                break;
                            }
                        }
                    }
                    RaisePropertyChanged(() => ShouldShowSearchSuggestions);
                }, true);

            }
            PreventSearchSuggestions = false;
        }
        /// <summary>
        /// Turns on suppression, copies the chosen text into the input, and then runs the same
        /// search as the search button.
        /// </summary>
        public ICommand SearchSuggestionItemClickCommand
        {
            get
            {
                return new MvxCommand<string>((item) =>
                {
                    PreventSearchSuggestions = true;
                    if (item != null)
                    {
                        SearchLocationInput = item;
                    }
                    SearchCommand.Execute(null);
                });
            }
        }

        /// <summary>
        /// Raised when the editing state changes and after each suggestion sync.
        /// </summary>
        public bool ShouldShowSearchSuggestions
        {
            get
            {
                return IsEditingSearchLocation && SearchSuggestions.Count > 0;
            }
        }

        public bool PreventSearchSuggestions { get; set; }
        #endregion

        public bool ShouldNotEditSearchBar
        {
            get
            {
                return !IsEditingSearchLocation;
            }
        }

        #region Description
        public string DescriptionFieldPlaceholder { get { return Strings.UI_GEOLOCATION_DESCRIPTION; } }

        /// <summary>
        /// Clearing the input also empties the suggestion list.
        /// </summary>
        public ICommand ClearSearchCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    SearchLocationInput = "";
                    SearchSuggestions.Clear();
                });
            }
        }

        public ICommand ClearDescriptionCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    LocationDescription = "";
                    RaisePropertyChanged(() => LocationDescription);
                });
            }
        }
        #endregion

        public string Title { get { return Strings.UI_LOCATION; } }

        public bool CanClearSearch
        {
            get
            {
                return !string.IsNullOrEmpty(SearchLocationInput);
            }
        }
        public bool CanClearDescription
        {
            get
            {
                return !string.IsNullOrEmpty(LocationDescription);
            }
        }

        /// <summary>
        /// True only for an existing entry whose cached metadata has geometry text or a geometry
        /// object; an entry missing from the cache gives false.
        /// </summary>
        public bool CanClearLocation
        {
            get
            {
                if (EntryId > 0)
                {
                    if (Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache.ContainsKey(EntryId))
                    {
                        var data = Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache[EntryId];
                        return !string.IsNullOrEmpty(data.Properties.GeometryText) || (data.Properties.GeometryObject != null);
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// After the user confirms, clears the geometry and its text in the cached metadata, then
        /// locks the entry, saves, unlocks, refreshes and goes back, in that order.
        /// </summary>
        public ICommand DeleteLocationCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    var dialogResult = await Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialogAsync<MessageDialogResult>(new MessageDialogViewModel { Title = Strings.UI_DELETE, Message = Strings.UI_DELETE_LOCATION });
                    if (!dialogResult.IsCanceled)
                    {
                        var metadata = Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache[EntryId];
                        metadata.Properties.SetGeometry(null);
                        metadata.Properties.SetGeometryText(null);
                        // Saving happens only while the lock is held; if the lock fails, the entry
                        // is still unlocked and MSG_ENTRY_LOCKED is reported.
                        metadata.Entry.LockEntry((success) =>
                        {
                            if (success)
                            {
                                metadata.SaveEntryMetadataAsync(() =>
                                {
                                    metadata.Entry.UnLockEntry((suc) =>
                                    {
                                        metadata.UpdateEntryMetadata(MetadataFlags.FETCH_FIELDS | MetadataFlags.FETCH_TAGS | MetadataFlags.FETCH_LINKS | MetadataFlags.FETCH_PROPERTIES | MetadataFlags.FETCH_DIGITALSIGNATURE);
                                        InvokeOnMainThread(() =>
                                        {
                                            Back();
                                        });
                                    });
                                }, (error) =>
                                {
                                    // A failed save only releases the lock; the geometry stays
                                    // cleared in the cached metadata.
                                    metadata.Entry.UnLockEntry((suc) => { });
                                }, false);
                            }
                            else
                            {
                                metadata.Entry.UnLockEntry((suc) => { });
                                Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(Strings.MSG_ENTRY_LOCKED);
                            }
                        }, false);
                    }
                });
            }
        }

        /// <summary>
        /// A confirmed edit marks the description as user-entered, so later searches and saves do
        /// not overwrite it with the address.
        /// </summary>
        public ICommand EditDescriptionCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DialogViewPresenter.ShowDialog<TextboxDialogResult>(
                            new TextboxDialogViewModel { Title = Strings.UI_LOCATION_DESCRIPTION, Message = Strings.UI_CHANGE_LOCATION_DESCRIPTION, Type = TextboxType.Default, Text = LocationDescription },
                            (result) =>
                            {
                                if (!result.IsCanceled)
                                {
                                    LocationDescription = result.Text;
                                    UserEditedAddress = true;
                                    RaisePropertyChanged(() => LocationDescription);
                                }
                            });
                });
            }
        }
    }
}
