/*
 * Builds the cells of a form listing, as grid cells or list rows depending on IsGridView, from
 * entries read by position out of the view model. Entries that are missing or not yet downloaded
 * get a freshly inflated folder layout. Downloaded entries reuse a recycled view when it has a
 * title view, and are filled with title, thumbnail request, selection state, favorite icon and
 * cached marker. Each cell's position is stored in view tags, which the click handlers read back
 * to find the entry, toggle it through the view model and repaint the cell.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Droid.Bindings.Views;

namespace Obnevio.Mobile.Droid.View.Listing
{
	public class FormListingAdapter : BaseListingAdapter<FormListingViewModel, FormListing, Form>
	{
		/// <summary>
		/// Obtained from the application context when the adapter is built and reused for every
		/// cell inflated below.
		/// </summary>
		private readonly LayoutInflater _layoutInflater = (LayoutInflater) Android.App.Application.Context.GetSystemService("layout_inflater");
		/// <summary>
		/// False by default; the form listing view sets it to true only for the adapter it attaches
		/// to its grid view.
		/// </summary>
		public bool IsGridView { get; set; }

		public FormListingAdapter(FormListingViewModel viewModel)
			: base(viewModel)
		{
		}
		public override Android.Views.View GetNormalView(int entryPosition, Android.Views.View convertView, ViewGroup parent)
		{
			// normal view item
			Form entry = ViewModel[entryPosition];
			// Placeholder path: convertView is ignored and a new folder layout is inflated on
			// every call, so these cells carry no title, tags or handlers.
			if (entry == null || entry.Status != DownloadStatus.Downloaded)
			{
				return _layoutInflater.Inflate(IsGridView ? Resource.Layout.GridviewCellViewFolder : Resource.Layout.ListviewRowItemViewFolder, parent, false);
			}
			else
			{
				// A recycled view without a TvTitle view, such as one inflated from a folder
				// layout, cannot be filled below, so a new item layout is inflated instead.
				if (convertView == null || convertView.FindViewById<TextView>(Resource.Id.TvTitle) == null)
				{
					var viewId = IsGridView ? Resource.Layout.GridViewCellViewItem : Resource.Layout.ListviewRowItemView;
					convertView = _layoutInflater.Inflate(viewId, parent, false);
					var button = convertView.FindViewById<Button>(Resource.Id.ButtonTap);
					if (button != null)
					{
						// Subscribed only when the view is inflated, so a recycled view keeps one
						// handler however often it is rebound.
						button.Click += CheckBoxOnClick;
					}
				}
				convertView.FindViewById<TextView>(Resource.Id.TvTitle).Text = entry.Title;
                var imgView = convertView.FindViewById<BindableImageView>(Resource.Id.ImageViewFileType);
                if (imgView != null)
                {
					imgView.ImageRequest = entry.ThumbnailRequest;
                }
				var cb = convertView.FindViewById<CheckBox>(Resource.Id.ChkSelected);
				var tapButton = convertView.FindViewById<Button>(Resource.Id.ButtonTap);
				if (cb != null && tapButton != null)
				{
					tapButton.Visibility = cb.Visibility = ViewModel.ShouldShowCheckbox ? ViewStates.Visible : ViewStates.Gone;
					// Tags carry the position as text, which CheckBoxOnClick parses back; position
					// 3 is stored as "3" and read as 3. Rebinding overwrites the tag, so a
					// recycled view points at its current entry.
					tapButton.Tag = cb.Tag = entryPosition.ToString();
					cb.Checked = ViewModel.IsEntrySelected(entry);
					cb.SetButtonDrawable(Resource.Drawable.entry_checkbox);
					// In menu mode a checked entry is painted orange and an unchecked one white;
					// otherwise the background is white whatever the check state.
					if (ViewModel.ShouldShowMenu)
					{
						convertView.SetBackgroundResource(cb.Checked ? Resource.Color.ObnevioOrange : Resource.Color.White);
					}
					else
					{
						// plus button, should always unchecked
						convertView.SetBackgroundResource(Resource.Color.White);
					}
				}
				// set favorite icon
				if (entry.SupportFavorite)
				{
					ImageButton favoriteButton = convertView.FindViewById<ImageButton>(Resource.Id.favorite_button);
					favoriteButton.SetImageResource(entry.Entity.IsFavorite == true ? Resource.Drawable.bm_favorite_on : Resource.Drawable.bm_favorite_off);
					favoriteButton.Tag = entryPosition;
					// Removing before adding keeps a single handler when a recycled view is
					// rebound to another favoritable entry.
					favoriteButton.Click -= favoriteButton_Click;
					favoriteButton.Click += favoriteButton_Click;
				}
				TextView cachedText = convertView.FindViewById<TextView>(Resource.Id.tvAsyncing);
				if (cachedText !=null)
                {
					cachedText.Visibility = entry.HasCachedForm ? ViewStates.Visible : ViewStates.Gone;
                }
			}
			return convertView;
		}
		protected void favoriteButton_Click(object sender, System.EventArgs e)
		{
			ImageButton button = (ImageButton)sender;
			// The position was stored as an int tag during binding; the icon is swapped right
			// after toggling instead of waiting for the list to rebind.
			int position = (int)button.Tag;
			Form entry = this.ViewModel[position];
			entry.ToggleFavorite();
			button.SetImageResource(entry.Entity.IsFavorite == true ? Resource.Drawable.bm_favorite_on : Resource.Drawable.bm_favorite_off);
		}
		private void CheckBoxOnClick(object sender, EventArgs eventArgs)
		{
			// The checkbox is looked up inside the tap button's RelativeLayout parent.
			RelativeLayout frame = ((Button)sender).Parent as RelativeLayout;
			var checkbox = frame.FindViewById<CheckBox>(Resource.Id.ChkSelected);
			if (checkbox != null)
			{
				var entryPosition = Int32.Parse(checkbox.Tag.ToString());
				// Selection is toggled in the view model and the checkbox is then set from the
				// view model's answer rather than flipped locally; the cell background, two levels
				// up in grid layouts and three in list layouts, is repainted to match.
				ViewModel.ToggleItemCommand.Execute(ViewModel[entryPosition]);
				checkbox.Checked = ViewModel.IsEntrySelected(ViewModel[entryPosition]);
				((IsGridView ? checkbox.Parent.Parent : checkbox.Parent.Parent.Parent) as ViewGroup).SetBackgroundResource(checkbox.Checked ? Resource.Color.ObnevioOrange : Resource.Color.White);
			}
		}
	}
}
