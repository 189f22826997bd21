/*
 * Hosts the search screen: an autocomplete search box, a clear button and a list fed by
 * SearchListingAdapter. OnViewModelSet subscribes to PropertyChanged and OnActivityCreated wires
 * the widgets and ListingUpdated; OnDestroy removes both subscriptions. Editing state runs both
 * ways: focus changes set IsEditing, and IsEditing changes move focus and the soft keyboard, with
 * WasEditing carrying the state across pause and resume. A load-more footer is attached and
 * detached as CanLoadMore and IsStreamed change. The fragment also handles the back key, the
 * keyboard's Search action and the placement of fragments it is asked to show.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;
using BaseApp = Obnevio.Mobile.Core.BaseApp;

namespace Obnevio.Mobile.Droid.View.Listing
{
    public class SearchListingView :
        BaseFragment<SearchListingViewModel>,
        TextView.IOnEditorActionListener
    {
        private ImageButton _clearButton;
        private AutoCompleteTextViewWithBackDetection _searchEditText;
        private ListView _listView;
        private Android.Views.View _rootView;
        private SearchListingAdapter _adapter;
        private InputMethodManager _inputMethodManager;

        /// <summary>
        /// The footer is inflated once and reused; the footer-count checks keep it attached at most
        /// once.
        /// </summary>
        private Android.Views.View _footerView;

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            // The view model can be null here, so the subscription is skipped in that case.
            if (ViewModel != null)
            {
                ViewModel.PropertyChanged += ViewModelOnPropertyChanged;
            }
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // BindingInflate binds the layout to this fragment's view model; the null root means
            // the layout is not attached here.
            return this.BindingInflate(Resource.Layout.searchListingView, null);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Restores the editing state saved in OnPause; when the view model raises the change,
            // the property handler refocuses the box and reopens the keyboard.
            ViewModel.IsEditing = ViewModel.WasEditing;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The footer is only inflated here; it is added to the list once CanLoadMore becomes
            // true.
            _footerView = this.BindingInflate(Resource.Layout.feed_footer, null);

            _inputMethodManager = (InputMethodManager)Activity.GetSystemService(Android.Content.Context.InputMethodService);

            // Autocomplete filter for search terms
            _searchEditText = View.FindViewById<AutoCompleteTextViewWithBackDetection>(Resource.Id.search_inputEditText);

            _searchEditText.SetOnEditorActionListener(this);
            // Suggestions start from AllSearches, limited to 5. A later AllSearches change
            // replaces this with a plain ArrayAdapter.
            _searchEditText.Adapter = new Bindings.Views.ArrayAdapterWithLimit(Activity, Resource.Layout.spinner_item,
                ViewModel.AllSearches.ToArray()) { Limit = 5 };
            
            _searchEditText.FocusableInTouchMode = true;
            // Threshold 0 lets suggestions filter from the first character typed.
            _searchEditText.Threshold = 0;
            _searchEditText.FocusChange += (sender, args) =>
            {
                // Focus drives IsEditing, which in turn drives the keyboard through
                // ViewModelOnPropertyChanged.
                ViewModel.IsEditing = args.HasFocus;
            };

            _rootView = View.FindViewById(Resource.Id.root_view);

            _clearButton = View.FindViewById<ImageButton>(Resource.Id.search_clearButton);
            _clearButton.Click += (sender, args) =>
            {
                // Clearing from an unfocused box first focuses it and shows the keyboard, so the
                // user can type the new term at once.
                if (!_searchEditText.HasFocus)
                {
                    _searchEditText.RequestFocus();
                    _inputMethodManager.ShowSoftInput(_searchEditText, 0);
                }

                ViewModel.ClearCommand.Execute(null);
            };

            _adapter = new SearchListingAdapter(ViewModel);
            _listView = View.FindViewById<ListView>(Resource.Id.listview);
            // The scrolling cache is off, and each time scrolling settles to idle the visible
            // position range is reported to the view model.
            _listView.ScrollingCacheEnabled = false;
            _listView.Adapter = _adapter;
            _listView.ScrollStateChanged += (sender, e) =>
            {
                if (e.ScrollState == ScrollState.Idle)
                {
                    DisplayVisibleCell();
                }
            };
            _listView.ItemClick += (sender, args) =>
            {
                int entryPosition = _adapter.GetEntryPosition(args.Position);
                // Only non-negative positions from GetEntryPosition reach the view model; other
                // list positions are ignored.
                if (entryPosition >= 0)
                {
                    ViewModel.EntryClick(entryPosition);
                }
            };
            _listView.ItemLongClick += (object sender, AdapterView.ItemLongClickEventArgs args) =>
            {
                int entryPosition = _adapter.GetEntryPosition(args.Position);
                if (entryPosition >= 0)
                {
                    ViewModel.EntryLongClick(entryPosition);
                }
            };
            // Unsubscribing first keeps a single ListingUpdated handler if OnActivityCreated runs
            // again for the same view model.
            ViewModel.ListingUpdated -= ViewModelOnListingUpdated;
            ViewModel.ListingUpdated += ViewModelOnListingUpdated;


            // Drawables in right of textviews
            var drawable = Resource.Drawable.mobileFilter;
            // The same filter drawable sits to the right of all three option labels.
            View.FindViewById<TextView>(Resource.Id.filterTextview).SetCompoundDrawablesWithIntrinsicBounds(0, 0, drawable, 0);
            View.FindViewById<TextView>(Resource.Id.sortTextview).SetCompoundDrawablesWithIntrinsicBounds(0, 0, drawable, 0);
            View.FindViewById<TextView>(Resource.Id.viewTextview).SetCompoundDrawablesWithIntrinsicBounds(0, 0, drawable, 0);
        }

        public override void OnPause()
        {
            // The editing state is saved before the keyboard is hidden, so OnResume can restore
            // it.
            ViewModel.WasEditing = ViewModel.IsEditing;
            _inputMethodManager.HideSoftInputFromWindow(_searchEditText.WindowToken, 0);
            base.OnPause();
        }

        public override void OnDestroy()
        {
            if (ViewModel != null)
            {
                ViewModel.ListingUpdated -= ViewModelOnListingUpdated;
                ViewModel.PropertyChanged -= ViewModelOnPropertyChanged;
                // DisplayVisibleCell checks _listView for null, so a late scroll callback after
                // destruction does nothing.
                _adapter = null;
                _listView = null;
            }

            base.OnDestroy();
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == nameof(ViewModel.ShouldShowMenu))
            {
                // Turning the menu on closes the main activity's right panel when that activity
                // exists; this branch returns so no other property is checked.
                if (ViewModel.ShouldShowMenu && MainActivity.InstanceMainActivity != null)
                {
                    MainActivity.InstanceMainActivity.CloseRightPanelThen(null);
                }

                return;
            }

            if (propertyChangedEventArgs.PropertyName == nameof(ViewModel.IsEditing))
            {
                // Showing the keyboard needs focus first; hiding happens only while the box still
                // has focus, and the focus is cleared afterwards.
                if (ViewModel.IsEditing)
                {
                    _searchEditText.RequestFocus();
                    _inputMethodManager.ShowSoftInput(_searchEditText, ShowFlags.Implicit);
                }
                else if (!ViewModel.IsEditing && _searchEditText.HasFocus)
                {
                    _inputMethodManager.HideSoftInputFromWindow(_searchEditText.WindowToken, 0);
                    _searchEditText.ClearFocus();
                }
            }
            else if (propertyChangedEventArgs.PropertyName == nameof(ViewModel.AllSearches))
            {
                _searchEditText.Adapter =
                    new ArrayAdapter<string>(Activity, Resource.Layout.spinner_item, ViewModel.AllSearches.ToArray());
            }
            else if (propertyChangedEventArgs.PropertyName == nameof(ViewModel.IsStreamed))
            {
                // Switching off streaming detaches the footer only when exactly one footer is
                // attached.
                if (!ViewModel.IsStreamed && _listView.FooterViewsCount == 1)
                {
                    _listView.RemoveFooterView(_footerView);
                }
            }
            else if (propertyChangedEventArgs.PropertyName == nameof(ViewModel.CanLoadMore))
            {
                if (ViewModel.CanLoadMore)
                {
                    // The count check keeps a single footer, which is added as not selectable so
                    // it cannot be clicked like an entry.
                    if (_listView.FooterViewsCount == 0)
                    {
                        _listView.AddFooterView(_footerView, null, false);
                    }
                }
                else
                {
                    if (_listView.FooterViewsCount > 0)
                    {
                        _listView.RemoveFooterView(_footerView);
                    }
                }
            }
        }

        private void ViewModelOnListingUpdated(object sender, EventArgs e)
        {
            // NotifyDataSetChanged must run on the UI thread, so it is posted there whatever
            // thread raised ListingUpdated.
            Activity.RunOnUiThread(() =>
            {
                _adapter.NotifyDataSetChanged();
            });
        }

        private void DisplayVisibleCell()
        {
            if (_listView != null)
            {
                // Passes the first and last visible list positions, for example 10 and 24, so the
                // view model can refresh just that range.
                ViewModel.RefreshPositionRange(_listView.FirstVisiblePosition, _listView.LastVisiblePosition);
            }
        }

        /// <summary>
        /// Pressed Back key, this method will be called.
        /// </summary>
        /// <see cref="MainActivity.OnKeyDown(Android.Views.Keycode, Android.Views.KeyEvent)"/>
        public override bool HandleGoBack()
        {
            // While typing with results present, moving focus to the root view drops focus from
            // the box, and the focus handler then ends editing.
            if (_searchEditText.HasFocus && ViewModel.HasResults)
            // If user was editing, press back to stop editing.
            {
                // Note that we can call any method that will call SearchViewModel.IsEditing
                _rootView.RequestFocus();
                return true;
            }

            // This controls which ViewModel to call after this one
            ViewModel.BackCommand.Execute();
            return true;
        }

        public bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e)
        {
            if (v == _searchEditText)
            {
                switch (actionId)
                {
                    case ImeAction.Search:
                        // A Search action starts the search and hides the keyboard only when
                        // CanStartSearch holds; otherwise it shows an input error. Any action from
                        // the box returns true, even one other than Search.
                        if (ViewModel.CanStartSearch)
                        {
                            ViewModel.StartSearchCommand.Execute();
                            _inputMethodManager.HideSoftInputFromWindow(v.WindowToken, 0);
                            _rootView.RequestFocus();
                        }
                        else
                        {
                            ViewModel.ShowSearchInputError();
                        }
                        break;
                }
                return true;
            }
            return false;
        }

        public override bool ShouldIntercept(MvxViewModelRequest request)
        {
            return TryShowFragment(request);
        }

        public override FragmentPlacement GetPreferredFragmentPlacement(MvxViewModelRequest request)
        {
            // Placement comes from the PanelAttribute on the view type registered for the
            // requested view model. A "document" stack is always full screen. With no attribute or
            // any other stack, a phone gets full screen and every other device a dialog.
            var attribute = (PanelAttribute)Attribute.GetCustomAttribute(
                Mvx.IoCProvider.Resolve<MvvmCross.Views.IMvxViewsContainer>().GetViewType(request.ViewModelType),
                typeof(PanelAttribute));

            if (attribute == null)
            {
                return BaseApp.Device != Core.DeviceType.Phone ? FragmentPlacement.Dialog : FragmentPlacement.FullScreen;
            }
            else
            {
                if (attribute.StackId == "document")
                {
                    return FragmentPlacement.FullScreen;
                }

                return BaseApp.Device != Core.DeviceType.Phone ? FragmentPlacement.Dialog : FragmentPlacement.FullScreen;
            }
        }
    }
}
