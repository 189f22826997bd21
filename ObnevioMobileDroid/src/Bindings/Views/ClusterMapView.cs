/*
 * Wraps a native map control in a RelativeLayout and lays map-style, track, redo-search,
 * map-picker and layer-picker buttons over it. The view exposes bindable properties, commands and
 * events, and most of them forward to the map provider. Initialize runs from every constructor. It
 * gets the provider from MapProviderFactory and adds the provider's control first, so the buttons
 * added later draw on top. It then subscribes to the provider's change events and places the
 * buttons according to which optional interfaces the provider implements. Taps reach OnClick,
 * which runs the bound commands or, for the two pickers, opens a map list dialog or navigates to a
 * layer page. Backing fields keep the last bound values, and the redo-search button's visibility
 * is recomputed from several of them whenever tracking, user movement or the map region changes.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Droid.Control;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Metadata;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    using View = Android.Views.View;
    /// <summary>
    /// Registers the Java class name, so Android layouts and Java code can create this view under
    /// that name.
    /// </summary>
    [Android.Runtime.Register("obnevio.mobile.droid.bindings.views.ClusterMapView")]
    public class ClusterMapView : RelativeLayout, View.IOnClickListener
    {
        #region fields
        /// <summary>
        /// button to pick a map
        /// button to pick layers
        /// button to redo search
        /// </summary>
        private const int PickMapButtonId = 1000;
        /// <summary>
        /// These fixed ids are the targets of the RelativeLayout Below rules for the buttons that
        /// stack in the right-hand column.
        /// </summary>
        private const int PickLayersButtonId = 2000;
        private const int RedoSearchButtonId = 3000;

        private ImageButton _pickMapButton;
        private ImageButton _pickLayersButton;
        private Button _satelliteButton;
        private Button _roadButton;
        private ImageButton _trackButton;
        private Button _redoSearchButton;
        /// <summary>
        /// Decides which style button UpdateMapStyle highlights; it starts false, so the road
        /// button is highlighted first.
        /// </summary>
        private bool _showSatellite;
        /// <summary>
        /// The track and style buttons start visible even though this field starts false; only a
        /// set of ShowControls changes their visibility.
        /// </summary>
        private bool _showControls;
        private bool _showSearchInCurrentAreaButton;
        private bool _showNightView;
        /// <summary>
        /// Mirrors IsTracking; the setter compares against it and does nothing when the value is
        /// unchanged.
        /// </summary>
        private bool _isTracking;
        /// <summary>
        /// Local copies that the CurrentLocation and SearchCenter getters return, even when no
        /// provider exists.
        /// </summary>
        private Tuple<double, double> _currentLocation;
        private Tuple<double, double> _searchCenter;
        private bool _showSearchCenter;

        /// <summary>
        /// Null when the factory gives no provider; most members then fall back to their stored
        /// fields or fixed defaults.
        /// </summary>
        public IDroidMapProvider MapProvider { get; private set; }
        #endregion

        #region constructors
        /// <summary>
        /// Every constructor ends in Initialize, so the map control and buttons are built however
        /// Android or code creates the view.
        /// </summary>
        public ClusterMapView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            Initialize();
        }

        public ClusterMapView(Context context) : base(context)
        {
            Initialize();
        }

        public ClusterMapView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public ClusterMapView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        public ClusterMapView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }
        #endregion

        #region methods
        /// <summary>
        /// Builds the whole view once per instance. The native map is stretched to fill the layout
        /// and added before any button so it lies underneath. Without a provider, an error is shown
        /// and the method returns before any button exists, and the null checks on the button
        /// fields elsewhere depend on that.
        /// </summary>
        private void Initialize()
        {
            /// get map provider
            MapProvider = MapProviderFactory.GetMapProvider(Context);
            // Only with a provider are the events subscribed and the buttons built; each
            // subscription below is removed again in Dispose, so any new one needs a matching
            // removal there.
            if (MapProvider != null)
            {
                /// set the map
                MapProvider.NativeControl.LayoutParameters = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
                this.AddView(MapProvider.NativeControl);

                /// check whether the map provider change the location from user interaction
                MapProvider.PositionMovedByUserChanged += OnPositionMovedByUser;

                /// check whether the tracking is canceled from user
                MapProvider.IsTrackingChanged += OnIsTrackingChanged;

                /// check if zoom level changed
                MapProvider.ZoomLevelChanged += OnZoomLevelChanged;

                /// check if map center changed
                MapProvider.MapCenterChanged += OnMapCenterChanged;
            }
            else
            {
                // Without a provider no buttons are created, so properties that touch the button
                // fields directly, such as SatelliteText or SearchInCurrentAreaText,
                // will throw afterwards.
                BaseViewModel.Instance.ShowError(BaseApp.GetString("MSG_ERROR_MAP_API_NOT_SET"), null);
                return;
            }

            /// Add buttons
            _satelliteButton = new Button(Context, null, Resource.Style.EsriMapButton);
            _satelliteButton.SetOnClickListener(this);
            // Pixel values converted from 5 dp and 2 dp, shared as horizontal and vertical padding
            // by the satellite and road buttons.
            int padding = Setup.ConvertDpToPixel(5);
            int paddingY = Setup.ConvertDpToPixel(2);
            _satelliteButton.SetPadding(padding, paddingY, padding, paddingY);
            // The satellite button sits at the bottom left, 8 dp from the left edge and 36 dp up
            // from the bottom.
            var satelliteParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            {
                LeftMargin = Setup.ConvertDpToPixel(8),
                BottomMargin = Setup.ConvertDpToPixel(36),
            };
            satelliteParams.AddRule(LayoutRules.AlignParentBottom);
            _satelliteButton.LayoutParameters = satelliteParams;
            // The satellite button gets its own generated id; the road button's RightOf rule is
            // resolved against that id.
            _satelliteButton.Id = View.GenerateViewId();
            this.AddView(_satelliteButton);

            _roadButton = new Button(Context, null, Resource.Style.EsriMapButton);
            _roadButton.SetOnClickListener(this);
            _roadButton.SetPadding(padding, paddingY, padding, paddingY);
            // The road button keeps the same 36 dp bottom margin so both style buttons line up on
            // one row.
            var roadParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            {
                BottomMargin = Setup.ConvertDpToPixel(36)
            };
            roadParams.AddRule(LayoutRules.AlignParentBottom);
            roadParams.AddRule(LayoutRules.RightOf, _satelliteButton.Id);
            _roadButton.LayoutParameters = roadParams;
            this.AddView(_roadButton);

            // Providers that cannot switch map style hide both style buttons with Gone, which also
            // removes them from the layout.
            if (MapProvider != null && MapProvider.SupportSwitchMapStyle == false) 
            {
                _satelliteButton.Visibility = ViewStates.Gone;
                _roadButton.Visibility = ViewStates.Gone;
            }

            // The redo-search button gets the fixed RedoSearchButtonId because the picker and
            // track buttons are placed Below it.
            _redoSearchButton = new Button(Context, null, Resource.Style.EsriMapButton)
            {
                TextAlignment = TextAlignment.Gravity,
                Gravity = GravityFlags.Center,
                Id = RedoSearchButtonId
            };
            _redoSearchButton.SetOnClickListener(this);
            // This padding is 5 raw pixels, not dp-converted like the style buttons' padding.
            _redoSearchButton.SetPadding(5, 5, 5, 5);
            // An alpha of 153 out of 255 gives a white background at 60% opacity, so the map shows
            // through.
            _redoSearchButton.SetBackgroundColor(Color.Argb(153, 255, 255, 255));

            // The button has no vertical rule, so it sits at the top. On tablets it wraps its text
            // and hugs the right edge; on other devices it spans the full width at 40 dp high.
            if (BaseApp.Device == DeviceType.Tablet)
            {
                var redoParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                redoParams.AddRule(LayoutRules.AlignParentRight);
                _redoSearchButton.LayoutParameters = redoParams;
            }
            else
            {
                _redoSearchButton.LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, Setup.ConvertDpToPixel(40));
            }
            this.AddView(_redoSearchButton);

            // The map picker exists only for providers that hold several maps: a 48 dp square,
            // right-aligned, below the redo-search button.
            if (MapProvider is IContainMultipleMaps)
            {
                _pickMapButton = new ImageButton(Context, null, Resource.Style.MapButton);
                _pickMapButton.SetOnClickListener(this);
                _pickMapButton.Id = PickMapButtonId;
                var mapParams = new RelativeLayout.LayoutParams(Setup.ConvertDpToPixel(48), Setup.ConvertDpToPixel(48))
                {
                    LeftMargin = Setup.ConvertDpToPixel(10)
                };
                mapParams.AddRule(LayoutRules.Below, RedoSearchButtonId);
                mapParams.AddRule(LayoutRules.AlignParentRight);
                // SetMargins replaces all four margins, so the 10 dp LeftMargin from the
                // initializer becomes 0, and the top and right margins become 10 raw pixels.
                mapParams.SetMargins(0, 10, 10, 0);
                _pickMapButton.LayoutParameters = mapParams;
                this.AddView(_pickMapButton);
                _pickMapButton.SetImageResource(Resource.Drawable.ic_map_flym_40dp);
            }

            // The layer picker exists only for providers with layers and stacks under the map
            // picker when there is one, otherwise directly under the redo-search button.
            if (MapProvider is IContainLayers)
            {
                _pickLayersButton = new ImageButton(Context, null, Resource.Style.MapButton);
                _pickLayersButton.SetOnClickListener(this);
                _pickLayersButton.Id = PickLayersButtonId;
                var layerParams = new RelativeLayout.LayoutParams(Setup.ConvertDpToPixel(48), Setup.ConvertDpToPixel(48))
                {
                    LeftMargin = Setup.ConvertDpToPixel(-5)
                };
                layerParams.AddRule(LayoutRules.AlignParentRight);
                // When it stacks under the map picker there is no top gap; the 10 px top gap is
                // used only when it follows the redo-search button directly.
                if (_pickMapButton != null)
                {
                    layerParams.AddRule(LayoutRules.Below, PickMapButtonId);
                    layerParams.SetMargins(0, 0, 10, 0);
                }
                else
                {
                    layerParams.AddRule(LayoutRules.Below, RedoSearchButtonId);
                    layerParams.SetMargins(0, 10, 10, 0);
                }
                _pickLayersButton.LayoutParameters = layerParams;
                this.AddView(_pickLayersButton);
                _pickLayersButton.SetImageResource(Resource.Drawable.ic_layers_24dp);
            }

            // The track button is always created when a provider exists, which is why ShowControls
            // can use it as a sign that a provider is present.
            _trackButton = new ImageButton(this.Context, null, Resource.Style.MapButton);
            _trackButton.SetOnClickListener(this);
            _trackButton.SetImageResource(Resource.Drawable.ic_location_24dp);
            var trackParams = new RelativeLayout.LayoutParams(Setup.ConvertDpToPixel(48), Setup.ConvertDpToPixel(48))
            {
                BottomMargin = Setup.ConvertDpToPixel(30),
                RightMargin = Setup.ConvertDpToPixel(10)
            };
            // With either picker present, the track button joins the right-hand column below its
            // lowest button, checked in the order layers, then map picker; without pickers it goes
            // to the bottom right corner.
            if (MapProvider is IContainLayers || MapProvider is IContainMultipleMaps)
            {
                if (_pickLayersButton != null)
                {
                    trackParams.AddRule(LayoutRules.Below, PickLayersButtonId);
                }
                else if (_pickMapButton != null)
                {
                    trackParams.AddRule(LayoutRules.Below, PickMapButtonId);
                }
                else
                {
                    trackParams.AddRule(LayoutRules.Below, RedoSearchButtonId);
                }
                // SetMargins overwrites the 30 dp bottom and 10 dp right margins from the
                // initializer with a 10 px top gap and a 10 px right gap.
                trackParams.SetMargins(0, 10, 10, 0);
                trackParams.AddRule(LayoutRules.AlignParentRight);
            }
            else
            {
                // On this branch the initializer margins stay in place: 30 dp above the bottom
                // edge and 10 dp from the right edge.
                trackParams.AddRule(LayoutRules.AlignParentBottom);
                trackParams.AddRule(LayoutRules.AlignParentRight);
            }
            _trackButton.LayoutParameters = trackParams;
            this.AddView(_trackButton);
            // Applies the first highlight; ShowSatellite is still false here, so the road button
            // gets the primary color.
            UpdateMapStyle();
        }

        /// <summary>
        /// Only changes the user setting for the current provider; the MapProvider this view
        /// already holds stays as it is.
        /// </summary>
        private void ChangeMapProvider()
        {
            /// get all available map providers
            var availableMapProviders = Mvx.IoCProvider.Resolve<IUserSettingsManager>().AvailableMapProviders;

            // The None provider is skipped; if the list holds nothing else, Google becomes the
            // fallback.
            foreach (var mapProvider in availableMapProviders)
            {
                if (mapProvider != MapProviderType.None)
                {
                    /// use the first non-None map provider
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurrentMapProvider = mapProvider;
                    return;
                }
            }

            /// otherwise use Google
            Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurrentMapProvider = MapProviderType.Google;
        }

        /// <summary>
        /// check whether IsValidLicenseKeySettings or IsValidNamedUserLicenseSettings is true
        /// </summary>
        /// <returns>True if license is loaded to esri</returns>
        private async Task<bool> CheckLicense() 
        {
            // License-key settings take priority over named-user settings; when neither is valid,
            // the method returns false without calling the Esri utility.
            bool esriLicenseLoaded = false;
            var esriManager = Mvx.IoCProvider.Resolve<IEsriUtil>();
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().EsriLicense.IsValidLicenseKeySettings) 
            {
                esriLicenseLoaded = esriManager.SetLicenseKey(Mvx.IoCProvider.Resolve<IUserSettingsManager>().EsriLicense.EsriLicenseKey);
            }
            else if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().EsriLicense.IsValidNamedUserLicenseSettings) 
            {
                // For named users the license comes from an awaited prompt against the configured
                // service URL; a null, empty or whitespace reply leaves the result false.
                string licenseJson = await esriManager.PromptToGetLicense(new Uri(Mvx.IoCProvider.Resolve<IUserSettingsManager>().EsriLicense.EsriServiceUrl));
                if (!string.IsNullOrWhiteSpace(licenseJson)) 
                {
                    esriLicenseLoaded = esriManager.SetLicenseJson(licenseJson);
                }
            }  
            // True only when the matching SetLicenseKey or SetLicenseJson call returned true.
            return esriLicenseLoaded;     
        }

        protected override void Dispose(bool disposing)
        {
            // Handlers are detached only on explicit disposal, so the provider stops calling into
            // this view; on the finalizer path only the base runs.
            if (disposing)
            {
                if (MapProvider != null)
                {
                    MapProvider.PositionMovedByUserChanged -= OnPositionMovedByUser;
                    MapProvider.IsTrackingChanged -= OnIsTrackingChanged;
                    MapProvider.ZoomLevelChanged -= OnZoomLevelChanged;
                    MapProvider.MapCenterChanged -= OnMapCenterChanged;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Re-raises the provider's event as this view's MapCenterChanged, keeping the provider as
        /// sender and replacing the argument with EventArgs.Empty.
        /// </summary>
        private void OnMapCenterChanged(object sender, object e)
        {
            MapCenterChanged?.Invoke(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Same forwarding as for the map center, for zoom changes.
        /// </summary>
        private void OnZoomLevelChanged(object sender, object e)
        {
            ZoomLevelChanged?.Invoke(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Redo-search is Visible only when the binding asks for it, a provider exists, the user
        /// has moved the map and tracking is off; any one false makes it Gone. For example, after
        /// the user pans with ShowSearchInCurrentAreaButton true and IsTracking false it appears,
        /// and turning tracking on hides it again.
        /// </summary>
        private void UpdateRedoSearchButtonVisibility()
        {
            // The field is null when no provider was found, because the button is then never
            // created.
            if (_redoSearchButton == null)
                return;
            _redoSearchButton.Visibility = _showSearchInCurrentAreaButton
                && MapProvider != null
                && MapProvider.PositionMovedByUser
                && !IsTracking
                ? ViewStates.Visible
                : ViewStates.Gone;
        }
        #endregion

        #region properties
        /// <summary>
        /// Clusters and the three command properties below have no local copy: without a provider
        /// the setter drops the value and the getter returns null.
        /// </summary>
        public IList<IClusterViewModel> Clusters 
        {
            get
            {
                return MapProvider?.Clusters;
            }
            set
            {
                if (MapProvider != null)
                {
                    MapProvider.Clusters = value;
                }
            }
        }
        public ICommand ClusterClickedCommand 
        {
            get
            {
                return MapProvider?.ClusterClickedCommand;
            }
            set
            {
                if (MapProvider != null)
                {
                    MapProvider.ClusterClickedCommand = value;
                }
            }
        }
        public ICommand MapClickedCommand 
        {
            get
            {
                return MapProvider?.MapClickedCommand;
            }
            set
            {
                if (MapProvider != null)
                {
                    MapProvider.MapClickedCommand = value;
                }
            }
        }

        public ICommand MapLongClickedCommand
        {
            get
            {
                return MapProvider?.MapLongClickedCommand;
            }
            set
            {
                if (MapProvider != null)
                {
                    MapProvider.MapLongClickedCommand = value;
                }
            }
        }

        public string SatelliteText
        {
            get { return _satelliteButton.Text; }
            set { _satelliteButton.Text = value; }
        }

        public string RoadText
        {
            get { return _roadButton.Text; }
            set { _roadButton.Text = value; }
        }

        /// <summary>
        /// Stores the value, pushes it to the provider, then recolors the style buttons; the value
        /// applies even without a provider, since the early return in UpdateMapStyle covers that
        /// case.
        /// </summary>
        public bool ShowSatellite
        {
            get { return _showSatellite; }
            set
            {
                _showSatellite = value;
                if (MapProvider != null)
                {
                    MapProvider.ShowSatellite = value;
                }
                UpdateMapStyle();
            }
        }

        /// <summary>
        /// Invisible keeps the buttons' layout space, unlike Gone. The style buttons stay Gone when
        /// the provider cannot switch style. The _trackButton check also makes sure MapProvider is
        /// non-null before SupportSwitchMapStyle is read.
        /// </summary>
        public bool ShowControls
        {
            get { return _showControls; }
            set
            {
                _showControls = value;
                if (_trackButton == null)
                    return;
                var visibility = value ? ViewStates.Visible : ViewStates.Invisible;
                _trackButton.Visibility = visibility;
                _satelliteButton.Visibility = _roadButton.Visibility = MapProvider.SupportSwitchMapStyle == false ? ViewStates.Gone : visibility;
            }
        }

        /// <summary>
        /// OnClick runs these with a null parameter and does not change ShowSatellite itself; the
        /// highlight follows only when ShowSatellite is set.
        /// </summary>
        public ICommand SatelliteCommand { get; set; }

        public ICommand RoadCommand { get; set; }

        /// <summary>
        /// Setting this recomputes the redo-search visibility at once, still subject to user
        /// movement and tracking.
        /// </summary>
        public bool ShowSearchInCurrentAreaButton
        {
            get
            {
                return _showSearchInCurrentAreaButton;
            }
            set
            {
                _showSearchInCurrentAreaButton = value;
                UpdateRedoSearchButtonVisibility();
            }
        }

        public string SearchInCurrentAreaText
        {
            get { return _redoSearchButton.Text; }
            set { _redoSearchButton.Text = value; }
        }

        public ICommand SearchInCurrentAreaCommand { get; set; }

        /// <summary>
        /// Paints the active style button with the primary color resource and the other one white;
        /// the road button always exists when the satellite button does, since both are created
        /// together.
        /// </summary>
        private void UpdateMapStyle()
        {
            if (_satelliteButton == null)
                return;
            if (ShowSatellite)
            {
                _satelliteButton.SetBackgroundResource(Resource.Color.smc_primary_color);
                _roadButton.SetBackgroundColor(Color.White);
            }
            else
            {
                _satelliteButton.SetBackgroundColor(Color.White);
                _roadButton.SetBackgroundResource(Resource.Color.smc_primary_color);
            }
        }

        /// <summary>
        /// Sends each button to its own handler; the plain buttons execute their command with a
        /// null parameter, and a command that is not bound is skipped. The method is async void so
        /// the map-picker branch can await loading and the dialog.
        /// </summary>
        public async void OnClick(View v)
        {
            if (v == _satelliteButton)
            {
                SatelliteCommand?.Execute(null);
            }
            else if (v == _roadButton)
            {
                RoadCommand?.Execute(null);
            }
            else if (v == _trackButton)
            {
                ToggleTrackingCommand?.Execute(null);
            }
            else if (v == _redoSearchButton)
            {
                SearchInCurrentAreaCommand?.Execute(null);
            }
            else if (v == _pickMapButton)
            {
                // The map picker ends early, without a dialog, when either the loaded private
                // items or the provider's map list is null.
                var currentMapProvider = MapProvider as IContainMultipleMaps;
                if (currentMapProvider != null)
                {
                    var data = await Mvx.IoCProvider.Resolve<IEsriUtil>().GrabPrivateItems();
                    var maps = currentMapProvider.Maps;
                    if (data == null || maps == null)
                    {                    
                        return;
                    }
                    
                    var dialogService = Mvx.IoCProvider.Resolve<IDialogViewPresenter>();

                    // Dialog items are numbered by their position in maps, and the entry equal to
                    // CurrentMap starts selected; the dialog shows OK and cannot be dismissed by
                    // tapping outside.
                    var viewModel = new MapListPickerDialogViewModel()
                    {
                        Title = BaseApp.GetString("UI_CHOOSE_MAP"),
                        ShowOK = true,
                        CanCancelFromOutside = false,
                        Items = maps.Select((m, ind) => {
                            var dialogItem = new MapPickerDialogItem()
                            {
                                ItemId = ind,
                                ItemText = m.Name,
                                Access = m.Access,
                                Modified = m.Modified,
                                IsSelected = m == currentMapProvider.CurrentMap
                            };
                            return (dialogItem);
                        }).ToList()
                    };
                    
                    var result = await dialogService.ShowDialogAsync<ListPickerDialogResult<MapPickerDialogItem>>(viewModel);
                    // A canceled dialog changes nothing. A null selection is passed on as
                    // MapSelected(null); otherwise SelectedIndex indexes back into the same maps
                    // list, so choosing the third entry selects maps[2].
                    if (!result.IsCanceled)
                    {
                        if (result.SelectedItem == null) 
                        {
                            currentMapProvider.MapSelected(null);
                        }
                        else 
                        {
                            currentMapProvider.MapSelected(maps[result.SelectedIndex]);    
                        }
                    }
                }
            }
            else if (v == _pickLayersButton)
            {
                if (MapProvider is IContainLayers)
                {
                    // The provider object is put into the object storage service, and only the key
                    // that comes back is placed in the MapLayerViewModel request.
                    string pluginKey = Mvx.IoCProvider.Resolve<IObjectStorageService>().StoreObject(MapProvider);
                    BaseViewModel.Instance.NavigatePublic<MapLayerViewModel, MapLayerViewModel.Request>(
                        new MapLayerViewModel.Request()
                        {
                            MapProviderObjectKey = pluginKey
                        });
                }
            }
        }

        /// <summary>
        /// Keeps the value locally and forwards it to the provider when there is one.
        /// </summary>
        public bool ShowNightView
        {
            get { return _showNightView; }
            set
            {
                _showNightView = value;
                if (MapProvider != null)
                {
                    MapProvider.ShowNightView = value;
                }
            }
        }

        public ICommand ToggleTrackingCommand { get; set; }

        /// <summary>
        /// Repeated values are ignored. A new value is stored, forwarded to the provider, and then
        /// the redo-search visibility is refreshed, since that button requires tracking to be off.
        /// </summary>
        public bool IsTracking
        {
            get { return _isTracking; }
            set
            {
                if (_isTracking == value)
                    return;

                _isTracking = value;
                if (MapProvider != null)
                {
                    MapProvider.IsTracking = value;
                }

                UpdateRedoSearchButtonVisibility();
            }
        }

        /// <summary>
        /// Called when the provider reports a tracking change. It runs ToggleTrackingCommand, the
        /// same command the track button runs, instead of setting IsTracking itself, then refreshes
        /// the redo-search visibility.
        /// </summary>
        public void OnIsTrackingChanged(object sender, EventArgs args)
        {
            ToggleTrackingCommand?.Execute(null);
            UpdateRedoSearchButtonVisibility();
        }

        public void OnPositionMovedByUser(object sender, EventArgs args)
        {
            UpdateRedoSearchButtonVisibility();
        }

        public bool HasLocation { get; set; }

        /// <summary>
        /// CurrentLocation, SearchCenter and ShowSearchCenter keep a local copy and also push the
        /// value to the provider, so their getters return the last value set here, not the
        /// provider's.
        /// </summary>
        public Tuple<double, double> CurrentLocation
        {
            get
            {
                return _currentLocation;
            }
            set
            {
                _currentLocation = value;
                if (MapProvider != null)
                {
                    MapProvider.CurrentLocation = value;
                }
            }
        }

        public Tuple<double, double> SearchCenter
        {
            get
            {
                return _searchCenter;
            }
            set
            {
                _searchCenter = value;
                if (MapProvider != null)
                {
                    MapProvider.SearchCenter = value;
                }
            }
        }

        /// <summary>
        /// No local copy: the getter reads the provider and gives 0 without one, and a value set
        /// without a provider is lost.
        /// </summary>
        public double SearchRadius
        {
            get
            {
                return MapProvider?.SearchRadius ?? 0;
            }
            set
            {
                if (MapProvider != null)
                {
                    MapProvider.SearchRadius = value;
                }
            }
        }

        public bool ShowSearchCenter
        {
            get
            {
                return _showSearchCenter;
            }
            set
            {
                _showSearchCenter = value;
                if (MapProvider != null)
                {
                    MapProvider.ShowSearchCenter = value;
                }
            }
        }

        /// <summary>
        /// Read-only pass-through; reports 1.0 when there is no provider.
        /// </summary>
        public double ZoomLevel
        {
            get
            {
                if (MapProvider == null)
                {
                    return 1.0;
                }
                return MapProvider.ZoomLevel;
            }
        }

        public event EventHandler ZoomLevelChanged;

        /// <summary>
        /// Read-only pass-through; gives a new (0.0, 0.0) tuple when there is no provider.
        /// </summary>
        public Tuple<double, double> MapCenter
        {
            get
            {
                if (MapProvider == null)
                {
                    return new Tuple<double, double>(0.0, 0.0);
                }
                return MapProvider.MapCenter;
            }
        }

        public event EventHandler MapCenterChanged;

        /// <summary>
        /// Awaits the provider's region change, then recomputes the redo-search visibility; without
        /// a provider only the visibility update runs.
        /// </summary>
        public async Task SetMapViewRegionAsync(Tuple<double, double> center, double zoom)
        {
            if (MapProvider != null)
            {
                await MapProvider.SetMapViewRegionAsync(center, zoom);
            }

            UpdateRedoSearchButtonVisibility();
        }
        #endregion
    }
}
