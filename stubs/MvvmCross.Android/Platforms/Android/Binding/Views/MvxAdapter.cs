// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Binding.Views.MvxAdapter (namespace MvvmCross.Platforms.Android.Binding.Views).
using System;
using System.Collections;
using System.Collections.Specialized;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.WeakSubscription;

namespace MvvmCross.Platforms.Android.Binding.Views
{
    /// <summary>
    /// A list adapter over ItemsSource: each row is the ItemTemplateId layout bound to its item
    /// (a recycled row of the same template is rebound). A collection that reports changes
    /// refreshes the list.
    /// </summary>
    public class MvxAdapter : BaseAdapter, IMvxAdapter
    {
        private IEnumerable _itemsSource;
        private IDisposable _subscription;
        private int _itemTemplateId;

        public MvxAdapter(Context context)
            : this(context, MvxAndroidBindingContextHelpers.Current())
        {
        }

        /// <summary>
        /// Without a binding context (an adapter made outside an inflation) the rows use one made
        /// from the context.
        /// </summary>
        public MvxAdapter(Context context, IMvxAndroidBindingContext bindingContext)
        {
            Context = context;
            // A missing binding context falls back to a new one in this stub, while MvvmCross
            // throws an MvxException, so its adapters must be made inside a binding context.
            BindingContext = bindingContext ?? new MvxAndroidBindingContext(context, context as IMvxLayoutInflaterHolder);
        }

        protected MvxAdapter(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected Context Context { get; }

        protected IMvxAndroidBindingContext BindingContext { get; }

        [MvxSetToNullAfterBinding]
        public IEnumerable ItemsSource
        {
            get => _itemsSource;
            set => SetItemsSource(value);
        }

        public int ItemTemplateId
        {
            get => _itemTemplateId;
            set
            {
                if (_itemTemplateId == value)
                {
                    return;
                }
                _itemTemplateId = value;
                if (_itemsSource != null)
                {
                    NotifyDataSetChanged();
                }
            }
        }

        public virtual void SetItemsSource(IEnumerable value)
        {
            if (ReferenceEquals(_itemsSource, value))
            {
                return;
            }
            _subscription?.Dispose();
            _subscription = null;
            _itemsSource = value;
            if (_itemsSource is INotifyCollectionChanged observable)
            {
                _subscription = observable.WeakSubscribe(OnItemsSourceCollectionChanged);
            }
            NotifyDataSetChanged();
        }

        protected virtual void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyDataSetChanged();
        }

        public override int Count => _itemsSource.Count();

        public virtual int GetPosition(object value)
        {
            return _itemsSource.GetPosition(value);
        }

        public virtual object GetRawItem(int position)
        {
            return _itemsSource.ElementAt(position);
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return new MvxJavaContainer(GetRawItem(position));
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (_itemsSource == null || position < 0 || position >= Count)
            {
                return convertView ?? new View(Context ?? parent?.Context);
            }
            return GetBindableView(convertView, GetRawItem(position), parent, ItemTemplateId);
        }

        /// <summary>
        /// A recycled row of the same template gets the new item; otherwise a new row is made.
        /// </summary>
        protected virtual View GetBindableView(View convertView, object dataContext, ViewGroup parent, int templateId)
        {
            // Template id 0 still goes through MvxListItemView in this stub, while MvvmCross shows
            // a row without a template as the item's ToString() text in the platform's simple list
            // item layout.
            var view = MvxListItemView.FromContent(convertView);
            if (view != null && view.TemplateId == templateId)
            {
                view.DataContext = dataContext;
                return view.Content;
            }
            return CreateBindableView(dataContext, parent, templateId).Content;
        }

        protected virtual MvxListItemView CreateBindableView(object dataContext, ViewGroup parent, int templateId)
        {
            return new MvxListItemView(Context ?? parent?.Context, BindingContext?.LayoutInflaterHolder, dataContext, parent, templateId);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _subscription?.Dispose();
                _subscription = null;
            }
            base.Dispose(disposing);
        }
    }
}
