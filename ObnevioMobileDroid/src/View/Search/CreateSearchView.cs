/*
 * Search-creation screen with a main search box that suggests recent searches and a location box
 * that offers two fixed choices. Focus changes on both boxes are mirrored into the view model, and
 * the keyboard's Search action starts the search when the view model allows it.
 */
using System.Linq;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.ViewModel.Search;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using AndroidFragment = AndroidX.Fragment.App.Fragment;

namespace Obnevio.Mobile.Droid.View.Search
{
    public class CreateSearchView : BaseFragment<CreateSearchViewModel>, TextView.IOnEditorActionListener, IFullScreenModalFragment
    {
        private AutoCompleteTextViewWithBackDetection _searchEditText;
        private InputMethodManager _inputMethodManager;
        private AutoCompleteTextViewWithBackDetection _locationEditText;

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return this.BindingInflate(Resource.Layout.create_search_view, null);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // Views are looked up here rather than in OnCreateView, because the bound layout is
            // inflated there and View is set by this point.
            _inputMethodManager = (InputMethodManager)Activity.GetSystemService(global::Android.Content.Context.InputMethodService);

            _searchEditText = this.View.FindViewById<AutoCompleteTextViewWithBackDetection>(Resource.Id.search_main_edittext);
            _searchEditText.SetOnEditorActionListener(this);
            // The suggestions are a snapshot of RecentSearches taken at setup, and at most 5 are
            // shown.
            _searchEditText.Adapter = new ArrayAdapterWithLimit(Activity, Resource.Layout.suggestion_dropdown_item, ViewModel.RecentSearches.ToArray())
            {
                Limit = 5,
            };

            _searchEditText.FocusableInTouchMode = true;
            // A threshold of 0 lets suggestions appear before anything is typed.
            _searchEditText.Threshold = 0;
            _searchEditText.FocusChange += (sender, args) =>
            {
                ViewModel.IsEditing = args.HasFocus;
            };

            _locationEditText = this.View.FindViewById<AutoCompleteTextViewWithBackDetection>(Resource.Id.search_location_edittext);
            // The only options are the current-location and map-area texts, and the StaticFilter
            // is given those same two strings.
            _locationEditText.Adapter = new ArrayAdapterWithLimit(Activity, Resource.Layout.suggestion_dropdown_item, new string[] { ViewModel.CurrentLocationText, ViewModel.CurrentMapAreaText })
            {
                Limit = 5,
                CustomFilter = new StaticFilter()
                {
                    Strings = new string[] { ViewModel.CurrentLocationText, ViewModel.CurrentMapAreaText }
                }
            };
            // Picking an option clears focus, and the FocusChange handler then sets
            // IsEditingSearchLocation to false.
            _locationEditText.ItemSelected += OnLocationEditTextItemSelected;
            _locationEditText.ItemClick += (sender, args) => _locationEditText.ClearFocus();

            _locationEditText.FocusableInTouchMode = true;
            _locationEditText.Threshold = 0;
            _locationEditText.FocusChange += (sender, args) =>
            {
                ViewModel.IsEditingSearchLocation = args.HasFocus;
            };
        }

        private void OnLocationEditTextItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            _locationEditText.ClearFocus();
        }

        /// <summary>
        /// Every editor action from the search box is consumed, but only Search does anything.
        /// Actions from other views return false so default handling runs.
        /// </summary>
        public bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e)
        {
            if (v == _searchEditText)
            {
                if (actionId == ImeAction.Search)
                {
                    if (ViewModel.CanStartSearch)
                    {
                        // The keyboard is hidden and editing ends before the search command
                        // executes.
                        _inputMethodManager.HideSoftInputFromWindow(v.WindowToken, 0);
                        ViewModel.IsEditing = false;
                        ViewModel.CreateSearchCommand.Execute(null);
                    }
                    else
                    {
                        // A search that cannot start shows an input error instead of running.
                        ViewModel.ShowSearchInputError();
                    }
                }
                return true;
            }

            return false;
        }
    }
}
