/*
 * Renders each row of a search result listing, drawing on the shared view model for selection,
 * highlight, menu mode and paging state. GetNormalView requests the next page when the last row is
 * drawn, and shows a loading cell for entries that are not yet loaded. Otherwise it fills a
 * recycled or new result cell: checkbox and action button wiring, status icons, background, name
 * and a hit preview. The preview is drawn in one of three ways: as bolded text spans, as HTML in a
 * WebView, or as plain text. MyWebViewClient only logs errors from the HTML preview.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Droid.Util.Converters;
using MvvmCross;
using System;
using System.Globalization;
using System.IO;
using Color = Android.Graphics.Color;

namespace Obnevio.Mobile.Droid.View.Listing
{
    public class SearchResultListingAdapter : EntryListingAdapter<SearchResultListingViewModel, SearchListing>
    {
        public SearchResultListingAdapter(SearchResultListingViewModel vm)
            : base(vm)
        {

        }

        /// <summary>
        /// Builds one result row for the given entry index, reusing convertView when Android
        /// supplies one.
        /// </summary>
        public override Android.Views.View GetNormalView(int entryPosition, Android.Views.View convertView, ViewGroup parent)
        {
            // Drawing the last row of a streamed listing that has more data starts the next page
            // load. For example, with TotalRows 50, drawing position 49 runs LoadMoreCommand.
            if (ViewModel.IsStreamed && ViewModel.CanLoadMore && entryPosition == ViewModel.TotalRows - 1)
            {
                ViewModel.LoadMoreCommand.Execute(null);
            }

            Entry entry = ViewModel[entryPosition];
            // A null entry means that slot has not been loaded yet, so a fresh loading cell is
            // returned and convertView is left untouched.
            if (entry == null)
            {
                //display as loading cell
                return ((LayoutInflater)Application.Context.GetSystemService("layout_inflater")).Inflate(Resource.Layout.cell_loading, parent, false);
            }
            if (convertView == null)
            {
                convertView = ((LayoutInflater)Application.Context.GetSystemService("layout_inflater")).Inflate(Resource.Layout.cell_search_result_listing, parent, false);
            }

            //checkbox
            CheckBox cbSelect = convertView.FindViewById<CheckBox>(Resource.Id.cb_select);
            Button btnSelectBg = convertView.FindViewById<Button>(Resource.Id.btn_select_bg);
            // Both the checkbox and its background button carry the entry index as an
            // invariant-culture string, so the shared click handler can find the entry whichever
            // view is tapped.
            cbSelect.Tag = btnSelectBg.Tag = entryPosition.ToString(CultureInfo.InvariantCulture);
            cbSelect.Checked = ViewModel.IsEntrySelected(entry);
            // The neutral drawable marks the highlighted entry while it is unchecked; every other
            // case uses the normal checkbox drawable.
            cbSelect.SetButtonDrawable(ViewModel.HighlightedEntry != null && ViewModel.HighlightedEntry.Entity.EntryID == entry.Entity.EntryID && !cbSelect.Checked ? Resource.Drawable.checkbox_neutral : Resource.Drawable.checkbox);

            // Handlers are removed before being added because recycled views keep earlier
            // subscriptions, and this keeps one handler per view.
            btnSelectBg.Click -= SelectCheckBoxOnClick;
            btnSelectBg.Click += SelectCheckBoxOnClick;

            //toggle menu
            ImageButton menuButton = convertView.FindViewById<ImageButton>(Resource.Id.btn_entry_actions);
            // Unlike the checkbox tags, this tag holds the index as a boxed int.
            menuButton.Tag = entryPosition;
            menuButton.Click -= Entry_LongClick;
            menuButton.Click += Entry_LongClick;

            //starred
            ImageView starIcon = convertView.FindViewById<ImageView>(Resource.Id.iv_star);
            if (starIcon != null)
            {
                // The star icon is optional in the layout, so it is only touched when present.
                starIcon.Visibility = entry.IsStarred ? ViewStates.Visible : ViewStates.Gone;
            }

            //Change item background color if that item is selected for Action menu
            if (ViewModel.ShouldShowMenu)
            {
                // In menu mode the row background follows the checkbox. Otherwise only a
                // highlighted entry that is not a folder gets the selected color.
                convertView.SetBackgroundResource(cbSelect.Checked ? Resource.Color.selected_result_bg : Resource.Color.result_bg);
            }
            else
            {
                convertView.SetBackgroundResource(ViewModel.HighlightedEntry != null && !entry.Entity.IsFolder && ViewModel.HighlightedEntry.Entity.EntryID == entry.Entity.EntryID ? Resource.Color.selected_result_bg : Resource.Color.result_bg);
            }

            ImageView iconView = convertView.FindViewById<ImageView>(Resource.Id.iv_entry_icon);
            using Stream imageStream = Application.Context.Assets.Open(AndroidEntryIconConverter.ConvertPath(entry.SmallIconImage).TrimStart('/'));
            BitmapFactory.Options options = new BitmapFactory.Options
            {
                InPurgeable = true
            };
            iconView.SetImageBitmap(BitmapFactory.DecodeStream(imageStream, null, options));

            //Exception Icon
            convertView.FindViewById<ImageView>(Resource.Id.iv_exception).Visibility = ((Mvx.IoCProvider.Resolve<IEntryManager>().ExceptionEntryIds != null && Mvx.IoCProvider.Resolve<IEntryManager>().ExceptionEntryIds.Contains(entry.Entity.EntryID)) || !entry.Entity.IsShortcut ? ViewStates.Gone : ViewStates.Visible);

            //checkout icon
            convertView.FindViewById<ImageView>(Resource.Id.iv_checked_out_owner).Visibility = entry.Entity.IsCheckedOut_Owner ? ViewStates.Visible : ViewStates.Gone;

            //cant check out icon
            convertView.FindViewById<ImageView>(Resource.Id.iv_checked_out).Visibility = entry.Entity.IsCheckedOut_NotOwner ? ViewStates.Visible : ViewStates.Gone;

            //locked
            convertView.FindViewById<ImageView>(Resource.Id.iv_lock).Visibility = entry.Entity.IsLocked ? ViewStates.Visible : ViewStates.Gone;

            //name
            convertView.FindViewById<TextView>(Resource.Id.tv_entry_name).Text = entry.Entity.Name;

            //search preview
            TextView firstHitsTextView = convertView.FindViewById<TextView>(Resource.Id.tv_first_hits);
            WebView webView = convertView.FindViewById<WebView>(Resource.Id.wv_first_hits);
            // Transparent highlight and background let the row's selected or normal color show
            // through the preview text.
            firstHitsTextView.SetHighlightColor(Color.Transparent);
            firstHitsTextView.SetBackgroundColor(Color.Transparent);

            // Each branch sets both the text view and the WebView visibility, because a recycled
            // row may have used the other mode before.
            if (entry.IsDetailedContextHitSupported)
            {
                firstHitsTextView.Visibility = ViewStates.Visible;
                webView.Visibility = ViewStates.Gone;
                if (!string.IsNullOrEmpty(entry.Entity.FirstHitContext))
                {
                    SpannableString firstHitsSpannableString = new SpannableString(entry.Entity.FirstHitContext ?? "");
                    // Each highlight is a bold span from start to start plus length. For example,
                    // start 4 and length 6 on "the report text" bolds "report" (characters 4
                    // through 9). A zero length adds no span.
                    if (entry.Entity.FirstHighlightLength > 0)
                    {
                        firstHitsSpannableString.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), entry.Entity.FirstHighlightStart, entry.Entity.FirstHighlightStart + entry.Entity.FirstHighlightLength, SpanTypes.InclusiveInclusive);
                    }

                    if (entry.Entity.SecondHighlightLength > 0)
                    {
                        firstHitsSpannableString.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), entry.Entity.SecondHighlightStart, entry.Entity.SecondHighlightStart + entry.Entity.SecondHighlightLength, SpanTypes.InclusiveInclusive);
                    }

                    firstHitsTextView.SetText(firstHitsSpannableString, TextView.BufferType.Spannable);
                }
                else
                {
                    // Without a context string, the plain FirstHit text is shown and no bolding is
                    // applied.
                    firstHitsTextView.Text = entry.FirstHit;
                }
            }
            else if (entry.IsHTMLSupported)
            {
                firstHitsTextView.Visibility = ViewStates.Gone;
                webView.Visibility = ViewStates.Visible;
                webView.Enabled = false;
                // The hit string is loaded as HTML with no base URL or history URL, and with the
                // default encoding.
                webView.LoadDataWithBaseURL(null, entry.FirstHit, "text/html", null, null);
                webView.SetWebViewClient(new MyWebViewClient());
                //set Web View Background of HTML Hit to transparent so we can display the listing item background color
                webView.SetBackgroundColor(new Color(0));
            }
            else
            {
                firstHitsTextView.Visibility = ViewStates.Visible;
                webView.Visibility = ViewStates.Gone;
                firstHitsTextView.Text = entry.FirstHit;
            }

            Bindings.Views.ColorStripeView colorStripeView = convertView.FindViewById<Bindings.Views.ColorStripeView>(Resource.Id.csv_template);

            // The template color stripe appears only for online entries that have a positive
            // TemplateID, and only when the listing is not opening entries in offline mode.
            if (!entry.Entity.IsOffline && entry.Entity.TemplateID > 0 && !ViewModel.OpenEntryInOfflineMode)
            {
                colorStripeView.TemplateColor = entry.ColorBGR;
                colorStripeView.Visibility = ViewStates.Visible;
            }
            else
            {
                colorStripeView.Visibility = ViewStates.Gone;
            }

            return convertView;
        }

        /// <summary>
        /// Logs WebView load errors at debug level under the tag "W". Both overloads are
        /// overridden: the errorCode form for older API levels and the request-based form for API
        /// 24 and later.
        /// </summary>
        private class MyWebViewClient : WebViewClient
        {
            [Obsolete("This method has been deprecated in API level 24, use below method instead, remove once min API level is higher than 24.")]
            public override void OnReceivedError(Android.Webkit.WebView view, ClientError errorCode, string description, string failingUrl)
            {
                base.OnReceivedError(view, errorCode, description, failingUrl);
                Android.Util.Log.Debug("W", description);
            }
            
            public override void OnReceivedError(Android.Webkit.WebView view, IWebResourceRequest request, WebResourceError error)
            {
                base.OnReceivedError(view, request, error);
                Android.Util.Log.Debug("W", error.Description);
            }
        }
    }
}
