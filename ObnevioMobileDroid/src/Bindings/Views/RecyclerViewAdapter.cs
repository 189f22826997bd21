/*
 * Extends the MvvmCross recycler adapter so collection Move changes reach RecyclerView as item
 * moves instead of going through the base handler. Other changes, and a Move whose handling
 * throws, go to the base handler.
 */
using Android.Runtime;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Exceptions;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;
using System.Collections.Specialized;
using System.Linq;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    /*
     * An MvxRecyclerAdapter that handles notifyItemMoved too
     */
    [Register("obnevio.mobile.droid.bindings.views.MvxRecyclerAdapter")]
    public class RecyclerViewAdapter : MvxRecyclerAdapter
    {
        public RecyclerViewAdapter()
        {
        }

        public RecyclerViewAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        public RecyclerViewAdapter(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e)
        {
            try
            {
                // Each moved item shifts both indexes by its offset. Moving two items from index 3
                // to 0 gives NotifyItemMoved(3,0), then NotifyItemMoved(4,1).
                if (e.Action == NotifyCollectionChangedAction.Move)
                {
                    var index = 0;
                    foreach (var item in e.NewItems)
                    {
                        NotifyItemMoved(e.OldStartingIndex + index, e.NewStartingIndex + index);
                        index++;
                    }
                    // Returning here skips the base call, so the base handler does not also
                    // process a move that was already reported.
                    return;
                }
            }
            catch (Exception exception)
            {
                // A failure is only logged as a warning, and only when a log utility is
                // registered. Control then falls through to the base handler.
                if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                    Mvx.IoCProvider.Resolve<INLogUtil>().Warn(string.Format("Exception masked during Adapter RealNotifyDataSetChanged {0}. Are you trying to update your collection from a background task? See http://goo.gl/0nW0L6", exception.ToLongString()), "");
            }

            base.NotifyDataSetChanged(e);
        }
    }
}
