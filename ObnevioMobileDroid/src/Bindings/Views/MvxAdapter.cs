/*
 * Strongly typed wrapper over the MvvmCross list adapter: it reads the base items source as
 * IEnumerable<T> and answers item, position and count queries from that typed sequence.
 */
using System.Collections.Generic;
using System.Collections;
using Android.Content;
using Obnevio.Mobile.Core.Util;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    public class MvxAdapter<T> : MvxAdapter
    {
        public MvxAdapter(Context context)
            : base(context)
        {
        }

        public MvxAdapter(Context context, IMvxAndroidBindingContext bindingContext)
            : base(context, bindingContext)
        {
        }

        public new IEnumerable<T> ItemsSource
        {
            // The as-cast yields null when the bound source is not an IEnumerable<T>, and
            // GetPosition, GetRawItem and Count all require a non-null result.
            get { return base.ItemsSource as IEnumerable<T>; }
            set { base.ItemsSource = value; }
        }

        public override int GetPosition(object item)
        {
            // The cast throws when the item is not a T, so only items from the typed source belong
            // here.
            return GetPosition((T)item);
        }

        public int GetPosition(T item)
        {
            // Lookup is delegated to the GetPosition extension from the core utilities.
            return ItemsSource.GetPosition(item);
        }

        public override object GetRawItem(int position)
        {
            return ItemsSource.ElementAt(position);
        }

        public override int Count
        {
            get
            {
                return ItemsSource.Count();
            }
        }
    }
}
