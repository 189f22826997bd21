/*
 * Supplies list rows for a local-file listing whose content depends on the view model's
 * ListingType. For the OfflineFile and Offline types it hands both position mapping and row
 * drawing to one of two sub-adapters, each built over a child view model of the listing. Every
 * other type falls back to the base adapter. GetItemViewType picks a row type per position, and
 * GetOtherView then routes that type to the matching sub-adapter.
 */
using Android.Graphics;
using Android.Views;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Offline;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Droid.Util;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Obnevio.Mobile.Droid.View.Listing
{
    using View = Android.Views.View;

    public class LocalFileListingAdapter : BaseEntryListingAdapter<LocalFileListingViewModel, LocalFileListing, LocalFile, LocalFileEntity>
    {
        /// <summary>
        /// Each sub-adapter wraps one child view model and is used only when ListingType selects
        /// it, for both position mapping and row views.
        /// </summary>
        private readonly OfflineFileListingAdapter _offlineFileListingAdapter;
        private readonly EntryListingAdapter<OfflineListingViewModel, OfflineListing> _offlineListingAdapter;

        /// <summary>
        /// Values run from 0 to 4 in declaration order and are returned as ints from
        /// GetItemViewType; Busy marks a row whose entry is still null.
        /// </summary>
        public enum LocalFileListingCellType
        {
            Busy,
            Normal,
            OfflineFile,
            Offline,
            OfflineForm,
        }

        public LocalFileListingAdapter(LocalFileListingViewModel viewModel) : base(viewModel)
        {
            _offlineFileListingAdapter = new OfflineFileListingAdapter(ViewModel.OfflineFileListingViewModel);
            _offlineListingAdapter = new EntryListingAdapter<OfflineListingViewModel, OfflineListing>(ViewModel.OfflineListingViewModel);
        }

        /// <summary>
        /// Hands position mapping to the sub-adapter for the current type. For any other type it
        /// uses the base position mapping.
        /// </summary>
        public override int GetEntryPosition(int position)
        {
            switch (ViewModel.ListingType)
            {
                case LocalFileType.OfflineFile:
                    return _offlineFileListingAdapter.GetEntryPosition(position);
                case LocalFileType.Offline:
                    return _offlineListingAdapter.GetEntryPosition(position);
                default:
                    return base.GetEntryPosition(position);
            }
        }

        /// <summary>
        /// Five matches the five LocalFileListingCellType values, so each enum value fits inside
        /// the declared count.
        /// </summary>
        public override int ViewTypeCount => 5;

        public override int GetItemViewType(int position)
        {
            switch (ViewModel.ListingType)
            {
                case LocalFileType.OfflineFile:
                    // Maps the row through the sub-adapter, then checks the child view model's
                    // entry: if position 4 maps to an entry that is null, the row gets type Busy
                    // (0) instead of OfflineFile (2).
                    return ViewModel.OfflineFileListingViewModel[GetEntryPosition(position)] != null ? (int)LocalFileListingCellType.OfflineFile : (int)LocalFileListingCellType.Busy;
                case LocalFileType.Offline:
                    return ViewModel.OfflineListingViewModel[GetEntryPosition(position)] != null ? (int)LocalFileListingCellType.Offline : (int)LocalFileListingCellType.Busy;
                default:
                    return base.GetItemViewType(position);
            }
        }

        public override View GetOtherView(int entryPosition, View convertView, ViewGroup parent, int type)
        {
            // Switches on the row type, not on ListingType, so a Busy row goes to the base
            // implementation.
            switch (type)
            {
                case (int) LocalFileListingCellType.OfflineFile:
                    // for array offline file entries.
                    return _offlineFileListingAdapter.GetNormalView(entryPosition, convertView, parent);
                case (int)LocalFileListingCellType.Offline:
                    // for single offline entries.
                    return _offlineListingAdapter.GetNormalView(entryPosition, convertView, parent);
                default:
                    return base.GetOtherView(entryPosition, convertView, parent, type);
            }
        }

        public override View GetNormalView(int entryPosition, View convertView, ViewGroup parent)
        {
            // Returns no view for normal rows of this adapter; OfflineFile and Offline rows are
            // drawn by the sub-adapters through GetOtherView.
            return null;
        }
    }
}
