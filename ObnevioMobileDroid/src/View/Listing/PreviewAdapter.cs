/*
 * Adapter that draws the view model's Previews list as classic listing rows. Setting ViewModel
 * moves the PropertyChanged subscription to the new model, and a change to Previews notifies the
 * list again. GetView binds each row: the selection checkbox, info button, badges, name, distance,
 * hit text as plain text or HTML, and the template stripe. It then asks the image cache for a
 * thumbnail to replace the asset icon. Each row's position is stored in button and checkbox tags
 * so the click handlers can find the entry again.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.Util.Converters;
using MvvmCross;
using System;
using System.ComponentModel;
using System.Globalization;
using V = Android.Views;

namespace Obnevio.Mobile.Droid.View.Listing
{
    public class PreviewAdapter : BaseAdapter
    {
        private MapListingViewModel _viewModel;
        public MapListingViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            set
            {
                // Unhooks the old view model first so it stops refreshing this adapter once
                // replaced. Assigning the same instance again unhooks it and then hooks it back.
                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged -= OnPropertyChanged;
                }

                _viewModel = value;

                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged += OnPropertyChanged;
                }
            }
        }
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Only a change to Previews refreshes the list. Other property changes are picked
                // up the next time rows are drawn.
                case nameof(MapListingViewModel.Previews):
                    NotifyDataSetChanged();
                    break;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Errors while loading hit HTML are written only to the debug log under tag W. Nothing is
        /// shown in the row.
        /// </summary>
        private class MyWebViewClient : Android.Webkit.WebViewClient
        {
            /// <summary>
            /// Older overload, kept for platforms that call it instead of the request-based
            /// overload below.
            /// </summary>
            [Obsolete("This method has been deprecated in API level 24, use above method instead, remove once min API level is higher than 24.")]
            public override void OnReceivedError(Android.Webkit.WebView view, Android.Webkit.ClientError errorCode, string description, string failingUrl)
            {
                base.OnReceivedError(view, errorCode, description, failingUrl);
                Android.Util.Log.Debug("W", description);
            }

            public override void OnReceivedError(Android.Webkit.WebView view, Android.Webkit.IWebResourceRequest request, Android.Webkit.WebResourceError error)
            {
                base.OnReceivedError(view, request, error);
                Android.Util.Log.Debug("W", error.Description);
            }
        }

        public override V::View GetView(int position, V::View convertView, V::ViewGroup parent)
        {
            // Returns null when there is no view model, no Previews list, or the position is past
            // the end.
            if (ViewModel?.Previews == null || ViewModel.Previews.Count <= position)
            {
                return null;
            }

            var commonEntry = ViewModel.Previews[position];

            // A null preview means the entry is not loaded yet, so a busy view is inflated fresh
            // each time.
            if (commonEntry == null)
            {
                return (Application
                        .Context
                        .GetSystemService("layout_inflater")
                        as LayoutInflater)
                    .Inflate(Resource.Layout.View_Listing_BusyView, parent, false);
            }



            // A recycled view without the checkbox is a busy view or some other layout, so a full
            // row is inflated instead.
            if (convertView == null || convertView.FindViewById<CheckBox>(Resource.Id.ClassicListingRowView_checkBox) == null)
            {
                convertView = (Application
                            .Context
                            .GetSystemService("layout_inflater")
                            as LayoutInflater)
                    .Inflate(Resource.Layout.ClassicListingRowView2, parent, false);
            }

            var checkBox = convertView.FindViewById<CheckBox>(Resource.Id.ClassicListingRowView_checkBox);
            var select = convertView.FindViewById<Button>(Resource.Id.ClassicListingRowView_ButtonSelect);
            // The position is stored as an invariant-culture string so SelectCheckBoxOnClick can
            // int.Parse it back whatever the current culture.
            select.Tag = checkBox.Tag = position.ToString(CultureInfo.InvariantCulture);
            checkBox.Checked = ViewModel.IsEntrySelected(commonEntry);
            // Removing the handler before adding it keeps exactly one handler on a recycled
            // button. Without the removal, each rebind would add another.
            select.Click -= SelectCheckBoxOnClick;
            select.Click += SelectCheckBoxOnClick;


            var button = convertView.FindViewById<ImageButton>(Resource.Id.ClassicListingRowView_ButtonInfo);
            // The info button keeps the position as an int, which Entry_LongClick reads back.
            button.Tag = position;
            button.Click -= Entry_LongClick;
            button.Click += Entry_LongClick;

            var starIcon = convertView.FindViewById<ImageView>(Resource.Id.ClassicListingRowView_starIcon);
            if (starIcon != null)
            {
                starIcon.Visibility = commonEntry.IsStarred ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            }

            // In selection mode the background follows the checkbox. Otherwise it marks only the
            // highlighted entry, matched by EntryID, and never a folder.
            if (ViewModel.ShouldShowMenu)
            {
                convertView.SetBackgroundResource(checkBox.Checked ? Resource.Color.SL_selected : Resource.Color.SL_normal);
            }
            else
            {
                convertView.SetBackgroundResource(ViewModel.HighlightedEntry != null && !commonEntry.Entity.IsFolder && ViewModel.HighlightedEntry.Entity.EntryID == commonEntry.Entity.EntryID ? Resource.Color.SL_selected : Resource.Color.SL_normal);
            }

            var backgroundLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.ClassicListingRowView_LayoutMain);
            // Folder rows drop the main layout's background, while non-folder rows keep whatever
            // background the layout already has.
            if (commonEntry.IsFolder)
            {
                backgroundLayout.Background = null;
            }
            var imageMain = convertView.FindViewById<ImageView>(Resource.Id.ClassicListingRowView_imageMain);

            // Separation of interface from actual data implementation for icons, which are assets.
            using var stream = Application.Context.Assets.Open(AndroidEntryIconConverter.ConvertPath(commonEntry.SmallIconImage).TrimStart('/'));
            var options = new BitmapFactory.Options() { InPurgeable = true };
            imageMain.SetImageBitmap(BitmapFactory.DecodeStream(stream, null, options));

            if (commonEntry.IsFolder)
            {
                imageMain.SetScaleType(ImageView.ScaleType.FitXy);
            }

            // End of icon code

            var imageToken = Guid.NewGuid().ToString();
            imageMain.Tag = imageToken;
            // The cache may deliver the bitmap later. On failure, the empty error handler leaves
            // the asset icon showing.
            Mvx.IoCProvider.Resolve<IImageCacheManager<Bitmap>>().RequestImage(commonEntry.ImageRequest,
                bitmap =>
                {
                    if (imageMain.Tag?.ToString() != imageToken)
                    {
                        return;
                    }
                    // Crops a square from the top-left corner using the shorter side. For example,
                    // 400x300 becomes 300x300 and 200x500 becomes 200x200.
                    if (bitmap.Width > bitmap.Height)
                    {
                        bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Height, bitmap.Height);
                    }
                    else
                    {
                        bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Width);
                    }
                    imageMain.SetImageBitmap(bitmap);
                }, (error) =>
                {

                }, true);

            var shortcutBadge = convertView.FindViewById<ImageView>(Resource.Id.ClassicListingRowView_shortcutBadge);
            // The shortcut badge shows for shortcuts unless their EntryID is in the entry
            // manager's ExceptionEntryIds. A null list excludes nothing.
            shortcutBadge.Visibility = (Mvx.IoCProvider.Resolve<IEntryManager>().ExceptionEntryIds == null
                                       || !Mvx.IoCProvider.Resolve<IEntryManager>().ExceptionEntryIds.Contains(commonEntry.Entity.EntryID))
                                       && commonEntry.Entity.IsShortcut ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            var checkedOutBadge = convertView.FindViewById<ImageView>(Resource.Id.ClassicListingRowView_checkedOutBadge);
            checkedOutBadge.Visibility = commonEntry.Entity.IsCheckedOut_Owner ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            var checkedOutByOtherBadge = convertView.FindViewById<ImageView>(Resource.Id.ClassicListingRowView_checkedOutByOtherBadge);
            checkedOutByOtherBadge.Visibility = commonEntry.Entity.IsCheckedOut_NotOwner ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            var lockBadge = convertView.FindViewById<ImageView>(Resource.Id.ClassicListingRowView_lockBadge);
            lockBadge.Visibility = commonEntry.Entity.IsLocked ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;

            convertView.FindViewById<TextView>(Resource.Id.ClassicListingRowView_textName).Text = commonEntry.Entity.Name;
            convertView.FindViewById<TextView>(Resource.Id.ClassicListingRowView_textDescription).Text = commonEntry.DistanceString;

            var textDescription = convertView.FindViewById<TextView>(Resource.Id.ClassicListingRowView_textHit);
            var textHTML = convertView.FindViewById<Android.Webkit.WebView>(Resource.Id.ClassicListingRowView_textHit2);


            // HTML hits go to a disabled WebView with a transparent background (ARGB 0). Otherwise
            // the plain TextView shows FirstHit and the WebView is hidden.
            if (commonEntry.IsHTMLSupported)
            {
                textDescription.Visibility = Android.Views.ViewStates.Gone;
                textHTML.Visibility = Android.Views.ViewStates.Visible;
                textHTML.Enabled = false;
                textHTML.LoadDataWithBaseURL(null, commonEntry.FirstHit, "text/html", null, null);
                textHTML.SetWebViewClient(new MyWebViewClient());
                textHTML.SetBackgroundColor(new Color(0));
            }
            else
            {
                textDescription.Visibility = Android.Views.ViewStates.Visible;
                textHTML.Visibility = Android.Views.ViewStates.Gone;
                textDescription.Text = commonEntry.FirstHit;
            }

            convertView.FindViewById<TextView>(Resource.Id.ClassicListingRowView_textModified).Text = commonEntry.LastDateString;

            var textTemplateName = convertView.FindViewById<TextView>(Resource.Id.ClassicListingRowView_textTemplateName);
            var colorStripeView = convertView.FindViewById<ColorStripeView>(Resource.Id.ClassicListingRowView_colorStripeView);

            // The template name and color stripe appear only for online entries with a positive
            // TemplateID, and only when the view model is not opening entries offline. Otherwise
            // the stripe is hidden.
            if (!commonEntry.Entity.IsOffline && commonEntry.Entity.TemplateID > 0 && !ViewModel.OpenEntryInOfflineMode)
            {
                textTemplateName.Text = commonEntry.Entity.TemplateName;
                colorStripeView.TemplateColor = commonEntry.ColorBGR;
                colorStripeView.Visibility = Android.Views.ViewStates.Visible;
            }
            else
            {
                colorStripeView.Visibility = Android.Views.ViewStates.Gone;
            }

            // The hit area and the buttons row are mutually exclusive, and IsContextHitSearch
            // chooses which one is shown.
            convertView.FindViewById<RelativeLayout>(Resource.Id.ClassicListingRowView_hitArea).Visibility = ViewModel.IsContextHitSearch
                                                    ? Android.Views.ViewStates.Visible
                                                    : Android.Views.ViewStates.Gone;
            convertView.FindViewById<LinearLayout>(Resource.Id.ClassicListingRowView_ButtonsRow).Visibility = ViewModel.IsContextHitSearch
                                                    ? Android.Views.ViewStates.Gone
                                                    : Android.Views.ViewStates.Visible;

            return convertView;
        }

        /// <summary>
        /// The list has zero rows while Previews is null.
        /// </summary>
        public override int Count => ViewModel.Previews?.Count ?? 0;


        protected virtual void Entry_LongClick(object sender, System.EventArgs e)
        {
            // Reads the int position that GetView stored in the info button's Tag, then passes
            // that entry to the view model.
            int position = (int)(sender as ImageView).Tag; // imgage button sender
            Entry commonEntry = ViewModel.Previews[position];
            ViewModel.EntryLongClick(commonEntry);
        }

        public void SelectCheckBoxOnClick(object sender, System.EventArgs e)
        {
            // The checkbox is found through the button's parent RelativeLayout, so both must sit
            // in the same layout. The checkbox's tag holds the position string set in GetView.
            var checkbox = ((sender as Button).Parent as RelativeLayout).FindViewById<CheckBox>(Resource.Id.ClassicListingRowView_checkBox);
            if (checkbox != null)
            {
                // The view model's selection is toggled first, then the checkbox is flipped to
                // match without redrawing the row.
                ViewModel.ToggleEntrySelection(ViewModel.Previews[int.Parse(checkbox.Tag.ToString())], false);
                checkbox.Checked = !checkbox.Checked;
            }

        }
    }
}
