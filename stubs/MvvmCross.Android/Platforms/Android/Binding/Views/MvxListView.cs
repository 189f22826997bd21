// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Binding.Views.MvxListView (namespace MvvmCross.Platforms.Android.Binding.Views).
using System;
using System.Collections;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using MvvmCross.Binding.Attributes;

namespace MvvmCross.Platforms.Android.Binding.Views
{
    /// <summary>
    /// A list view whose rows come from an MvxAdapter: ItemsSource and ItemTemplateId are the
    /// adapter's (a new adapter takes them over from the one before); the ItemClick and ItemLongClick
    /// commands run with the clicked item.
    /// </summary>
    public class MvxListView : ListView
    {
        public MvxListView(Context context, IAttributeSet attrs)
            : this(context, attrs, new MvxAdapter(context))
        {
        }

        /// <summary>
        /// With a null adapter, this stub still reads the template id and hooks the click handlers,
        /// unlike MvvmCross, which returns at once and leaves both to the subclass.
        /// </summary>
        public MvxListView(Context context, IAttributeSet attrs, IMvxAdapter adapter)
            : base(context, attrs)
        {
            var itemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            if (adapter != null)
            {
                adapter.ItemTemplateId = itemTemplateId;
            }
            Adapter = adapter;
            base.ItemClick += (sender, e) => ExecuteCommandOnItem(ItemClick, e.Position);
            base.ItemLongClick += (sender, e) => ExecuteCommandOnItem(ItemLongClick, e.Position);
        }

        protected MvxListView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public new IMvxAdapter Adapter
        {
            get => base.Adapter as IMvxAdapter;
            set
            {
                var existing = Adapter;
                if (existing != null && value != null && existing != value)
                {
                    value.ItemsSource = existing.ItemsSource;
                    value.ItemTemplateId = existing.ItemTemplateId;
                }
                base.Adapter = value;
            }
        }

        /// <summary>
        /// With no adapter, ItemsSource and ItemTemplateId read null and 0 here and ignore sets,
        /// unlike MvvmCross, which throws.
        /// </summary>
        [MvxSetToNullAfterBinding]
        public IEnumerable ItemsSource
        {
            get => Adapter?.ItemsSource;
            set
            {
                if (Adapter != null)
                {
                    Adapter.ItemsSource = value;
                }
            }
        }

        public int ItemTemplateId
        {
            get => Adapter?.ItemTemplateId ?? 0;
            set
            {
                if (Adapter != null)
                {
                    Adapter.ItemTemplateId = value;
                }
            }
        }

        /// <summary>
        /// Run with the clicked item (the view's ItemClick event still fires).
        /// </summary>
        public new ICommand ItemClick { get; set; }

        public new ICommand ItemLongClick { get; set; }

        protected virtual void ExecuteCommandOnItem(ICommand command, int position)
        {
            var item = Adapter?.GetRawItem(position);
            if (command != null && item != null && command.CanExecute(item))
            {
                command.Execute(item);
            }
        }
    }
}
