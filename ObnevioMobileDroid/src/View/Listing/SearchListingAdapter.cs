/*
 * Builds each row of the search results list from the view model. GetNormalView reads the entry at
 * a position, reuses or inflates a row layout, and then sets the checkbox, highlight, icon, status
 * icons, name, hit text and colour stripe from the entry and the view model's state. When the list
 * is streamed and the last row is drawn, it asks the view model to load more before filling that
 * row. A null entry gets a separate placeholder layout that is never filled. Hit text goes into a
 * plain TextView or into a WebView, depending on whether the entry supports HTML, and the nested
 * WebViewClient only logs load errors.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Droid.Util.Converters;
using MvvmCross;

namespace Obnevio.Mobile.Droid.View.Listing
{
    using Context = Android.Content.Context;
    public class SearchListingAdapter :
        EntryListingAdapter<SearchListingViewModel, SearchListing>
    {
        public SearchListingAdapter(SearchListingViewModel vm) : base(vm)
        {
        }

        public override Android.Views.View GetNormalView(int entryPosition, Android.Views.View convertView, ViewGroup parent)
        {
            // Drawing the last row triggers the next page. For example, with TotalRows 50, drawing
            // position 49 runs LoadMoreCommand if IsStreamed and CanLoadMore both hold.
            if (ViewModel.IsStreamed && ViewModel.CanLoadMore && entryPosition == ViewModel.TotalRows - 1)
            {
                ViewModel.LoadMoreCommand.Execute(null);
            }

            var entry = ViewModel[entryPosition];
            // A null entry returns a freshly inflated invalid layout instead of convertView, so
            // none of the tags, handlers or icons below are set on it.
            if (entry == null)
            {
                var invalidEntry = (LayoutInflater)Application.Context.GetSystemService(
                        Context.LayoutInflaterService);
                return invalidEntry.Inflate(Resource.Layout.entry_new_invalid, parent, false);
            }

            // A recycled row still shows the entry it last held, so every widget below is set
            // again on each call, never only on first inflation.
            if (convertView == null)
            {
                var searchResult = (LayoutInflater)Application.Context.GetSystemService(
                        Context.LayoutInflaterService);
                convertView = searchResult.Inflate(Resource.Layout.search_result,
                    parent, false);
            }

            var checkbox = convertView.FindViewById<CheckBox>(Resource.Id.checkBoxSelected);

            var checkButton = convertView.FindViewById<Button>(Resource.Id.button_check);
            // The check button and the checkbox both carry the row position as an
            // invariant-culture string, while the long-click button below stores the int itself.
            checkButton.Tag = checkbox.Tag = entryPosition.ToString(CultureInfo.InvariantCulture);

            checkbox.Checked = ViewModel.IsEntrySelected(entry);
            // The active box drawable marks the highlighted entry only while it is unchecked; a
            // checked or non-highlighted entry keeps the normal selector.
            checkbox.SetButtonDrawable(ViewModel.HighlightedEntry != null &&
                                       ViewModel.HighlightedEntry.Entity.EntryID == entry.Entity.EntryID &&
                                       !checkbox.Checked
                    ? Resource.Drawable.Check_box_Active
                    : Resource.Drawable.Checkbox_selector);

            // Removing before adding keeps exactly one subscription per button, because a recycled
            // row would otherwise gain another handler on every bind and run it several times per
            // click.
            checkButton.Click -= SelectCheckBoxOnClick;
            checkButton.Click += SelectCheckBoxOnClick;

            var longClickButton = convertView.FindViewById<ImageButton>(Resource.Id.button_longclick);
            longClickButton.Tag = entryPosition;
            longClickButton.Click -= Entry_LongClick;
            longClickButton.Click += Entry_LongClick;

            var imageViewEntryIsStarred = convertView.FindViewById<Android.Widget.ImageView>(Resource.Id.search_entry_is_starred);

            // The starred icon is null-checked, so a row layout without it still binds.
            if (imageViewEntryIsStarred != null)
            {
                imageViewEntryIsStarred.Visibility = entry.IsStarred ? ViewStates.Visible : ViewStates.Gone;
            }

            // In menu mode the background follows the checkbox; otherwise it marks the highlighted
            // entry, but never a folder.
            if (ViewModel.ShouldShowMenu)
            {
                convertView.SetBackgroundResource(checkbox.Checked ? Resource.Color.EntryBg_Active : Resource.Color.EntryBg);
            }
            else
            {
                convertView.SetBackgroundResource(ViewModel.HighlightedEntry != null &&
                                                  !entry.Entity.IsFolder &&
                                                  ViewModel.HighlightedEntry.Entity.EntryID == entry.Entity.EntryID
                    ? Resource.Color.EntryBg_Active
                    : Resource.Color.EntryBg);
            }

            //Entry Icon
            var searchResultEntryIcon = convertView.FindViewById<ImageView>(Resource.Id.search_result_entry_icon);
            // Decode stream
            using var bitMapStream = Application.Context.Assets.Open(
                AndroidEntryIconConverter.ConvertPath(entry.SmallIconImage)
                    .TrimStart('/'));

            // The icon stream above is opened from the app assets under the converted path with
            // its leading slash trimmed, since asset paths are relative, and the stream is
            // disposed when the method returns.
            var options = new BitmapFactory.Options
            {
                InPurgeable = true
            };
            searchResultEntryIcon.SetImageBitmap(BitmapFactory.DecodeStream(bitMapStream, null, options));

            // The exception icon shows for shortcuts unless the entry manager lists the entry's id
            // in ExceptionEntryIds; a null list counts as empty, so every shortcut then shows it.
            convertView.FindViewById(Resource.Id.search_entry_icon_exception).Visibility = (Mvx.IoCProvider.Resolve<IEntryManager>().ExceptionEntryIds == null ||
                                                                                            !Mvx.IoCProvider.Resolve<IEntryManager>().ExceptionEntryIds.Contains(entry.Entity.EntryID)) &&
                                                                                           entry.Entity.IsShortcut
                        ? ViewStates.Visible
                        : ViewStates.Gone;

            // The three lock icons each follow their own flag, so a row can show any combination
            // of them.
            convertView.FindViewById(Resource.Id.icon_lockedOwner).Visibility = entry.Entity.IsCheckedOut_Owner
                        ? ViewStates.Visible
                        : ViewStates.Gone;

            convertView.FindViewById(Resource.Id.icon_locked).Visibility = entry.Entity.IsCheckedOut_NotOwner
                        ? ViewStates.Visible
                        : ViewStates.Gone;

            convertView.FindViewById(Resource.Id.icon_lock).Visibility = entry.Entity.IsLocked
                        ? ViewStates.Visible
                        : ViewStates.Gone;

            // Entry Name
            var entryNameView = convertView.FindViewById<TextView>(Resource.Id.entryName);
            entryNameView.Text = entry.Entity.Name;
            
            var hitTextView = convertView.FindViewById<TextView>(Resource.Id.entryHit);
            var hitTextWebkitView = convertView.FindViewById<WebView>(Resource.Id.entryWebkitHit);


            if (entry.IsHTMLSupported)
            {
                //Hit Text View
                hitTextView.Visibility = ViewStates.Gone;
                hitTextWebkitView.Visibility = ViewStates.Visible;

                // HTML hits load with a null base URL as text/html data, and the view is disabled
                // for input.
                hitTextWebkitView.Enabled = false;

                hitTextWebkitView.LoadDataWithBaseURL(null, entry.FirstHit, "text/html", null,
                    null);
                hitTextWebkitView.SetWebViewClient(new MyWebViewClient());

                // Color(0) is fully transparent, so the row background shows through the WebView.
                hitTextWebkitView.SetBackgroundColor(new Android.Graphics.Color(0));
            }
            else
            {
                hitTextView.Visibility = ViewStates.Visible;
                hitTextWebkitView.Visibility = ViewStates.Gone;
                hitTextView.Text = entry.FirstHit;
            }

            var entryGoTo = convertView.FindViewById<Bindings.Views.ColorStripeView>(Resource.Id.entryGoto);
            // The stripe appears only for online entries with a positive template id while entries
            // are not being opened in offline mode. Its colour comes from ColorBGR.
            if (!entry.Entity.IsOffline && entry.Entity.TemplateID > 0 && !ViewModel.OpenEntryInOfflineMode)
            {
                entryGoTo.TemplateColor = entry.ColorBGR;
                entryGoTo.Visibility = ViewStates.Visible;
            }
            else
            {
                entryGoTo.Visibility = ViewStates.Gone;
            }

            return convertView;
        }

        /// <summary>
        /// Logs WebView load failures at debug level under the tag "W" after the base handling, for
        /// both the older and the newer error callbacks.
        /// </summary>
        private class MyWebViewClient : WebViewClient
        {
            [Obsolete("This method has been deprecated in API level 24, use above method instead, remove once min API level is higher than 24.", false)]
            public override void OnReceivedError(WebView view, [GeneratedEnum] ClientError errorCode, string description, string failingUrl)
            {
                base.OnReceivedError(view, errorCode, description, failingUrl);
                Log.Debug("W", description);
            }

            public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
            {
                base.OnReceivedError(view, request, error);
                Log.Debug("W", error.Description);
            }
        }
    }
}
