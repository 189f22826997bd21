/*
 * Builds each row of a map search listing by binding one entry from the view model to a recycled
 * or newly inflated row layout. For a given position it reads the entry, fills the checkbox, menu
 * button, icons, status indicators, texts and template stripe, and returns the view to the list.
 * Row buttons carry the row position in their Tag. The thumbnail loads asynchronously through the
 * image cache manager, and a per-bind tag stops a late callback from writing into a row that has
 * since been rebound.
 */
using System;
using System.Globalization;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Droid.Util.Converters;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using MvvmCross;

namespace Obnevio.Mobile.Droid.View.Listing
{
    public class MapListingAdapter : EntryListingAdapter<MapListingViewModel, SearchListing>
    {
        public MapListingAdapter(MapListingViewModel vm) : base(vm)
        {
        }

        public override Android.Views.View GetNormalView(int entryPosition, Android.Views.View convertView, ViewGroup parent)
        {

            // In a streamed listing, asking for the last row fetches the next page first, so
            // scrolling to the end keeps loading: with TotalRows 50, binding position 49 runs
            // LoadMoreCommand.
            if (ViewModel.IsStreamed && ViewModel.CanLoadMore && entryPosition == ViewModel.TotalRows - 1)
                ViewModel.LoadMoreCommand.Execute(null);

            var entry = ViewModel[entryPosition];

            // A null entry is a row not loaded yet; a loading placeholder is inflated fresh
            // instead of reusing convertView, so the recycled row is left as it was.
            if (entry == null)
            {
                return ((LayoutInflater)Android.App.Application.Context.GetSystemService(Android.Content.Context.LayoutInflaterService)).Inflate(Resource.Layout.listview_item_loading, parent, false);
            }


            // A recycled row still shows its former entry, so the fields below are set again for
            // this one.
            if (convertView == null)
            {
                convertView = ((LayoutInflater)Android.App.Application.Context.GetSystemService(Android.Content.Context.LayoutInflaterService)).Inflate(Resource.Layout.listview_map_item, parent, false);
            }


            var checkbox = convertView.FindViewById<Android.Widget.CheckBox>(Resource.Id.CheckBox_EntityListItem);
            var checkboxParent = convertView.FindViewById<Android.Widget.Button>(Resource.Id.Button_EntityListItemCheck);
            // Both views hold the row position as a culture-invariant string; the menu button
            // below holds it as an int.
            checkboxParent.Tag = (checkbox.Tag = entryPosition.ToString(CultureInfo.InvariantCulture));
            checkbox.Checked = ViewModel.IsEntrySelected(entry);
            // Unsubscribing before subscribing keeps a recycled row at one subscription; otherwise
            // each rebind adds a handler and one click runs it several times.
            checkboxParent.Click -= SelectCheckBoxOnClick;
            checkboxParent.Click += SelectCheckBoxOnClick;

            var longClickView = convertView.FindViewById<Android.Widget.ImageButton>(Resource.Id.Button_EntityListItemMenu);
            longClickView.Tag = entryPosition;
            longClickView.Click -= Entry_LongClick;
            longClickView.Click += Entry_LongClick;

            var starredImage = convertView.FindViewById<Android.Widget.ImageView>(Resource.Id.ImageView_EntityListItemStarred);
            if (starredImage != null)
            {
                starredImage.Visibility = entry.IsStarred ? ViewStates.Visible : ViewStates.Gone;
            }

            // With the menu shown, the highlight follows the selection checkbox; otherwise a
            // non-folder row is highlighted when its EntryID equals that of HighlightedEntry.
            if (ViewModel.ShouldShowMenu)
            {
                convertView.SetBackgroundResource(checkbox.Checked ? Resource.Color.list_row_god_mode_highlight : Resource.Color.list_row_god_mode);
            }
            else
            {
                convertView.SetBackgroundResource(ViewModel.HighlightedEntry != null && !entry.Entity.IsFolder && ViewModel.HighlightedEntry.Entity.EntryID == entry.Entity.EntryID ? Resource.Color.list_row_god_mode_highlight : Resource.Color.list_row_god_mode);
            }

            var checkLayout = convertView.FindViewById<Android.Widget.RelativeLayout>(Resource.Id.RelativeLayout_EntityListItemCheck);
            if (entry.IsFolder)
            {
                checkLayout.Background = null;
            }

            var imageMain = convertView.FindViewById<Android.Widget.ImageView>(Resource.Id.ImageView_EntityListItemImage);
            // Asset paths are relative to the assets root, so the leading slash of the converted
            // path is trimmed; the stream is disposed when the method returns.
            using var stream = Android.App.Application.Context.Assets.Open(AndroidEntryIconConverter.ConvertPath(entry.SmallIconImage).TrimStart('/'));

            var options = new Android.Graphics.BitmapFactory.Options { InPurgeable = true };

            imageMain.SetImageBitmap(Android.Graphics.BitmapFactory.DecodeStream(stream, null, options));

            if (entry.IsFolder)
            {
                imageMain.SetScaleType(ImageView.ScaleType.FitXy);
            }

            // A fresh GUID marks this bind; if the row is rebound before the image arrives, its
            // tag has changed and the callback drops the bitmap.
            var imageTag = Guid.NewGuid().ToString();
            imageMain.Tag = imageTag;
            Mvx.IoCProvider.Resolve<IImageCacheManager<Bitmap>>().RequestImage(
                entry.ImageRequest,
                (bitmap) =>
                {
                    if (imageMain.Tag?.ToString() != imageTag)
                    {
                        return;
                    }

                    // The bitmap is cropped to a square from its top-left corner along the shorter
                    // side: 300×200 becomes 200×200, and 150×400 becomes 150×150.
                    if (bitmap.Width > bitmap.Height)
                    {
                        bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Height, bitmap.Height);
                    }
                    else
                    {
                        bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Width);
                    }

                    imageMain.SetImageBitmap(bitmap);
                },
                (error) =>
                {
                },
                true);

            // The exception icon shows only for shortcuts whose ID is absent from
            // ExceptionEntryIds, or when that list is null; the conditional operator binds looser
            // than &&, so the whole test picks the state.
            convertView.FindViewById<ImageView>(Resource.Id.ImageView_EntityListItemExceptionIcon).Visibility =
                (Mvx.IoCProvider.Resolve<IEntryManager>().ExceptionEntryIds == null || !Mvx.IoCProvider.Resolve<IEntryManager>().ExceptionEntryIds.Contains(entry.Entity.EntryID))
                && entry.Entity.IsShortcut ? ViewStates.Visible : ViewStates.Gone;

            convertView.FindViewById<ImageView>(Resource.Id.ImageView_EntityListItemCheckOutIndicator).Visibility =
                entry.Entity.IsCheckedOut_Owner ? ViewStates.Visible : ViewStates.Gone;

            convertView.FindViewById<ImageView>(Resource.Id.imageview_entitylistitem_checked_out_not_owner).Visibility =
                entry.Entity.IsCheckedOut_NotOwner ? ViewStates.Visible : ViewStates.Gone;

            convertView.FindViewById<ImageView>(Resource.Id.ImageView_EntityListItemLockIndicator).Visibility =
                entry.Entity.IsLocked ? ViewStates.Visible : ViewStates.Gone;

            convertView.FindViewById<TextView>(Resource.Id.TextView_EntityListItemTitle).Text = entry.Entity.Name;

            convertView.FindViewById<TextView>(Resource.Id.textview_map_listview_distance).Text = entry.DistanceString;

            var hitTextView = convertView.FindViewById<TextView>(Resource.Id.TextView_EntityListItemFirstHit);

            var hitWebView = convertView.FindViewById<WebView>(Resource.Id.webview_map_view_item_hits);

            // HTML hits go to a disabled WebView with a fully transparent background (Color 0) so
            // the row colour shows through; plain hits go to the TextView, and just one of the two
            // is visible.
            if (entry.IsHTMLSupported)
            {
                hitTextView.Visibility = ViewStates.Gone;
                hitWebView.Visibility = ViewStates.Visible;
                hitWebView.Enabled = false;
                hitWebView.LoadDataWithBaseURL(null, entry.FirstHit, "text/html", null, null);
                hitWebView.SetWebViewClient(new MyWebViewClient());

                hitWebView.SetBackgroundColor(new Color(0));
            }
            else
            {
                hitTextView.Visibility = ViewStates.Visible;
                hitWebView.Visibility = ViewStates.Gone;
                hitTextView.Text = entry.FirstHit;
            }

            convertView.FindViewById<TextView>(Resource.Id.TextView_EntityListItemDateModified).Text = entry.LastDateString;
            var template = convertView.FindViewById<TextView>(Resource.Id.TextView_EntityListItemTemplate);
            var colorStripWidget = convertView.FindViewById<Obnevio.Mobile.Droid.Bindings.Views.ColorStripeView>(Resource.Id.colorstripe_entitylistitem_templatecolor);
            // The template name and colour stripe appear only for online entries with a positive
            // TemplateID while the view model is not opening entries offline; otherwise the text
            // is cleared so a recycled row keeps no old name.
            if (!entry.Entity.IsOffline && entry.Entity.TemplateID > 0 && !ViewModel.OpenEntryInOfflineMode)
            {
                template.Text = entry.Entity.TemplateName;
                colorStripWidget.TemplateColor = entry.ColorBGR;
                colorStripWidget.Visibility = ViewStates.Visible;
            }
            else
            {
                template.Text = string.Empty;
                colorStripWidget.Visibility = ViewStates.Gone;
            }

            // Context-hit searches show the cluster line and hide the normal line; other searches
            // do the reverse.
            convertView.FindViewById<RelativeLayout>(Resource.Id.RelativeLayout_EntityListItemClusterLine1).Visibility = ViewModel.IsContextHitSearch ? ViewStates.Visible : ViewStates.Gone;

            convertView.FindViewById<LinearLayout>(Resource.Id.LinearLayout_EntityListItemNormalLine1).Visibility = ViewModel.IsContextHitSearch ? ViewStates.Gone : ViewStates.Visible;

            return convertView;
        }

        /// <summary>
        /// Logs hit-preview load errors at debug level under tag "W", overriding both overloads so
        /// errors are logged whichever one the platform calls.
        /// </summary>
        private class MyWebViewClient : WebViewClient
        {
#pragma warning disable 0672
            [Obsolete("This method has been deprecated in API level 24, use above method instead, remove once min API level is higher than 24.")]
            public override void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
            {
                base.OnReceivedError(view, errorCode, description, failingUrl);
                Android.Util.Log.Debug("W", description);
            }
#pragma warning restore 0672

            public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
            {
                base.OnReceivedError(view, request, error);
                Android.Util.Log.Debug("W", error.Description);
            }
        }
    }
}
