/*
 * Shows tasks as an expandable, grouped list whose first group header carries the sort controls,
 * together with a search field whose clear, cancel and search buttons manage the soft keyboard and
 * the view model's clear command. OnActivityCreated wires those buttons and attaches the nested
 * group adapter to the list. UpdateListing then picks a footer according to whether another page
 * exists, refreshes the adapter and polls the form manager. The adapter reads sort, selection,
 * highlight and paging state from the shared view model and asks it for the next page while
 * drawing the end of the list. Rows store their group and child position in view tags so click
 * handlers can look the entry up again.
 */
using System;
using System.ComponentModel;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using AndroidX.Core.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Droid.Bindings.Views;
using MvvmCross;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Obnevio.Mobile.Droid.View.Listing
{
    using View = Android.Views.View;

    public class TaskListingView : BaseListingView<TaskListingViewModel, TaskListing, TaskEntry>
    {
        /// <summary>
        /// Built in OnActivityCreated around the fragment's view model and cleared in OnDestroy,
        /// after which UpdateListing skips the adapter refresh.
        /// </summary>
        private TaskGroupListAdapter _groupAdapter;
        /// <summary>
        /// Footer currently attached to the list; UpdateListing keeps this reference so it can
        /// remove the same view before attaching a different footer.
        /// </summary>
        private View _footerView;
        private ImageButton _clearButton;
        private ImageButton _cancelButton;
        private ImageButton _searchButton;
        private EditTextWithBackDetection _searchEditText;
        /// <summary>
        /// Used by all three search buttons to show or hide the keyboard, so it is fetched before
        /// their handlers are attached.
        /// </summary>
        private InputMethodManager _inputMethodManager;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // Inflating through the binding context lets the layout's bindings attach to the view
            // model.
            return this.BindingInflate(Resource.Layout.view_listing_tasklisting, null);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);


            _inputMethodManager = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);

            // The menu button and label are optional in the layout, so each is checked for null
            // before a handler is attached.
            var btnShowMenu = View.FindViewById<ImageButton>(Resource.Id.ib_navMenu_menu);
            if(btnShowMenu != null) {
                btnShowMenu.Click += (sender, args) => this.MenuOwner.ToggleMenu();
            }

            var lblShowMenu = View.FindViewById<TextView>(Resource.Id.lblMenu);
            if(lblShowMenu != null) {
                lblShowMenu.Click += (sender, args) => MenuOwner.ToggleMenu();
            }

            _groupListView = this.View.FindViewById<GroupListView>(Resource.Id.tl_listView);

            // The binding context lets child rows bind, and the view model lets headers and rows
            // read sort, paging and selection state.
            _groupAdapter = new TaskGroupListAdapter(Activity, BindingContext as IMvxAndroidBindingContext) { ViewModel = this.ViewModel };
            _groupListView.GroupAdapter = _groupAdapter;
            // Inflated here but attached only later, by UpdateListing, when another page exists.
            _footerView = this.BindingInflate(Resource.Layout.view_listing_footer, null);

            _searchEditText = View.FindViewById<EditTextWithBackDetection>(Resource.Id.et_searchEditText);

            _clearButton = View.FindViewById<ImageButton>(Resource.Id.ib_clear);
            // Clear focuses the search field and raises the keyboard when needed, so the user can
            // type straight after the text is cleared.
            _clearButton.Click += (sender, args) =>
            {
                if(!_searchEditText.HasFocus) {
                    _searchEditText.RequestFocus();
                    _inputMethodManager.ShowSoftInput(_searchEditText, 0);
                }

                ViewModel.ClearCommand.Execute(null);
            };

            _cancelButton = View.FindViewById<ImageButton>(Resource.Id.ib_cancel);
            _cancelButton.Click += (sender, args) =>
            {
                // Cancel hides the keyboard and drops focus before clearing, whereas clear leaves
                // the field active.
                _inputMethodManager.HideSoftInputFromWindow(_searchEditText.WindowToken, 0);
                if(_searchEditText.HasFocus) { _searchEditText.ClearFocus(); }

                ViewModel.ClearCommand.Execute(null);
            };

            _searchButton = View.FindViewById<ImageButton>(Resource.Id.ib_search);
            // Search only focuses the field and opens the keyboard; it runs no command itself.
            _searchButton.Click += (sender, args) =>
            {
                if(!_searchEditText.HasFocus) {
                    _searchEditText.RequestFocus();
                    _inputMethodManager.ShowSoftInput(_searchEditText, 0);
                }
            };
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            if(ViewModel != null) {
                // Unsubscribed in OnDestroy.
                ViewModel.PropertyChanged += ViewModelOnPropertyChanged;
            }
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only ShouldShowMenu changes are handled. When the flag turns on, the main activity's
            // right panel is closed first if an instance exists; the menu bar background is set to
            // list grey on every change of the flag.
            if(propertyChangedEventArgs.PropertyName == nameof(ViewModel.ShouldShowMenu)) {
                if(ViewModel.ShouldShowMenu) {
                    if(MainActivity.InstanceMainActivity != null) {
                        MainActivity.InstanceMainActivity.CloseRightPanelThen(null);
                    }
                }
                View.FindViewById<LinearLayout>(Resource.Id.fl_viewMenu1).SetBackgroundColor(new Color(ContextCompat.GetColor(Context, Resource.Color.list_grey)));
            }
        }

        /// <summary>
        /// No base listing adapter is supplied; rows come from the TaskGroupListAdapter attached in
        /// OnActivityCreated.
        /// </summary>
        protected override BaseListingAdapter<TaskListingViewModel, TaskListing, TaskEntry> NewAdapter()
        {
            return null;
        }

        protected override void UpdateListing()
        {
            // Holds a note naming the step that failed; each catch below wraps the original
            // exception with that note and rethrows, so a failure still stops the update.
            var stringBuilder = new StringBuilder();

            try {
                base.UpdateListing();
            } catch(Exception ex) {
                throw new Exception($"Exception in base.UpdateListing()", ex);
            }

            if(_groupListView != null) {
                // A null view model counts as having no next page.
                if(ViewModel?.HasNextPage == true) {
                    try {
                        // Adding only when no footer is present stops repeated updates from
                        // stacking paging footers.
                        if(_groupListView.FooterViewsCount == 0) {
                            _footerView = this.BindingInflate(Resource.Layout.view_listing_footer, null);
                            _groupListView.AddFooterView(_footerView, null, false);
                        }
                    } catch(Exception ex) {
                        stringBuilder.AppendLine("     Exception adding a FooterView");
                        throw new Exception(stringBuilder.ToString(), ex);
                    }
                } else {
                    try {
                        // When no page remains, an attached paging footer is swapped for the
                        // activity indicator layout, again as a non-selectable footer.
                        if(_groupListView.FooterViewsCount > 0) {
                            _groupListView.RemoveFooterView(_footerView);
                            _footerView = this.BindingInflate(Resource.Layout.view_activity_indicator, null);
                            _groupListView.AddFooterView(_footerView, null, false);
                        }
                    } catch(Exception ex) {
                        stringBuilder.AppendLine("     Exception removing/adding a FooterView");
                        throw new Exception(stringBuilder.ToString(), ex);
                    }
                }
            }

            try {
                if(_groupAdapter != null) {
                    // Redrawing headers and rows is also where GetGroupView and GetChildView can
                    // request the next page.
                    _groupAdapter.NotifyDataSetChanged();
                }
            } catch(Exception ex) {
                stringBuilder.AppendLine("     Exception in NotifyDataSetchanged()");
                throw new Exception(stringBuilder.ToString(), ex);
            }

            try {
                // The form manager is resolved on every update; a null result ends the method
                // after the list has been refreshed.
                var formManager = Mvx.IoCProvider.Resolve<IFormManager>();
                if(formManager == null) { return; }

                formManager.Poll();
            } catch(Exception ex) {
                stringBuilder.AppendLine("     Exception in Poll()");
                throw new Exception(stringBuilder.ToString(), ex);
            }
        }

        public override void OnDestroy()
        {
            // Detaching the adapter and clearing these fields releases the row views with the
            // fragment, and unsubscribing stops the view model from calling back into it.
            if(_groupListView != null) {
                _groupListView.Adapter = null;
            }
            _groupAdapter = null;
            _footerView = null;
            if(this.ViewModel != null) {
                this.ViewModel.PropertyChanged -= ViewModelOnPropertyChanged;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Expandable adapter that builds group headers and task rows by hand from the base
        /// adapter's raw groups and children, taking all display state from ViewModel.
        /// </summary>
        protected class TaskGroupListAdapter : MvxExpandableListAdapter
        {
            public TaskListingViewModel ViewModel { get; set; }
            /// <summary>
            /// Taken from the application context and shared by every header and row this adapter
            /// inflates.
            /// </summary>
            private readonly LayoutInflater _layoutInflater = (LayoutInflater)Application.Context.GetSystemService(Context.LayoutInflaterService);

            public TaskGroupListAdapter(Context context) : base(context) { }
            public TaskGroupListAdapter(Context context, IMvxAndroidBindingContext bindingContext)
                : base(context, bindingContext) { }

            /// <summary>
            /// Kept as a named method so it can be detached before being attached again on a
            /// recycled header.
            /// </summary>
            private void ShowSortOption(object sender, EventArgs e)
            {
                ViewModel.ShowSortOptionsCommand.Execute(null);
            }

            private void ChangeDirection(object sender, EventArgs e)
            {
                this.ViewModel.ChangeDirection();
            }

            public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
            {
                // A recycled header is reused; the header layout is inflated only when none is
                // passed in.
                if(convertView == null) {
                    convertView = _layoutInflater.Inflate(Resource.Layout.view_listing_tasksearchoption, parent, false);
                }

                // A group that is not a BaseGroupedListingHeader gets the layout back without any
                // data set.
                var taskHeader = GetRawGroup(groupPosition) as BaseGroupedListingHeader;
                if(taskHeader != null) {
                    // Title text; its border reflects expansion/contraction
                    var lblGroupTitle = convertView.FindViewById<TextView>(Resource.Id.lbl_taskListingSearchOption_title);
                    lblGroupTitle.Text = taskHeader.Title;
                    // An expanded group has only a bottom border, a collapsed one both top and
                    // bottom.
                    lblGroupTitle.SetBackgroundResource(taskHeader.Expanded ? Resource.Drawable.list_border_bottom : Resource.Drawable.list_border_top_bottom);

                    // Fetch next page when the last group is collapsed
                    if(ViewModel.HasNextPage && !taskHeader.Expanded && groupPosition == GroupCount - 1) {
                        ViewModel.DownloadNextPageCommand.Execute(null);
                    }

                    var btnSort = convertView.FindViewById<Button>(Resource.Id.btn_taskSortOption);
                    var imgSortIcon = convertView.FindViewById<ImageButton>(Resource.Id.im_taskSortIcon);
                    var imgSortIconOverdue = convertView.FindViewById<ImageButton>(Resource.Id.im_taskSortIconOverdue);

                    // Only group 0 shows the sort controls; other groups hide all three, which
                    // also resets a recycled view that last showed group 0.
                    if(groupPosition == 0)   // The sort group atop the list
                    {
                        // All three are made visible first, then each arrow is narrowed to its own
                        // flag, so the button stays visible while UpArrow and DownArrow decide the
                        // arrows.
                        btnSort.Visibility = imgSortIcon.Visibility = imgSortIconOverdue.Visibility = ViewStates.Visible;
                        imgSortIcon.Visibility = ViewModel.UpArrow ? ViewStates.Visible : ViewStates.Gone;
                        imgSortIconOverdue.Visibility = ViewModel.DownArrow ? ViewStates.Visible : ViewStates.Gone;
                        // Removing before adding leaves one handler per recycled view, so a tap
                        // changes direction once instead of once per bind.
                        imgSortIcon.Click -= this.ChangeDirection;
                        imgSortIcon.Click += this.ChangeDirection;
                        imgSortIconOverdue.Click -= this.ChangeDirection;
                        imgSortIconOverdue.Click += this.ChangeDirection;

                        btnSort.Text = ViewModel.SortText;
                        btnSort.Click -= this.ShowSortOption;
                        btnSort.Click += this.ShowSortOption;
                    } else {
                        btnSort.Visibility = imgSortIcon.Visibility = imgSortIconOverdue.Visibility = ViewStates.Gone;
                    }
                }

                return convertView;
            }

            public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
            {
                var entry = GetRawChild(groupPosition, childPosition) as TaskEntry;

                // A child that is not a TaskEntry, including null, gets a freshly inflated
                // group-style layout with no data and no recycling.
                if(entry == null) {
                    return _layoutInflater.Inflate(Resource.Layout.view_listing_taskentry_group, parent, false);
                } else {
                    // A recycled view is reused only when it has the task title label, since it
                    // may be the placeholder layout above; the checkbox container's click is wired
                    // once, when the child layout is created.
                    if(convertView == null || convertView.FindViewById<TextView>(Resource.Id.lbl_taskitem_title) == null) {
                        convertView = _layoutInflater.Inflate(Resource.Layout.view_listing_taskentry_child, parent, false);

                        convertView.FindViewById<Button>(Resource.Id.btn_taskentry_selection_box_container).Click += this.CheckBoxOnClick;
                    }

                    var title = convertView.FindViewById<TextView>(Resource.Id.lbl_taskitem_title);
                    title.Text = entry.Title;
                    // Draft entries are shown in italics.
                    title.SetTypeface(null, entry.ShowDraft ? TypefaceStyle.Italic : TypefaceStyle.Normal);

                    var details = convertView.FindViewById<TextView>(Resource.Id.lbl_taskitem_detail);
                    details.Text = entry.DetailText;

                    // Fetch next page when end of listing is reached
                    if(ViewModel.HasNextPage & isLastChild && groupPosition == ViewModel.TaskGroupedListing.Keys.Count - 1) {
                        ViewModel.DownloadNextPageCommand.Execute(null);
                    }

                    bool isHighlighted = ViewModel.HighlightedEntry != null && ViewModel.HighlightedEntry.IsSameAs(entry);

                    var checkBox = convertView.FindViewById<CheckBox>(Resource.Id.cb_taskitem_checkbox);

                    var checkBoxContainer = convertView.FindViewById<Button>(Resource.Id.btn_taskentry_selection_box_container);
                    // The checkbox and its container always share visibility.
                    checkBoxContainer.Visibility = checkBox.Visibility = ViewModel.ShouldShowCheckbox ? ViewStates.Visible : ViewStates.Gone;
                    // Both tags store the position as "group,child", such as "1,4"; the click
                    // handlers split and parse this string to fetch the entry with GetRawChild.
                    checkBoxContainer.Tag = checkBox.Tag = string.Format("{0},{1}", groupPosition, childPosition);

                    checkBox.Checked = ViewModel.IsEntrySelected(entry);
                    // The highlighted selection drawable is used only for a highlighted entry that
                    // is not checked.
                    checkBox.SetButtonDrawable(isHighlighted && !checkBox.Checked ? Resource.Drawable.ic_selection_box_break_highlight : Resource.Drawable.ic_selection_box_break);

                    var overflowIcon = convertView.FindViewById<ImageButton>(Resource.Id.ib_taskitem_overflow);
                    // The overflow icon is hidden while the completed tab is active.
                    overflowIcon.Visibility = ViewModel.IsTaskCompletedTabActive ? ViewStates.Gone : ViewStates.Visible;
                    overflowIcon.Tag = string.Format("{0},{1}", groupPosition, childPosition);
                    // Detached before attaching so a recycled row keeps a single handler.
                    overflowIcon.Click -= this.Entry_LongClick;
                    overflowIcon.Click += this.Entry_LongClick;

                    // Whether to show this task has a cached form
                    convertView.FindViewById<TextView>(Resource.Id.lbl_task_hasCachedForm).Visibility = entry.HasCachedForm ? ViewStates.Visible : ViewStates.Gone;

                    // Color for the severity indicator
                    var indicator = convertView.FindViewById<View>(Resource.Id.v_taskitem_indicator);
                    // Priority 1 is yellow, 2 red and 3 purple; any other value, such as 0, makes
                    // the indicator transparent, which also clears a color left on a recycled row.
                    switch(entry.Priority) {
                        case 1:
                            indicator.SetBackgroundResource(Resource.Color.indicator_yellow);
                            break;
                        case 2:
                            indicator.SetBackgroundResource(Resource.Color.indicator_red);
                            break;
                        case 3:
                            indicator.SetBackgroundResource(Resource.Color.indicator_purple);
                            break;
                        default:
                            indicator.SetBackgroundColor(Color.Transparent);
                            break;
                    }

                    // In menu mode the row background follows the check state; otherwise it
                    // follows whether this is the highlighted entry.
                    if(ViewModel.ShouldShowMenu) {
                        convertView.SetBackgroundResource(checkBox.Checked ? Resource.Color.list_bg_highlight : Resource.Color.list_bg);
                    } else {
                        convertView.SetBackgroundResource(isHighlighted ? Resource.Color.list_bg_highlight : Resource.Color.list_bg);
                    }
                }
                return convertView;
            }

            /// <summary>
            /// Runs when the overflow icon is tapped: parses its "group,child" tag and passes the
            /// entry, or null for a non-TaskEntry child, to EntryLongClick.
            /// </summary>
            private void Entry_LongClick(object sender, EventArgs e)
            {
                var mPosition = ((ImageView)sender).Tag.ToString().Split(',');
                var mEntry = GetRawChild(int.Parse(mPosition[0]), int.Parse(mPosition[1])) as TaskEntry;
                ViewModel.EntryLongClick(mEntry);
            }

            private void CheckBoxOnClick(object sender, EventArgs eventArgs)
            {
                // The container button's parent is the row layout, which holds the checkbox whose
                // tag gives the position.
                var row = ((View)((Button)sender).Parent as RelativeLayout);
                var checkBox = row.FindViewById<CheckBox>(Resource.Id.cb_taskitem_checkbox);
                if(checkBox != null) {
                    var mPosition = checkBox.Tag.ToString().Split(',');
                    var mEntry = GetRawChild(int.Parse(mPosition[0]), int.Parse(mPosition[1])) as TaskEntry;
                    // The toggle goes through the command, and the checkbox is then set from the
                    // view model's selection, so the displayed state matches the view model rather
                    // than the tap.
                    ViewModel.ToggleItemCommand.Execute(mEntry);
                    checkBox.Checked = ViewModel.IsEntrySelected(mEntry);
                    ((View)((View)checkBox.Parent).Parent as ViewGroup).SetBackgroundResource(checkBox.Checked
                        ? Resource.Color.list_bg_highlight
                        : Resource.Color.list_bg);
                }
            }
        }
    }
}
