/*
 * Lets MvvmCross bind a TileView through an MvxAdapter held in RawAdapter. The constructor reads
 * the item template from the XML attributes into a new adapter, and ItemsSource and ItemTemplateId
 * forward to whichever adapter is current.
 */
using Android.Content;
using MvvmCross;
using MvvmCross.Platforms.Android.Binding.Views;
using System.Collections;
using Android.Runtime;
using Android.Util;
using MvvmCross.Binding.Attributes;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    [Register("obnevio.mobile.droid.bindings.views.BindableTileView")]
    public class BindableTileView : TileView
    {
        public BindableTileView(Context context, IAttributeSet attrs)
            : this(context, attrs, new MvxAdapter(context))
        {
        }

        /// <summary>
        /// The adapter must not be null, because the template is written to it before it is
        /// assigned.
        /// </summary>
        public BindableTileView(Context context, IAttributeSet attrs, MvxAdapter adapter)
            : base(context, attrs)
        {
            var itemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            adapter.ItemTemplateId = itemTemplateId;
            this.Adapter = adapter;
        }

        public new MvxAdapter Adapter
        {
            // Returns null when RawAdapter is not an MvxAdapter.
            get { return RawAdapter as MvxAdapter; }
            set
            {
                var previous = Adapter;
                if (previous == value)
                    return;

                // Items and template move to the new adapter, but the old adapter keeps its
                // ItemsSource.
                if (previous != null && value != null)
                {
                    value.ItemsSource = previous.ItemsSource;
                    value.ItemTemplateId = previous.ItemTemplateId;
                }

                RawAdapter = value;
            }
        }

        [MvxSetToNullAfterBinding]
        public IEnumerable ItemsSource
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
