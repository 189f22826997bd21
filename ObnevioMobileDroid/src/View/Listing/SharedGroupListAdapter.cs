/*
 * Draws an Android expandable list of shared entries under group headers, filling header and row
 * widgets by hand from a SharedListingViewModel that must be assigned before any view is
 * requested. Headers show a title and a background for the expanded or collapsed state, and only
 * the first header shows the sort controls. Each child row stores its "group,child" position in
 * the tags of its checkbox and select button. The click handlers parse that tag back into
 * positions, fetch the entry through GetRawChild and pass it to the view model. Selection state
 * lives in the view model, and rows read it again on every bind and after each toggle.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Interop;
using Java.Lang;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Droid.Bindings.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Application = Android.App.Application;

namespace Obnevio.Mobile.Droid.View.Listing
{
    using View = Android.Views.View;

    public class SharedGroupListAdapter : MvxExpandableListAdapter
    {
        /// <summary>
        /// Every bind and click handler uses this without a null check, so it has to be set before
        /// the list is first drawn.
        /// </summary>
        public SharedListingViewModel ViewModel { get; set; }
        /// <summary>
        /// The inflater comes from the application context, not from the context passed to the
        /// constructors.
        /// </summary>
        private readonly LayoutInflater _layoutInflater = (LayoutInflater)Application.Context.GetSystemService(
            Context.LayoutInflaterService);

        public SharedGroupListAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context,
            bindingContext)
        {
        }

        public SharedGroupListAdapter(Context context) : base(context)
        {
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            // A recycled header view is reused as it is, and a new one is inflated only when none
            // is supplied.
            if (convertView == null)
                convertView = _layoutInflater.Inflate(Resource.Layout.ListingPageHeaderView, parent, false);

            // If the group is not a BaseGroupedListingHeader, the view is returned untouched, so a
            // recycled view keeps its old content.
            var group = GetRawGroup(groupPosition) as BaseGroupedListingHeader;
            if (group != null)
            {
                var textView = convertView.FindViewById<TextView>(Resource.Id.listing_header_title);
                textView.Text = group.Title;
                textView.SetBackgroundResource(group.Expanded
                    ? Resource.Drawable.listing_header_expanded_layout
                    : Resource.Drawable.listing_header_collapsed_layout);
                var sortButton = convertView.FindViewById<Button>(Resource.Id.listing_sort_button);
                var upArrowButton = convertView.FindViewById<ImageButton>(Resource.Id.up_arrow_button);
                var downArrowButton = convertView.FindViewById<ImageButton>(Resource.Id.down_arrow_button);
                // Other positions hide all three controls explicitly, because a recycled view may
                // last have been bound as group 0 with them visible.
                if (groupPosition == 0)
                {
                    sortButton.Visibility = ViewStates.Visible;
                    upArrowButton.Visibility = ViewModel.UpArrow ? ViewStates.Visible : ViewStates.Gone;
                    downArrowButton.Visibility = ViewModel.DownArrow ? ViewStates.Visible : ViewStates.Gone;
                    sortButton.Text = ViewModel.SortText;
                    // Removing the handler before adding it keeps a rebound header view at one
                    // subscription, so a tap runs the sort command only once.
                    sortButton.Click -= ShowSortOption;
                    sortButton.Click += ShowSortOption;
                }
                else
                {
                    sortButton.Visibility = ViewStates.Gone;
                    upArrowButton.Visibility = ViewStates.Gone;
                    downArrowButton.Visibility = ViewStates.Gone;
                }
            }

            return convertView;
        }

        private void ShowSortOption(object sender, EventArgs e)
        {
            ViewModel.ShowSortOptionsCommand.Execute(null);
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView,
            ViewGroup parent)
        {
            // A child that is not a SharedEntry gets a fresh placeholder view, and convertView is
            // not reused for it.
            var entry = GetRawChild(groupPosition, childPosition) as SharedEntry;
            if (entry == null)
            {
                return _layoutInflater.Inflate(Resource.Layout.EmptyLayoutItem, parent, false);
            }

            // A recycled view may be the placeholder layout, which has no title view, so a real
            // row is inflated instead. The click handlers are attached only at inflation, which
            // gives each row view exactly one subscription.
            if (convertView == null || convertView.FindViewById<TextView>(Resource.Id.listing_item_title) == null)
            {
                convertView = _layoutInflater.Inflate(Resource.Layout.ListingPageItemView, parent, false);
                convertView.FindViewById<Button>(Resource.Id.select_button).Click += SelectCheckBoxOnClick;
                convertView.FindViewById<ImageButton>(Resource.Id.overflow_button).Click += OverflowOnClick;
            }
            
            convertView.FindViewById<TextView>(Resource.Id.listing_item_title).Text = entry.Title;
            convertView.FindViewById<TextView>(Resource.Id.listing_item_description).Text = entry.DetailText;
            var checkbox = convertView.FindViewById<CheckBox>(Resource.Id.select_checkbox);

            // The checked state comes from the view model, not from the recycled widget, so a
            // reused row cannot show another entry's selection.
            checkbox.Checked = ViewModel.IsEntrySelected(entry);
            checkbox.SetButtonDrawable(!checkbox.Checked
                ? Resource.Drawable.ListingItemUncheckedCheckboxImage
                : Resource.Drawable.ListingItemCheckedCheckboxImage);

            View button = convertView.FindViewById<Button>(Resource.Id.select_button);
            button.Visibility = checkbox.Visibility = ViewModel.ShouldShowCheckbox ? ViewStates.Visible : ViewStates.Gone;
            // For example, group 1 and child 4 give the tag "1,4". The handlers split it on the
            // comma to find the entry for whichever row the recycled view now shows.
            button.Tag = checkbox.Tag = $"{groupPosition},{childPosition}";

            if (ViewModel.ShouldShowMenu)
            {
                convertView.SetBackgroundResource(
                    checkbox.Checked ? Resource.Color.theme_dark_grey : Resource.Color.theme_white);
                convertView.SetBackgroundColor(checkbox.Checked
                    ? Application.Context.Resources.GetColor(Resource.Color.theme_dark_grey)
                    : Application.Context.Resources.GetColor(Resource.Color.theme_white));
            }
            else
            {
                convertView.SetBackgroundResource(ViewModel.IsEntrySelected(entry)
                    ? Resource.Color.theme_dark_grey
                    : Resource.Color.theme_white);
            }

            return convertView;
        }

        public void SelectCheckBoxOnClick(object sender, EventArgs e)
        {
            // The checkbox is found through the button's parent, so the layout must keep the
            // select button and the checkbox under the same RelativeLayout.
            var checkBox = (((Button)sender).Parent as RelativeLayout).FindViewById<CheckBox>(Resource.Id.select_checkbox);
            if (checkBox != null)
            {
                // A tag of "1,4" parses to group 1 and child 4.
                var tag = checkBox.Tag.ToString().Split(",");
                var groupPosition = int.Parse(tag[0]);
                var childPosition = int.Parse(tag[1]);
                var statusEntry = GetRawChild(groupPosition, childPosition) as SharedEntry;
                // After the toggle command runs, the selection is read back from the view model
                // instead of being inverted locally, so the checkbox always matches the view
                // model's result.
                ViewModel.ToggleItemCommand.Execute(statusEntry);
                // The background is set on the checkbox's grandparent view, using the same two
                // colours GetChildView chooses for selected and unselected rows.
                checkBox.Checked = ViewModel.IsEntrySelected(statusEntry);
                (checkBox.Parent.Parent as ViewGroup).SetBackgroundResource(checkBox.Checked
                    ? Resource.Color.theme_dark_grey
                    : Resource.Color.theme_white);
                checkBox.SetButtonDrawable(!checkBox.Checked
                    ? Resource.Drawable.ListingItemUncheckedCheckboxImage
                    : Resource.Drawable.ListingItemCheckedCheckboxImage);
            }
        }

        public void OverflowOnClick(object sender, EventArgs e)
        {
            var view = (View)sender;
            // The tag is read from the sibling checkbox and has the same "group,child" format set
            // in GetChildView.
            var tag = (view.Parent as RelativeLayout).FindViewById<CheckBox>(Resource.Id.select_checkbox).Tag;
            if (view != null)
            {
                var tags = tag.ToString().Split(',');
                {
                    var groupPosition = int.Parse(tags[0]);
                    var childPosition = int.Parse(tags[1]);
                    var statusEntry = GetRawChild(groupPosition, childPosition) as SharedEntry;
                    // The overflow tap gives the resolved entry to the view model's
                    // EntryLongClick.
                    ViewModel.EntryLongClick(statusEntry);
                }
            }
        }
    }
}
