/*
 * Declares a RecyclerView under a fixed Java name so layout XML can inflate it. Its
 * attribute-taking constructors install the move-aware RecyclerViewAdapter, while the JNI-handle
 * constructor passes no adapter.
 */
using Android.Content;
using Android.Util;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    [Android.Runtime.Register("obnevio.mobile.droid.bindings.views.LFRecyclerView")]
    public class LFRecyclerView : MvxRecyclerView
    {
        public LFRecyclerView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// A default style of 0 means no theme style attribute is applied.
        /// </summary>
        public LFRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs, 0, new RecyclerViewAdapter()) 
        {
        }

        public LFRecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle, new RecyclerViewAdapter())
        {
        }
    }
}
