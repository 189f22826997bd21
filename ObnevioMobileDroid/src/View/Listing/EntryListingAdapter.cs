/*
 * Renders each row of an entry listing for any EntryListingViewModel. Each position gets one of
 * two row layouts, chosen by the last-date setting and whether the entry is offline. A recycled
 * row is reused only when its stored layout id matches. The row is then filled with name, date,
 * icon, status badges, template stripe and selection state, using IUserSettingsManager and
 * IEntryManager resolved from the MvvmCross IoC container on each bind. The check button routes to
 * the inherited SelectCheckBoxOnClick and the star button routes to Entry_LongClick. Positions are
 * carried in view tags: a string on the check controls and a boxed int on the star and menu
 * buttons.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.Util.Converters;
using MvvmCross;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Application = Android.App.Application;

namespace Obnevio.Mobile.Droid.View.Listing
{
    using Context = Android.Content.Context;
    public class EntryListingAdapter<TViewModel, TListing> : BaseEntryListingAdapter<TViewModel, TListing, Entry, EntryEntity> where TViewModel : EntryListingViewModel<TListing> where TListing : EntryListing, new()
    {
        public EntryListingAdapter(TViewModel viewModel) : base(viewModel)
        {
        }

        public override Android.Views.View GetNormalView(int entryPosition, Android.Views.View convertView, ViewGroup parent)
        {
            var entry = ViewModel[entryPosition];
            // A null entry gets a freshly inflated cell_task_item placeholder that is never
            // recycled.
            if (entry == null)
            {
                var emptyView = ((LayoutInflater)Application.Context.GetSystemService("layout_inflater"))
                    .Inflate(Resource.Layout.cell_task_item, parent, false);
                return emptyView;
            }

            // This is null when there is no recycled view, which forces the inflation below.
            var checkbox = convertView?.FindViewById<CheckBox>(Resource.Id.check_cell);
            // For example, with the feature off an offline entry gets cell_entry_listing, while an
            // online one gets cell_synchronized_entry_listing.
            var layoutId = Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasEntryLastDateFeature || entry.Entity.IsOffline ? Resource.Layout.cell_entry_listing : Resource.Layout.cell_synchronized_entry_listing;
            if (convertView == null || checkbox == null || convertView.GetTag(Resource.Layout.cell_entry_listing)?.ToString() != layoutId.ToString())
            {
                // With the last-date feature or an offline entry the layout is cell_entry_listing,
                // otherwise the synchronized layout. A recycled row with a different layout is
                // inflated again.
                convertView = ((LayoutInflater)Application.Context.GetSystemService(Context.LayoutInflaterService))
                    .Inflate(layoutId, parent, false);
                // The chosen layout id is stored under the cell_entry_listing key. The check above
                // compares it as a string, because the tag comes back as a Java object rather than
                // an int.
                convertView.SetTag(Resource.Layout.cell_entry_listing, layoutId);
                checkbox = convertView.FindViewById<CheckBox>(Resource.Id.check_cell);
            }

            var checkButton = convertView.FindViewById<Button>(Resource.Id.check_button);
            // The string position is what SelectCheckBoxOnClick parses to find the entry.
            checkButton.Tag = checkbox.Tag = $"{entryPosition}";
            checkbox.Checked = ViewModel.IsEntrySelected(entry);

            // The chevron shows only when the row's EntryID matches the highlighted entry and the
            // row is not checked.
            checkbox.SetButtonDrawable(ViewModel.HighlightedEntry != null && entry.Entity.EntryID == ViewModel.HighlightedEntry.Entity.EntryID && !checkbox.Checked ? Resource.Drawable.action_chevron_right : Resource.Drawable.menu_checked);
            // Removing before adding keeps one handler per button across recycles.
            checkButton.Click -= SelectCheckBoxOnClick;
            checkButton.Click += SelectCheckBoxOnClick;

            var entryMenu = convertView.FindViewById<ImageButton>(Resource.Id.cell_button);
            var starButton = convertView.FindViewById<Button>(Resource.Id.star_cell_button);
            // Entry_LongClick unboxes this int from either button type.
            starButton.Tag = entryMenu.Tag = entryPosition;
            starButton.Click -= Entry_LongClick;
            starButton.Click += Entry_LongClick;

            // The description is built from the entry name; for example, an entry named Report
            // gets Report_overflowButton.
            entryMenu.ContentDescription = $"{entry.Entity.Name}_overflowButton";

            var starImage = convertView.FindViewById<ImageView>(Resource.Id.star_cell);
            if (starImage != null)
            {
                // The star image is optional, so layouts without it are skipped.
                starImage.Visibility = entry.IsStarred ? ViewStates.Visible : ViewStates.Gone;
            }

            // While the menu is shown, the background follows the checkbox. Otherwise, only a
            // non-folder entry whose EntryID matches the highlighted one gets the checked colour.
            if (ViewModel.ShouldShowMenu)
                convertView.SetBackgroundResource(checkbox.Checked == true
                    ? Resource.Color.grid_list_bg_checked
                    : Resource.Color.grid_list_bg_default);
            else
                convertView.SetBackgroundResource(ViewModel.HighlightedEntry != null
                    && !entry.Entity.IsFolder
                    && entry.Entity.EntryID == ViewModel.HighlightedEntry.Entity.EntryID
                    ? Resource.Color.grid_list_bg_checked
                    : Resource.Color.grid_list_bg_default);

            var image = convertView.FindViewById<ImageView>(Resource.Id.entry_icon);
            // The converted icon path has its leading slashes removed to form an asset path. The
            // stream is disposed when the method returns, after decoding.
            using var istream = Application.Context.Assets.Open(AndroidEntryIconConverter.ConvertPath(entry.SmallIconImage).TrimStart('/'));
            BitmapFactory.Options options = new BitmapFactory.Options
            {
                InPurgeable = true
            };
            // The bitmap is decoded synchronously on every bind, including for recycled rows.
            image.SetImageBitmap(BitmapFactory.DecodeStream(istream, null, options));

            // The exception badge shows for a shortcut unless its EntryID is in ExceptionEntryIds.
            // A null id list counts as containing nothing.
            convertView.FindViewById<ImageView>(Resource.Id.exception_entry_image).Visibility = (Mvx.IoCProvider.Resolve<IEntryManager>().ExceptionEntryIds == null 
                || !Mvx.IoCProvider.Resolve<IEntryManager>().ExceptionEntryIds.Contains(entry.Entity.EntryID))
                && entry.Entity.IsShortcut
                ? ViewStates.Visible : ViewStates.Gone;
            // Each of the three badges maps one boolean flag on the entity straight to Visible or
            // Gone.
            convertView.FindViewById<ImageView>(Resource.Id.checked_in_image).Visibility = entry.Entity.IsCheckedOut_Owner ? ViewStates.Visible : ViewStates.Gone;
            convertView.FindViewById<ImageView>(Resource.Id.checked_out_image).Visibility = entry.Entity.IsCheckedOut_NotOwner ? ViewStates.Visible : ViewStates.Gone;
            convertView.FindViewById<ImageView>(Resource.Id.entry_locked_image).Visibility = entry.Entity.IsLocked ? ViewStates.Visible : ViewStates.Gone;

            convertView.FindViewById<TextView>(Resource.Id.entry_name).Text = entry.Entity.Name;
            // Date precedence is the offline copy date first, then the delete date, then the last
            // date when the feature is on. If none applies, the text is cleared.
            if (entry.Entity.IsOffline)
            {
                convertView.FindViewById<TextView>(Resource.Id.entry_date).Text = entry.OfflineCopiedString;
            }
            else if (!string.IsNullOrEmpty(entry.Entity.DeleteDateString))
            {
                convertView.FindViewById<TextView>(Resource.Id.entry_date).Text = entry.Entity.DeleteDateString;
            }
            else if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasEntryLastDateFeature)
            {
                convertView.FindViewById<TextView>(Resource.Id.entry_date).Text = entry.LastDateString;
            }
            else
            {
                convertView.FindViewById<TextView>(Resource.Id.entry_date).Text = string.Empty;
            }

            var templateTextView = convertView.FindViewById<TextView>(Resource.Id.entry_template);
            var colorStripeView = convertView.FindViewById<ColorStripeView>(Resource.Id.template_Stripe);

            // Template name and stripe appear only for an online entry with TemplateID above zero,
            // and only when the view model is not opening entries in offline mode. The text view
            // may be absent from the layout, but the stripe view is always dereferenced.
            if (!entry.Entity.IsOffline && entry.Entity.TemplateID > 0 && !ViewModel.OpenEntryInOfflineMode)
            {
                if (templateTextView != null)
                {
                    templateTextView.Text = entry.Entity.TemplateName;
                    templateTextView.Visibility = ViewStates.Visible;
                }

                colorStripeView.TemplateColor = entry.ColorBGR;
                colorStripeView.Visibility = ViewStates.Visible;
            }
            else
            {
                if (templateTextView != null)
                {
                    templateTextView.Visibility = ViewStates.Gone;
                }

                colorStripeView.Visibility = ViewStates.Gone;
            }

            return convertView;
        }

        /// <summary>
        /// Reads the position from the sender's boxed int tag. A sender that is neither a Button
        /// nor an ImageButton falls back to position 0.
        /// </summary>
        protected virtual void Entry_LongClick(object sender, EventArgs e)
        {
            int pos = 0;
            if (sender is Button)
            {
                pos = (int)((Button)sender).Tag;
            }
            else if (sender is ImageButton)
            {
                pos = (int)((ImageButton)sender).Tag;
            }

            var entry = ViewModel[pos];
            ViewModel.EntryLongClick(entry);
        }

        /// <summary>
        /// Calls Star or Unstar according to the current flag, then flips IsStarred locally and
        /// swaps the star image to match. The image is looked up in the button's parent
        /// RelativeLayout.
        /// </summary>
        protected virtual void StarButton_Click(object sender, EventArgs e)
        {
            var button = (Button)sender;
            var parent = button.Parent as RelativeLayout;
            var starButton = parent?.FindViewById<ImageButton>(Resource.Id.star_cell);

            int pos = (int)button.Tag;
            var entry = ViewModel[pos];
            if (entry.IsStarred)
            {
                ViewModel.Unstar(entry);
            }
            else
            {
                ViewModel.Star(entry);
            }

            entry.IsStarred = !entry.IsStarred;
            starButton.SetImageResource(entry.IsStarred ? Resource.Drawable.star_overlay_selected : Resource.Drawable.star_overlay_unselected);
        }
    }
}
