/*
 * Lets MvvmCross bind a HorizontalListView through an IMvxAdapter. ItemsSource and ItemTemplateId
 * forward to the current adapter, and a tap runs the bound ItemClicked command with the raw item
 * at that position. The two-argument constructor supplies a new MvxAdapter, reads the item
 * template from the XML attributes and assigns the adapter through the Adapter setter. Swapping
 * adapters carries the data and the template over, so bindings keep working after a swap.
 */
using Android.Content;
using Android.Runtime;
using MvvmCross.Platforms.Android.Binding.Views;
using System;
using System.Collections;
using System.Windows.Input;
using Android.Util;
using MvvmCross.Binding;
using MvvmCross.Binding.Attributes;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    [Register("obnevio.mobile.droid.bindings.views.BindableHorizontalListView")]
    public class BindableHorizontalListView : HorizontalListView
    {
        /// <summary>
        /// Used when wrapping an existing Java object. No adapter is created here, so one must be
        /// assigned before ItemsSource or ItemTemplateId is used.
        /// </summary>
        public BindableHorizontalListView(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        { }

        public BindableHorizontalListView(Context context, IAttributeSet attrs)
            : this(context, attrs, new MvxAdapter(context))
        {
        }
        public BindableHorizontalListView(Context context, IAttributeSet attrs, IMvxAdapter adapter)
            : base(context, attrs)
        {
            // With a null adapter, the base adapter stays unset and the template attribute is not
            // read.
            if (adapter == null)
                return;
            var itemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            adapter.ItemTemplateId = itemTemplateId;
            Adapter = adapter;
        }

        public new IMvxAdapter Adapter
        {
            // Returns null when the base adapter is not an IMvxAdapter.
            get { return base.Adapter as IMvxAdapter; }
            set
            {
                var previous = this.Adapter;
                // Assigning the same adapter again does nothing, so its ItemsSource is not
                // cleared.
                if (previous == value)
                    return;

                // Items and template are copied to the new adapter before the old one is emptied.
                // In the reverse order the copy would pick up null.
                if (value != null && previous != null)
                {
                    value.ItemsSource = previous.ItemsSource;
                    value.ItemTemplateId = previous.ItemTemplateId;
                }

                if (previous != null)
                {
                    // Clearing the old adapter's source drops its reference to the bound
                    // collection.
                    previous.ItemsSource = null;
                }
                base.Adapter = value;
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

        private ICommand _itemClicked;
        private bool _itemClickedOverloaded;
        public ICommand ItemClicked
        {
            get { return _itemClicked; }
            set
            {
                _itemClicked = value;
                if (_itemClicked != null)
                {
                    EnsureItemClickedOverloaded();
                }

            }
        }

        /// <summary>
        /// Subscribes to ItemClick at most once. The handler reads ItemClicked at tap time, so a
        /// reassigned command is used without subscribing again.
        /// </summary>
        private void EnsureItemClickedOverloaded()
        {
            if (_itemClickedOverloaded)
            {
                return;
            }

            _itemClickedOverloaded = true;
            this.ItemClick += (sender, args) => ExecuteCommandOnItem(ItemClicked, args.Position);
        }

        /// <summary>
        /// Skips a null command, a null raw item at the position, or a command whose CanExecute
        /// returns false.
        /// </summary>
        protected virtual void ExecuteCommandOnItem(ICommand command, int position)
        {
            if (command == null)
                return;
            var item = Adapter.GetRawItem(position);
            if (item == null)
                return;
            if (!command.CanExecute(item))
                return;
            command.Execute(item);
        }
    }
}
