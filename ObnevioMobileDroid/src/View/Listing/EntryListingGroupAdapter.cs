/*
 * Fills each child row of a grouped entry list with the entry's check box, overflow button, icon,
 * status overlays, name, date line and template stripe. A row is either recycled or freshly
 * inflated before it is filled. Each row stores its flat list position in view tags, and the click
 * handlers read that tag back to fetch the entry from the view model by index. The tagging in
 * GetNormalView and the lookup in the handlers must therefore agree. The view model supplies
 * selection, highlight and menu state, while user settings and the entry manager are resolved from
 * the MvvmCross container each time a row is built.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.ViewModel.Settings;
using Obnevio.Mobile.Droid.Bindings.Views;
using MvvmCross;
using Obnevio.Mobile.Droid.Util.Converters;
using Obnevio.Mobile.Droid.View;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System.Collections;

namespace Obnevio.Mobile.Droid.View.Listing
{
    using Context = Android.Content.Context;
    /// <summary>
    /// Generic over view model and listing so subclasses such as FolderGroupListingAdapter reuse
    /// this row rendering with their own types; the listing type must be creatable with new().
    /// </summary>
    public class EntryListingGroupAdapter<TViewModel, TListing> : BaseEntryListingGroupAdapter<TViewModel, TListing, Entry, EntryEntity>
        where TViewModel : EntryListingViewModel<TListing>
        where TListing : EntryListing, new()
    {
        /// <summary>
        /// This constructor and the next leave ViewModel unset, so it has to be assigned before any
        /// row is drawn, because GetNormalView reads it for every entry.
        /// </summary>
        public EntryListingGroupAdapter(Context context) : base(context) { }

        public EntryListingGroupAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext) { }

        public EntryListingGroupAdapter(TViewModel vm, Context context) : base(context)
        {
            ViewModel = vm;
        }

        public EntryListingGroupAdapter(TViewModel vm, Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
            ViewModel = vm;
        }

        /// <summary>
        /// Builds the view for one child row: Entry objects get a full entry row, and anything else
        /// gets the placeholder layout.
        /// </summary>
        public override Android.Views.View GetNormalView(int groupPosition, int childPosition, bool isLastChild, Android.Views.View convertView,
            ViewGroup parent)
        {
            var entry = GetRawChild(groupPosition, childPosition) as Entry;
            if (entry == null)
            {
                // The placeholder is returned without reusing convertView; if it later comes back
                // as convertView, it lacks the check box and is replaced below.
                return ((LayoutInflater) Application.Context.GetSystemService("layout_inflater")).Inflate(
                    Resource.Layout.LayoutPlaceholder, parent, false);
            }

            // A recycled view without the check box came from the placeholder layout, so it cannot
            // be reused as an entry row and is inflated again; so is one whose date line is hidden
            // when the entry is offline.
            if (convertView == null || convertView.FindViewById<CheckBox>(Resource.Id.CheckBox) == null
                || (entry.Entity.IsOffline && convertView.FindViewById<TextView>(Resource.Id.EntryListItemSubtitle).Visibility != ViewStates.Visible))
            {
                // The conditional binds after the ||, so the layout with the date line is chosen
                // when the add-on date feature is on or the entry is offline, since offline rows
                // show their copy date there.
                convertView =
                    ((LayoutInflater) Application.Context.GetSystemService("layout_inflater"))
                    .Inflate(
                        Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasEntryLastDateFeature || 
                         entry.Entity.IsOffline ? Resource.Layout.EntryListItemLayout : Resource.Layout.EntryListItemLayout_WithoutLastDate,
                        parent, false);
            }

            // Turns the group-relative index into a flat index by adding the sizes of all earlier
            // groups; with groups of 3 and 5 rows, child 1 of group 2 gets 1 + 3 + 5 = 9. Each
            // group's children must be an ICollection for the count to work.
            var position = childPosition;
            for (var i = 0; i < groupPosition; i++)
            {
                var children = ItemsSource[GetRawGroup(i)] as ICollection;

                position += children.Count;
            }

            var checkBoxSelectItem = convertView.FindViewById<CheckBox>(Resource.Id.CheckBox);
            var btnCloseMenu = convertView.FindViewById<Button>(Resource.Id.btnCloseMenu);
            // The close-menu button gets the position as a string, while the overflow buttons
            // below get it as an int that Entry_LongClick casts back.
            btnCloseMenu.Tag = checkBoxSelectItem.Tag = position.ToString();
            checkBoxSelectItem.Checked = ViewModel.IsEntrySelected(entry);            
            // The pressed drawable marks the highlighted entry only while it is unchecked; a
            // checked row uses the normal check drawable.
            checkBoxSelectItem.SetButtonDrawable(ViewModel.HighlightedEntry != null && ViewModel.HighlightedEntry.Entity.EntryID == entry.Entity.EntryID
                    && !checkBoxSelectItem.Checked ? 
                Resource.Drawable.ControlCheckPressed :
                Resource.Drawable.ControlCheck);

            // Removing before adding keeps exactly one subscription on a recycled button, so one
            // click does not run the handler once for every reuse.
            btnCloseMenu.Click -= SelectCheckBoxOnClick;
            btnCloseMenu.Click += SelectCheckBoxOnClick;
            var btnOverflow = convertView.FindViewById<ImageButton>(Resource.Id.OverflowButton);
            var btnBackground = convertView.FindViewById<Button>(Resource.Id.OverFlowButtonBackground);
            btnBackground.Tag = btnOverflow.Tag = position;
            btnBackground.Click -= Entry_LongClick;
            btnBackground.Click += Entry_LongClick;
            btnOverflow.ContentDescription = entry.Entity.Name + "_overflowButton";

            var star = convertView.FindViewById<ImageView>(Resource.Id.StarImage);
            // Some layouts have no star image, so the lookup can return null.
            if (star != null)
            {
                star.Visibility = entry.IsStarred ? ViewStates.Visible : ViewStates.Gone;
            }

            // In menu mode the background follows the check box; otherwise it marks the
            // highlighted entry, and folders are never highlighted.
            if (ViewModel.ShouldShowMenu)
            {
                convertView.SetBackgroundResource(checkBoxSelectItem.Checked
                        ? Resource.Color.colorMediumLight
                        : Resource.Color.colorLight);
            }
            else
            {
                convertView.SetBackgroundResource(ViewModel.HighlightedEntry != null
                        && !entry.Entity.IsFolder
                        && ViewModel.HighlightedEntry.Entity.EntryID == entry.Entity.EntryID
                    ? Resource.Color.colorMediumLight
                    : Resource.Color.colorLight);
            }

            var imageView = convertView.FindViewById<ImageView>(Resource.Id.Image);
            var assests = Application.Context.Assets;
            // Asset paths are relative to the asset root, so the converted path's leading slash is
            // removed; the stream stays open until the method returns, after decoding.
            using var stream =
                assests.Open(AndroidEntryIconConverter.ConvertPath(entry.SmallIconImage).TrimStart('/'));
            var options = new BitmapFactory.Options
            {
                InPurgeable = true
            };
            imageView.SetImageBitmap(BitmapFactory.DecodeStream(stream, null, options));

            var exceptionStatusIdentifier = convertView.FindViewById<ImageView>(Resource.Id.ExceptionStatusIdentifier);
            // The marker is shown only for shortcuts whose ID is not in the manager's exception
            // list, and a null list counts as empty. A shortcut absent from the list shows the
            // marker, while a non-shortcut never does.
            exceptionStatusIdentifier.Visibility = (Mvx.IoCProvider.Resolve<IEntryManager>().ExceptionEntryIds != null && Mvx.IoCProvider.Resolve<IEntryManager>().ExceptionEntryIds.Contains(entry.Entity.EntryID)) ||
                !entry.Entity.IsShortcut ? ViewStates.Gone : ViewStates.Visible;

            var checkedOutGreen = convertView.FindViewById<ImageView>(Resource.Id.CheckedOutGreen);
            checkedOutGreen.Visibility = entry.Entity.IsCheckedOut_Owner ? ViewStates.Visible : ViewStates.Gone;

            var checkedOutRed = convertView.FindViewById<ImageView>(Resource.Id.CheckedOutRed);
            checkedOutRed.Visibility = entry.Entity.IsCheckedOut_NotOwner ? ViewStates.Visible : ViewStates.Gone;

            var lockedRed = convertView.FindViewById<ImageView>(Resource.Id.LockOverlay);
            lockedRed.Visibility = entry.Entity.IsLocked ? ViewStates.Visible : ViewStates.Gone;

            var entryInfo = convertView.FindViewById<TextView>(Resource.Id.EntryListItemName);

            entryInfo.Text = entry.Entity.Name;

            var lastDate = convertView.FindViewById<TextView>(Resource.Id.EntryListItemSubtitle);
            // Offline copy date wins over delete date, which wins over last date; if none applies
            // the text is cleared.
            if (entry.Entity.IsOffline)
            {
                lastDate.Text = entry.OfflineCopiedString;
            }
            else if (!string.IsNullOrEmpty(entry.Entity.DeleteDateString))
            {
                lastDate.Text = entry.Entity.DeleteDateString;
            }
            else if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasEntryLastDateFeature)
            {
                lastDate.Text = entry.LastDateString;
            }
            else
            {
                lastDate.Text = string.Empty;
            }


            var templateName = convertView.FindViewById<TextView>(Resource.Id.TemplateName);
            var colorStripeView = convertView.FindViewById<ColorStripeView>(Resource.Id.colorStripeView);
            // Template name and color stripe appear only for online entries with a positive
            // template ID, and only when the view model is not opening entries offline. The
            // template name view may be missing from the layout, but the stripe view is expected
            // to exist.
            if (!entry.Entity.IsOffline && entry.Entity.TemplateID > 0 && !ViewModel.OpenEntryInOfflineMode)
            {
                if (templateName != null)
                {
                    templateName.Text = entry.Entity.TemplateName;
                    templateName.Visibility = ViewStates.Visible;
                }
                colorStripeView.TemplateColor = entry.ColorBGR;
                colorStripeView.Visibility = ViewStates.Visible;
            }
            else
            {
                if (templateName != null)
                {
                     templateName.Visibility = ViewStates.Gone;
                }
                colorStripeView.Visibility = ViewStates.Gone;
            }

            return convertView;
        }

        /// <summary>
        ///     Handler of Long Click events on the actual object.
        ///     The object is tagged with the position in the getView method above.
        /// </summary>
        protected virtual void Entry_LongClick(object sender, System.EventArgs e)
        {
            // The sender is the overflow background button, whose Tag holds the flat int position
            // set in GetNormalView.
            var overFlowButtonBackground = (Button)sender;
            var parent = overFlowButtonBackground.Parent as RelativeLayout;
            var overFlowButton = parent.FindViewById<ImageButton>(Resource.Id.OverflowButton);

            // menu_button item clicked 
            int itemPosition = (int)overFlowButtonBackground.Tag;
            // The flat position indexes the view model directly, so it relies on the view model's
            // order matching the groups laid end to end.
            Entry entry = ViewModel[itemPosition];
            ViewModel.EntryLongClick(entry);
        }

        /// <summary>
        ///     Handler of Click events on the star image.
        ///     The image is tagged with the position in the getView method above.
        /// </summary>
        protected virtual void StarButton_Click(object sender, System.EventArgs e)
        {
            var starBackground = (Button)sender;
            var parent = starBackground.Parent as RelativeLayout;
            var star = parent.FindViewById<ImageButton>(Resource.Id.StarImage);

            // star item clicked 
            int itemPosition = (int)starBackground.Tag;
            Entry entry = ViewModel[itemPosition];
            // The view model is told first; then the local flag is flipped and the star image
            // swapped so the row matches the new state.
            if (entry.IsStarred)
            {
                ViewModel.Unstar(entry);
            }
            else
            {
                ViewModel.Star(entry);
            }

            entry.IsStarred = !entry.IsStarred;
            star.SetImageResource(entry.IsStarred ? Resource.Drawable.Star : Resource.Drawable.StarEmpty);
        }
    }
}
