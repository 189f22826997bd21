/*
 * Shows a searchable, grouped and paged list of WorkerResume entries in a fragment, using a nested
 * expandable-list adapter for section headers and resume rows. OnActivityCreated attaches the
 * button handlers, creates the group adapter with the view model and hands it to the group list
 * view. Each UpdateListing call adds or removes a loading footer to match HasNextPage and redraws
 * the adapter. Drawing the last collapsed group, or the last child of the last group, makes the
 * adapter run DownloadNextPageCommand. The clear and cancel buttons manage focus and the soft
 * keyboard and then run ClearCommand; the search button only focuses the field.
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
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Droid.Bindings.Views;
using MvvmCross;
using Fragment = Android.Support.V4.App.Fragment;

namespace Obnevio.Mobile.Droid.View.Listing {
  using Context = Android.Content.Context;
  using View = Android.Views.View;

  /// <summary>
  /// Fragment bound to WorkerResumeListingViewModel that replaces the flat listing with a grouped
  /// one and keeps its own adapter, footer and search controls beside the base's _groupListView.
  /// </summary>
  public class WorkerResumeListingView : BaseListingView<WorkerResumeListingViewModel, WorkerResumeListing, WorkerResume> {
    WorkerResumeGroupListAdapter _groupAdapter;
    /// <summary>
    /// One footer instance is created and reused, so UpdateListing can remove exactly the view it
    /// added.
    /// </summary>
    View _footerView;
    ImageButton _clearButton;
    ImageButton _cancelButton;
    ImageButton _searchButton;
    EditTextWithBackDetection _searchEditText;
    /// <summary>
    /// Assigned in OnActivityCreated and used by every search-related click handler.
    /// </summary>
    Android.Views.InputMethods.InputMethodManager _inputMethodManager;

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
      // Base setup runs, but the returned view comes from binding-inflating the listing layout
      // with no parent.
      base.OnCreateView(inflater, container, savedInstanceState);
      return this.BindingInflate(Resource.Layout.workerresume_listing, null);
    }

    public override void OnActivityCreated(Bundle savedInstanceState) {
      base.OnActivityCreated(savedInstanceState);

      _inputMethodManager = (Android.Views.InputMethods.InputMethodManager)Activity.GetSystemService(Context.InputMethodService);

      ImageButton menuButton = View.FindViewById<ImageButton>(Resource.Id.menu_button);
      // These two views may be absent from the layout, so each is wired only when found.
      if (menuButton != null) {
        menuButton.Click += Menu_Button_Clicked;
      }

      TextView titleLabel = View.FindViewById<TextView>(Resource.Id.title_label);
      if (titleLabel != null) {
        titleLabel.Click += Title_Label_Clicked;
      }

      _groupListView = View.FindViewById<GroupListView>(Resource.Id.group_list_view);
      // The adapter dereferences ViewModel while drawing, so it is assigned before the adapter is
      // attached.
      _groupAdapter = new WorkerResumeGroupListAdapter(Activity, this.BindingContext as IMvxAndroidBindingContext) { ViewModel = ViewModel };
      _groupListView.GroupAdapter = _groupAdapter;

      // Bound but kept detached until UpdateListing finds another page available.
      _footerView = this.BindingInflate(Resource.Layout.footer, null);

      _searchEditText = View.FindViewById<EditTextWithBackDetection>(Resource.Id.search_edit_text);
      // These buttons are used without null checks, so the layout is required to provide them.
      _clearButton = View.FindViewById<ImageButton>(Resource.Id.clear_button);
      _clearButton.Click += Clear_Clicked;
      _cancelButton = View.FindViewById<ImageButton>(Resource.Id.cancel_button);
      _cancelButton.Click += Cancel_Clicked;
      _searchButton = View.FindViewById<ImageButton>(Resource.Id.search_button);
      _searchButton.Click += Search_Clicked;
    }

    /// <summary>
    /// Returns no flat adapter; rows are supplied by the group adapter set up in OnActivityCreated.
    /// </summary>
    protected override BaseListingAdapter<WorkerResumeListingViewModel, WorkerResumeListing, WorkerResume> NewAdapter() {
      return null;
    }

    protected override void UpdateListing() {
      base.UpdateListing();

      if (_groupListView != null) {
        if (ViewModel.HasNextPage) {
          // The footer is added only when none is present and removed once no next page remains,
          // so repeated updates leave at most one footer.
          if (_groupListView.FooterViewsCount == 0) {
            _groupListView.AddFooterView(_footerView, null, false);
          }
        } else {
          if (_groupListView.FooterViewsCount > 0) {
            _groupListView.RemoveFooterView(_footerView);
          }
        }
      }

      // Skipped before OnActivityCreated has created the adapter and after OnDestroy has cleared
      // it.
      if (_groupAdapter != null) {
        _groupAdapter.NotifyDataSetChanged();
      }

      // After each listing update the form manager is resolved from the container and polled with
      // a null argument.
      var sensor = Mvx.IoCProvider.Resolve<IFormManager>();
      sensor.Poll(null);
    }

    public override void OnDestroy() {
      // The list lets go of its adapter first, then the fields are cleared and the base tears
      // down.
      if (_groupListView != null) {
        _groupListView.Adapter = null;
      }

      _groupAdapter = null;
      _footerView = null;

      base.OnDestroy();
    }

    /// <summary>
    /// Renders BaseGroupedListingHeader groups and WorkerResume rows, and requests the next page
    /// when the end of the list comes into view.
    /// </summary>
    protected class WorkerResumeGroupListAdapter : MvxExpandableListAdapter {
      public WorkerResumeListingViewModel ViewModel { get; set; }
      /// <summary>
      /// Obtained from the application context rather than the one given to the constructor.
      /// </summary>
      private readonly LayoutInflater _layoutInflater = (LayoutInflater)Android.App.Application.Context.GetSystemService(Context.LayoutInflaterService);

      public WorkerResumeGroupListAdapter(Context context) : base(context) { }

      public WorkerResumeGroupListAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext) { }

      private void ShowSortOption(object sender, EventArgs e) {
        ViewModel.ShowSortOptionsCommand.Execute(null);
      }

      private void ChangeDirection(object sender, EventArgs e) {

      }

      public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent) {
        // A recycled header is kept; inflation happens only when there is no view to reuse.
        if (convertView == null) {
          convertView = _layoutInflater.Inflate(Resource.Layout.simple_listing_group_item, parent, false);
        }

        if (GetRawGroup(groupPosition) is BaseGroupedListingHeader groupObj) {
          TextView title = convertView.FindViewById<TextView>(Resource.Id.sort_section);
          title.Text = groupObj.Title;

          title.SetBackgroundResource((groupObj.Expanded) ? Resource.Drawable.list_group_expanded_background : Resource.Drawable.list_group_collapsed_background);

          // Only a collapsed last group triggers paging here: with 5 groups, drawing group 4 while
          // collapsed runs DownloadNextPageCommand, as no child rows would be drawn to do it.
          if (ViewModel.HasNextPage) {
            if (!groupObj.Expanded && (groupPosition == GroupCount - 1)) {
              ViewModel.DownloadNextPageCommand.Execute(null);
            }
          }

          Button sortTypeButton = convertView.FindViewById<Button>(Resource.Id.sort_type_button);
          ImageButton upArrowButton = convertView.FindViewById<ImageButton>(Resource.Id.up_arrow_button);
          ImageButton dnArrowButton = convertView.FindViewById<ImageButton>(Resource.Id.dn_arrow_button);
          // Sort controls belong to group 0 alone; other headers hide them so a recycled first
          // header does not carry them over.
          if (groupPosition != 0) {
            sortTypeButton.Visibility = ViewStates.Gone;
            upArrowButton.Visibility = ViewStates.Gone;
            dnArrowButton.Visibility = ViewStates.Gone;
          } else {
            sortTypeButton.Visibility = ViewStates.Visible;
            upArrowButton.Visibility = (ViewModel.UpArrow) ? ViewStates.Visible : ViewStates.Gone;
            dnArrowButton.Visibility = (ViewModel.DownArrow) ? ViewStates.Visible : ViewStates.Gone;
            // Removing each handler before adding it leaves a single subscription per button no
            // matter how often a view is rebound.
            upArrowButton.Click -= ChangeDirection;
            upArrowButton.Click += ChangeDirection;
            dnArrowButton.Click -= ChangeDirection;
            dnArrowButton.Click += ChangeDirection;
            sortTypeButton.Text = ViewModel.SortText;
            sortTypeButton.Click -= ShowSortOption;
            sortTypeButton.Click += ShowSortOption;
          }
        }

        return convertView;
      }

      public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent) {
        // A child that is not a WorkerResume gets a plain row inflated fresh each time.
        if (!(GetRawChild(groupPosition, childPosition) is WorkerResume entry)) {
          return _layoutInflater.Inflate(Resource.Layout.simple_listing_child_item, parent, false);
        }

        // A reused view must contain bold_label; the plain fallback row does not, so it is swapped
        // for a full row.
        if ((convertView == null) || (convertView.FindViewById<TextView>(Resource.Id.bold_label) == null)) {
          convertView = _layoutInflater.Inflate(Resource.Layout.worker_resume_listing_child_item, parent, false);
        }

        convertView.FindViewById<TextView>(Resource.Id.bold_label).Text = entry.Title;
        convertView.FindViewById<TextView>(Resource.Id.detail_label).Text = entry.DetailText;

        // With 2 keys in the grouped listing, drawing the last child of group 1 requests another
        // page while HasNextPage holds.
        if (ViewModel.HasNextPage && isLastChild && (groupPosition == ViewModel.WorkerResumeGroupedListing.Keys.Count - 1)) {
          ViewModel.DownloadNextPageCommand.Execute(null);
        }

        // Highlighting compares ResumeId values, so equal ids match even across different objects.
        bool isHighlighted = ViewModel.HighlightedEntry != null &&
          ViewModel.HighlightedEntry.Entity.ResumeId == entry.Entity.ResumeId;

        CheckBox singleCheckBox = convertView.FindViewById<CheckBox>(Resource.Id.single_checkbox);
        // Both the multi-check button and the single checkbox are hidden through one chained
        // assignment, and the popup button is hidden next.
        convertView.FindViewById<Button>(Resource.Id.multi_check_button).Visibility =
          singleCheckBox.Visibility = ViewStates.Gone;
        convertView.FindViewById<ImageButton>(Resource.Id.popup_button).Visibility = ViewStates.Gone;

        // Applied on every bind so a reused row does not keep a stale highlight.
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
    /// Brings focus and the keyboard to the search field when it lacks focus, then runs
    /// ClearCommand.
    /// </summary>
    private void Clear_Clicked(object sender, EventArgs args) {
      if (!_searchEditText.HasFocus) {
        _searchEditText.RequestFocus();
        _inputMethodManager.ShowSoftInput(_searchEditText, 0);
      }

      ViewModel.ClearCommand.Execute(null);
    }

    /// <summary>
    /// Closes the keyboard and clears focus first, then runs the same clear command.
    /// </summary>
    private void Cancel_Clicked(object sender, EventArgs args) {
      _inputMethodManager.HideSoftInputFromWindow(_searchEditText.WindowToken, 0);
      if (_searchEditText.HasFocus) {
        _searchEditText.ClearFocus();
      }

      ViewModel.ClearCommand.Execute(null);
    }

    /// <summary>
    /// Focuses the search field and opens the keyboard, without running any view-model command.
    /// </summary>
    private void Search_Clicked(object sender, EventArgs args) {
      if (!_searchEditText.HasFocus) {
        _searchEditText.RequestFocus();
        _inputMethodManager.ShowSoftInput(_searchEditText, 0);
      }
    }
  }
}
