/*
 * Shows a searchable, grouped and paged list of MainInstance entries in a fragment, with a nested
 * expandable-list adapter that draws section headers and entry rows from the view model.
 * OnActivityCreated wires the layout's buttons, builds the group adapter and attaches it to the
 * group list view. UpdateListing then keeps a loading footer in step with HasNextPage and
 * refreshes that adapter. The adapter asks the view model for the next page when the last group or
 * the last child of the last group is drawn. The clear and cancel buttons adjust focus and the
 * soft keyboard before running ClearCommand, while the search button only focuses the field.
 */
using System;

using Android.Content;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Droid.Bindings.Views;
using MvvmCross;
using Fragment = Android.Support.V4.App.Fragment;

namespace Obnevio.Mobile.Droid.View.Listing {
  using Context = Android.Content.Context;
  using View = Android.Views.View;

  /// <summary>
  /// Fragment bound to MainInstanceListingViewModel that shows a grouped listing, keeping its own
  /// adapter, footer and search controls next to the base's _groupListView.
  /// </summary>
  public class MainInstanceListingView : BaseListingView<MainInstanceListingViewModel, MainInstanceListing, MainInstance> {
    MainInstanceGroupListAdapter _groupAdapter;
    /// <summary>
    /// Inflated once and added to or removed from the group list by UpdateListing; the same
    /// instance is kept so RemoveFooterView can find it.
    /// </summary>
    View _footerView;
    ImageButton _clearButton;
    ImageButton _cancelButton;
    ImageButton _searchButton;
    EditTextWithBackDetection _searchEditText;
    /// <summary>
    /// Fetched in OnActivityCreated; the click handlers use it to show or hide the keyboard for
    /// _searchEditText, so they rely on that step having run.
    /// </summary>
    Android.Views.InputMethods.InputMethodManager _inputMethodManager;

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
      // The base call runs for its setup only; its result is discarded and the bound layout is
      // inflated without a parent.
      base.OnCreateView(inflater, container, savedInstanceState);
      return this.BindingInflate(Resource.Layout.mainInstance_listing, null);
    }

    public override void OnActivityCreated(Bundle savedInstanceState) {
      base.OnActivityCreated(savedInstanceState);

      _inputMethodManager = (Android.Views.InputMethods.InputMethodManager)Activity.GetSystemService(Context.InputMethodService);

      ImageButton menuButton = View.FindViewById<ImageButton>(Resource.Id.menu_button);
      // The menu button and title label are optional in the layout, so handlers are attached only
      // when they are found.
      if (menuButton != null) {
        menuButton.Click += Menu_Button_Clicked;
      }

      TextView titleLabel = View.FindViewById<TextView>(Resource.Id.title_label);
      if (titleLabel != null) {
        titleLabel.Click += Title_Label_Clicked;
      }

      _groupListView = View.FindViewById<GroupListView>(Resource.Id.group_list_view);
      // ViewModel must be set here because the adapter reads it for every group and child it
      // draws.
      _groupAdapter = new MainInstanceGroupListAdapter(Activity, this.BindingContext as IMvxAndroidBindingContext) { ViewModel = ViewModel };
      _groupListView.GroupAdapter = _groupAdapter;

      // Inflated with bindings but not attached; UpdateListing decides when it shows.
      _footerView = this.BindingInflate(Resource.Layout.footer, null);

      _searchEditText = View.FindViewById<EditTextWithBackDetection>(Resource.Id.search_edit_text);
      // Unlike the menu button and title label, these three are used without null checks, so the
      // layout must contain them.
      _clearButton = View.FindViewById<ImageButton>(Resource.Id.clear_button);
      _clearButton.Click += Clear_Clicked;
      _cancelButton = View.FindViewById<ImageButton>(Resource.Id.cancel_button);
      _cancelButton.Click += Cancel_Clicked;
      _searchButton = View.FindViewById<ImageButton>(Resource.Id.search_button);
      _searchButton.Click += Search_Clicked;
    }

    /// <summary>
    /// No flat adapter is supplied; rows come from the group adapter attached in OnActivityCreated.
    /// </summary>
    protected override BaseListingAdapter<MainInstanceListingViewModel, MainInstanceListing, MainInstance> NewAdapter() {
      return null;
    }

    protected override void UpdateListing() {
      base.UpdateListing();

      if (_groupListView != null) {
        if (ViewModel.HasNextPage) {
          // Checking FooterViewsCount keeps repeated updates from adding the footer twice; it is
          // removed as soon as HasNextPage turns false.
          if (_groupListView.FooterViewsCount == 0) {
            _groupListView.AddFooterView(_footerView, null, false);
          }
        } else {
          if (_groupListView.FooterViewsCount > 0) {
            _groupListView.RemoveFooterView(_footerView);
          }
        }
      }

      // The null check covers updates that arrive before OnActivityCreated or after OnDestroy has
      // cleared the adapter.
      if (_groupAdapter != null) {
        _groupAdapter.NotifyDataSetChanged();
      }

      // Resolves the form manager from the container and calls Poll on it with a null argument
      // after every listing update.
      var sensor = Mvx.IoCProvider.Resolve<IFormManager>();
      sensor.Poll(null);
    }

    public override void OnDestroy() {
      // Detaches the adapter from the list before dropping the references, then lets the base
      // finish teardown.
      if (_groupListView != null) {
        _groupListView.Adapter = null;
      }

      _groupAdapter = null;
      _footerView = null;

      base.OnDestroy();
    }

    /// <summary>
    /// Draws section headers from BaseGroupedListingHeader groups and MainInstance rows, and starts
    /// paging as the end of the list is drawn.
    /// </summary>
    protected class MainInstanceGroupListAdapter : MvxExpandableListAdapter {
      public MainInstanceListingViewModel ViewModel { get; set; }
      /// <summary>
      /// Taken from the application context, not from the context passed to the constructor.
      /// </summary>
      private readonly LayoutInflater _layoutInflater = (LayoutInflater)Android.App.Application.Context.GetSystemService(Context.LayoutInflaterService);

      public MainInstanceGroupListAdapter(Context context) : base(context) { }

      public MainInstanceGroupListAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext) { }

      private void ShowSortOption(object sender, EventArgs e) {
        ViewModel.ShowSortOptionsCommand.Execute(null);
      }

      private void ChangeDirection(object sender, EventArgs e) {

      }

      public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent) {
        // Recycled header views are reused as they are; only a null convertView is inflated.
        if (convertView == null) {
          convertView = _layoutInflater.Inflate(Resource.Layout.simple_listing_group_item, parent, false);
        }

        if (GetRawGroup(groupPosition) is BaseGroupedListingHeader groupObj) {
          TextView title = convertView.FindViewById<TextView>(Resource.Id.sort_section);
          title.Text = groupObj.Title;

          title.SetBackgroundResource((groupObj.Expanded) ? Resource.Drawable.list_group_expanded_background : Resource.Drawable.list_group_collapsed_background);

          // Header-side paging fires only for the last group while it is collapsed: with 3 groups,
          // drawing collapsed group 2 downloads the next page, since its children are not drawn to
          // trigger it.
          if (ViewModel.HasNextPage) {
            if (!groupObj.Expanded && (groupPosition == GroupCount - 1)) {
              ViewModel.DownloadNextPageCommand.Execute(null);
            }
          }

          Button sortTypeButton = convertView.FindViewById<Button>(Resource.Id.sort_type_button);
          ImageButton upArrowButton = convertView.FindViewById<ImageButton>(Resource.Id.up_arrow_button);
          ImageButton dnArrowButton = convertView.FindViewById<ImageButton>(Resource.Id.dn_arrow_button);
          // Only the first header carries the sort controls; later headers hide them, which also
          // resets a recycled first-header view.
          if (groupPosition != 0) {
            sortTypeButton.Visibility = ViewStates.Gone;
            upArrowButton.Visibility = ViewStates.Gone;
            dnArrowButton.Visibility = ViewStates.Gone;
          } else {
            sortTypeButton.Visibility = ViewStates.Visible;
            upArrowButton.Visibility = (ViewModel.UpArrow) ? ViewStates.Visible : ViewStates.Gone;
            dnArrowButton.Visibility = (ViewModel.DownArrow) ? ViewStates.Visible : ViewStates.Gone;
            sortTypeButton.Text = ViewModel.SortText;
            // Unsubscribing before subscribing keeps exactly one handler on each button, even
            // though the same recycled view passes through here many times.
            upArrowButton.Click -= ChangeDirection;
            upArrowButton.Click += ChangeDirection;
            dnArrowButton.Click -= ChangeDirection;
            dnArrowButton.Click += ChangeDirection;
            sortTypeButton.Click -= ShowSortOption;
            sortTypeButton.Click += ShowSortOption;
          }
        }

        return convertView;
      }

      public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent) {
        // Anything that is not a MainInstance gets a freshly inflated plain row, without reuse.
        if (!(GetRawChild(groupPosition, childPosition) is MainInstance entry)) {
          return _layoutInflater.Inflate(Resource.Layout.simple_listing_child_item, parent, false);
        }

        // A recycled view is reused only if it has bold_label; a plain fallback row lacks it and
        // is replaced.
        if ((convertView == null) || (convertView.FindViewById<TextView>(Resource.Id.bold_label) == null)) {
          convertView = _layoutInflater.Inflate(Resource.Layout.worker_resume_listing_child_item, parent, false);
        }

        convertView.FindViewById<TextView>(Resource.Id.bold_label).Text = entry.Title;
        convertView.FindViewById<TextView>(Resource.Id.detail_label).Text = entry.DetailText;

        // Child-side paging: the last child of the last group, counted from the grouped listing's
        // keys; with 4 keys, drawing the last child of group 3 requests the next page.
        if (ViewModel.HasNextPage && isLastChild && (groupPosition == ViewModel.MainInstanceGroupedListing.Keys.Count - 1)) {
          ViewModel.DownloadNextPageCommand.Execute(null);
        }

        // Rows are matched to the highlighted entry by entity ID rather than by object reference.
        bool isHighlighted = ViewModel.HighlightedEntry != null &&
          ViewModel.HighlightedEntry.Entity.ID == entry.Entity.ID;

        CheckBox singleCheckBox = convertView.FindViewById<CheckBox>(Resource.Id.single_checkbox);
        // The chained assignment hides both the multi-check button and the single checkbox; with
        // the popup button also hidden, no selection controls show in this listing.
        convertView.FindViewById<Button>(Resource.Id.multi_check_button).Visibility =
          singleCheckBox.Visibility = ViewStates.Gone;
        convertView.FindViewById<ImageButton>(Resource.Id.popup_button).Visibility = ViewStates.Gone;

        // Set on every bind so recycled rows do not keep an earlier highlight.
        convertView.SetBackgroundResource(isHighlighted ? Resource.Color.highlight : Resource.Color.listing_background);

        return convertView;
      }
    }

    private void Menu_Button_Clicked(object sender, EventArgs args) {
      MenuOwner.ToggleMenu();
    }

    private void Title_Label_Clicked(object sender, EventArgs args) {
      MenuOwner.ToggleMenu();
    }

    /// <summary>
    /// Focuses the search field and raises the keyboard only if it is not already focused, then
    /// clears through the view model.
    /// </summary>
    private void Clear_Clicked(object sender, EventArgs args) {
      if (!_searchEditText.HasFocus) {
        _searchEditText.RequestFocus();
        _inputMethodManager.ShowSoftInput(_searchEditText, 0);
      }

      ViewModel.ClearCommand.Execute(null);
    }

    /// <summary>
    /// Hides the keyboard and drops focus before clearing, the reverse of Clear_Clicked.
    /// </summary>
    private void Cancel_Clicked(object sender, EventArgs args) {
      _inputMethodManager.HideSoftInputFromWindow(_searchEditText.WindowToken, 0);
      if (_searchEditText.HasFocus) {
        _searchEditText.ClearFocus();
      }

      ViewModel.ClearCommand.Execute(null);
    }

    /// <summary>
    /// Only focuses the field and shows the keyboard; no command runs.
    /// </summary>
    private void Search_Clicked(object sender, EventArgs args) {
      if (!_searchEditText.HasFocus) {
        _searchEditText.RequestFocus();
        _inputMethodManager.ShowSoftInput(_searchEditText, 0);
      }
    }
  }
}
