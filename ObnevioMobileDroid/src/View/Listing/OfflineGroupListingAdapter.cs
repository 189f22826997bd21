namespace Obnevio.Mobile.Droid.View.Listing
{
    using Context = Android.Content.Context;
    using Android.Content;
    using Android.Views;
    using Android.Widget;
    using Obnevio.Mobile.Core.Model.BusinessLayer;
    using Obnevio.Mobile.Core.ViewModel;
    using Obnevio.Mobile.Core.ViewModel.Listing;
    using MvvmCross.Platforms.Android.Binding.BindingContext;
    using System;

    /// <summary>
    /// A adapter that is used for the listing.
    /// </summary>
    /// <seealso cref="Obnevio.Mobile.Droid.Bindings.Views.MvxExpandableListAdapter" />
    public class OfflineGroupListingAdapter : Droid.Bindings.Views.MvxExpandableListAdapter
    {
        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>
        /// The view model.
        /// </value>
        public OfflineListingViewModel ViewModel { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="OfflineGroupListingAdapter"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public OfflineGroupListingAdapter(Context context) : base(context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OfflineGroupListingAdapter"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="bindingContext">The binding context.</param>
        public OfflineGroupListingAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
        }

        /// <summary>
        /// The actions to perform when retrieving a group view.
        /// </summary>
        /// <param name="groupPosition">The position of the group.</param>
        /// <param name="isExpanded">Whether or not the group is expanded.</param>
        /// <param name="convertView">The converted view.</param>
        /// <param name="parent">The parent.</param>
        /// <returns>
        /// A View.
        /// </returns>
        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            // Inflated from the application context, so group rows use the application theme
            // rather than the activity theme.
            if (convertView == null)
            {
                convertView = ((LayoutInflater)Android.App.Application.Context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.group_row, parent, false);
            }

            // Only header objects get a title; any other group item leaves the recycled row
            // unchanged.
            if (this.GetRawGroup(groupPosition) is BaseGroupedListingHeader group)
            {
                TextView nameView = convertView.FindViewById<TextView>(Resource.Id.grouptitle);
                nameView.Text = group.Title;
                // The border shows the header's own Expanded flag, not the isExpanded argument.
                nameView.SetBackgroundResource(group.Expanded ? Resource.Drawable.groupheader_active_border : Resource.Drawable.groupheader_inactive_border);

                Button multiSelectButton = convertView.FindViewById<Button>(Resource.Id.groupMultiSelect);
                ImageButton multiSelectBox = convertView.FindViewById<ImageButton>(Resource.Id.groupMultiSelectBox);
                ImageButton cancelButton = convertView.FindViewById<ImageButton>(Resource.Id.groupMultiSelectCancel);

                // Multi-select controls are always hidden on offline group headers.
                multiSelectButton.Visibility = ViewStates.Gone;
                multiSelectBox.Visibility = ViewStates.Gone;
                cancelButton.Visibility = ViewStates.Gone;
            }

            return convertView;
        }

        /// <summary>
        /// The actions to perform when retrieving a child view.
        /// </summary>
        /// <param name="groupPosition">The position of the group that the child resides in.</param>
        /// <param name="childPosition">The position of the child within the group.</param>
        /// <param name="isLastChild">Whether or not the child is the last child within the group.</param>
        /// <param name="convertView">The converted view.</param>
        /// <param name="parent">The parent.</param>
        /// <returns>
        /// A View.
        /// </returns>
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            // The base adapter binds the row first; only entry children get the selection and menu
            // wiring below.
            View baseChildView = base.GetChildView(groupPosition, childPosition, isLastChild, convertView, parent);
            if (!(this.GetRawChild(groupPosition, childPosition) is Entry entry))
            {
                return baseChildView;
            }

            // Always false here, so the non-menu background is always white.
            bool isMultiSelectActive = false;

            CheckBox multiSelectCheckBox = baseChildView.FindViewById<CheckBox>(Resource.Id.offlineAction_checkbox);
            View multiSelectBox = baseChildView.FindViewById<Button>(Resource.Id.offlineEntryMultiSelect);

            // Tags hold "group,child" so click handlers can find the entry again after the row is
            // recycled.
            multiSelectBox.Tag = multiSelectCheckBox.Tag = $"{groupPosition},{childPosition}";
            multiSelectCheckBox.Checked = this.ViewModel.IsEntrySelected(entry);
            multiSelectCheckBox.SetButtonDrawable(!multiSelectCheckBox.Checked ? Resource.Drawable.checkbox_unchecked : Resource.Drawable.checkbox_checked);
            // Removing before adding keeps one handler on a recycled row; without it each rebind
            // adds another click.
            multiSelectBox.Click -= this.SelectCheckBoxOnClick;
            multiSelectBox.Click += this.SelectCheckBoxOnClick;

            View entryActionsOverflow = baseChildView.FindViewById<ImageButton>(Resource.Id.offlineAction_menu);
            // This tag uses a space separator, unlike the comma used for the checkbox tag;
            // Entry_LongClick splits on the space.
            entryActionsOverflow.Tag = groupPosition + " " + childPosition;
            entryActionsOverflow.Click -= this.Entry_LongClick;
            entryActionsOverflow.Click += this.Entry_LongClick;

            // The row background is the checkbox's grandparent, so this depends on the row layout
            // nesting.
            if (multiSelectCheckBox.Parent.Parent is ViewGroup rowLayout)
            {
                // With the menu shown, the background follows the entry's selection state.
                if (this.ViewModel.ShouldShowMenu)
                {
                    rowLayout.SetBackgroundResource(multiSelectCheckBox.Checked ? Resource.Color.ultra_light_blue : Resource.Color.white);
                }
                else
                {
                    rowLayout.SetBackgroundResource(isMultiSelectActive ? Resource.Color.ultra_light_blue : Resource.Color.white);
                }
            }

            return baseChildView;
        }

        /// <summary>
        /// Actions to do when the user clicks an entry.
        /// </summary>
        /// <param name="sender">The sender of the action.</param>
        /// <param name="e">The args.</param>
        protected virtual void Entry_LongClick(object sender, EventArgs e)
        {
            // Parses the "group child" tag set in GetChildView; the sender is cast to ImageView,
            // which the ImageButton overflow view satisfies.
            string[] groupChildIndexes = ((string)((ImageView)sender).Tag).Split(new char[] { ' ' });

            int groupIndex = Convert.ToInt32(groupChildIndexes[0]);
            int childIndex = Convert.ToInt32(groupChildIndexes[1]);

            var entry = GetRawChild(groupIndex, childIndex) as Entry;
            this.ViewModel.EntryLongClick(entry);
        }

        /// <summary>
        /// Select check box on click.
        /// </summary>
        /// <param name="sender">The sender of the action.</param>
        /// <param name="eventArgs">The args.</param>
        private void SelectCheckBoxOnClick(object sender, EventArgs eventArgs)
        {
            var selectEntryButton = (Button)sender;

            // Assumes the select button sits directly in a RelativeLayout that also holds the
            // checkbox.
            RelativeLayout relativeLayout = selectEntryButton.Parent as RelativeLayout;
            CheckBox selectCheckBox = relativeLayout.FindViewById<CheckBox>(Resource.Id.offlineAction_checkbox);

            if (selectCheckBox != null)
            {
                string[] indexes = selectCheckBox.Tag.ToString().Split(new char[] { ',' });

                var entry = this.GetRawChild(int.Parse(indexes[0]), int.Parse(indexes[1])) as Entry;
                // The view model owns selection; the checkbox is then read back from it rather
                // than flipped locally.
                this.ViewModel.ToggleEntrySelection(entry, false);

                selectCheckBox.Checked = this.ViewModel.IsEntrySelected(entry);

                if (selectEntryButton.Parent is RelativeLayout parentLayout)
                {
                    parentLayout.SetBackgroundResource(selectCheckBox.Checked ? Resource.Color.ultra_light_blue : Resource.Color.white);
                }
            }
        }
    }
}
