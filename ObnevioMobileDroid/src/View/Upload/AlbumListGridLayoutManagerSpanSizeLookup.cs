/*
 * Tells the album grid how many columns each item spans: an entry in the view model's
 * PhotoHeaderViewModels marked IsHeader fills the whole row, and any other entry takes one column.
 */
using AndroidX.RecyclerView.Widget;
using Obnevio.Mobile.Core.ViewModel.Upload;

namespace Obnevio.Mobile.Droid.View.Upload
{
    public class AlbumListGridLayoutManagerSpanSizeLookup : GridLayoutManager.SpanSizeLookup
    {
        private AlbumListViewModel _viewModel;
        private GridLayoutManager _gridLayoutManager;

        public AlbumListGridLayoutManagerSpanSizeLookup(
          AlbumListViewModel viewModel,
          GridLayoutManager gridLayoutManager)
        {
            this._viewModel = viewModel;
            this._gridLayoutManager = gridLayoutManager;
        }

        public override int GetSpanSize(int position)
        {
            // SpanCount is read on every call, so headers still fill the row after the column
            // count changes; position must be a valid index into PhotoHeaderViewModels.
            return !this._viewModel.PhotoHeaderViewModels[position].IsHeader ? 1 : this._gridLayoutManager.SpanCount;
        }
    }
}
