/*
 * Defines a plain RecyclerView subclass plus two view-holder types that add nothing to
 * RecyclerView.ViewHolder, so header rows and photo cells can be told apart by holder type.
 */
using System;
using AndroidX.RecyclerView.Widget;
using Android.Util;
using Android.Content;
using Android.Views;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android;
using Android.Runtime;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    using View = Android.Views.View;
    public class PhotoRecyclerView : RecyclerView
    {
        public PhotoRecyclerView(Context context) : base(context)
        {

        }

        /// <summary>
        /// Layout inflation calls this two-argument form with the XML attributes.
        /// </summary>
        public PhotoRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        public PhotoRecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {

        }

        /// <summary>
        /// The Xamarin runtime uses this to wrap an existing Java instance, and the handle and its
        /// ownership go straight to the base.
        /// </summary>
        protected PhotoRecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public class PhotoHeaderViewHolder : RecyclerView.ViewHolder
    {
        public PhotoHeaderViewHolder(View view) : base(view)
        {
        }
    }

    public class PhotoCellViewHolder : RecyclerView.ViewHolder
    {
        public PhotoCellViewHolder(View view) : base(view)
        {
        }
    }
}
