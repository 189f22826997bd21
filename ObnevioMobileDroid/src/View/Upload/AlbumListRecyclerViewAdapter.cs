namespace Obnevio.Mobile.Droid.View.Upload
{
    using Android.App;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using AndroidX.RecyclerView.Widget;
    using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
    using Obnevio.Mobile.Core.ViewModel.Upload;
    using Obnevio.Mobile.Droid.Bindings.Views;
    using Android.Views;
    using Android.Widget;
    using Java.Lang;
    using Provider = Android.Provider;
    using System.Collections.Generic;

    /// <summary>
    /// The RecyclerView.Adapter for the list of albums.
    /// </summary>
    public class AlbumListRecyclerViewAdapter : RecyclerView.Adapter, View.IOnClickListener, View.IOnLongClickListener
    {
        private AlbumListViewModel _viewModel;
        private RecyclerView _view;

        public AlbumListRecyclerViewAdapter(AlbumListViewModel viewModel, RecyclerView view)
        {
            this._viewModel = viewModel;
            this._view = view;
        }

        private enum ItemViewType
        {
            Header,
            Cell,
            LastCell
        }

        /// <summary>
        /// Gets the number of the items in the list.
        /// </summary>
        public override int ItemCount => this._viewModel.PhotoHeaderViewModels.Count;

        /// <summary>
        /// Gets the view type of the cell specified by the position.
        /// </summary>
        /// <param name="position">The position of the cell.</param>
        /// <returns>The view type.</returns>
        public override int GetItemViewType(int position)
        {
            if (this._viewModel.PhotoHeaderViewModels[position].IsHeader)
            {
                return (int)AlbumListRecyclerViewAdapter.ItemViewType.Header;
            }

            // Only a photo cell can be the "show more" cell; headers return earlier, so the cast
            // to PhotoViewModel is reached only for non-header rows.
            if (this._viewModel.IsLastPhotoCell(position) && this._viewModel.NeedToShowMore(this._viewModel.PhotoHeaderViewModels[position].Photo.AlbumId))
            {
                return (int)AlbumListRecyclerViewAdapter.ItemViewType.LastCell;
            }

            return (int)AlbumListRecyclerViewAdapter.ItemViewType.Cell;
        }

        /// <summary>
        /// Inflates the cell given the view type.
        /// </summary>
        /// <param name="parent">The parent view group.</param>
        /// <param name="viewType">The view type.</param>
        /// <returns>The corresponding RecyclerView.ViewHolder.</returns>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The application context's inflater is used rather than parent.Context, so the
            // inflated cells take the application theme, not the activity's.
            LayoutInflater layoutInflater = Application.Context.GetSystemService(Android.Content.Context.LayoutInflaterService) as LayoutInflater;

            if (viewType == (int)AlbumListRecyclerViewAdapter.ItemViewType.Header)
            {
                return new PhotoHeaderViewHolder(layoutInflater.Inflate(Resource.Layout.album_list_header, parent, attachToRoot: false));
            }
            else if (viewType == (int)AlbumListRecyclerViewAdapter.ItemViewType.LastCell)
            {
                // The "show more" cell reuses PhotoHeaderViewHolder and is bound by position in
                // OnBindViewHolder, so the holder type only has to carry ItemView.
                return new PhotoHeaderViewHolder(layoutInflater.Inflate(Resource.Layout.album_cell_last, parent, attachToRoot: false));
            }

            // Plain photo cells are the fallback for any view type that is neither Header nor
            // LastCell.
            return new PhotoCellViewHolder(layoutInflater.Inflate(Resource.Layout.photo_list_cell, parent, attachToRoot: false));
        }

        /// <summary>
        /// Binds the data with the cell.
        /// </summary>
        /// <param name="holder">The RecyclerView.ViewHolder of the cell.</param>
        /// <param name="position">The position of the cell.</param>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            PhotoHeaderViewModel viewModel = this._viewModel.PhotoHeaderViewModels[position];
            if (viewModel.IsHeader)
            {
                // bind the album name (header)
                holder.ItemView.FindViewById<TextView>(Resource.Id.txtGroupName).Text = viewModel.HeaderName;
            }
            else if (this._viewModel.IsLastPhotoCell(position) && this._viewModel.NeedToShowMore(viewModel.Photo.AlbumId))
            {
                // Manually set its height so that it will be same width as other cells.
                int cols = System.Math.Max(1, this._view.Width / 192);
                // Cells are square: the column count is the RecyclerView width divided by 192, and
                // each cell's height is the width divided by that count. For example, 1080 / 192 =
                // 5 columns and 1080 / 5 = 216 px. A width under 192 still gives 1 column.
                int cellHeight = this._view.Width / cols;
                ViewGroup.LayoutParams layoutParams = holder.ItemView.LayoutParameters;
                layoutParams.Height = cellHeight;
                holder.ItemView.LayoutParameters = layoutParams;

                // bind the number of photos in the album (this is the last cell)
                holder.ItemView.FindViewById<TextView>(Resource.Id.txtItemsInfo).Text = this._viewModel.GetLastPhotoCellText(viewModel.Photo.AlbumId);

                // bind the photo thumbnail
                holder.ItemView.FindViewById<ImageView>(Resource.Id.imgPhotoThumbnail).SetImageBitmap(
                        Provider.MediaStore.Images.Thumbnails.GetThumbnail(
                            Application.Context.ContentResolver,
                            viewModel.Photo.Id,
                            Provider.ThumbnailKind.MicroKind,
                            new BitmapFactory.Options()));
                // The position is boxed as a Java Integer because View.Tag holds a Java object;
                // OnClick and OnLongClick read it back to find the row.
                holder.ItemView.Tag = new Integer(position);
                holder.ItemView.SetOnClickListener(this);
            }
            else
            {
                // Manually set its height so that it will be same width as other cells.
                int cols = System.Math.Max(1, this._view.Width / 192);
                int cellHeight = this._view.Width / cols;
                ViewGroup.LayoutParams layoutParams = holder.ItemView.LayoutParameters;
                layoutParams.Height = cellHeight;
                holder.ItemView.LayoutParameters = layoutParams;

                // bind the photo thumbnail
                holder.ItemView.FindViewById<ImageView>(Resource.Id.imgPhotoList).SetImageBitmap(
                        Provider.MediaStore.Images.Thumbnails.GetThumbnail(
                            Application.Context.ContentResolver,
                            viewModel.Photo.Id,
                            Provider.ThumbnailKind.MicroKind,
                            new BitmapFactory.Options()));
                // The tag is set again on every bind because recycled views would otherwise keep
                // the position of the row they showed before.
                holder.ItemView.Tag = new Integer(position);

                // bind the selected indicator
                RelativeLayout selectedIndicatorRelativeLayout = holder.ItemView.FindViewById<RelativeLayout>(Resource.Id.SelectedIndicatorRelativeLayout);
                // The indicator is looked up through the app's own Resource, not
                // Core.Droid.Resource, and is null-checked because a cell layout may not contain
                // it.
                if (selectedIndicatorRelativeLayout != null)
                {
                    selectedIndicatorRelativeLayout.Visibility = viewModel.IsSelected ? ViewStates.Visible : ViewStates.Gone;
                }

                holder.ItemView.SetOnClickListener(this);
                holder.ItemView.SetOnLongClickListener(this);

                // Single-select mode records the one selected row while binding, so a later tap
                // can refresh only that row instead of scanning the whole list.
                if (viewModel.IsSelected && this._viewModel.ShouldSingleSelect)
                {
                    // Cache the current position as the last selected, so that if we need to deselect in the future, we don't need to check all cells in this list.
                    this._viewModel.LastSelected = new List<int> { position };
                }
            }
        }

        /// <summary>
        /// Called when the cell is recycled (cell view holder is detached from the window).
        /// </summary>
        /// <param name="holder">The cell view holder, must be an instance of RecyclerView.ViewHolder.</param>
        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            // Thumbnails are recycled here because each bind decodes a new bitmap and never reuses
            // the old one.
            View itemView = (holder as RecyclerView.ViewHolder)?.ItemView;

            if (itemView != null)
            {
                ImageView imageView = itemView.FindViewById<ImageView>(Resource.Id.imgPhotoThumbnail);
                (imageView?.Drawable as BitmapDrawable)?.Bitmap?.Recycle();
                // The ImageView is cleared so it never draws a recycled bitmap if it is shown
                // before the next bind.
                imageView?.SetImageBitmap(null);

                ImageView imgPhotoList = itemView.FindViewById<ImageView>(Resource.Id.imgPhotoList);
                (imgPhotoList?.Drawable as BitmapDrawable)?.Bitmap?.Recycle();
                imgPhotoList?.SetImageBitmap(null);
            }

            base.OnViewRecycled(holder);
        }

        /// <summary>
        /// The OnClickListener of the cells.
        /// </summary>
        /// <param name="view">The view of the cell that clicks.</param>
        public void OnClick(View view)
        {
            Integer intObj = view.Tag as Integer;
            if (intObj == null)
            {
                return;
            }

            int tag = intObj.IntValue();
            // The view type is worked out again from the stored position, so a tap is handled by
            // what that row holds now.
            int itemViewType = this.GetItemViewType(tag);
            if (itemViewType == (int)AlbumListRecyclerViewAdapter.ItemViewType.Header)
            {
                return;
            }

            PhotoHeaderViewModel photoHeaderViewModel = this._viewModel.PhotoHeaderViewModels[tag];
            // Tapping the "show more" cell opens the whole album; only the album Id is filled in
            // on the Album passed to the command.
            if (itemViewType == (int)AlbumListRecyclerViewAdapter.ItemViewType.LastCell)
            {
                // Last item click
                this._viewModel.AlbumClickedCommand.Execute(
                    new Album()
                    { 
                        Id = photoHeaderViewModel.Photo.AlbumId 
                    });
                return;
            }

            if (photoHeaderViewModel.IsHeader)
            {
                return;
            }

            List<int> lastSelected = this._viewModel.LastSelected;
            // The new position is stored before the old row is refreshed. When the old row is
            // rebound it no longer has IsSelected, so the record is not put back.
            this._viewModel.LastSelected = new List<int> { tag };
            if (lastSelected != null && this._viewModel.ShouldSingleSelect)
            {
                // Deselect the last selected item, by changing its is selected flag
                if (lastSelected[0] != tag)
                {
                    this._viewModel.PhotoHeaderViewModels[lastSelected[0]].IsSelected = false;
                }

                this.NotifyItemChanged(lastSelected[0]);
            }

            photoHeaderViewModel.IsSelected = !photoHeaderViewModel.IsSelected;
            RelativeLayout selectedIndicatorRelativeLayout = view.FindViewById<RelativeLayout>(Resource.Id.SelectedIndicatorRelativeLayout);
            if (selectedIndicatorRelativeLayout != null)
            {
                selectedIndicatorRelativeLayout.Visibility = photoHeaderViewModel.IsSelected ? ViewStates.Visible : ViewStates.Gone;
            }

            // The visual state is set straight on the tapped view, so the view model is told only
            // after the flag and the indicator agree.
            this._viewModel.Update();
        }

        /// <summary>
        /// The OnLongClickListener of the cells.
        /// </summary>
        /// <param name="view">The view of the cell that long clicks.</param>
        public bool OnLongClick(View view)
        {
            Integer intObj = view.Tag as Integer;
            if (intObj == null)
            {
                return false;
            }

            int tag = intObj.IntValue();
            // A long press opens a single photo and only applies to plain photo cells; returning
            // false lets the event go on.
            if (this.GetItemViewType(tag) != (int)AlbumListRecyclerViewAdapter.ItemViewType.Cell)
            {
                return false;
            }

            PhotoHeaderViewModel photoHeaderViewModel = this._viewModel.PhotoHeaderViewModels[tag];
            if (photoHeaderViewModel.IsHeader)
            {
                return false;
            }

            this._viewModel.PhotoClickedCommand.Execute(photoHeaderViewModel.Photo);
            return true;
        }
    }
}
