/*
 * Renders each row of a draft listing. A draft is shown as a cell_draft_item row with its title,
 * detail, a selection checkbox and a menu button. A missing draft, or one whose download status is
 * not Successful, gets a plain cell_task_item placeholder instead. Selection and highlight state
 * are read from the view model on every bind. The check button toggles selection through
 * ToggleItemCommand and repaints the row, while the menu button passes the entry to
 * EntryLongClick. Each row's position travels in view tags: a string on the checkbox and check
 * button, and a boxed int on the menu button.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.Util.Converters;
using MvvmCross;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Application = Android.App.Application;

namespace Obnevio.Mobile.Droid.View.Listing
{
    public class DraftListingAdapter : BaseListingAdapter<Core.ViewModel.Listing.DraftListingViewModel, DraftListing, Draft>
    {
        /// <summary>
        /// Resolved once from the application context when the adapter is created, then reused for
        /// every inflation.
        /// </summary>
        private readonly LayoutInflater _layoutInflater = (LayoutInflater)Application.Context.GetSystemService("layout_inflater");

        public DraftListingAdapter(Core.ViewModel.Listing.DraftListingViewModel viewModel) : base(viewModel)
        {
        }

        private void Entry_LongClick(object sender, EventArgs e)
        {
            // Unboxes the int tag that GetNormalView puts on the cell_button ImageButton;
            // ImageButton derives from ImageView, so the cast holds.
            var pos = (int)((ImageView)sender).Tag;
            var entry = ViewModel[pos];
            ViewModel.EntryLongClick(entry);
        }

        public override Android.Views.View GetNormalView(int entryPosition, Android.Views.View convertView, ViewGroup parent)
        {
            var entry = ViewModel[entryPosition];
            if (entry == null || entry.Status != DownloadStatus.Successful)
            {
                // The placeholder is inflated fresh on every call and convertView is ignored, so
                // these rows are never recycled.
                var emptyView = _layoutInflater.Inflate(Resource.Layout.cell_task_item, parent, false);
                return emptyView;
            }

            // A recycled view without task_item_title is not a draft row and is inflated again.
            // The check button's Click handler is attached only here, at inflation, so a recycled
            // draft row keeps exactly one subscription.
            if (convertView == null || convertView.FindViewById<TextView>(Resource.Id.task_item_title) == null)
            {
                convertView = _layoutInflater.Inflate(Resource.Layout.cell_draft_item, parent, false);
                var checkButton = convertView.FindViewById<Button>(Resource.Id.check_button);
                checkButton.Click += CheckBoxOnClick;
            }

            convertView.FindViewById<TextView>(Resource.Id.task_item_title).Text = entry.Title;
            convertView.FindViewById<TextView>(Resource.Id.task_item_detail).Text = entry.DetailText;
           
            // Highlight matches on Entity.Id, so a different wrapper object for the same entity
            // still counts as highlighted.
            bool highlighted = ViewModel.HighlightedEntry != null && ViewModel.HighlightedEntry.Entity.Id == entry.Entity.Id;

            var checkbox = convertView.FindViewById<CheckBox>(Resource.Id.check_cell);
            // The position is stored as a string on both controls; CheckBoxOnClick parses it back
            // with int.Parse.
            convertView.FindViewById<Button>(Resource.Id.check_button).Tag =
                checkbox.Tag = $"{entryPosition}";

            checkbox.Checked = ViewModel.IsEntrySelected(entry);

            // The chevron appears only on a highlighted row that is not checked; every other row
            // uses menu_checked.
            checkbox.SetButtonDrawable(highlighted && !checkbox.Checked ? Resource.Drawable.action_chevron_right : Resource.Drawable.menu_checked);
            // While the menu is shown, the background follows the checkbox; otherwise it follows
            // the highlight.
            if (ViewModel.ShouldShowMenu)
                convertView.SetBackgroundResource(checkbox.Checked == true 
                    ? Resource.Color.grid_list_bg_checked
                    : Resource.Color.grid_list_bg_default);
            else 
                convertView.SetBackgroundResource(highlighted
                    ? Resource.Color.grid_list_bg_checked
                    : Resource.Color.grid_list_bg_default);

            var entryMenu = convertView.FindViewById<ImageButton>(Resource.Id.cell_button);
            entryMenu.Tag = entryPosition;
            // Removing before adding stops recycled rows from piling up duplicate handlers.
            entryMenu.Click -= Entry_LongClick;
            entryMenu.Click += Entry_LongClick;
        

            return convertView;
        }

        /// <summary>
        /// Reaches the checkbox through the clicked button's parent RelativeLayout and the position
        /// in its tag. After the toggle it reads the selection back from IsEntrySelected instead of
        /// flipping the box locally.
        /// </summary>
        private void CheckBoxOnClick(object sender, EventArgs eventArgs)
        {
            var parent = ((Button)sender).Parent as RelativeLayout;
            var checkbox = parent?.FindViewById<CheckBox>(Resource.Id.check_cell);
            if (checkbox != null)
            {
                var entry = ViewModel[int.Parse(checkbox.Tag.ToString())];
                ViewModel.ToggleItemCommand.Execute(entry);
                checkbox.Checked = ViewModel.IsEntrySelected(entry);

                // The background is set on the checkbox's grandparent, and only when that view is
                // a ViewGroup.
                var viewgroup = checkbox.Parent?.Parent as ViewGroup;
                viewgroup?.SetBackgroundResource(
                    checkbox.Checked == true
                    ? Resource.Color.grid_list_bg_checked
                    : Resource.Color.grid_list_bg_default);
            }
        }
    }
}
