/*
 * Renders one row of an offline file listing, pulling each File from the view model by position.
 * Null entries become spacer rows. Other rows reuse the recycled view when it already holds the
 * item layout, then fill the checkbox state, highlight arrow, context-menu and long-select
 * buttons, asset icon, name and formatted last-write time. Folder, marker and colour-stripe views
 * are hidden on every item row, and so is info_2 when the layout has one. Button tags carry the
 * entry position so click handlers can look the entry up again through the view model.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Offline;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Droid.Util.Converters;
using MvvmCross;
using System;
using Application = Android.App.Application;

namespace Obnevio.Mobile.Droid.View.Listing
{
    using View = Android.Views.View;

    public class OfflineFileListingAdapter : BaseEntryListingAdapter<OfflineFileListingViewModel, OfflineFileListing, File, FileEntity>
    {
        /// <summary>
        /// Inflater taken from the application context, shared by spacer and item rows.
        /// </summary>
        private readonly LayoutInflater _layoutInflater = (LayoutInflater)Application.Context.GetSystemService(Context.LayoutInflaterService);

        public OfflineFileListingAdapter(OfflineFileListingViewModel viewModel) : base(viewModel) { }

        public override View GetNormalView(int entryPosition, View convertView, ViewGroup parent)
        {
            File entry = ViewModel[entryPosition];

            // Check spacers
            if (entry == null)
            {
                // Spacer rows are inflated fresh each time. Their view has no cb_select, so the
                // check below keeps them from being reused as item rows.
                return _layoutInflater.Inflate(Resource.Layout.search_result_item_spacer, parent, false);
            }

            // A recycled view is reused only if it is an item row; a spacer view fails this test
            // and a new item layout is inflated.
            if(convertView == null || convertView.FindViewById<CheckBox>(Resource.Id.cb_select) == null)
            {
                convertView = _layoutInflater.Inflate(Resource.Layout.offline_file_listing_item, parent, false);
            }

            // Set up folder
            var folder = convertView.FindViewById<ImageView>(Resource.Id.folder_image);
            folder.Visibility = ViewStates.Gone;

            // Set up checkbox
            CheckBox cb_select = convertView.FindViewById<CheckBox>(Resource.Id.cb_select);
            Button btnSelect = convertView.FindViewById<Button>(Resource.Id.btn_select);
            // The position is stored here as a string, while the long-select and menu buttons
            // below get the int position, so each handler must read its tag in the matching form.
            btnSelect.Tag = cb_select.Tag = entryPosition.ToString();
            cb_select.Checked = ViewModel.IsEntrySelected(entry);
            // An unchecked row whose EntryID matches the highlighted entry shows the
            // navigate-forward arrow instead of a checkbox. A checked row always shows the
            // checkbox selector.
            cb_select.SetButtonDrawable(ViewModel.HighlightedEntry != null && ViewModel.HighlightedEntry.Entity.EntryID == entry.Entity.EntryID && !cb_select.Checked ? Resource.Drawable.listing_navigate_forward_single : Resource.Drawable.listing_checkbox_selector);

            // Set up onclick
            btnSelect.Click -= SelectCheckBoxOnClick;
            // Rows are rebound many times, so removing the handler before adding it keeps exactly
            // one subscription per button.
            btnSelect.Click += SelectCheckBoxOnClick;

            // Set up menu button
            var button_context_menu = convertView.FindViewById<ImageButton>(Resource.Id.button_context_menu);
            // The button is hidden when ShouldShowMenu is true and visible otherwise; the
            // long-select button below follows the same rule.
            button_context_menu.Visibility = ViewModel.ShouldShowMenu ? ViewStates.Gone : ViewStates.Visible;
            button_context_menu.Tag = entryPosition;


            var btn_long_select = convertView.FindViewById<Button>(Resource.Id.btn_long_select);
            btn_long_select.Tag = entryPosition;
            btn_long_select.Visibility = ViewModel.ShouldShowMenu ? ViewStates.Gone : ViewStates.Visible;
            btn_long_select.Click -= Entry_LongClick;
            btn_long_select.Click += Entry_LongClick;

            // Testing for UI tests
            button_context_menu.ContentDescription = entry.Entity.Name + "_overflowButton";

            // Check current group
            convertView.SetBackgroundResource(cb_select.Checked ? Resource.Color.obnevio_blue : Resource.Color.transparent_white);

            // Set up icon image
            var image_icon = convertView.FindViewById<ImageView>(Resource.Id.file_image);
            // Leading slashes are stripped because the asset manager opens paths relative to the
            // assets root. The stream is disposed once the bitmap is decoded.
            using (var stream = Application.Context.Assets.Open(AndroidEntryIconConverter.ConvertPath(entry.SmallIconImage).TrimStart('/')))
            {
                image_icon.SetImageBitmap(BitmapFactory.DecodeStream(stream, null, new BitmapFactory.Options()
                {
                    InPurgeable = true
                }));
            }

            convertView.FindViewById<ImageView>(Resource.Id.template_marker).Visibility = ViewStates.Gone;
            convertView.FindViewById<ImageView>(Resource.Id.description_marker).Visibility = ViewStates.Gone;
            convertView.FindViewById<ImageView>(Resource.Id.shared_marker).Visibility = ViewStates.Gone;
            convertView.FindViewById<ImageView>(Resource.Id.task_marker).Visibility = ViewStates.Gone;

            // Set up text
            var text = convertView.FindViewById<TextView>(Resource.Id.file_name);
            text.Text = entry.Entity.Name;

            var info_1 = convertView.FindViewById<TextView>(Resource.Id.info_1);
            info_1.Text = Mvx.IoCProvider.Resolve<Core.Util.IDateTimeUtil>().FormatDateTime(entry.Entity.LastWriteTime);

            var colorStripe = convertView.FindViewById<Bindings.Views.ColorStripeView>(Resource.Id.color_stripe);
            colorStripe.Visibility = ViewStates.Gone;

            // Populate info2
            var info2TextView = convertView.FindViewById<TextView>(Resource.Id.info_2);
            // The null check lets layouts without an info_2 view bind without failing.
            if(info2TextView != null)
            {
                info2TextView.Visibility = ViewStates.Gone;
            }

            return convertView;
        }

        protected virtual void Entry_LongClick(object sender, EventArgs e)
        {
            // Reads back the int position set on btn_long_select in GetNormalView and resolves the
            // entry currently at that position.
            int entryPosition = (int)((Button)sender).Tag;
            File entry = ViewModel[entryPosition];

            ViewModel.EntryLongClick(entry);
        }
    }
}
