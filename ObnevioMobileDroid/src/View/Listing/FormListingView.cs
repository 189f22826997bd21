/*
 * Hosts the form listing as a fragment with a search field and a grid of form cells alongside the
 * base listing. After the layout is inflated with bindings, OnActivityCreated finds the search
 * field and its buttons and attaches keyboard and command handlers, then gives the grid its own
 * grid-mode adapter, while NewAdapter supplies the base class a list-mode adapter. The grid is
 * refreshed on the UI thread whenever the listing updates, and visible-cell refreshes use the
 * grid's visible range when thumbnails are shown. Handlers attached to the grid and the search
 * field's text watcher are detached in OnDestroy.
 */
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Lang;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Obnevio.Mobile.Droid.View.Listing
{
	using Context = Android.Content.Context;
	public class FormListingView : BaseListingView<FormListingViewModel, FormListing, Form>, ITextWatcher, TextView.IOnEditorActionListener, IEditTextImeBackListener, IFullScreenModalFragment
	{
		/// <summary>
		/// This fragment registers itself as the field's text watcher, editor-action listener and
		/// IME-back listener.
		/// </summary>
		private EditTextWithBackDetection _searchEditText;
		private ImageButton _showSearchBarButton;
		private ImageButton _clearButton;
		private ImageButton _cancelSearchButton;
		/// <summary>
		/// Set in OnActivityCreated; the keyboard helpers and clear button use it, so they must not
		/// run before that.
		/// </summary>
		private InputMethodManager _inputMethodManager;
		private GridView _gridView;

		public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);
			// The base call's return value is discarded; the returned view is this fragment's
			// bound layout, inflated without a parent.
			return this.BindingInflate(Resource.Layout.FragmentListForm, null);
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);

			_inputMethodManager = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);

			_searchEditText = View.FindViewById<EditTextWithBackDetection>(Resource.Id.form_listing_view_edit_text);
			_searchEditText.SetOnEditorActionListener(this);
			_searchEditText.AddTextChangedListener(this);
			_searchEditText.SetOnEditTextImeBackListener(this);

			_showSearchBarButton = View.FindViewById<ImageButton>(Resource.Id.form_listing_show_search_bar_btn);
			_showSearchBarButton.Click += (sender, args) =>
			{
				_searchEditText.RequestFocus();
				ShowKeyboard(_searchEditText);
			};

			_clearButton = View.FindViewById<ImageButton>(Resource.Id.form_listing_clear_btn);
			_clearButton.Click += (sender, args) =>
			{
				// Clearing while unfocused first brings focus and the keyboard back to the search
				// field, then runs the view model's clear command.
				if (!_searchEditText.HasFocus)
				{
					_searchEditText.RequestFocus();
					_inputMethodManager.ShowSoftInput(_searchEditText, 0);
				}
				ViewModel.ClearCommand.Execute(null);
			};

			_cancelSearchButton = View.FindViewById<ImageButton>(Resource.Id.form_listing_cancel_btn);
			_cancelSearchButton.Click += (sender, args) =>
			{
				HideKeyboard(_cancelSearchButton.WindowToken);
			};

			// When the view model hides the search bar, the keyboard is hidden and focus moved to
			// the root view at start.
			if (!ViewModel.ShouldShowSearchBar)
			{
				HideKeyboard(View.WindowToken);
			}

			_gridView = View.FindViewById<GridView>(Resource.Id.ListingGridView);
			// The grid gets a separate adapter in grid mode; its click, long-click and scroll
			// events reuse the base listing's handlers.
			_gridView.Adapter = new FormListingAdapter(ViewModel)
			{
				IsGridView = true
			};
			_gridView.ItemClick += OnListingViewItemClick;
			_gridView.ItemLongClick += OnListingViewItemLongClick;
			_gridView.ScrollStateChanged += OnListingViewScrollStateChanged;
		}

		protected override void UpdateListing()
		{
			if (_gridView != null)
            {
				// NotifyDataSetChanged is posted to the UI thread, so the caller's thread does not
				// matter; before OnActivityCreated has found the grid only the base listing is
				// updated.
				Activity.RunOnUiThread(() =>
				{
					(_gridView.Adapter as FormListingAdapter).NotifyDataSetChanged();
				});
			}
			base.UpdateListing();
		}

		public override void OnDestroy()
		{
			// Both null checks cover a fragment destroyed before OnActivityCreated assigned these
			// fields.
			if(_searchEditText != null)
            {
				_searchEditText.RemoveTextChangedListener(this);
			}

			// The three grid handlers are detached in the same form they were attached in
			// OnActivityCreated.
			if(_gridView != null)
            {
				_gridView.ItemClick -= OnListingViewItemClick;
				_gridView.ItemLongClick -= OnListingViewItemLongClick;
				_gridView.ScrollStateChanged -= OnListingViewScrollStateChanged;
			}
			base.OnDestroy();
		}

		protected override void DisplayVisibleCell()
		{
			// With thumbnails shown the grid's first and last visible positions go to the view
			// model; in list mode the base class handles it.
			if (ViewModel.IsShowingThumbnail)
            {
				// grid view
				if (_gridView != null)
                {
					ViewModel.RefreshPositionRange(_gridView.FirstVisiblePosition, _gridView.LastVisiblePosition);
				}
            }
            else
            {
				base.DisplayVisibleCell();
            }
		}

		protected override BaseListingAdapter<FormListingViewModel, FormListing, Form> NewAdapter()
		{
			// List-mode adapter for the base listing, with IsGridView left false.
			return new FormListingAdapter(ViewModel);
		}

		#region ITextWatcher
		/// <summary>
		/// Required by ITextWatcher; text changes are not acted on here.
		/// </summary>
		public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
		{
			// IGNORED
		}

		public void OnTextChanged(ICharSequence s, int start, int before, int count)
		{
			// IGNORED
		}

		public void AfterTextChanged(IEditable s)
		{
			// IGNORED
		}
		#endregion

		#region Searching

		public bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e)
		{
			// Only key events from the search field are handled. A null event, such as an action
			// without a key, starts the search at once. Down is consumed without acting, so the search starts
			// once, on Up.
			if (v == _searchEditText)
			{
				if (e == null || e.Action == KeyEventActions.Up)
				{
					HideKeyboard(v.WindowToken);
					ViewModel.StartSearchCommand.Execute(null);
				}
				return true;
			}

			return false;
		}
		#endregion

		#region Keyboard Actions

		public void OnImeBack(EditText ctrl, string text)
		{
			// Back while the keyboard is open moves focus from the search field to the root view.
			View.RequestFocus();
		}

		private void ShowKeyboard(Android.Views.View view)
		{
			// The implicit flag marks the request as not an explicit user request, as Android
			// defines it.
			_inputMethodManager.ShowSoftInput(view, ShowFlags.Implicit);
		}

		private void HideKeyboard(IBinder windowToken)
		{
			_inputMethodManager.HideSoftInputFromWindow(windowToken, HideSoftInputFlags.None);
			// Focus moves to the root view so the search field does not keep focus after the
			// keyboard closes.
			View.RequestFocus();
		}
		#endregion
	}
}
