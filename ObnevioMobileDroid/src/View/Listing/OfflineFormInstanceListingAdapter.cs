/*
 * Feeds an expandable list of offline form instances grouped under headers, reading selection,
 * sort and display state from the assigned view model. Group rows show the header title with a
 * background that reflects the expanded state. When sorting is on, only the first group gets the
 * sort button and direction arrows. Child rows show each FormInstanceEntity's name, detail, error
 * and upload indicators and a selection checkbox, while children of any other kind become spacers.
 * Click handlers recover the item from a "group,child" tag string and pass it to the view model's
 * toggle or long-click handling.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Droid.Bindings.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;
using Application = Android.App.Application;

namespace Obnevio.Mobile.Droid.View.Listing
{
    using View = Android.Views.View;

    public class OfflineFormInstanceListingAdapter : MvxExpandableListAdapter
    {
        /// <summary>
        /// Must be set before any row is drawn, because header rows and entity rows read it
        /// directly.
        /// </summary>
        public OfflineFormInstanceListingViewModel ViewModel { get; set; }

        private readonly LayoutInflater _layoutInflater = (LayoutInflater)Application.Context.GetSystemService(Context.LayoutInflaterService);

        public OfflineFormInstanceListingAdapter(Context context) : base(context) { }

        public OfflineFormInstanceListingAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext) { }

        private void ShowSortOption(object sender, EventArgs e)
        {
            ViewModel.ShowSortOptionsCommand.Execute(null);
        }

        private void ChangeDirection(object sender, EventArgs e)
        {
            ViewModel.ChangeDirection();
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                // A recycled header view is reused without a type check; every group row comes
                // from this one header layout.
                convertView = _layoutInflater.Inflate(Resource.Layout.one_line_item_header, parent, false);
            }

            // A group that is not a BaseGroupedListingHeader is returned with none of its fields
            // filled in.
            var group = GetRawGroup(groupPosition) as BaseGroupedListingHeader;
            if (group != null)
            {
                var list_header = convertView.FindViewById<TextView>(Resource.Id.list_header);
                list_header.Text = group.Title;
                list_header.SetBackgroundResource(group.Expanded ? Resource.Drawable.light_obnevio_blue : Resource.Drawable.grey_line1);

                // support sort the first group only, other groups will be consider as deprecated forms.
                if (!ViewModel.ShowSort)
                {
                    // With sorting off, the sort layout is hidden and the method returns early,
                    // skipping all sort wiring.
                    convertView.FindViewById<RelativeLayout>(Resource.Id.sortLayout).Visibility = ViewStates.Gone;
                    return convertView;
                }

                convertView.FindViewById<RelativeLayout>(Resource.Id.sortLayout).Visibility = ViewStates.Visible;
                var sortButton = convertView.FindViewById<Button>(Resource.Id.sortButton);
                var downArrow = convertView.FindViewById<ImageButton>(Resource.Id.imageViewDownArrow);
                var upArrow = convertView.FindViewById<ImageButton>(Resource.Id.imageViewUpArrow);

                // Only group 0 shows the sort button and arrows; headers of later groups keep the
                // layout but hide all three controls.
                if (groupPosition != 0)
                {
                    sortButton.Visibility = ViewStates.Gone;
                    downArrow.Visibility = ViewStates.Gone;
                    upArrow.Visibility = ViewStates.Gone;
                }
                else
                {
                    sortButton.Visibility = ViewStates.Visible;
                    // Each arrow's visibility comes from the view model flag of the opposite name.
                    // Both arrows call ChangeDirection.
                    downArrow.Visibility = ViewModel.UpArrow ? ViewStates.Visible : ViewStates.Gone;
                    upArrow.Visibility = ViewModel.DownArrow ? ViewStates.Visible : ViewStates.Gone;

                    // Headers are rebound on every redraw, so each handler is removed before it is
                    // added to keep a single subscription.
                    downArrow.Click -= ChangeDirection;
                    downArrow.Click += ChangeDirection;

                    upArrow.Click -= ChangeDirection;
                    upArrow.Click += ChangeDirection;

                    sortButton.Text = ViewModel.SortText;
                    sortButton.Click -= ShowSortOption;
                    sortButton.Click += ShowSortOption;
                }
            }

            return convertView;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            // Any child that is not a FormInstanceEntity, including null, is drawn as a spacer
            // row.
            var formInstance = GetRawChild(groupPosition, childPosition) as FormInstanceEntity;

            // Check spacers
            if (formInstance == null)
            {
                return _layoutInflater.Inflate(Resource.Layout.search_result_item_spacer, parent, false);
            }
            
            // A recycled view is reused only when it has title_txt, so spacer views are never
            // rebound as entity rows.
            if (convertView == null || convertView.FindViewById<TextView>(Resource.Id.title_txt) == null)
            {
                convertView = _layoutInflater.Inflate(Resource.Layout.one_line_item_form_instance, parent, false);
                
                // Subscribed only when the row is first inflated. Recycled rows keep this single
                // subscription, so no removal is needed.
                convertView.FindViewById<Button>(Resource.Id.btn_select).Click += CheckBoxOnClick;
            }

            convertView.FindViewById<TextView>(Resource.Id.title_txt).Text = formInstance.DisplayName;
            convertView.FindViewById<TextView>(Resource.Id.info_1).Text = formInstance.DetailText;

            convertView.FindViewById<TextView>(Resource.Id.exceptionText).Visibility = formInstance.IsErrorStatus ? ViewStates.Visible : ViewStates.Gone;
            convertView.FindViewById<ImageView>(Resource.Id.upload_icon).Visibility = formInstance.IsUploadingStatus ? ViewStates.Visible : ViewStates.Gone;
            
            // Set up checkbox
            var checkbox = convertView.FindViewById<CheckBox>(Resource.Id.cb_select);
            var btnSelect = convertView.FindViewById<Button>(Resource.Id.btn_select);
            btnSelect.Visibility = checkbox.Visibility = ViewModel.ShouldShowCheckbox ? ViewStates.Visible : ViewStates.Gone;
            // CheckBoxOnClick and Entry_LongClick split and parse this "group,child" string to
            // find the entity again. For example, "0,3" is the fourth child of the first group.
            btnSelect.Tag = checkbox.Tag = string.Format("{0},{1}", groupPosition, childPosition);
            checkbox.Checked = ViewModel.IsEntrySelected(formInstance);
            checkbox.SetButtonDrawable(Resource.Drawable.listing_checkbox_selector);

            // The selection background applies only when ShouldShowMenu is true; otherwise every
            // row stays transparent.
            if (ViewModel.ShouldShowMenu)
            {
                // Check current group
                convertView.SetBackgroundResource(checkbox.Checked ? Resource.Color.obnevio_blue : Resource.Color.transparent_white);
            }
            else
            {
                // In selection mode, the entire content is set to not be checked since this is just a preview.
                convertView.SetBackgroundResource(Resource.Color.transparent_white);
            }

            // Set listener on more options
            var moreOption = convertView.FindViewById<ImageButton>(Resource.Id.more_option);
            // Uses the same tag format as the checkbox, so both handlers parse positions the same
            // way.
            moreOption.Tag = string.Format("{0},{1}", groupPosition, childPosition);
            moreOption.Click -= Entry_LongClick;
            moreOption.Click += Entry_LongClick;

            return convertView;
        }

        protected virtual void Entry_LongClick(object sender, EventArgs e)
        {
            // Parses the more_option tag into group and child positions and looks the entity up
            // again, so a recycled row resolves to the item it currently shows.
            var ids = ((ImageView)sender).Tag.ToString().Split(',');
            var formInstance = GetRawChild(int.Parse(ids[0]), int.Parse(ids[1])) as FormInstanceEntity;

            ViewModel.EntryLongClick(formInstance);
        }

        private void CheckBoxOnClick(object sender, EventArgs eventArgs)
        {
            var btnSelect = (Button)sender;
            // Expects the select button and the checkbox to share a RelativeLayout parent.
            var parent = btnSelect.Parent as RelativeLayout;
            CheckBox ck = parent.FindViewById<CheckBox>(Resource.Id.cb_select);
            if (ck != null)
            {
                var ids = ck.Tag.ToString().Split(',');
                var formInstance = GetRawChild(int.Parse(ids[0]), int.Parse(ids[1])) as FormInstanceEntity;

                // After the toggle, the checkbox state is read back from the view model rather
                // than flipped locally, so it matches the stored selection.
                ViewModel.ToggleItemCommand.Execute(formInstance);

                ck.Checked = ViewModel.IsEntrySelected(formInstance);

                // The checkbox's grandparent is treated as the row view and recoloured the same
                // way GetChildView does, without waiting for a redraw.
                var grandParent = ck.Parent.Parent as ViewGroup;
                grandParent.SetBackgroundResource(ck.Checked ? Resource.Color.obnevio_blue : Resource.Color.transparent_white);
            }
        }
    }
}
