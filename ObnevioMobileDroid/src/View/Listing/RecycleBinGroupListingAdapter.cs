/*
 * Splits the recycle-bin grouped listing into fixed sections of ten rows for fast scrolling,
 * mapping between section numbers and row positions through the source listing's TotalRows.
 */
using Android.Content;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;
using Java.Lang;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;

namespace Obnevio.Mobile.Droid.View.Listing
{
    public class RecycleBinGroupListingAdapter : EntryListingGroupAdapter<RecycleBinListingViewModel, RecycleBinListing>, ISectionIndexer
    {
        private const int EntryNumPerSection = 10;

        public RecycleBinGroupListingAdapter(RecycleBinListingViewModel vm, Context context) : base(context)
        {
            ViewModel = vm;
        }

        public RecycleBinGroupListingAdapter(RecycleBinListingViewModel vm, Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
            ViewModel = vm;
        }

        public int GetPositionForSection(int sectionIndex)
        {
            // Gives the row just before the section's start, clamped to the last row: with
            // TotalRows 25, section 2 gives 19 and section 3 gives 24 instead of 29.
            return sectionIndex * EntryNumPerSection - 1 > ViewModel.SourceListing.TotalRows - 1 ? ViewModel.SourceListing.TotalRows - 1 : sectionIndex * EntryNumPerSection - 1;
        }

        public int GetSectionForPosition(int position)
        {
            return position / EntryNumPerSection;
        }

        public Java.Lang.Object[] GetSections()
        {
            // Only the length counts, as every element is null: 25 rows give 25/10+1 = 3 sections.
            return new Java.Lang.Object[(ViewModel.SourceListing.TotalRows / EntryNumPerSection) + 1];
        }
    }
}
