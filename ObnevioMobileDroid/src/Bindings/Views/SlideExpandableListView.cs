/*
 * A ListView that wires itself to a SlideExpandableListAdapter. The constructor reads the
 * expandable view id from styled attributes and the item template from MvvmCross list attributes,
 * hands both to the adapter, installs it and forwards item clicks to it. ItemsSource and
 * ItemTemplateId pass straight through to the adapter.
 */
using System.Collections.Generic;

using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Obnevio.Mobile.Core.ViewModel;
using MvvmCross.Binding.Attributes;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    // See https://developer.android.com/training/custom-views/create-view.html for more information on custom view
    public class SlideExpandableListView : ListView
    {
        public int ExpandableViewId { get; set; }

        public SlideExpandableListView(Context context, IAttributeSet attrs)
            : this(context, attrs, new SlideExpandableListAdapter(context))
        {
        }

        public SlideExpandableListView(Context context, IAttributeSet attrs, SlideExpandableListAdapter adapter)
            : base(context, attrs)
        {
            // Attribute index 0 is read as a resource id and defaults to 0 when absent, which
            // later disables click forwarding.
            var a = context.ObtainStyledAttributes(attrs, Resource.Styleable.SlideExpandableListView, 0, 0);
            ExpandableViewId = a.GetResourceId(0, 0);
            a.Recycle();

            // With a null adapter nothing is installed and no click handler is attached.
            if (adapter == null)
            {
                return;
            }

            adapter.ExpandableViewId = ExpandableViewId;

            var t = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            adapter.ItemTemplateId = t;

            Adapter = adapter;

            ItemClick += OnSlideExpandableListViewItemClick;
        }

        void OnSlideExpandableListViewItemClick(object sender, ListView.ItemClickEventArgs e)
        {
            // Clicks reach the adapter only when an expandable view id was set.
            if (ExpandableViewId != 0)
            {
                Adapter.SlideExpandableListView_ItemClick(sender, e);
            }
        }

        public new SlideExpandableListAdapter Adapter
        {
            // The getter casts whatever the ListView holds, so an adapter of another type throws
            // InvalidCastException.
            get { return (SlideExpandableListAdapter)base.Adapter; }
            set
            {
                var oldAdapter = Adapter;
                if (oldAdapter == value)
                {
                    return;
                }

                // A replacement adapter takes over the bound items and template so the list keeps
                // its content; assigning the same instance does nothing.
                if (value != null && oldAdapter != null)
                {
                    value.ItemsSource = oldAdapter.ItemsSource;
                    value.ItemTemplateId = oldAdapter.ItemTemplateId;
                }

                base.Adapter = value;
            }
        }

        /// <summary>
        /// MvvmCross sets this property to null when the binding is torn down.
        /// </summary>
        [MvxSetToNullAfterBinding]
        public IEnumerable<IExpandable> ItemsSource
        {
            get { return Adapter.ItemsSource; }
            set { Adapter.ItemsSource = value; }
        }

        public int ItemTemplateId
        {
            get { return Adapter.ItemTemplateId; }
            set { Adapter.ItemTemplateId = value; }
        }
    }
}
