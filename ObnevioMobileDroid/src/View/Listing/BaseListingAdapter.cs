/*
 * Base adapter for a list of view-model rows. Count comes from ViewModel.TotalRows, and GetView
 * picks a cell type for each position. A list position is first mapped to an entry position by
 * GetEntryPosition. A null row at that entry gets a busy placeholder, and any other row is drawn
 * by the subclass's GetNormalView. Item ids are the positions themselves, and GetItem yields no
 * object.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Listing;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.ViewModels;
using V = Android.Views;

namespace Obnevio.Mobile.Droid.View.Listing
{
    public abstract class BaseListingAdapter<TViewModel, TListing, TRow> : BaseAdapter
where TViewModel : BaseListingViewModel<TListing, TRow>
where TListing : BaseListing<TRow>
where TRow : UpdatableObject
    {
        protected readonly TViewModel ViewModel;

        /// <summary>
        /// Subclasses build the row for a loaded entry here. The position passed in has already
        /// been mapped through GetEntryPosition.
        /// </summary>
        public abstract V.View GetNormalView(int entryPosition, V.View convertView, ViewGroup parent);

        protected BaseListingAdapter(TViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        /// <summary>
        /// Fallback for view types other than Busy and Normal. The GetItemViewType in this class
        /// never returns another type, so this runs only if a subclass changes that method.
        /// </summary>
        public virtual V.View GetOtherView(int entryPosition, V.View convertView, ViewGroup parent, int type)
        {
            return null;
        }

        public override int Count => ViewModel.TotalRows;

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        protected enum BaseListingCellType
        {
            Busy,
            Normal
        }

        public virtual int GetEntryPosition(int position)
        {
            // probably the same for MyFiles/Search/Folder browsing, but different for fragments with an above cell such as HighLights
            return position;
        }

        public override int ViewTypeCount => 2; // busy and normal

        /// <summary>
        /// Busy is 0 and Normal is 1, matching ViewTypeCount of 2, so ListView keeps separate
        /// recycle pools for placeholders and for real rows.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            // an explicit null cell indicates not ready, show Busy animation instead.
            return ViewModel[GetEntryPosition(position)] == null ? (int)BaseListingCellType.Busy : (int)BaseListingCellType.Normal;
        }

        public override V.View GetView(int position, V.View convertView, V.ViewGroup parent)
        {
            var type = GetItemViewType(position);

            switch (type)
            {
                case (int)BaseListingCellType.Busy:
                    // ListView hands back only a convertView of the same view type, so a recycled
                    // view here is already a busy view and is returned unchanged.
                    return convertView ?? (Application
                                .Context
                                .GetSystemService("layout_inflater")
                                as LayoutInflater)
                        .Inflate(Resource.Layout.View_Listing_BusyView, parent, false);

                case (int)BaseListingCellType.Normal:
                    return GetNormalView(GetEntryPosition(position), convertView, parent);

                default:
                    return GetOtherView(GetEntryPosition(position), convertView, parent, type);
            }
        }
    }
}
