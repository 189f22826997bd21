/*
 * Drives a map screen that searches for entries around a place and shows the hits as clustered
 * markers or as a list. The search settings (centre, radius, text) and the running search live in
 * the ISearchManager's CurrentSearchPlayground and CurrentSearch, which this view model reads
 * through properties and watches through events. Startup runs from the constructor, which prepares
 * the playground and subscribes to it, to InternalInit, which starts a location watcher. The first
 * location fix centres the map and runs StartSearchCommand, which resolves a centre from the map,
 * typed text or GPS and creates a search. The manager's CurrentSearchChanged and the search's
 * Refreshed event then rebind the listing, and listing_Refreshed regroups entries into clusters
 * whose highlighted member feeds the preview panel.
 */
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Location;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using System.Collections.ObjectModel;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.Model.BusinessLayer.Search;
using Obnevio.Mobile.Core.ViewModel.Search;
using Obnevio.Mobile.Core.ViewModel.Metadata;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.ViewModel
{
  /// <summary>
  /// Extends the entry listing over SearchListing; most of its state is not held in fields but read
  /// on each access from the resolved ISearchManager, so the playground and search survive outside
  /// this instance.
  /// </summary>
  public class MapListingViewModel : EntryListingViewModel<SearchListing>
  {
    /// <summary>
    /// Filled only for streamed searches: InternalInit and listing_Refreshed append entries from
    /// index StreamedResults.Count up to TotalRows, and it is emptied while the listing is not
    /// initialized.
    /// </summary>
    public ObservableCollection<Entry> StreamedResults { get; set; } = new ObservableCollection<Entry>();
    /// <summary>
    /// Backing value for ZoomLevel; set directly in the constructor so that no debounce timer
    /// starts during construction.
    /// </summary>
    private double _zoomLevel;
    /// <summary>
    /// Optional watcher, resolved only when registered; when it is null, the MvvmCross
    /// _locationWatcher below is started and stopped instead.
    /// </summary>
    private IAsyncLocationWatcher _asyncLocationWatcher;
    /// <summary>
    /// Optional geocoding and autocomplete provider; when null, typed place names show
    /// MSG_ERROR_MAP_API_NOT_SET and SyncSearchSuggestions does nothing, while coordinate input
    /// still works.
    /// </summary>
    private ILocationApiProvider _locationApiProvider;
    /// <summary>
    /// Resolved in the field initializer, so it exists even when the async watcher is later
    /// preferred; Dispose stops it only in that fallback case.
    /// </summary>
    private IMvxLocationWatcher _locationWatcher = Mvx.IoCProvider.Resolve<IMvxLocationWatcher>();
    /// <summary>
    /// Supplied by the view to move the map to a centre at a zoom level; until it is set,
    /// LocationChanged queues the first move in InitActions.
    /// </summary>
    public Action<Tuple<double, double>, double> SetMapViewAction;
    /// <summary>
    /// Debounce timer for ZoomLevel changes; a new one replaces any pending one, and the callback
    /// disposes it.
    /// </summary>
    private PclTimer _timer;
    /// <summary>
    /// Upper bound for GetIdealZoomLevelForDistance and the zoom that ClusterClickedCommand jumps
    /// to for multi-entry clusters.
    /// </summary>
    private const int MinimumZoomLevel = 15;
    private bool _isTracking;
    private IMapProvider _mapProvider;
    private bool _showSearchCenter;
    private Tuple<double, double> _searchCenter;
    private double _searchRadius;
    private bool _showSatellite;
    private bool _showNightView;
    /// <summary>
    /// Single-slot gate shared by StartSearchCommand and SearchInCurrentAreaCommand, so only one of
    /// them builds a search at a time; their InProgress check then drops requests while a search
    /// runs.
    /// </summary>
    private SemaphoreSlim _searchSemaphore = new SemaphoreSlim(1, 1);

    /// <summary>
    /// Navigation service is optional and defaults to null; all setup is delegated to
    /// MapListingViewModelConstructor.
    /// </summary>
    public MapListingViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
    {
      MapListingViewModelConstructor();
    }

    private void MapListingViewModelConstructor()
    {
      // Writes the field rather than ShowMap so that no notifications or clustering run during
      // construction.
      if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().CanShowMapControl)
      {
        _showMap = false;
      }

      if (Mvx.IoCProvider.CanResolve<IAsyncLocationWatcher>())
      {
        _asyncLocationWatcher = Mvx.IoCProvider.Resolve<IAsyncLocationWatcher>();
      }
      // A registered factory takes precedence over a directly registered provider.
      if (Mvx.IoCProvider.CanResolve<ILocationApiProviderFactory>())
      {
        _locationApiProvider = Mvx.IoCProvider.Resolve<ILocationApiProviderFactory>().GetLocationApiProvider();
      }
      else if (Mvx.IoCProvider.CanResolve<ILocationApiProvider>())
      {
        _locationApiProvider = Mvx.IoCProvider.Resolve<ILocationApiProvider>();
      }

      _zoomLevel = MinimumZoomLevel;
      if (SearchPlayground != null)
      {
        // A reused playground that skips its first search but has no distance gets the second
        // default option; DefaultDistanceOptions needs at least two items.
        if (SearchPlayground.SkipInitialSearch && Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.Distance == null)
        {
          Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.Distance = Mvx.IoCProvider.Resolve<ISearchManager>().DefaultDistanceOptions[1];
        }
      }
      else
      {
        // With no playground, starts a geolocation search around the device position using the
        // second default distance.
        Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground = new SearchPlayground
        {
          HasGeoLocationSearch = true,
          UseCurrentLocation = true,
          Distance = Mvx.IoCProvider.Resolve<ISearchManager>().DefaultDistanceOptions[1]
        };
      }

      Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.PropertyChanged += OnCurrentSearchPlaygroundPropertyChanged;
      // The location box always starts on the current-location label, whatever text the playground
      // held before.
      SearchLocationInput = CurrentLocationText;
      RaisePropertyChanged(() => SearchLocationInput);
      Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchChanged += OnCurrentSearchChanged;

      // Later searches get their Refreshed handler in OnCurrentSearchChanged; only the search
      // already present is attached here.
      if (CurrentSearch != null)
      {
        CurrentSearch.Refreshed += OnSearchRefreshed;
      }

      // When the geo field setting is off, a dismissable introduction dialog is queued to run with
      // the other init actions.
      if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().EnableGeoField)
      {
        InitActions.Add(async () =>
        {
          await ShowDismissableMessageDialogAsync(Strings.UI_WELCOME_TO_MAPS, Strings.UI_MAPS_FEATURE_INTRODUCTION, "MapsFeatureIntroduction");
        });
      }

      // Sends one "LoadedMapService" event with account, user and map type, only for cloud
      // connections with tracking enabled in the local settings.
      if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
      {
        IDictionary<string, object> props = new Dictionary<string, object>();
        props.Add("accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId);
        props.Add("UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId);
        props.Add("MapType", Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurrentMapProvider.ToString());
        Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "LoadedMapService", props, Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);
      }

      SearchSuggestions = new ObservableCollection<string>();
    }

    /// <summary>
    /// Relays three playground property names to the bound properties that depend on them; Distance
    /// maps to RadiusText, and any other name is ignored.
    /// </summary>
    private void OnCurrentSearchPlaygroundPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case "SearchString":
          RaisePropertyChanged(() => SearchString);
          break;
        case "Distance":
          RaisePropertyChanged(() => RadiusText);
          break;
        case "SearchLocationInput":
          RaisePropertyChanged(() => SearchLocationInput);
          break;
      }
    }

    #region Location

    /// <summary>
    /// Uses the async watcher when present, otherwise the MvvmCross one; each is started at most
    /// once with one-minute, 100-metre update options. It then pushes the current fix into
    /// LocationChanged straight away, so the map need not wait for the first periodic update.
    /// </summary>
    public async Task StartLocationWatcher()
    {
      if (_asyncLocationWatcher != null)
      {
        if (!_asyncLocationWatcher.Started)
        {
          _asyncLocationWatcher.Start(
              new MvxLocationOptions
              {
                TimeBetweenUpdates = TimeSpan.FromMinutes(1),
                MovementThresholdInM = 100
              },
              LocationChanged,
              (MvxLocationError error) =>
              {
              });
        }

        // The fetched location may be null; LocationChanged ignores null.
        LocationChanged(await _asyncLocationWatcher.GetCurrentLocationAsync());
      }
      else
      {
        if (!_locationWatcher.Started)
        {
          _locationWatcher.Start(
              new MvxLocationOptions
              {
                TimeBetweenUpdates = TimeSpan.FromMinutes(1),
                MovementThresholdInM = 100
              },
              LocationChanged,
              (MvxLocationError error) =>
              {
              });
        }

        // CurrentLocation may still be null before any fix; LocationChanged ignores that.
        LocationChanged(_locationWatcher.CurrentLocation);
      }
    }

    #endregion

    #region Lifecycle

    /// <summary>
    /// async void override: base setup runs first, the rest waits for the first location to be
    /// handled, and the caller does not wait for any of it.
    /// </summary>
    protected override async void InternalInit(EntryListingViewModelParameter parameter)
    {
      base.InternalInit(parameter);

      await StartLocationWatcher();
      if (InternalListing != null)
      {
        // Binds the listing to the manager's current search; an uninitialized listing downloads
        // page 0, an initialized one rebuilds StreamedResults.
        InternalListing.Search = CurrentSearch;
        if (!InternalListing.Initialized)
        {
          InternalListing.DownloadPage(0);
        }
        else
        {
          RaisePropertyChanged(() => IsStreamed);

          if (IsStreamed)
          {
            // After Clear, Count is 0, so the loop copies every row; for example TotalRows 3 adds
            // this[0], this[1] and this[2].
            StreamedResults.Clear();

            if (TotalRows > StreamedResults.Count)
            {
              for (int i = StreamedResults.Count; i < TotalRows; i++)
              {
                StreamedResults.Add(this[i]);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// ShowMap is stored as "True" or "False"; ReloadFromBundle parses it back through the setter,
    /// so DisableMap can still refuse true, and text that does not parse leaves the current value.
    /// </summary>
    protected override void SaveStateToBundle(IMvxBundle bundle)
    {
      base.SaveStateToBundle(bundle);
      bundle.Data["ShowMap"] = ShowMap.ToString();
    }

    protected override void ReloadFromBundle(IMvxBundle state)
    {
      base.ReloadFromBundle(state);

      if (state.Data.ContainsKey("ShowMap"))
      {
        bool showMap = false;
        if (bool.TryParse(state.Data["ShowMap"], out showMap))
        {
          ShowMap = showMap;
        }
      }
    }

    /// <summary>
    /// Resets the search, then removes it from the manager.
    /// </summary>
    public void ClearCurrentSearch()
    {
      if (CurrentSearch != null)
      {
        CurrentSearch.ResetSearch();
        CurrentSearch = null;
      }
    }

    /// <summary>
    /// Unsubscribes before nulling, so the discarded playground no longer calls into this view
    /// model; afterwards SearchPlayground returns null.
    /// </summary>
    public void ClearCurrentPlayground()
    {
      if (Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground != null)
      {
        Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.PropertyChanged -= OnCurrentSearchPlaygroundPropertyChanged;
        Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground = null;
      }
    }

    /// <summary>
    /// Stops listening for search changes, then closes the view.
    /// </summary>
    public void Close()
    {
      Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchChanged -= OnCurrentSearchChanged;
      OnCloseView(false, false);
    }

    /// <summary>
    /// Stops whichever watcher StartLocationWatcher used. The manager's CurrentMapListingViewModel
    /// is cleared only if it still points to this instance, so a newer map view model keeps its
    /// registration. Event handlers are removed before base disposal.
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

      if (Mvx.IoCProvider.Resolve<ISearchManager>().CurrentMapListingViewModel == this)
      {
        Mvx.IoCProvider.Resolve<ISearchManager>().CurrentMapListingViewModel = null;
      }

      Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchChanged -= OnCurrentSearchChanged;

      if (CurrentSearch != null)
        CurrentSearch.Refreshed -= OnSearchRefreshed;

      base.Dispose();
    }

    /// <summary>
    /// Drops the search and the playground before the base navigates back, so returning to the map
    /// later starts from the constructor's defaults.
    /// </summary>
    public override void Back()
    {
      ClearCurrentSearch();
      ClearCurrentPlayground();
      base.Back();
    }

    #endregion

    #region Presentation

    public string Title
    {
      get { return Strings.UI_MAP; }
    }

    public string LocationUnavailableText
    {
      get { return Strings.MSG_LOCATION_UNAVAILABLE; }
    }

    public string FilterText
    {
      get { return Strings.UI_FILTER; }
    }

    /// <summary>
    /// Returns a new command on each read, bound to the inherited Refresh.
    /// </summary>
    public override ICommand RefreshCommand
    {
      get { return new MvxCommand(Refresh); }
    }

    /// <summary>
    /// Selection is offered only in list mode, and only when the base allows it.
    /// </summary>
    public override bool CanShowSelect
    {
      get { return !ShowMap && base.CanShowSelect; }
    }
    #endregion

    #region Map Shared Between Map Listing and Picker

    /// <summary>
    /// Defaults to map mode; the constructor forces list mode when the map control is not allowed.
    /// </summary>
    private bool _showMap = true;

    /// <summary>
    /// Re-reads the user setting on every access.
    /// </summary>
    public bool DisableMap
    {
      get
      {
        return !Mvx.IoCProvider.Resolve<IUserSettingsManager>().CanShowMapControl;
      }
    }

    /// <summary>
    /// The setter does nothing when the value is unchanged or when turning the map on while it is
    /// disabled. Otherwise it recomputes ShowPreviews, notifies the five dependent properties, and
    /// on switching to the map reclusters on the main thread, because DoClustering exits early
    /// while the map is hidden.
    /// </summary>
    public bool ShowMap
    {
      get
      {
        return _showMap;
      }
      set
      {
        if (_showMap == value)
        {
          return;
        }

        if (value && DisableMap)
        {
          return;
        }

        _showMap = value;

        CheckShowPreviews();

        RaisePropertyChanged(() => ShowMap);
        RaisePropertyChanged(() => ShowList);
        RaisePropertyChanged(() => ShowListButton);
        RaisePropertyChanged(() => ShowMapButton);
        RaisePropertyChanged(() => CanShowSelect);

        if (ShowMap)
        {
          InvokeOnMainThread(async () =>
          {
            await DoClustering();
          });
        }
      }
    }

    #endregion

    #region Map Listing

    public bool ShowList
    {
      get
      {
        return !_showMap;
      }
    }

    /// <summary>
    /// True in list mode or while previews are full screen; for example map mode with collapsed
    /// previews gives false here and true for ShowMapButton.
    /// </summary>
    public bool ShowListButton
    {
      get
      {
        return ShowList || ShowFullScreenPreviews;
      }
    }

    public bool ShowMapButton
    {
      get
      {
        return !ShowListButton;
      }
    }

    public string MapButtonText
    {
      get
      {
        return Strings.UI_MAP;
      }
    }

    public string ListButtonText
    {
      get
      {
        return Strings.UI_LIST;
      }
    }

    /// <summary>
    /// Works in two steps: from full-screen previews over the map it first collapses the previews,
    /// otherwise it switches to map mode.
    /// </summary>
    public ICommand MapButtonCommand
    {
      get
      {
        return new MvxCommand(() =>
        {
          if (ShowMap && ShowPreviews && ShowFullScreenPreviews)
          {
            ShowFullScreenPreviews = false;
          }
          else
          {
            ShowMap = true;
          }
        });
      }
    }

    /// <summary>
    /// In map mode with collapsed previews it expands them to full screen; in every other case it
    /// switches to list mode.
    /// </summary>
    public ICommand ListButtonCommand
    {
      get
      {
        return new MvxCommand(() =>
        {
          if (ShowMap && ShowPreviews && !ShowFullScreenPreviews)
          {
            ShowFullScreenPreviews = true;
          }
          else
          {
            ShowMap = false;
          }
        });
      }
    }

    /// <summary>
    /// Picks the command for the current state: map mode with collapsed previews runs
    /// ListButtonCommand, list mode or full-screen previews run MapButtonCommand.
    /// </summary>
    public ICommand SwitchButtonCommand
    {
      get
      {
        return new MvxCommand(() =>
        {
          if (ShowMapButton)
          {
            ListButtonCommand.Execute(null);
          }
          else
          {
            MapButtonCommand.Execute(null);
          }
        });
      }
    }

    public override EntryListingType Type
    {
      get { return EntryListingType.Map; }
    }

    public override string ID
    {
      get { return "Map"; }
    }

    /// <summary>
    /// Empty override, so the base toolbar notifications are not raised for this listing.
    /// </summary>
    public override void RaiseToolbarPropertyChanged()
    {
    }

    public override string EmptyString
    {
      get { return Strings.UI_NO_NEARBY_DOCUMENTS; }
    }

    #endregion

    #region Map

    /// <summary>
    /// Supplied by the view as width and height; when it is null, zoom fitting falls back to
    /// MinimumZoomLevel.
    /// </summary>
    public Func<Tuple<double, double>> GetMapSizeFunc { get; set; }

    /// <summary>
    /// Stored on the playground; reads give null and writes are ignored while no playground exists.
    /// </summary>
    public Tuple<double, double> MapCenter
    {
      get { return SearchPlayground?.CurrentMapCenter; }
      set
      {
        if (SearchPlayground != null)
        {
          SearchPlayground.CurrentMapCenter = value;
        }
      }
    }

    /// <summary>
    /// Each set replaces any pending timer with a new one of due time 100, so a burst of zoom
    /// changes from a pinch produces a single ZoomLevelChangedTimerFired after the last change.
    /// </summary>
    public double ZoomLevel
    {
      get => _zoomLevel;
      set
      {
        _zoomLevel = value;

        if (_timer != null)
        {
          _timer.Dispose();
          _timer = null;
        }

        _timer = new PclTimer(ZoomLevelChangedTimerFired, null, 100, 0);
      }
    }

    /// <summary>
    /// The timer callback may not run on the UI thread, so the button notification and reclustering
    /// are marshalled to the main thread.
    /// </summary>
    private void ZoomLevelChangedTimerFired(object state)
    {
      if (_timer != null)
      {
        _timer.Dispose();
        _timer = null;
      }

      InvokeOnMainThread(async () =>
      {
        RaisePropertyChanged(() => ShowSearchInCurrentAreaButton);
        await DoClustering();
      });
    }

    /// <summary>
    /// Returns a zoom level that fits the search circle but never exceeds MinimumZoomLevel.
    /// </summary>
    private int GetIdealZoomLevelForDistance()
    {
      int idealZoomLevel = MinimumZoomLevel;

      if (GetMapSizeFunc != null)
      {
        Tuple<double, double> viewSize = GetMapSizeFunc.Invoke();
        // SearchRadius is in metres (set from Radius.ToMeter()), so dividing by 500 gives the
        // diameter in kilometres; for example 2500 m gives 5.
        int c = MathUtil.CalculateZoomLevelToFitCircle(SearchRadius / 500.0, viewSize.Item1, viewSize.Item2);

        // Only results from 1 to 14 are used; 0, negatives and anything at or above 15 keep 15.
        if (c > 0 && c < idealZoomLevel)
          idealZoomLevel = c;
      }

      return idealZoomLevel;
    }

    /// <summary>
    /// Ignores unchanged values; a change also affects whether the search-in-area button shows.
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
        RaisePropertyChanged(nameof(IsTracking));
        RaisePropertyChanged(() => ShowSearchInCurrentAreaButton);
      }
    }

    public ICommand ToggleTrackingCommand
    {
      get
      {
        return new MvxCommand(() => IsTracking = !IsTracking);
      }
    }

    /// <summary>
    /// Set by the view; ContainLayers depends on it, so both are notified.
    /// </summary>
    public IMapProvider MapProvider
    {
      get { return _mapProvider; }
      set
      {
        _mapProvider = value;
        RaisePropertyChanged(nameof(MapProvider));
        RaisePropertyChanged(() => ContainLayers);
      }
    }

    public bool ContainLayers
    {
      get { return MapProvider is IContainLayers; }
    }

    public string LayersText
    {
      get { return Strings.UI_LAYERS; }
    }

    /// <summary>
    /// Places the provider in object storage and passes only the returned key to MapLayerViewModel;
    /// does nothing when the provider has no layers.
    /// </summary>
    public ICommand OpenLayersCommand
    {
      get
      {
        return new MvxCommand(() =>
        {
          if (ContainLayers)
          {
            var mapProviderObjectKey = Mvx.IoCProvider.Resolve<IObjectStorageService>().StoreObject(MapProvider);
            NavigatePublic<MapLayerViewModel, MapLayerViewModel.Request>(new MapLayerViewModel.Request { MapProviderObjectKey = mapProviderObjectKey });
          }
        });
      }
    }

    public bool ShowSearchCenter
    {
      get { return _showSearchCenter; }
      set
      {
        _showSearchCenter = value;
        RaisePropertyChanged(nameof(ShowSearchCenter));
      }
    }

    public Tuple<double, double> SearchCenter
    {
      get { return _searchCenter; }
      set
      {
        _searchCenter = value;
        RaisePropertyChanged(nameof(SearchCenter));
      }
    }

    /// <summary>
    /// Metres; set from Radius.ToMeter() in OnCurrentSearchChanged, reset to 0 by
    /// CancelSearchCommand, and read by the zoom fitting.
    /// </summary>
    public double SearchRadius
    {
      get { return _searchRadius; }
      set
      {
        _searchRadius = value;
        RaisePropertyChanged(nameof(SearchRadius));
      }
    }

    public string SatelliteText
    {
      get { return Strings.UI_SATELLITE; }
    }

    public string RoadText
    {
      get { return Strings.UI_ROAD; }
    }

    /// <summary>
    /// Switched on by SatelliteCommand and off by RoadCommand.
    /// </summary>
    public bool ShowSatellite
    {
      get { return _showSatellite; }
      set
      {
        _showSatellite = value;
        RaisePropertyChanged(nameof(ShowSatellite));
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

    public bool ShowNightView
    {
      get { return _showNightView; }
      set
      {
        _showNightView = value;
        RaisePropertyChanged(nameof(ShowNightView));
      }
    }

    /// <summary>
    /// Sets ShowNightView when the current local time is before today's sunrise or after today's
    /// sunset at CurrentLocation; it is called from the first location fix, after CurrentLocation
    /// is stored.
    /// </summary>
    public void CheckNightView()
    {
      // UTC offset in hours taken from two clock reads, so it is close to but not exactly whole;
      // for example about 2.0 at UTC+2.
      TimeSpan localTime = DateTime.Now - DateTime.UtcNow;
      double hours = localTime.TotalHours;

      TwilightUtil util = new TwilightUtil();
      DateTime replyTime = DateTime.Now;

      SunAndMoonData data = util.GetData(replyTime.Date, CurrentLocation.Item1, CurrentLocation.Item2, hours);

      ShowNightView = replyTime < data.SunRise || replyTime > data.SunSet;
    }

    #endregion

    #region Clusters

    /// <summary>
    /// Supplied by the view to turn latitude and longitude into screen units; DoClustering awaits
    /// it once for each entry-cluster comparison.
    /// </summary>
    public Func<Tuple<double, double>, Task<Tuple<double, double>>> ConvertGeoLocationToViewUnitFunc;

    /// <summary>
    /// Size of a cluster marker in view units; entries closer than half of it on both axes share a
    /// marker.
    /// </summary>
    public Func<Tuple<double, double>> GetClusterViewSizeFunc;

    private IClusterViewModel _highlightedCluster;

    private bool _isClustering;

    /// <summary>
    /// Clears the flag on the previous cluster and sets it on the new one, then refreshes previews
    /// so the panel always follows the highlight; null hides the previews.
    /// </summary>
    public IClusterViewModel HighlightedCluster
    {
      get => _highlightedCluster;
      set
      {
        if (_highlightedCluster != null)
        {
          _highlightedCluster.Highlighted = false;
        }

        _highlightedCluster = value;

        if (_highlightedCluster != null)
        {
          _highlightedCluster.Highlighted = true;
        }

        RefreshPreviews();
        RaisePropertyChanged(() => HighlightedCluster);
      }
    }

    /// <summary>
    /// Replaced as a whole by DoClustering, and only when its membership changes.
    /// </summary>
    public List<IClusterViewModel> Clusters { get; set; }

    /// <summary>
    /// Exits unless the view has supplied both functions and the map is shown. The flag under the
    /// lock makes a call that arrives during a run return at once, so that call is dropped, not
    /// queued. Entries are grouped greedily: each one joins the first cluster within half a marker
    /// size on both axes, otherwise it starts a new cluster.
    /// </summary>
    public async Task DoClustering()
    {
      if (GetClusterViewSizeFunc == null || ConvertGeoLocationToViewUnitFunc == null || !ShowMap)
      {
        return;
      }

      lock (this)
      {
        if (_isClustering)
        {
          return;
        }
        else
        {
          _isClustering = true;
        }
      }

      List<IClusterViewModel> clusters = new List<IClusterViewModel>();

      Tuple<double, double> viewSize = GetClusterViewSizeFunc.Invoke();

      if (TotalRows > 0)
      {
        for (int i = 0; i < TotalRows; i++)
        {
          var entry = this[i];
          if (entry != null)
          {
            var entryPosition = await ConvertGeoLocationToViewUnitFunc.Invoke(new Tuple<double, double>(entry.Entity.Latitude, entry.Entity.Longitude));

            IClusterViewModel cluster = null;
            foreach (IClusterViewModel cvm in clusters)
            {
              var cvmPosition = await ConvertGeoLocationToViewUnitFunc.Invoke(new Tuple<double, double>(cvm.Latitude, cvm.Longitude));
              // With a 40 by 40 marker, an entry at (100,100) joins a cluster at (115,90), since
              // 15 and 10 are below 20, but a cluster at (125,100) is too far, since 25 is not.
              if (Math.Abs(entryPosition.Item1 - cvmPosition.Item1) < viewSize.Item1 / 2 && Math.Abs(entryPosition.Item2 - cvmPosition.Item2) < viewSize.Item2 / 2)
              {
                cluster = cvm;
                break;
              }
            }

            if (cluster == null)
            {
              cluster = new ClusterViewModel();
              clusters.Add(cluster);
            }

            (cluster as ClusterViewModel).AddEntry(entry);
          }
        }
      }

      // Leaving Clusters alone when the groups are unchanged avoids redrawing markers and
      // reassigning the highlight after every pan or zoom.
      if (!AreSameClusters(Clusters, clusters))
      {
        Clusters = clusters;

        RaisePropertyChanged(() => Clusters);
        // Moves the highlight onto the new clusters: a cluster at the same position wins at once;
        // otherwise the nearest one by haversine distance is kept only if it shares an entry ID
        // with the old highlight.
        if (HighlightedCluster != null)
        {
          if (clusters.Count == 0)
          {
            HighlightedCluster = null;
          }
          else
          {
            bool foundExactClusters = false;
            var highlightedCluster = clusters[0];
            if (Math.Abs(clusters[0].Latitude - HighlightedCluster.Latitude) > 0.00000001 || Math.Abs(clusters[0].Longitude - HighlightedCluster.Longitude) > 0.0000001)
            {
              // Starts from clusters[0] as nearest, then scans the rest and stops at the first
              // exact position match.
              double minD = MathUtil.CalculateHaversineInKm(clusters[0].Latitude, clusters[0].Longitude, HighlightedCluster.Latitude, HighlightedCluster.Longitude);
              for (int k = 1; k < clusters.Count; k++)
              {
                if (Math.Abs(clusters[k].Latitude - HighlightedCluster.Latitude) > 0.00000001 || Math.Abs(clusters[k].Longitude - HighlightedCluster.Longitude) > 0.00000001)
                {
                  double newD = MathUtil.CalculateHaversineInKm(clusters[k].Latitude, clusters[k].Longitude, HighlightedCluster.Latitude, HighlightedCluster.Longitude);
                  if (newD < minD)
                  {
                    highlightedCluster = clusters[k];
                    minD = newD;
                  }
                }
                else
                {
                  foundExactClusters = true;
                  highlightedCluster = clusters[k];
                  break;
                }
              }
            }
            else
            {
              foundExactClusters = true;
              // must be picking an exact same cluster
            }

            if (foundExactClusters)
            {
              HighlightedCluster = highlightedCluster;
            }
            else
            {
              // For example, an old highlight holding entries 4 and 7 that merges into a cluster
              // at a different centre holding 4, 7 and 9 stays highlighted, because entry 4 is
              // shared; with no shared entry the highlight is cleared.
              if ((highlightedCluster as ClusterViewModel)?.Entries != null)
              {
                if ((HighlightedCluster as ClusterViewModel)?.Entries != null)
                {
                  if ((highlightedCluster as ClusterViewModel).Entries.Exists((pe) => (HighlightedCluster as ClusterViewModel).Entries.Exists((he) => he.Entity.EntryID == pe.Entity.EntryID)))
                  {
                    HighlightedCluster = highlightedCluster;
                  }
                  else
                  {
                    HighlightedCluster = null;
                  }
                }
                else
                {
                  HighlightedCluster = null;
                }
              }
              else
              {
                HighlightedCluster = null;
              }
            }
          }
        }
      }

      // Reopens the guard so the next pan, zoom or refresh can recluster.
      lock (this)
      {
        _isClustering = false;
      }
    }

    /// <summary>
    /// Compares groupings by entry ID, ignoring the order of clusters and of entries inside them;
    /// every element must be a ClusterViewModel. Two references to the same list, or two nulls,
    /// count as equal.
    /// </summary>
    public bool AreSameClusters(List<IClusterViewModel> clusters1, List<IClusterViewModel> clusters2)
    {
      if (clusters1 == clusters2)
      {
        return true;
      }

      if (clusters1 == null || clusters2 == null)
      {
        return false;
      }

      if (clusters1.Count != clusters2.Count)
      {
        return false;
      }

      Dictionary<int, int> dict = new Dictionary<int, int>();
      int index1 = 0;
      // Maps each entry ID to a 1-based cluster index; starting at 1 keeps 0 free as the "first
      // entry not seen yet" marker used below.
      foreach (IClusterViewModel c in clusters1)
      {
        index1++;
        foreach (Entry e in (c as ClusterViewModel).Entries)
        {
          dict[e.Entity.EntryID] = index1;
        }
      }

      int totalCount2 = 0;
      // Every entry in a cluster must map to the same index as that cluster's first entry; for
      // example [{1,2},{3}] against [{3},{2,1}] matches, but against [{1},{2,3}] it fails at entry
      // 3.
      foreach (IClusterViewModel c in clusters2)
      {
        int index2 = 0;
        foreach (Entry e in (c as ClusterViewModel).Entries)
        {
          totalCount2++;
          if (index2 == 0)
          {
            if (!dict.ContainsKey(e.Entity.EntryID))
            {
              return false;
            }

            index2 = dict[e.Entity.EntryID];
          }
          else
          {
            if (!dict.ContainsKey(e.Entity.EntryID))
            {
              return false;
            }

            if (dict[e.Entity.EntryID] != index2)
            {
              return false;
            }
          }
        }
      }

      // Catches entries present in the first grouping but missing from the second.
      if (dict.Count != totalCount2)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// A multi-entry cluster tapped while zoomed out below 14.9 zooms the map to 15 at the cluster
    /// instead of highlighting it; for example zoom 12 with 3 entries zooms in, while zoom 15 or a
    /// single entry highlights.
    /// </summary>
    public ICommand ClusterClickedCommand
    {
      get
      {
        return new MvxCommand<IClusterViewModel>(vm =>
          {
            int desiredZoomLevel = MinimumZoomLevel;
            if (vm.Count > 1 && ZoomLevel < desiredZoomLevel - 0.1)
            {
              SetMapViewAction.Invoke(new Tuple<double, double>(vm.Latitude, vm.Longitude), desiredZoomLevel);
            }
            else
            {
              HighlightedCluster = vm;
            }
          });
      }
    }

    /// <summary>
    /// A tap on empty map clears the highlight, which also hides the previews.
    /// </summary>
    public ICommand MapClickedCommand
    {
      get
      {
        return new MvxCommand(() =>
          {
            HighlightedCluster = null;
          });
      }
    }

    #endregion

    #region Location

    /// <summary>
    /// Runs on the main thread and ignores null fixes. A move of more than half the search radius
    /// triggers a new search when searching around the current location with results showing; for
    /// example with a 1000 m radius a 600 m move exceeds 500 m. The first fix centres and zooms the
    /// map, checks night view and starts the first search.
    /// </summary>
    private void LocationChanged(MvxGeoLocation mvxGeoLocation)
    {
      InvokeOnMainThread(() =>
      {
        if (mvxGeoLocation != null)
        {
          bool needToResearch = false;
          if (CurrentLocation != null)
          {
            if (MathUtil.CalculateHaversineInKm(CurrentLocation.Item1, CurrentLocation.Item2, mvxGeoLocation.Coordinates.Latitude, mvxGeoLocation.Coordinates.Longitude) * 1000 > Radius.ToMeter() / 2.0)
            {
              needToResearch = true;
            }
          }

          CurrentLocation = new Tuple<double, double>(mvxGeoLocation.Coordinates.Latitude, mvxGeoLocation.Coordinates.Longitude);
          if (!_locationSet)
          {
            _locationSet = true;
            MapCenter = CurrentLocation;
            int zoomLevel = GetIdealZoomLevelForDistance();
            if (SetMapViewAction == null)
            {
              // The view is not attached yet, so the move is queued; it re-reads CurrentLocation
              // when it runs but uses the zoom computed now.
              InitActions.Add(() =>
              {
                MapCenter = CurrentLocation;
                SetMapViewAction.Invoke(CurrentLocation, zoomLevel);
              });
            }
            else
            {
              SetMapViewAction.Invoke(MapCenter, zoomLevel);
            }

            // Setting ZoomLevel here also schedules the debounced reclustering.
            ZoomLevel = zoomLevel;

            CheckNightView();

            StartSearchCommand.Execute(null);
          }

          if (needToResearch && SearchUseCurrentLocation && ShowResults)
          {
            StartSearchCommand.Execute(null);
          }
        }
      }, true);
    }
    /// <summary>
    /// Makes the first-fix setup run once per instance.
    /// </summary>
    private bool _locationSet = false;

    /// <summary>
    /// Needs SetMapViewAction to be set; moves back to the current centre at the fitted zoom.
    /// </summary>
    public void ResetZoomLevel()
    {
      SetMapViewAction.Invoke(MapCenter, GetIdealZoomLevelForDistance());
    }

    public bool HasLocation
    {
      get { return CurrentLocation != null; }
    }

    /// <summary>
    /// Stored on the playground; notifications are raised only when a playground exists to hold the
    /// value.
    /// </summary>
    public Tuple<double, double> CurrentLocation
    {
      get { return SearchPlayground?.CurrentLocation; }
      set
      {
        if (SearchPlayground != null)
        {
          SearchPlayground.CurrentLocation = value;
          RaisePropertyChanged(() => CurrentLocation);
          RaisePropertyChanged(() => HasLocation);
        }
      }
    }

    #endregion

    #region Search

    /// <summary>
    /// Turning this on also rewrites the location box to the current-location label; turning it off
    /// leaves the text as is.
    /// </summary>
    public bool SearchUseCurrentLocation
    {
      get { return SearchPlayground?.UseCurrentLocation ?? false; }
      set
      {
        if (SearchPlayground == null) return;

        SearchPlayground.UseCurrentLocation = value;

        if (SearchUseCurrentLocation)
        {
          SearchLocationInput = CurrentLocationText;
          RaisePropertyChanged(() => SearchLocationInput);
        }
      }
    }

    /// <summary>
    /// Turning this on rewrites the location box to the map-area label, which
    /// IsEditingSearchLocation later uses to recognise this mode.
    /// </summary>
    public bool SearchUseCurrentMapArea
    {
      get { return SearchPlayground?.UseCurrentMapArea ?? false; }
      set
      {
        if (SearchPlayground == null) return;

        SearchPlayground.UseCurrentMapArea = value;

        if (SearchUseCurrentMapArea)
        {
          SearchLocationInput = CurrentMapAreaText;
          RaisePropertyChanged(() => SearchLocationInput);
        }
      }
    }

    public string CurrentLocationText
    {
      get { return Strings.UI_CURRENT_LOCATION; }
    }

    public string SearchLocationPlaceholder
    {
      get { return Strings.UI_SEARCH_LOCATION_HINT; }
    }

    /// <summary>
    /// This setter raises nothing itself; the callers in this class raise SearchLocationInput after
    /// setting it.
    /// </summary>
    public string SearchLocationInput
    {
      get { return SearchPlayground?.SearchLocationInput; }
      set
      {
        if (SearchPlayground != null)
        {
          SearchPlayground.SearchLocationInput = value;
        }
      }
    }

    private bool _isEditingSearchLocation;
    /// <summary>
    /// Entering edit mode clears the box if it only shows a mode label, so the user types fresh.
    /// Leaving edit mode derives the mode from the text: the map-area label means map area; blank
    /// text or the current-location label means current location; any other text leaves both off,
    /// so StartSearchCommand parses or geocodes it.
    /// </summary>
    public bool IsEditingSearchLocation
    {
      get { return _isEditingSearchLocation; }
      set
      {
        _isEditingSearchLocation = value;
        RaisePropertyChanged(() => IsEditingSearchLocation);
        RaisePropertyChanged(() => ShouldShowSearchSuggestions);

        if (IsEditingSearchLocation)
        {
          if (SearchUseCurrentLocation || SearchUseCurrentMapArea)
          {
            SearchLocationInput = "";
            RaisePropertyChanged(() => SearchLocationInput);
          }
        }
        else
        {
          SearchUseCurrentMapArea = SearchLocationInput == CurrentMapAreaText;

          if (SearchUseCurrentMapArea)
          {
            SearchUseCurrentLocation = false;
          }
          else
          {
            SearchUseCurrentLocation = string.IsNullOrWhiteSpace(SearchLocationInput) || SearchLocationInput == CurrentLocationText;
          }
        }
      }
    }

    public ICommand CurrentLocationOptionClickCommand
    {
      get
      {
        return new MvxCommand(() =>
        {
          SearchUseCurrentLocation = true;
          SearchUseCurrentMapArea = false;
          IsEditingSearchLocation = false;
          SearchSuggestions.Clear();
          StartSearchCommand.Execute(null);
        });
      }
    }

    public ICommand CurrentMapAreaOptionClickCommand
    {
      get
      {
        return new MvxCommand(() =>
        {
          SearchUseCurrentLocation = false;
          SearchUseCurrentMapArea = true;
          IsEditingSearchLocation = false;
          StartSearchCommand.Execute(null);
        });
      }
    }

    #endregion

    #region Preview

    private bool _showPreviews;
    /// <summary>
    /// Previews show only in map mode with a highlighted ClusterViewModel supplying entries.
    /// </summary>
    private void CheckShowPreviews()
    {
      ShowPreviews = _previews != null && _showMap;
    }

    public bool ShowPreviews
    {
      get { return _showPreviews; }
      set
      {
        _showPreviews = value;
        RaisePropertyChanged(() => ShowPreviews);
        RaisePropertyChanged(() => HidePreviews);
      }
    }

    public bool HidePreviews
    {
      get { return !ShowPreviews; }
    }

    /// <summary>
    /// Always notifies, even when unchanged; the value drives the two buttons and the "&gt; "
    /// prefix.
    /// </summary>
    public bool ShowFullScreenPreviews
    {
      get
      {
        return _showFullScreenPreviews;
      }
      set
      {
        _showFullScreenPreviews = value;

        RaisePropertyChanged(nameof(ShowFullScreenPreviews));
        RaisePropertyChanged(() => ShowListButton);
        RaisePropertyChanged(() => ShowMapButton);
        RaisePropertyChanged(() => PreviewResultString);
      }
    }

    public string ShowFullListText
    {
      get { return Strings.UI_FULL_LIST; }
    }

    /// <summary>
    /// Collapses the previews, then switches to the list.
    /// </summary>
    public ICommand ShowFullListCommand
    {
      get
      {
        return new MvxCommand(() =>
        {
          ShowFullScreenPreviews = false;
          ShowMap = false;
        });
      }
    }

    private bool _showFullScreenPreviews = false;

    private List<Entry> _previews;

    public List<Entry> Previews
    {
      get { return _previews; }
    }

    /// <summary>
    /// Takes the entries of the highlighted cluster, or null when nothing is highlighted, and
    /// updates the dependent properties.
    /// </summary>
    public void RefreshPreviews()
    {
      _previews = (_highlightedCluster as ClusterViewModel)?.Entries;
      RaisePropertyChanged(() => Previews);
      RaisePropertyChanged(() => PreviewResultString);
      CheckShowPreviews();
    }

    /// <summary>
    /// Empty when there is nothing to preview; otherwise the singular text or the formatted count,
    /// for example 3 gives UI_RESULTS_FORMATTER with 3, prefixed with "&gt; " in full-screen mode.
    /// </summary>
    public string PreviewResultString
    {
      get
      {
        if (Previews == null || Previews.Count == 0)
        {
          return "";
        }

        string prefix = "";
        if (ShowFullScreenPreviews)
        {
          prefix = "> ";
        }

        return prefix + (Previews.Count == 1 ? Strings.UI_RESULT_SINGLE : string.Format(Strings.UI_RESULTS_FORMATTER, Previews.Count));
      }
    }

    #endregion

    #region Search and Searching

    /// <summary>
    /// Resolved on every access and null after ClearCurrentPlayground.
    /// </summary>
    public SearchPlayground SearchPlayground
    {
      get { return Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground; }
    }

    /// <summary>
    /// The manager owns the current search; this wrapper only reads and writes it.
    /// </summary>
    private Obnevio.Mobile.Core.Model.BusinessLayer.Search.Search CurrentSearch
    {
      get { return Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearch; }
      set { Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearch = value; }
    }

    /// <summary>
    /// Item1 is the replaced search and loses the Refreshed handler; Item2 is the new one and gains
    /// it. For geolocation searches, tracking stops unless the search uses the current location.
    /// The centre marker, radius and map position are then updated on the main thread.
    /// </summary>
    private void OnCurrentSearchChanged(object sender, Tuple<Obnevio.Mobile.Core.Model.BusinessLayer.Search.Search, Obnevio.Mobile.Core.Model.BusinessLayer.Search.Search> e)
    {
      if (e.Item1 != null)
      {
        e.Item1.Refreshed -= OnSearchRefreshed;
      }

      if (e.Item2 != null)
      {
        e.Item2.Refreshed += OnSearchRefreshed;

        if (SearchPlayground.HasGeoLocationSearch)
        {
          if (!SearchPlayground.UseCurrentLocation)
          {
            IsTracking = false;
          }

          InvokeOnMainThread(() =>
          {
            var searchCenter = new Tuple<double, double>(SearchPlayground.Latitude, SearchPlayground.Longitude);
            ShowSearchCenter = !SearchUseCurrentLocation;
            SearchCenter = searchCenter;
            // SearchRadius must be set before the next line, because GetIdealZoomLevelForDistance
            // reads it to fit the circle.
            SearchRadius = Radius.ToMeter();
            SetMapViewAction?.Invoke(IsTracking ? null : searchCenter, GetIdealZoomLevelForDistance());
          }, true);
        }
      }

      RefreshUi();
    }

    /// <summary>
    /// Once results are ready and the listing is missing or bound to another search, the listing is
    /// re-initialized for the current search's listing ID, which leads to listing_Refreshed and
    /// reclustering.
    /// </summary>
    private void OnSearchRefreshed(object sender, EventArgs e)
    {
      if (ShowResults && (InternalListing == null || InternalListing.Search != CurrentSearch))
      {
        var initParameter = new EntryListingViewModelParameter()
        {
          ListingID = SearchListing.GetListingID(CurrentSearch.SearchId),
          IsFirst = Context.IsFirst,
          ShowDocument = true,
          ShowFolder = true,
          IsFromLibrary = false,
        };
        OldInit(initParameter);
      }

      RefreshUi();
    }

    /// <summary>
    /// Pass-through to the playground; changes made elsewhere reach the UI through
    /// OnCurrentSearchPlaygroundPropertyChanged.
    /// </summary>
    public string SearchString
    {
      get { return SearchPlayground.SearchString; }
      set { SearchPlayground.SearchString = value; }
    }

    public string SearchButtonText
    {
      get { return Strings.UI_SEARCH; }
    }

    public string SearchPlaceholder
    {
      get { return Strings.UI_SEARCH; }
    }

    public SearchDistance Radius
    {
      get { return SearchPlayground.Distance; }
      set
      {
        SearchPlayground.Distance = value;
        RaisePropertyChanged(() => RadiusText);
      }
    }

    public string RadiusText
    {
      get { return Radius.ToString(); }
    }

    /// <summary>
    /// Lists DefaultDistanceOptions with the current radius marked. The chosen index is looked up
    /// in the same list again, so its order must stay the same while the dialog is open. A pick
    /// sets the radius and searches again; cancelling changes nothing.
    /// </summary>
    public ICommand PickDistanceCommand
    {
      get
      {
        return new MvxCommand(() =>
        {
          DialogViewPresenter.ShowDialog<ListPickerDialogResult<ListPickerDialogItem>>(new TextListPickerDialogViewModel()
          {
            Title = Strings.UI_RADIUS,
            Items = Mvx.IoCProvider.Resolve<ISearchManager>().DefaultDistanceOptions.Select((SearchDistance distance, int index) =>
              new ListPickerDialogItem()
              {
                ItemId = index,
                ItemText = distance.ToString(),
                IsSelected = Radius == distance
              }).ToList(),
          },
          (ListPickerDialogResult<ListPickerDialogItem> result) =>
          {
            if (!result.IsCanceled)
            {
              Radius = Mvx.IoCProvider.Resolve<ISearchManager>().DefaultDistanceOptions[result.SelectedIndex];
              StartSearchCommand.Execute(null);
            }
          });
        });
      }
    }

    public string MoreText
    {
      get { return Strings.UI_MORE; }
    }

    /// <summary>
    /// Opens the full search editor in edit mode, flagged as coming from the map.
    /// </summary>
    public ICommand MoreCommand
    {
      get
      {
        return new MvxCommand(() =>
        {
          NavigatePublic<CreateSearchViewModel, CreateSearchViewModelParameter>(new CreateSearchViewModelParameter { ShowFromMap = true, IsEditingSearch = true });
        });
      }
    }

    /// <summary>
    /// Hidden while a search runs, while tracking, or when zoomed out below 10; no current search
    /// counts as not running.
    /// </summary>
    public bool ShowSearchInCurrentAreaButton
    {
      get
      {
        return CurrentSearch?.InProgress != true && !IsTracking && ZoomLevel >= 10;
      }
    }
    public string SearchInCurrentAreaText
    {
      get { return Strings.UI_REDO_SEARCH_IN_CURRENT_AREA; }
    }

    public string CurrentMapAreaText
    {
      get { return Strings.UI_CURRENT_MAP_AREA; }
    }

    /// <summary>
    /// Hook for the view, invoked just before a search object is built.
    /// </summary>
    public Action SearchStarted { get; set; }

    /// <summary>
    /// Searches around the current map centre and switches to map-area mode, which also relabels
    /// the location box; it registers this instance as the manager's current map view model.
    /// </summary>
    public ICommand SearchInCurrentAreaCommand
    {
      get
      {
        return new MvxCommand(async () =>
        {
          await _searchSemaphore.WaitAsync();
          try
          {
            // A running search makes this request a no-op; the finally block still releases the
            // gate.
            if (CurrentSearch != null && CurrentSearch.InProgress)
            {
              return;
            }

            SearchStarted?.Invoke();

            Mvx.IoCProvider.Resolve<ISearchManager>().CurrentMapListingViewModel = this;

            SearchUseCurrentMapArea = true;
            SearchUseCurrentLocation = false;
            SearchPlayground.Latitude = MapCenter.Item1;
            SearchPlayground.Longitude = MapCenter.Item2;
            CurrentSearch = SearchPlayground.GetSearchObject();
            CurrentSearch.CreateSearch();
          }
          finally
          {
            _searchSemaphore.Release();
          }
        });
      }
    }

    /// <summary>
    /// The first call after SkipInitialSearch is consumed without searching; that branch sits
    /// before the try, so it releases the gate itself. Otherwise the centre comes from the map
    /// area, the typed text, or the device location, in that order of checks, and any error exits
    /// without creating a search.
    /// </summary>
    public ICommand StartSearchCommand
    {
      get
      {
        return new MvxCommand(async () =>
        {
          await _searchSemaphore.WaitAsync();

          if (SearchPlayground.SkipInitialSearch)
          {
            SearchPlayground.SkipInitialSearch = false;
            _searchSemaphore.Release();
            return;
          }

          try
          {
            if (CurrentSearch != null && CurrentSearch.InProgress)
            {
              return;
            }

            SearchStarted?.Invoke();

            Mvx.IoCProvider.Resolve<ISearchManager>().CurrentMapListingViewModel = this;

            if (SearchUseCurrentMapArea)
            {
              SearchPlayground.Latitude = MapCenter.Item1;
              SearchPlayground.Longitude = MapCenter.Item2;
            }
            else if (!SearchUseCurrentLocation)
            {
              // Accepts "lat, lon" with optional leading minus and fraction, e.g. "47.5, -122.3"
              // gives groups 1 and 3 as "47.5" and "-122.3". The dot is escaped, so only a literal
              // dot separates the fraction.
              Regex regex = new Regex(@"^(-?\d+(\.\d+)?)\s*,\s*(-?\d+(\.\d+)?)$");
              Match match = regex.Match(SearchLocationInput);
              if (match != null && match.Success)
              {
                string latitudeText = match.Groups[1].Value;
                string longitudeText = match.Groups[3].Value;

                // Invariant culture makes "47.5" parse as 47.5 even on devices whose culture uses
                // a comma as the decimal separator.
                SearchPlayground.Latitude = double.Parse(latitudeText, CultureInfo.InvariantCulture);
                SearchPlayground.Longitude = double.Parse(longitudeText, CultureInfo.InvariantCulture);
              }
              else
              {
                if (_locationApiProvider == null)
                {
                  ShowError(Strings.MSG_ERROR_MAP_API_NOT_SET);
                  return;
                }

                // Geocodes the typed place with the map centre passed along; a null result shows
                // an error and no search starts.
                Tuple<double, double, string> geoInfo = await _locationApiProvider.DoGeoSearchAsync(SearchLocationInput, MapCenter);
                if (geoInfo == null)
                {
                  ShowError(Strings.MSG_ERROR_SEARCH_LOCATION);
                  return;
                }
                SearchPlayground.Latitude = geoInfo.Item1;
                SearchPlayground.Longitude = geoInfo.Item2;
              }
            }
            else
            {
              // Current-location mode needs a fix; without one it shows an error and returns, and
              // the finally block releases the gate.
              if (!HasLocation)
              {
                ShowError(Strings.MSG_CURRENT_LOCATION_UNAVAILABLE);
                return;
              }
              SearchPlayground.Latitude = CurrentLocation.Item1;
              SearchPlayground.Longitude = CurrentLocation.Item2;
            }

            // Builds the search from the playground whose coordinates were just set, then starts
            // it.
            CurrentSearch = SearchPlayground.GetSearchObject();
            CurrentSearch.CreateSearch();
          }
          finally
          {
            _searchSemaphore.Release();
          }
        });
      }
    }

    /// <summary>
    /// Re-notifies the three search texts for callers that changed the playground elsewhere.
    /// </summary>
    public void RefreshSearchUI()
    {
      RaisePropertyChanged(() => SearchString);
      RaisePropertyChanged(() => SearchLocationInput);
      RaisePropertyChanged(() => RadiusText);
    }

    /// <summary>
    /// After the base refresh, on the main thread: an uninitialized listing empties
    /// StreamedResults, a streamed one appends only new rows (for example 20 held and 40 total
    /// appends 20 to 39), then markers are reclustered.
    /// </summary>
    protected override void listing_Refreshed(object sender, EventArgs e)
    {
      base.listing_Refreshed(sender, e);
      RaisePropertyChanged(() => ShowResultString);
      RaisePropertyChanged(() => SearchResultString);
      RaisePropertyChanged(() => CanLoadMore);

      InvokeOnMainThread(async () =>
      {
        if (!Initialized)
        {
          StreamedResults.Clear();
        }
        else if (IsStreamed && TotalRows > StreamedResults.Count)
        {
          for (int i = StreamedResults.Count; i < TotalRows; i++)
          {
            StreamedResults.Add(this[i]);
          }
        }

        await DoClustering();
      }, true);
    }

    public ICommand ClearSearchCommand
    {
      get
      {
        // Empties the box through the setter, which raises no notification itself.
        return new MvxCommand(() => SearchLocationInput = "");
      }
    }

    /// <summary>
    /// These properties are computed from CurrentSearch and have no setters, so each search event
    /// re-notifies them together.
    /// </summary>
    private void RefreshUi()
    {
      RaisePropertyChanged(() => InProgress);
      RaisePropertyChanged(() => ShouldShowMenu);
      RaisePropertyChanged(() => ShowResults);
      RaisePropertyChanged(() => Initialized);
      RaisePropertyChanged(() => IsLoading);
      RaisePropertyChanged(() => IsEmpty);
      RaisePropertyChanged(() => IsStreamed);
      RaisePropertyChanged(() => ShowSearchInCurrentAreaButton);
    }

    public bool InProgress
    {
      get { return CurrentSearch != null && CurrentSearch.InProgress; }
    }

    /// <summary>
    /// Results count as ready only for a search that has finished and has a non-blank cache ID.
    /// </summary>
    public bool ShowResults
    {
      get { return !InProgress && CurrentSearch != null && !string.IsNullOrWhiteSpace(CurrentSearch.SearchCacheId); }
    }

    /// <summary>
    /// Zero gives the no-results text, one the singular text, and more the formatted count.
    /// </summary>
    public string SearchResultString
    {
      get
      {
        if (TotalRows == 0)
        {
          return Strings.UI_NO_RESULTS_FOUND;
        }

        if (TotalRows == 1)
        {
          return Strings.UI_ENTRY_FOUND;
        }

        return string.Format(Strings.UI_ENTRIES_FOUND, TotalRows);
      }
    }

    public bool ShowResultString
    {
      get { return false; }
    }

    public override bool ShouldShowMenu
    {
      get { return base.ShouldShowMenu && ShowResults; }
    }

    public string CancelButtonText
    {
      get { return Strings.UI_CANCEL; }
    }

    /// <summary>
    /// The manager is cleared before CancelSearch runs on the saved reference, so it no longer
    /// holds the cancelled search; the radius is reset to 0.
    /// </summary>
    public ICommand CancelSearchCommand
    {
      get
      {
        return new MvxCommand(() =>
        {
          if (CurrentSearch == null)
          {
            return;
          }

          Obnevio.Mobile.Core.Model.BusinessLayer.Search.Search searchToBeCancelled = CurrentSearch;
          CurrentSearch = null;
          searchToBeCancelled.CancelSearch();

          SearchRadius = 0;
        });
      }
    }

    public bool IsContextHitSearch
    {
      get { return !string.IsNullOrWhiteSpace(SearchString); }
    }

    public bool IsStreamed
    {
      get { return CurrentSearch?.Streamed ?? false; }
    }

    /// <summary>
    /// Only streamed searches with ready results can load more; a null listing compares unequal to
    /// false, so it yields false.
    /// </summary>
    public bool CanLoadMore
    {
      get
      {
        if (ShowResults && (CurrentSearch?.Streamed ?? false))
        {
          return InternalListing?.IsCompleted == false;
        }

        return false;
      }
    }

    /// <summary>
    /// The next page index equals the pages already held, for example pages 0 to 2 give 3; the idle
    /// check keeps taps during a download from requesting it twice.
    /// </summary>
    public ICommand LoadMoreCommand
    {
      get
      {
        return new MvxCommand(() =>
        {
          if (CanLoadMore && InternalListing.IsIdle)
          {
            InternalListing.DownloadPage(InternalListing.Pages.Count);
          }
        });
      }
    }

    #endregion

    public ObservableCollection<string> SearchSuggestions { get; set; }

    /// <summary>
    /// Runs only while editing, with suggestions not suppressed and a provider present.
    /// PreventSearchSuggestions is reset after every call, so one suppression covers exactly one
    /// call. Two of the three listed provider types query autocomplete; the third, or a null reply,
    /// leaves the old suggestions in place.
    /// </summary>
    public void SyncSearchSuggestions()
    {
      if (IsEditingSearchLocation && !PreventSearchSuggestions && _locationApiProvider != null)
      {
        InvokeOnMainThread(async () =>
        {
          string[] searchResultList = null;

          switch (Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurrentMapProvider)
          {
            case MapProviderType.Bing:
              searchResultList = await _locationApiProvider?.Autocomplete(SearchLocationInput, CurrentLocation);
              break;
            case MapProviderType.Apple:
              searchResultList = null;
              break;
            case MapProviderType.Google:
              searchResultList = await _locationApiProvider?.Autocomplete(SearchLocationInput, CurrentLocation);
              break;
          }

          // Keeps at most five distinct suggestions in reply order; for example A, B, A, C, D, E,
          // F gives A, B, C, D, E.
          Dictionary<int, string> dict = new Dictionary<int, string>();
          if (searchResultList != null)
          {
            SearchSuggestions.Clear();
            for(int i = 0; i < searchResultList.Length; i++)
            {
              var searchResult = searchResultList[i];
              if (!dict.ContainsValue(searchResult))
              {
                SearchSuggestions.Add(searchResult);
                dict.Add(i, searchResult);
              }
              if (dict.Count >= 5)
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
    /// Suppresses the next suggestion sync, then searches; a null item keeps the typed text but
    /// still searches.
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
          StartSearchCommand.Execute(null);
        });
      }
    }

    /// <summary>
    /// Shown only while editing and when at least one suggestion exists.
    /// </summary>
    public bool ShouldShowSearchSuggestions
    {
      get { return IsEditingSearchLocation && SearchSuggestions.Count > 0; }
    }

    public bool PreventSearchSuggestions { get; set; }

    public bool ShouldNotEditSearchBar
    {
      get
      {
        return !IsEditingSearchLocation;
      }
    }

    /// <summary>
    /// A back button is shown only for a playground with a preconfigured search type.
    /// </summary>
    public bool ShouldShowBackButton
    {
      get { return !string.IsNullOrEmpty(SearchPlayground.PreconfiguredSearchType); }
    }
  }
}
