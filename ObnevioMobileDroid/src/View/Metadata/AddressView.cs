/*
 * Shows a map with a location search box, and routes search input one of two ways depending on the
 * user's map provider. With Google, touching the box opens the Places autocomplete overlay, and
 * its result, received in OnActivityResult, fills SearchLocationInput and runs SearchCommand. With
 * any other provider, typing restarts a 500 ms timer whose elapse asks the view model to sync
 * suggestions, and the suggestion adapter is rebuilt when ShouldShowSearchSuggestions turns true.
 * Map zoom and centre changes flow up into the view model, which moves the map back through
 * SetMapViewAction. The map provider receives the fragment's create, resume, pause and destroy
 * callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Google.Places;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.View.Base;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Metadata;
using MvvmCross;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Obnevio.Mobile.Droid.View.Metadata
{
    using View = Android.Views.View;

    [BaseFragment.Panel("address")]
    public class AddressView : BaseFragment<AddressViewModel>, TextView.IOnEditorActionListener, IFullScreenModalFragment, IPlaceSelectionListener, Android.Text.ITextWatcher
    {
        /// <summary>
        /// Tags the Places autocomplete launch so OnActivityResult can recognise its result.
        /// </summary>
        private int PLACE_AUTOCOMPLETE_REQUEST_CODE = 1;

        /// <summary>
        /// Debounce timer: each text change stops and restarts it, and OnTimedEvent stops it after
        /// one tick.
        /// </summary>
        private System.Timers.Timer _timer;

        private ClusterMapView _mapView;

        private AutoCompleteTextView _searchBox;

        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Runtime permissions exist from API 23; the request goes out only when neither fine
            // nor coarse location is granted, and code 101 is matched in
            // OnRequestPermissionsResult.
            if ((int) Build.VERSION.SdkInt >= 23 && this.Context.CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) != Permission.Granted && this.Context.CheckSelfPermission(Android.Manifest.Permission.AccessCoarseLocation) != Permission.Granted)
            {
                this.RequestPermissions(new string[]{ Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation }, 101);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.AddressView, null);

            this._mapView = view.FindViewById<ClusterMapView>(Resource.Id.map);
            // The map provider must receive the fragment's lifecycle calls; OnCreate is forwarded
            // here, and OnResume, OnPause and OnDestroy are forwarded in the matching overrides.
            this._mapView.MapProvider.OnCreate(savedInstanceState);
            this._mapView.ZoomLevelChanged += this.OnZoomLevelChanged;
            this._mapView.MapCenterChanged += this.OnMapCenterChanged;

            try
            {
                // Removes the background dimming when the fragment shows as a dialog; any
                // exception, such as when there is no dialog window, is ignored so the view is
                // still returned.
                this.Dialog.Window.SetDimAmount(0f);
            }
            catch (Exception)
            {
            }

            return view;
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            // Subscribed here, once a view model exists, so suggestion changes can swap the
            // adapter.
            this.ViewModel.PropertyChanged += OnViewModelPropertyChanged;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            this._searchBox = this.View.FindViewById<AutoCompleteTextView>(Resource.Id.search_text);
            this._searchBox.SetOnEditorActionListener(this);

            // The initial adapter works over a copy of the current suggestions, with Limit set to
            // 5; later lists arrive through OnViewModelPropertyChanged.
            var itemsAdapter = new ArrayAdapterWithLimit(this.Activity, Resource.Layout.search_suggestion_placeholder, this.ViewModel.SearchSuggestions.ToArray()){ Limit = 5 };
            this._searchBox.Adapter = itemsAdapter;
            this._searchBox.ItemClick += SearchBoxOnItemClick;
            this._searchBox.Threshold = 0;

            this._searchBox.FocusableInTouchMode = true;
            // Mirrors focus into IsEditingSearchLocation, so clearing focus after a search or an
            // item pick also resets it.
            this._searchBox.FocusChange += (sender, args) =>
            {
                this.ViewModel.IsEditingSearchLocation = args.HasFocus;
            };

            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurrentMapProvider == MapProviderType.Google)
            {
                Google.Places.PlacesApi.Initialize(this.Context, Mvx.IoCProvider.Resolve<IUserSettingsManager>().GoogleAPIKey);
                Google.Places.PlacesApi.CreateClient(this.Context);

                // Only address and name are requested; OnActivityResult reads just the name.
                List<Place.Field> dataFields = new List<Place.Field>() {Place.Field.Address, Place.Field.Name};
                this._searchBox.Touch += (sender, args) =>
                {
                    // Launching only on touch-down gives one autocomplete activity per tap rather
                    // than one per motion event.
                    if (args.Event.Action == MotionEventActions.Down)
                    {
                        try
                        {
                            var intent = new Google.Places.Autocomplete.IntentBuilder(Google.Places.AutocompleteActivityMode.Overlay, dataFields).Build(Activity);
                            // If Play services are missing or need repair, the exception is
                            // swallowed and the tap does nothing.
                            this.StartActivityForResult(intent, PLACE_AUTOCOMPLETE_REQUEST_CODE);
                        }
                        catch (Android.Gms.Common.GooglePlayServicesRepairableException)
                        {
                        }
                        catch (Android.Gms.Common.GooglePlayServicesNotAvailableException)
                        {
                        }
                    }
                };
            }
            else
            {
                // Other providers use the text watcher methods below, which drive the debounce
                // timer.
                this._searchBox.AddTextChangedListener(this);
            }

            // The view model moves the map by calling this action.
            this.ViewModel.SetMapViewAction = SetMapView;

            this._timer = new System.Timers.Timer();
            this._timer.Interval = 500; // In milliseconds here
            this._timer.Elapsed += OnTimedEvent;
        }

        /// <summary>
        /// Stop is needed because a System.Timers.Timer repeats by default; with it, a burst of
        /// typing yields a single SyncSearchSuggestions call.
        /// </summary>
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            this.ViewModel.SyncSearchSuggestions();
            this._timer.Stop();
        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            // The provider is rechecked so that request code 1 is only read as a Places result
            // under Google; results other than Ok are ignored.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurrentMapProvider == MapProviderType.Google && requestCode == PLACE_AUTOCOMPLETE_REQUEST_CODE)
            {
                if (resultCode == (int) Result.Ok)
                {
                    Place place = Google.Places.Autocomplete.GetPlaceFromIntent(data);
                    this.ViewModel.SearchLocationInput = place.Name.ToString();
                    this.ViewModel.PreventSearchSuggestions = true;
                    this.ViewModel.SearchCommand.Execute(null);
                }
            }

            base.OnActivityResult(requestCode, resultCode, data);
        }

        private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // ToArray copies the suggestions, so the adapter is replaced each time
            // ShouldShowSearchSuggestions becomes true in order to show the latest list; a change
            // to false leaves the old adapter in place.
            if (e.PropertyName == nameof(AddressViewModel.ShouldShowSearchSuggestions))
            {
                if (this.ViewModel.ShouldShowSearchSuggestions)
                {
                    var itemsAdapter = new ArrayAdapterWithLimit(this.Activity, Resource.Layout.search_suggestion_placeholder, this.ViewModel.SearchSuggestions.ToArray()){ Limit = 5 };
                    this._searchBox.Adapter = itemsAdapter;
                }
            }

        }

        /// <summary>
        /// Runs the item command with no parameter and clears focus, which also sets
        /// IsEditingSearchLocation to false through the focus handler.
        /// </summary>
        private void SearchBoxOnItemClick(object sender, AdapterView.ItemClickEventArgs itemClickEventArgs)
        {
            this.ViewModel.SearchSuggestionItemClickCommand.Execute(null);
            this._searchBox.ClearFocus();
        }

        public override void OnResume()
        {
            base.OnResume();
            this._mapView.MapProvider.OnResume();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Any granted result is enough, whether fine or coarse location.
            if (requestCode == 101 && grantResults.Contains(Permission.Granted))
            {
                this.ViewModel.StartLocationWatcher();
            }
        }

        public override void OnPause()
        {
            base.OnPause();
            this._mapView.MapProvider.OnPause();
        }

        public override void OnDestroy()
        {
            this._mapView.ZoomLevelChanged -= this.OnZoomLevelChanged;
            this._mapView.MapCenterChanged -= this.OnMapCenterChanged;
            this._mapView.MapProvider.OnDestroy();
            base.OnDestroy();
        }

        /// <summary>
        /// Declared async void so it fits the action the view model calls; the caller does not wait
        /// for the map move to finish.
        /// </summary>
        private async void SetMapView(Tuple<double, double> tuple, double d)
        {
            await this._mapView.SetMapViewRegionAsync(tuple, d);
        }

        private void OnZoomLevelChanged(object sender, EventArgs e)
        {
            this.ViewModel.ZoomLevel = this._mapView.ZoomLevel;
        }

        private void OnMapCenterChanged(object sender, EventArgs e)
        {
            this.ViewModel.MapCenter = this._mapView.MapCenter;
        }

        /// <summary>
        /// A null event comes from a soft-keyboard action and counts as a press. With a hardware
        /// Enter, ImeNull arrives with a key event, and only its key-down runs the search, while
        /// the key-up returns false.
        /// </summary>
        public bool OnEditorAction(TextView v, [GeneratedEnum] Android.Views.InputMethods.ImeAction actionId,
            KeyEvent e)
        {
            if (e == null || e.Action == KeyEventActions.Down)
            {
                if (actionId == Android.Views.InputMethods.ImeAction.Search || actionId == Android.Views.InputMethods.ImeAction.ImeNull)
                {
                    this.ViewModel.SearchCommand.Execute(null);
                    this._searchBox.ClearFocus();
                    return true;
                }
            }

            return false;
        }

        public void AfterTextChanged(Android.Text.IEditable s)
        {
            
        }

        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
            
        }

        /// <summary>
        /// Restarting on every change means the sync runs 500 ms after the last keystroke; typing
        /// "abc" quickly yields one sync, not three.
        /// </summary>
        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
            this._timer.Stop();
            this._timer.Start();
        }

        /// <summary>
        /// Both listener methods are empty; autocomplete results arrive through OnActivityResult
        /// instead.
        /// </summary>
        void IPlaceSelectionListener.OnError(Android.Gms.Common.Apis.Statuses p0)
        {
        }

        void IPlaceSelectionListener.OnPlaceSelected(Place p0)
        {
        }
    }
}
