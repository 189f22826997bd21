/*
 * Flat, ungrouped adapter for folder listings that only fixes the generic types of
 * EntryListingAdapter and passes the view model through.
 */
using Android.Views;
using Android.Widget;
using Java.Lang;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.ViewModel;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Obnevio.Mobile.Droid.View;
using Android.Content;

namespace Obnevio.Mobile.Droid.View.Listing
{
    public class FolderListingAdapter : EntryListingAdapter<FolderListingViewModel, FolderListing>
    {
        public FolderListingAdapter(FolderListingViewModel vm) : base(vm)
        {
        }
    }
}
