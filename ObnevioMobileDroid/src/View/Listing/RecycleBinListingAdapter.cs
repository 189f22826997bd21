/*
 * Fits the recycle-bin view model to the shared entry listing adapter and adds nothing beyond the
 * base class and its type arguments.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Java.Lang;
using MvvmCross.Exceptions;

namespace Obnevio.Mobile.Droid.View.Listing
{
    public class RecycleBinListingAdapter : EntryListingAdapter<RecycleBinListingViewModel, RecycleBinListing>
    {
        public RecycleBinListingAdapter(RecycleBinListingViewModel vm) : base(vm)
        {
        }
    }
}
