/*
 * Wraps a RecyclerView that, when built from layout XML, equips itself with a new
 * FieldsViewAdapter and a vertical LinearLayoutManager, so the host only has to give the adapter a
 * view model.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidX.RecyclerView.Widget;
using System;

namespace Obnevio.Mobile.Droid.View.Metadata
{
    internal class FieldViewRecyclerView : RecyclerView
    {
        public FieldViewRecyclerView(Context context, IAttributeSet attrs): base(context, attrs)
        {
            this.SetAdapter(new FieldsViewAdapter());
            this.SetLayoutManager(new LinearLayoutManager(context));
        }

        protected FieldViewRecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }
    }
}
