/*
 * Adds fast-scroll sections to the folder list's grouped adapter, splitting rows into fixed blocks
 * of ten that are counted against the listing's total row count rather than against the loaded
 * groups.
 */
using Android.Content;
using Android.Widget;
using Java.Lang;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.ViewModel;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Obnevio.Mobile.Droid.View;

namespace Obnevio.Mobile.Droid.View.Listing
{
    public class FolderGroupListingAdapter : EntryListingGroupAdapter<FolderListingViewModel, FolderListing>,
         ISectionIndexer
    {
        // Number of entries every section
        private const int EntryNumPerSection = 10;

        public FolderGroupListingAdapter(FolderListingViewModel vm, Context context) : base(context)
        {
            ViewModel = vm;
        }

        public FolderGroupListingAdapter(FolderListingViewModel vm, Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
            ViewModel = vm;
        }
        public int GetPositionForSection(int sectionIndex)
        {
             
            // Returns the last row of the section's block, clamped to the final row; with 25 total
            // rows, section 2 gives 19 and section 3 gives 24 instead of 29.
            return sectionIndex * EntryNumPerSection - 1 <= ViewModel.SourceListing.TotalRows -1 ? sectionIndex * EntryNumPerSection - 1 : ViewModel.SourceListing.TotalRows-1;
        }

        public int GetSectionForPosition(int position)
        {
            return position / EntryNumPerSection;
        }

        public Object[] GetSections()
        {
            // The array only sets the section count and its elements stay null; 25 rows give 25 /
            // 10 + 1 = 3 sections.
            return new Object[ViewModel.SourceListing.TotalRows / EntryNumPerSection + 1];  
        }
    }
}
