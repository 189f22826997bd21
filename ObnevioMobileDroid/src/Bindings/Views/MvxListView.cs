/*
 * Generic list view that uses a new MvxAdapter<T> unless another adapter is passed, and exposes
 * its items source as IEnumerable<T> for typed binding.
 */
using System.Collections.Generic;
using System.Collections;
using Android.Content;
using Android.Util;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    public class MvxListView<T> : MvxListView
    {
        public MvxListView(Context context, IAttributeSet attrs)
            : this(context, attrs, new MvxAdapter<T>(context))
        {
        }

        public MvxListView(Context context, IAttributeSet attrs, IMvxAdapter adapter)
            : base(context, attrs, adapter)
        {
        }

        public new IEnumerable<T> ItemsSource
        {
            // Null when the bound source is not an IEnumerable<T>.
            get { return base.ItemsSource as IEnumerable<T>; }
            set { base.ItemsSource = value; }
        }
    }
}
