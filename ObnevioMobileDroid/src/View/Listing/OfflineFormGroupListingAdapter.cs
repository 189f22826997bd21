/*
 * Fills a grouped, expandable list of offline form entries and keeps each row's checkbox, row
 * background and options button in step with the view model's selection state. GetChildView binds
 * the bound child layout from the base adapter. It writes a "group,child" position tag onto the
 * row's controls, and the click handlers later parse that tag back to find the entry. Selection
 * changes go through ToggleItemCommand, and the checkbox is then re-read from IsEntrySelected, so
 * the view model remains the source of truth. ViewModel must be assigned before any row is drawn
 * or clicked.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.Constants;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Droid.Bindings.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using AndroidX.Legacy.Widget;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using Android.App;
using AndroidX.Core.Content;
using Android.Graphics.Drawables;
using Android.Animation;
using Obnevio.Mobile.Droid.View.Listing;
using Android.Graphics;
using Android.Views.Animations;

namespace Obnevio.Mobile.Droid.View.Listing
{
    using View = Android.Views.View;

    /// <summary>
    /// Header rows are inflated by hand, while child rows come from the MvvmCross bound template.
    /// </summary>
    public class OfflineFormGroupListingAdapter : MvxExpandableListAdapter
    {
        public OfflineFormListingViewModel ViewModel { get; set; }
        /// <summary>
        /// Taken from the application context once per adapter and used only for inflating group
        /// headers.
        /// </summary>
        readonly LayoutInflater _layoutInflater = (LayoutInflater)Application.Context.GetSystemService(Application.LayoutInflaterService);

        public OfflineFormGroupListingAdapter(Context context) : base(context)
        { }
        public OfflineFormGroupListingAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        { }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            View result = base.GetChildView(groupPosition, childPosition, isLastChild, convertView, parent);

            // Only OfflineFormEntity children get checkbox and menu wiring, and any other child is
            // returned exactly as the base adapter bound it.
            OfflineFormEntity offlineFormEntity = GetRawChild(groupPosition, childPosition) as OfflineFormEntity;
            if (offlineFormEntity == null)
            {
                return result;
            }

            CheckBox entryCheckbox = result.FindViewById<CheckBox>(Resource.Id.entry_checkbox);
            View checkBoxView = result.FindViewById<Button>(Resource.Id.entry_checkbox_button);

            // Both controls carry the same tag, for example "2,5" for group 2 and child 5, which
            // SelectCheckBoxOnClick and Entry_LongClick split and parse back into positions.
            checkBoxView.Tag = entryCheckbox.Tag = $"{groupPosition},{childPosition}";
            entryCheckbox.Checked = ViewModel.IsEntrySelected(offlineFormEntity);
            entryCheckbox.SetButtonDrawable(Resource.Drawable.LichtensteinCheckbox);

            // Recycled rows come back through here, so the handler is removed before it is added
            // to keep exactly one subscription; two would toggle the entry twice per tap and leave
            // it unchanged.
            checkBoxView.Click -= SelectCheckBoxOnClick;
            checkBoxView.Click += SelectCheckBoxOnClick;
            View menuButtonView = result.FindViewById<ImageButton>(Resource.Id.entry_options_button);
            menuButtonView.Tag = $"{groupPosition},{childPosition}";
            menuButtonView.Click -= Entry_LongClick;
            menuButtonView.Click += Entry_LongClick;

            // The checkbox's grandparent is treated as the row root, and the background is left
            // untouched if there is no such ViewGroup.
            if (entryCheckbox.Parent?.Parent is ViewGroup rootView)
            {
                if (ViewModel.ShouldShowMenu)
                {
                    // The selected highlight shows only while the menu is active, so leaving menu
                    // mode draws every row plain even if entries are still selected.
                    rootView.SetBackgroundResource(entryCheckbox.Checked ? Resource.Color.RowSelect : Resource.Color.Row);
                }
                else
                {
                    rootView.SetBackgroundResource(Resource.Color.Row);
                }
            }

            return result;
        }

        private void Entry_LongClick(object sender, EventArgs e)
        {
            // The sender is the options ImageButton, whose tag was set in GetChildView, so index 0
            // is the group and index 1 is the child.
            string[] groupPositions = (sender as ImageView).Tag.ToString().Split(',');
            var offlineFormEntity = GetRawChild(int.Parse(groupPositions[0]), int.Parse(groupPositions[1])) as OfflineFormEntity;

            ViewModel.EntryLongClick(offlineFormEntity);
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                // Header views are reused when convertView is supplied and inflated only on first
                // use.
                convertView = _layoutInflater.Inflate(Resource.Layout.ListHeader_Field, parent, false);
            }

            // Headers that are not BaseGroupedListingHeader are returned as they are, without a
            // title or background.
            if (GetRawGroup(groupPosition) is BaseGroupedListingHeader baseGroupedListingHeader)
            {
                TextView headerTextView = convertView.FindViewById<TextView>(Resource.Id.header);
                headerTextView.Text = baseGroupedListingHeader.Title;
                headerTextView.SetBackgroundResource(baseGroupedListingHeader.Expanded
                    ? Resource.Drawable.ListGroupBackground
                    : Resource.Drawable.ListGroupSelector);
                // Hide buttons for offline listing group view
                Button selectAllButton = convertView.FindViewById<Button>(Resource.Id.select_all_button);
                ImageButton unstarButton = convertView.FindViewById<ImageButton>(Resource.Id.unstar_button);
                ImageButton overflowButton = convertView.FindViewById<ImageButton>(Resource.Id.overflow_button);
                selectAllButton.Visibility = unstarButton.Visibility = overflowButton.Visibility = ViewStates.Gone;
            }

            return convertView;
        }

        private void SelectCheckBoxOnClick(object sender, EventArgs eventArgs)
        {
            // This expects the tapped button to sit directly inside a RelativeLayout that also
            // holds the checkbox, and the click does nothing otherwise.
            CheckBox checkBox = ((((sender as Button)?.Parent as RelativeLayout))?.FindViewById<CheckBox>(Resource.Id.entry_checkbox));
            if (checkBox != null)
            {
                var tagSplit = checkBox.Tag.ToString().Split(',');
                int groupPosition = int.Parse(tagSplit[0]);
                int childPosition = int.Parse(tagSplit[1]);
                var offlineFormEntity = GetRawChild(groupPosition, childPosition) as OfflineFormEntity;

                // After the toggle, the checked state and background are redrawn straight away
                // from the view model, without rebinding the whole list.
                ViewModel.ToggleItemCommand.Execute(offlineFormEntity);
                checkBox.Checked = ViewModel.IsEntrySelected(offlineFormEntity);
                if (checkBox.Parent?.Parent is ViewGroup rootView)
                {
                    rootView.SetBackgroundResource(checkBox.Checked ? Resource.Color.RowSelect : Resource.Color.Row);
                }
            }
        }
    }
}
