/*
 * Drives a map-based listing screen. It wires a clustering map, a location field with suggestions,
 * a search field and a preview list to MapListingViewModel. OnCreateView looks up the views, and
 * OnActivityCreated then uses them to attach adapters, map events and several delegates that the
 * view model calls back into; OnDestroy detaches them again. Fragment lifecycle calls are passed
 * on to the map provider. View-model property changes add or remove the load-more footer, size the
 * preview panel, set the side menu's touch mode and swap the suggestion adapter. When Google is
 * the map provider and an API key is set, touching the location field opens Places autocomplete,
 * and the chosen place starts a search.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

using Android;
using Android.Content;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Location.Places.UI;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Google.Places;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Droid.Bindings.Views;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using SlidingMenuSharp;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Droid.View.Listing
{
    using Context = Android.Content.Context;
    using View = Android.Views.View;

    /// <summary>
    /// Acts as the editor-action listener for both text fields and as the item-click listener for
    /// the location suggestion dropdown, and each of these paths ends in StartSearchCommand.
    /// </summary>
    public class MapListingView : EntryListingView<MapListingViewModel, SearchListing>, TextView.IOnEditorActionListener,AdapterView.IOnItemClickListener
    {
        /// <summary>
        /// Assigned in OnCreateView and dereferenced without a null check by the lifecycle
        /// overrides and OnDestroy, so those rely on the view having been created.
        /// </summary>
        private ClusterMapView _mapView;
        private LinearLayout _previewContainer;
        private ListView _previewListView;
        /// <summary>
        /// Inflated in OnActivityCreated and then attached to or detached from ListingView as
        /// CanLoadMore and IsStreamed change.
        /// </summary>
        private View _footerView;
        private EditText _searchBox;
        private AutoCompleteTextView _locationEditText;

        /// <summary>
        /// Passed to StartActivityForResult when autocomplete launches, and matched again in
        /// OnActivityResult to recognise the returned place.
        /// </summary>
        int PLACE_AUTOCOMPLETE_REQUEST_CODE = 1;
        public void OnError(Statuses status)
        {
        }
        public void OnPlaceSelected(Android.Gms.Location.Places.IPlace place)
        {
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view returned by the base call is discarded; this fragment inflates and returns
            // its own bound layout.
            base.OnCreateView(inflater,container,savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.Listing_Map, null);
            view.Click += OnBackgroundViewClick;
            _mapView = view.FindViewById<Bindings.Views.ClusterMapView>(Resource.Id.map);
            // The map provider needs its own lifecycle calls, beginning here with the saved state;
            // OnResume, OnPause, OnSaveInstanceState, OnLowMemory and OnDestroy pass on the rest.
            _mapView.MapProvider.OnCreate(savedInstanceState);
            // Tapping the map hides the keyboard first and then forwards the click, and it skips
            // the command if the view model is gone.
            _mapView.MapClickedCommand = new MvxCommand(() =>
            {
                HideKeyboard();
                ViewModel?.MapClickedCommand.Execute(null);
            });

            _previewListView = view.FindViewById<ListView>(Resource.Id.previewView);
            _previewContainer = view.FindViewById<LinearLayout>(Resource.Id.previewContainer);
            _locationEditText = view.FindViewById<AutoCompleteTextView> (Resource.Id.searchLocationEditText);
            // Until suggestions arrive, the dropdown offers only two fixed entries, the
            // current-location and current-map-area texts, and its filter is given the same two
            // strings.
            _locationEditText.Adapter = new ArrayAdapterWithLimit(base.Activity, Resource.Layout.list_item_map_search_suggestion, new String[] { ViewModel.CurrentLocationText, ViewModel.CurrentMapAreaText }) { Limit = 5, CustomFilter = new StaticFilter() { Strings = new String[] { ViewModel.CurrentLocationText, ViewModel.CurrentMapAreaText } } };
            _locationEditText.FocusableInTouchMode = true;
            _locationEditText.Threshold = 0;
            // Keeps the view model informed about whether the location field is being edited, so
            // it can react to focus gained and focus lost.
            _locationEditText.FocusChange += (sender, args) =>
            {
                ViewModel.IsEditingSearchLocation = args.HasFocus;
            };
            _locationEditText.SetOnEditorActionListener(this);
            _locationEditText.OnItemClickListener = this;
            _searchBox = view.FindViewById<EditText>(Resource.Id.searchSetContentText);
                _searchBox.SetOnEditorActionListener(this);

            // A search type preset in the search playground runs MoreCommand as soon as the view
            // is built.
            if (!string.IsNullOrEmpty(ViewModel.SearchPlayground.PreconfiguredSearchType))
            {
                ViewModel.MoreCommand.Execute(null);
            }
            return view;
        }

        

            /// <summary>
            /// On API 23 and later, permission is requested only when neither fine nor coarse
            /// location is granted. Code 101 is matched in OnRequestPermissionsResult. If a
            /// permission is already held, no request is made, so the watcher is not started from
            /// there.
            /// </summary>
            public override void OnCreate(Bundle bundle)
            {
                base.OnCreate(bundle);

                // Make sure we have location permission.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 23 && Context.CheckSelfPermission(Manifest.Permission.AccessFineLocation) != Android.Content.PM.Permission.Granted
                    && Context.CheckSelfPermission(Manifest.Permission.AccessCoarseLocation) != Android.Content.PM.Permission.Granted)
                {
                    RequestPermissions(new[] { Manifest.Permission.AccessFineLocation, Manifest.Permission.AccessCoarseLocation }, 101);
                }
            }

            private void OnBackgroundViewClick(object sender, EventArgs e)
            {
                HideKeyboard();
            }

            /// <summary>
            /// Uses the fragment's own window token, so it needs this.View to exist. It is reached
            /// from map clicks, background clicks and SearchStarted.
            /// </summary>
            private void HideKeyboard()
            {
                InputMethodManager imm = (InputMethodManager)Android.App.Application.Context.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(this.View.WindowToken, 0);
            }

            /// <summary>
            /// Refreshes the search UI before the map provider resumes, and skips the refresh if
            /// the view model is null.
            /// </summary>
            public override void OnResume()
            {
                base.OnResume();
                ViewModel?.RefreshSearchUI();
                _mapView.MapProvider.OnResume();
            }

            public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
            {
                // Any granted result is enough, whether fine or coarse location.
                if (requestCode == 101 && grantResults.Contains(Android.Content.PM.Permission.Granted))
                {
                    ViewModel.StartLocationWatcher();
                }
            }

            /// <summary>
            /// OnPause, OnSaveInstanceState and OnLowMemory each call the base first and then
            /// forward to the map provider.
            /// </summary>
            public override void OnPause()
            {
                base.OnPause();
                _mapView.MapProvider.OnPause();
            }

            public override void OnSaveInstanceState(Bundle outState)
            {
                base.OnSaveInstanceState(outState);
                _mapView.MapProvider.OnSaveInstanceState(outState);
            }

            public override void OnLowMemory()
            {
                base.OnLowMemory();
                _mapView.MapProvider.OnLowMemory();
            }

            /// <summary>
            /// Supplies the main listing adapter that the base listing view uses; preview rows use
            /// the separate PreviewAdapter below.
            /// </summary>
            protected override BaseListingAdapter<MapListingViewModel, SearchListing, Core.Model.BusinessLayer.Entry> NewAdapter()
            {
                return new MapListingAdapter(ViewModel);
            }

            public override void OnActivityCreated(Bundle savedInstanceState)
            {
                base.OnActivityCreated(savedInstanceState);
                var menu_button = View.FindViewById<ImageButton>(Resource.Id.menuButton);
                if (menu_button != null)
                {
                    menu_button.Click += (s, e) =>
                    {
                        this.MenuOwner.ToggleMenu();
                    };
                }

                // Both lists share OnItemClick and OnItemLongClick, which use the sender to tell
                // preview rows apart from main listing rows.
                _previewListView.Adapter = new PreviewAdapter() { ViewModel = ViewModel };
                _previewListView.ItemClick += OnItemClick;
                _previewListView.ItemLongClick += OnItemLongClick;

                _mapView.ZoomLevelChanged += OnZoomLevelChanged;
                _mapView.MapCenterChanged += OnMapCenterChanged;
                // These delegates let the view model query map geometry, move the map and react to
                // search start. OnDestroy resets every one of them to null.
                ViewModel.ConvertGeoLocationToViewUnitFunc = ConvertGeoLocationToViewUnit;
            ViewModel.GetClusterViewSizeFunc = GetClusterViewSize;
            ViewModel.SetMapViewAction = SetMapView;
            // Once a search begins, focus is taken from whichever field holds it and the keyboard
            // closes.
            ViewModel.SearchStarted = () =>
            {
                if (_searchBox.HasFocus)
                {
                    _searchBox.ClearFocus();
                }
                if (_locationEditText.HasFocus)
                {
                    _locationEditText.ClearFocus();
                }

                HideKeyboard();
            };
            ViewModel.GetMapSizeFunc = GetMapSize;

                // The view model shares the same provider instance as the map view.
                ViewModel.MapProvider = _mapView.MapProvider;

                _footerView = this.BindingInflate(Resource.Layout.ListingFooterView, null);
            // Removing the handler before adding it keeps a repeated OnActivityCreated from
            // subscribing twice.
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;
            // Margin touch mode is used while the map is shown and full-screen mode otherwise; the
            // ShowMap handler below applies the same rule.
            if(MenuOwner?.Menu != null)
            {
                this.MenuOwner.Menu.TouchModeAbove = (ViewModel.ShowMap ? TouchMode.Margin : TouchMode.Fullscreen);
            }

                var userSettingsManager = Mvx.IoCProvider.Resolve<IUserSettingsManager>();
                // Autocomplete is wired only for the Google provider with a non-empty key;
                // otherwise the location field keeps just its suggestion dropdown.
                if (userSettingsManager.CurrentMapProvider == MapProviderType.Google
                    && !string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IUserSettingsManager>().GoogleAPIKey))
                {
                    Google.Places.PlacesApi.Initialize(this.Context, Mvx.IoCProvider.Resolve<IUserSettingsManager>().GoogleAPIKey);

                    Google.Places.PlacesClient placesClient = Google.Places.PlacesApi.CreateClient(this.Context);
 


                // Address and Name are requested from autocomplete, and OnActivityResult reads
                // only the name.
                List<Place.Field> dataFields = new List<Place.Field>();
                    dataFields.Add(Place.Field.Address);
                    dataFields.Add(Place.Field.Name);

                   _locationEditText.Touch += (sender, args) =>
                    {
                        // Only the down event launches the overlay, so one tap does not start it
                        // once per motion event.
                        if (args.Event.Action == MotionEventActions.Down)
                        {
                            try
                            {
                                // The autocomplete activity requires Google Play Services to be available. The intent
                                // builder checks this and throws an exception if it is not the case.
                                var intent = new
                                        Autocomplete.IntentBuilder(AutocompleteActivityMode.Overlay, dataFields)
                                        .Build(this.Activity);
                                // The selected place comes back through OnActivityResult under
                                // PLACE_AUTOCOMPLETE_REQUEST_CODE.
                                this.StartActivityForResult(intent, PLACE_AUTOCOMPLETE_REQUEST_CODE);
                            }
                            catch (GooglePlayServicesRepairableException)
                            {
                                // Indicates that Google Play Services is either not installed or not up to date.
                            }
                            catch (GooglePlayServicesNotAvailableException)
                            {
                                // Indicates that Google Play Services is not available and the problem is not easily
                                // resolvable.
                            }
                        }
                    };
                }
            ViewModel.SetMapViewAction = SetMapView;
            }

            public override void OnActivityResult(int requestCode, int resultCode, Android.Content.Intent data)
            {
                var userSettingsManager = Mvx.IoCProvider.Resolve<IUserSettingsManager>();
                // Results are handled only while Google is the current provider, and the place is
                // read only when the result is OK for the autocomplete code.
                if (userSettingsManager.CurrentMapProvider == MapProviderType.Google)
                {
                    if (requestCode == PLACE_AUTOCOMPLETE_REQUEST_CODE)
                    {
                        if (resultCode == (int)Android.App.Result.Ok)
                        {
                            // The user has selected a place. Extract the name.
                            var place = Autocomplete.GetPlaceFromIntent(data);
                            ViewModel.SearchLocationInput= place.Name.ToString();

                        // Suggestions are suppressed and both location flags are cleared so that
                        // the search uses the typed place name, not the device location or the
                        // visible map area.
                        ViewModel.PreventSearchSuggestions = true;
                            ViewModel.SearchUseCurrentLocation = ViewModel.SearchUseCurrentMapArea = false;

                            ViewModel.StartSearchCommand.Execute(null);
                        }
                    }

                    base.OnActivityResult(requestCode, resultCode, data);
                }
            }

            private void SearchBoxOnItemClick(object sender, AdapterView.ItemClickEventArgs itemClickEventArgs)
            {
                ViewModel.SearchSuggestionItemClickCommand.Execute(null);
                _searchBox.ClearFocus();
            }

            protected override void UpdateListing()
            {
                // After the base listing refresh, the preview adapter is also told its data
                // changed, if that list exists.
                base.UpdateListing();
                (_previewListView?.Adapter as PreviewAdapter)?.NotifyDataSetChanged();
            }

            private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
            {
                if (propertyChangedEventArgs.PropertyName == nameof(ViewModel.IsStreamed))
                {
                    // A footer is dropped when streaming stops, but only if exactly one footer is
                    // attached.
                    if (!ViewModel.IsStreamed && ListingView?.FooterViewsCount == 1)
                    {
                        ListingView.RemoveFooterView(_footerView);
                    }
                }
                else if (propertyChangedEventArgs.PropertyName == nameof(ViewModel.CanLoadMore))
                {
                    if (ListingView != null)
                    {
                        // The count checks make the footer appear at most once while more items
                        // can load and vanish when they cannot; passing false to AddFooterView
                        // makes the footer unselectable.
                        if (ViewModel.CanLoadMore)
                        {
                            if (ListingView.FooterViewsCount == 0)
                            {
                                ListingView.AddFooterView(_footerView, null, false);
                            }
                        }
                        else
                        {
                            if (ListingView.FooterViewsCount > 0)
                            {
                                ListingView.RemoveFooterView(_footerView);
                            }
                        }
                    }
                }
                else if (propertyChangedEventArgs.PropertyName == nameof(ViewModel.ShowPreviews))
                {
                    LayoutPreviewView();
                }
                else if (propertyChangedEventArgs.PropertyName == nameof(ViewModel.ShowFullScreenPreviews))
                {
                    LayoutPreviewView();
                }
                else if (propertyChangedEventArgs.PropertyName == nameof(ViewModel.ShowMap))
                {
                    if (MenuOwner?.Menu != null)
                    {
                        this.MenuOwner.Menu.TouchModeAbove = (ViewModel.ShowMap ? TouchMode.Margin : TouchMode.Fullscreen);
                    }
                }
                else if (propertyChangedEventArgs.PropertyName == nameof(ViewModel.ShouldShowSearchSuggestions))
                {
                    if (ViewModel.ShouldShowSearchSuggestions)
                    {
                        // A new adapter is built from the current suggestions each time they
                        // should show, and unlike the first adapter it has no custom filter.
                        ArrayAdapterWithLimit ad = new ArrayAdapterWithLimit(this.Activity, Resource.Layout.list_item_map_search_suggestion, ViewModel.SearchSuggestions.ToArray()) { Limit = 5 };
                        _locationEditText.Adapter = ad;
                    }
                }
            }

            /// <summary>
            /// The layout is left alone when previews are hidden. Full-screen previews fill the
            /// parent. On phones the panel sits at the bottom with a height of min(count, 3) × 60 +
            /// 40 dp, so 5 previews give 220 dp and 1 gives 100 dp. Other devices get a
            /// right-aligned panel 300 dp wide at full height.
            /// </summary>
            private void LayoutPreviewView()
            {
                if (ViewModel.ShowPreviews)
                {
                    if (ViewModel.ShowFullScreenPreviews)
                    {
                        _previewContainer.LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                    }
                    else
                    {
                        if (Core.BaseApp.Device == DeviceType.Phone)
                        {
                        var height = Setup.ConvertDpToPixel((ViewModel.Previews.Count > 3 ? 3 : ViewModel.Previews.Count) * 60 + 40);
                            _previewContainer.LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, height);
                        ((RelativeLayout.LayoutParams)_previewContainer.LayoutParameters).AddRule(LayoutRules.AlignParentBottom);
                    }
                        else
                        {
                            _previewContainer.LayoutParameters =
                                new RelativeLayout.LayoutParams(Setup.ConvertDpToPixel(300), ViewGroup.LayoutParams.MatchParent);
                        ((RelativeLayout.LayoutParams)_previewContainer.LayoutParameters).AddRule(LayoutRules.AlignParentRight);
                    }
                    }
                }
            }

            /// <summary>
            /// Preview rows resolve their entry through ViewModel.Previews, while main listing rows
            /// pass the raw position to the view model.
            /// </summary>
            private void OnItemLongClick(object sender,AdapterView.ItemLongClickEventArgs e)
            {
                if (sender == _previewListView)
                {
                    ViewModel.EntryLongClick(ViewModel.Previews[e.Position]);
                }
                else
                {
                    ViewModel.EntryLongClick(e.Position);
                }
            }

            private void OnItemClick(object sender,AdapterView.ItemClickEventArgs e)
            {
                if (sender == _previewListView)
                {
                    ViewModel.EntryClick(ViewModel.Previews[e.Position]);
                }
                else
                {
                    ViewModel.EntryClick(e.Position);
                }
            }

            /// <summary>
            /// Map events and view-model callbacks are detached before the base teardown so the
            /// view model keeps no references into this destroyed fragment.
            /// </summary>
            public override void OnDestroy()
            {
                _mapView.ZoomLevelChanged -= OnZoomLevelChanged;
                _mapView.MapCenterChanged -= OnMapCenterChanged;
                _mapView.MapProvider.OnDestroy();
                if (ViewModel != null)
                {
                    ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
                    ViewModel.SearchStarted = null;
                ViewModel.GetMapSizeFunc = null;
                    ViewModel.ConvertGeoLocationToViewUnitFunc = null;
                    ViewModel.GetClusterViewSizeFunc = null;
                    ViewModel.SetMapViewAction = null;
                }

                base.OnDestroy();
            }

            /// <summary>
            /// An async void wrapper lets the view model call this as a plain action; the region
            /// change finishes later and the caller does not wait for it.
            /// </summary>
            private async void SetMapView(Tuple<double, double> tuple, double d)
            {
                await _mapView.SetMapViewRegionAsync(tuple, d);
            }

            private Tuple<double, double> GetClusterViewSize()
            {
                // Every cluster marker is reported as a fixed 90 × 90 size.
                return new Tuple<double, double>(90, 90);
            }

            private Tuple<double, double> GetMapSize()
            {
                // Returns (0, 0) before the map or its provider exists, for example if the view
                // model asks before OnCreateView has run.
                if (_mapView?.MapProvider == null)
                {
                    return new Tuple<double, double>(0, 0);
                }
                else
                {
                    return new Tuple<double, double>(_mapView.MapProvider.Width, _mapView.MapProvider.Height);
                }
            }

            private Task<Tuple<double, double>> ConvertGeoLocationToViewUnit(Tuple<double, double> tuple)
            {
                return _mapView.MapProvider.ConvertGeoLocationToViewUnit(tuple);
            }

            private void OnZoomLevelChanged(object sender, EventArgs e)
            {
                // Mirrors the map's zoom and center into the view model whenever the user moves
                // the map.
                ViewModel.ZoomLevel = _mapView.ZoomLevel;
            }

            private void OnMapCenterChanged(object sender, EventArgs e)
            {
                ViewModel.MapCenter = _mapView.MapCenter;
            }

            public bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e)
            {
                // A null event covers soft-keyboard actions. For a hardware key only the down
                // event counts, so one key press does not trigger a search twice.
                if (e == null || e.Action == KeyEventActions.Down)
                {
                    // ImeNull covers the Enter key. Returning true consumes the action, and
                    // anything else falls through to the default handling by returning false.
                    if (actionId == ImeAction.Search || actionId == ImeAction.ImeNull)
                    {
                        if (v == _searchBox)
                        {
                            ViewModel.StartSearchCommand.Execute(null);
                            return true;
                        }
                        else if (v == _locationEditText)
                        {
                            ViewModel.StartSearchCommand.Execute(null);
                            return true;
                        }
                    }
                }

                return false;
            }

        /// <summary>
        /// Choosing any entry in the location dropdown starts a search, whatever its position or
        /// id.
        /// </summary>
        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            ViewModel.StartSearchCommand.Execute(null);
        }
    }
}
