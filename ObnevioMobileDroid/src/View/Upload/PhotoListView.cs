/*
 * Shows photos in a RecyclerView grid, grouped under date headers, and lets the user select them.
 * PhotoHeaders in the view model is the single list indexed by adapter position; the span lookup,
 * the adapter and every click handler read it. The grid starts with 4 columns. Each global layout
 * pass resets the column count to the width divided by 192, and the lookup makes each header fill
 * a whole row. Cells load MediaStore thumbnails and are drawn square. A tap toggles selection, a
 * header checkbox updates its whole group, and a long press runs PhotoClickedCommand. The top bar
 * color follows NumSelected.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Upload;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using System;
using System.ComponentModel;
using static AndroidX.RecyclerView.Widget.GridLayoutManager;

namespace Obnevio.Mobile.Droid.View.Upload
{
	[Activity(ConfigurationChanges = ConfigChanges.Locale | ConfigChanges.Orientation)]
	public class PhotoListView : BaseView<PhotoListViewModel>, ViewTreeObserver.IOnGlobalLayoutListener
	{
		private PhotoRecyclerView _photoRecyclerView;
		private RecyclerViewAdapter _recyclerViewAdapter;
		private GridLayoutManager _gridLayoutManager;
		private RelativeLayout _topBar;
		/// <summary>
		/// Subscription to PhotoListCloseMessage; the handler uses it to unsubscribe itself.
		/// </summary>
		private MvxSubscriptionToken _token;

		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();

			SetContentView(Resource.Layout.PhotoListView);

			_topBar = FindViewById<RelativeLayout>(Resource.Id.PhotoListView);
			_photoRecyclerView = FindViewById<PhotoRecyclerView>(Resource.Id.recyclerView);
			_recyclerViewAdapter = new RecyclerViewAdapter(ViewModel, _photoRecyclerView);

			// 4 is only the starting column count; OnGlobalLayout replaces it once the width is
			// known.
			_gridLayoutManager = new GridLayoutManager(this, 4);
			_gridLayoutManager.SetSpanSizeLookup(new GridLayoutManagerSpanSizeLookup(ViewModel, _gridLayoutManager));
			_photoRecyclerView.SetLayoutManager(_gridLayoutManager);

			_photoRecyclerView.SetAdapter(_recyclerViewAdapter);

			// Only NumSelected changes reach UpdateTopBar; the direct call sets the color for the
			// first draw.
			ViewModel.PropertyChanged += ViewModelOnPropertyChanged;
			UpdateTopBar();

			_token = Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<PhotoListCloseMessage>((message) =>
			{
				// Unsubscribing on the first message makes this handler run only once.
				Mvx.IoCProvider.Resolve<IMvxMessenger>().Unsubscribe<PhotoListCloseMessage>(_token);

				// Removing the span size lookup and layout manager is needed to be able to scroll
				// after the view is closed and reopened from its parent.
				if (_photoRecyclerView.ScrollState != RecyclerView.ScrollStateIdle)
				{
					_gridLayoutManager.SetSpanSizeLookup(null);
					_photoRecyclerView.SetLayoutManager(null);
				}
			});

			// Each layout pass of the list recomputes the column count from its current width.
			_photoRecyclerView.ViewTreeObserver.AddOnGlobalLayoutListener(this);
		}

		private int GetSpanCount()
		{
			// Integer division: a width of 1080 with 192 px cells gives 5 columns. A width below
			// 192 still gives 1.
			return Math.Max(1, _photoRecyclerView.Width / RecyclerViewAdapter.CellWidth);
		}

		public void OnGlobalLayout()
		{
			// When the close handler has removed the layout manager, this check fails and the span
			// count is left alone.
			if (_photoRecyclerView.GetLayoutManager() is GridLayoutManager)
			{
				(_photoRecyclerView.GetLayoutManager() as GridLayoutManager).SpanCount = GetSpanCount();
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		protected override void OnResume()
		{
			base.OnResume();

			if (_recyclerViewAdapter != null)
			{
				// Rebinds every item, so selection and thumbnails are drawn fresh after returning
				// to the activity.
				_recyclerViewAdapter.NotifyDataSetChanged();
			}
		}

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(PhotoListViewModel.NumSelected))
			{
				UpdateTopBar();
			}
		}

		private void UpdateTopBar()
		{
			if (_topBar == null)
			{
				return;
			}

			// The light theme color marks zero selected photos; any selection uses the main color.
			_topBar.SetBackgroundResource(ViewModel.NumSelected == 0 ? Resource.Color.appthemecolor_light : Resource.Color.appthemecolor_main);
		}
	}

	/// <summary>
	/// Gives a header the grid's current span count, so it fills a row by itself; a photo cell
	/// takes 1 span. With 5 columns, a header has span 5.
	/// </summary>
	public class GridLayoutManagerSpanSizeLookup : SpanSizeLookup
	{
		private PhotoListViewModel _viewModel;
		private GridLayoutManager _gridLayoutManager;

		public GridLayoutManagerSpanSizeLookup(PhotoListViewModel viewModel, GridLayoutManager gridLayoutManager)
		{
			_viewModel = viewModel;
			_gridLayoutManager = gridLayoutManager;
		}

		public override int GetSpanSize(int position)
		{
			// The position must be valid in PhotoHeaders; the adapter uses the same list for its
			// ItemCount.
			return _viewModel.PhotoHeaders[position].IsHeader ? _gridLayoutManager.SpanCount : 1;
		}
	}

	public class RecyclerViewAdapter : RecyclerView.Adapter, global::Android.Views.View.IOnClickListener, global::Android.Views.View.IOnLongClickListener
	{
		/// <summary>
		/// Target cell width in pixels; both the column count and the cell height are computed from
		/// it.
		/// </summary>
		public const int CellWidth = 192;

		private enum ItemViewType
		{
			Header = 0,
			Cell = 1
		}

		private PhotoListViewModel _viewModel;
		private RecyclerView _view;

		public RecyclerViewAdapter(PhotoListViewModel viewModel, RecyclerView view)
		{
			_viewModel = viewModel;
			_view = view;
		}

		public override int ItemCount
		{
			get
			{
				return _viewModel.PhotoHeaders.Count;
			}
		}

		public override int GetItemViewType(int position)
		{
			return _viewModel.PhotoHeaders[position].IsHeader ? (int)ItemViewType.Header : (int)ItemViewType.Cell;
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			// Inflates with the application context and picks the header layout or the cell layout
			// by view type.
			var inflater = global::Android.App.Application.Context.GetSystemService(global::Android.Content.Context.LayoutInflaterService) as LayoutInflater;
			if (viewType == (int)ItemViewType.Header)
			{
				global::Android.Views.View headerView = inflater.Inflate(Resource.Layout.PhotoListView_Header, parent, false);
				return new PhotoHeaderViewHolder(headerView);
			}
			else
			{
				global::Android.Views.View cellView = inflater.Inflate(Resource.Layout.PhotoListView_PhotoCell, parent, false);
				return new PhotoCellViewHolder(cellView);
			}
		}

        /// <summary>
        /// Frees the bitmap of a cell that leaves the screen. A holder whose image does not hold a
        /// BitmapDrawable, such as a header, is skipped. OnBindViewHolder sets a new bitmap before
        /// the view is shown again.
        /// </summary>
        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            base.OnViewRecycled(holder);
            global::Android.Views.View itemView = ((RecyclerView.ViewHolder) holder).ItemView;
            if (itemView == null)
            {
                return;
            }

            ImageView image = itemView.FindViewById<ImageView>(Resource.Id.imageView);
            if (!(image?.Drawable is BitmapDrawable bitmapDrawable))
            {
                return;
            }

            bitmapDrawable.Bitmap?.Recycle();
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			PhotoHeaderViewModel photo = _viewModel.PhotoHeaders[position];
			if (photo.IsHeader)
			{
				TextView header = holder.ItemView.FindViewById<TextView>(Resource.Id.textView_header_photo);
				// The header text is hidden only when there is exactly one group and its name
				// equals the short-date text of DateTime.MinValue.
				if (_viewModel.PhotoGroups.Count == 1 && photo.HeaderName == DateTime.MinValue.ToShortDateString())
				{
					header.Visibility = ViewStates.Gone;
				}
				else
				{
					header.Text = photo.HeaderName;
				}

				// Update checkbox state
				CheckBox headerCheckbox = holder.ItemView.FindViewById<CheckBox>(Resource.Id.checkBox_header_photo);
				// If we are in single select mode, hide the checkbox
				if (_viewModel.ShouldSingleSelect)
				{
					headerCheckbox.Visibility = ViewStates.Gone;
				}

				headerCheckbox.Checked = photo.IsHeaderSelected;
				// The position in the tag lets HeaderCheckboxOnClick find its header.
				headerCheckbox.Tag = new Java.Lang.Integer(position);
				// Removing the handler before adding it keeps one handler on a rebound holder.
				headerCheckbox.Click -= HeaderCheckboxOnClick;
				headerCheckbox.Click += HeaderCheckboxOnClick;
			}
			else
			{
				// Automatically fit the image to its calculated cell width
				int numColumns = Math.Max(1, _view.Width / CellWidth);
				// Cells are made square: width 1080 with 5 columns gives 216 px high. A width below
				// CellWidth still gives 1 column.
				int viewWidthComputed = _view.Width / numColumns;

				ViewGroup.LayoutParams p = holder.ItemView.LayoutParameters;
				// Setting the height to the computed column width makes each cell square.
				p.Height = viewWidthComputed;
				holder.ItemView.LayoutParameters = p;

				// Update image
				ImageView imageView = holder.ItemView.FindViewById<ImageView>(Resource.Id.imageView);
				// The micro thumbnail is looked up by the photo's media id, synchronously, on
				// every bind.
				imageView.SetImageBitmap(MediaStore.Images.Thumbnails.GetThumbnail(
					global::Android.App.Application.Context.ContentResolver,
					photo.Photo.Id,
					ThumbnailKind.MicroKind,
					new BitmapFactory.Options()));

				// Update photo selected status in cell
				holder.ItemView.Tag = new Java.Lang.Integer(position);
				RelativeLayout checkedOverlay = holder.ItemView.FindViewById<RelativeLayout>(Resource.Id.checkedOverlay);
				if (checkedOverlay != null)
				{
					checkedOverlay.Visibility = photo.IsSelected ? ViewStates.Visible : ViewStates.Gone;
				}
				holder.ItemView.SetOnClickListener(this);
				holder.ItemView.SetOnLongClickListener(this);

				if (photo.IsSelected && _viewModel.ShouldSingleSelect)
				{
					// In single-select mode, remembering the bound selected position lets a later
					// tap refresh it when another photo is chosen.
					_viewModel.LastSelected = new System.Collections.Generic.List<int> { position };
				}
			}
		}

		private void HeaderCheckboxOnClick(object sender, EventArgs e)
		{
			CheckBox headerCheckbox = sender as CheckBox;
			if (headerCheckbox == null)
			{
				return;
			}

			Java.Lang.Integer tag = headerCheckbox.Tag as Java.Lang.Integer;
			if (tag == null)
			{
				return;
			}

			int position = tag.IntValue();
			// Refreshes as many items as UpdatePhotoCells returns, starting just after the header:
			// a header at 3 and a result of 4 refresh positions 4 to 7.
			NotifyItemRangeChanged(position + 1, _viewModel.UpdatePhotoCells(position, headerCheckbox.Checked));
		}

		public void OnClick(global::Android.Views.View view)
		{
			Java.Lang.Integer tag = view.Tag as Java.Lang.Integer;
			if (tag == null)
			{
				return;
			}

			int position = tag.IntValue();
			PhotoHeaderViewModel photo = _viewModel.PhotoHeaders[position];

			if (photo.IsHeader)
			{
				return;
			}

			// Remove last selected
			var lastSelected = _viewModel.LastSelected;
			// The new position is stored before the old one is used. In single-select mode the
			// previous cell is refreshed so it redraws its current state.
			_viewModel.LastSelected = new System.Collections.Generic.List<int> { position };
			if (lastSelected != null
				&& _viewModel.ShouldSingleSelect)
			{
				NotifyItemChanged(lastSelected[0]);
			}

			// Toggle photo selected
			photo.IsSelected = !photo.IsSelected;
			RelativeLayout checkedOverlay = view.FindViewById<RelativeLayout>(Resource.Id.checkedOverlay);
			if (checkedOverlay != null)
			{
				checkedOverlay.Visibility = photo.IsSelected ? ViewStates.Visible : ViewStates.Gone;
			}

			// Refreshes the item at the position UpdatePhotoHeader returns, after this cell's
			// selection changed.
			NotifyItemChanged(_viewModel.UpdatePhotoHeader(position));
		}

		public bool OnLongClick(global::Android.Views.View view)
		{
			Java.Lang.Integer tag = view.Tag as Java.Lang.Integer;
			if (tag == null)
			{
				return false;
			}

			int position = tag.IntValue();
			PhotoHeaderViewModel photo = _viewModel.PhotoHeaders[position];

			if (photo.IsHeader)
			{
				return false;
			}

			// A long press on a photo cell runs the command and consumes the event. Headers and
			// untagged views return false and leave the event unconsumed.
			_viewModel.PhotoClickedCommand.Execute(photo);
			return true;
		}
	}
}
