/*
 * Concrete list view of EntryViewModel items; its (Context, IAttributeSet) constructor is the one
 * that layout inflation calls.
 */
using Android.Content;
using Android.Util;
using Obnevio.Mobile.Core.ViewModel.Listing.Entry;
using Obnevio.Mobile.Droid.Bindings.Views;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    public class EntryViewModelListView : MvxListView<EntryViewModel>
    {
        public EntryViewModelListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

}
