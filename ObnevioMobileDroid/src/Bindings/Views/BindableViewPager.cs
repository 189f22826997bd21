/*
 * Shows one page per item of a bound collection in a ViewPager, with each page inflated from the
 * layout's item template and bound to its item. The pager owns a private adapter from its
 * constructor onwards, and its ItemsSource and ItemTemplateId properties pass straight through to
 * that adapter. The adapter subscribes weakly to an observable source and rebuilds every page on
 * any change. Touch handling is gated by EnableSwipe, and PageSelected runs PageChanged with the
 * item at the new position.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.WeakSubscription;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    using View = Android.Views.View;

    /// <summary>
    /// A pager whose pages are bound items: each item of ItemsSource becomes one page inflated from
    /// the item template of the layout (MvxItemTemplate), with the item as its data context.
    /// Swiping between pages can be switched off with EnableSwipe.
    /// </summary>
    public class BindableViewPager : ViewPager
    {
        public BindableViewPager(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            // The binding context is whatever MvvmCross reports as current while this view is
            // being inflated, so pages bind through the same inflater holder as the surrounding
            // layout.
            var adapter = new BindablePagerAdapter(context, MvxAndroidBindingContextHelpers.Current())
            {
                ItemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs)
            };
            Adapter = adapter;
            // The item is found by walking ItemsSource to the selected position, the same indexing
            // InstantiateItem uses, so the command gets the item shown on that page.
            PageSelected += (sender, e) => PageChanged?.Execute(ItemsSource.ElementAt(e.Position));
        }

        protected BindableViewPager(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// While false, touches do not move between pages; SetCurrentItem still does.
        /// </summary>
        public bool EnableSwipe { get; set; } = true;

        /// <summary>
        /// Run with the item of the page the pager moves to.
        /// </summary>
        public ICommand PageChanged { get; set; }

        /// <summary>
        /// When bindings are torn down the source is set to null, which passes to the adapter,
        /// drops its collection subscription and empties the pager.
        /// </summary>
        [MvxSetToNullAfterBinding]
        public IEnumerable ItemsSource
        {
            // These getters read the adapter, giving null or 0 if Adapter has been replaced by
            // some other adapter type.
            get { return (Adapter as BindablePagerAdapter)?.ItemsSource; }
            set
            {
                if (Adapter is BindablePagerAdapter adapter)
                {
                    adapter.ItemsSource = value;
                }
            }
        }

        public int ItemTemplateId
        {
            get { return (Adapter as BindablePagerAdapter)?.ItemTemplateId ?? 0; }
            set
            {
                if (Adapter is BindablePagerAdapter adapter)
                {
                    adapter.ItemTemplateId = value;
                }
            }
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // The short-circuit means base never sees the event while swiping is off, so no drag
            // can start.
            return EnableSwipe && base.OnTouchEvent(e);
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // Returning false without asking base leaves child views of the page to receive their
            // own touches.
            return EnableSwipe && base.OnInterceptTouchEvent(ev);
        }

        /// <summary>
        /// Builds one bound page per item and follows changes of an observable source.
        /// </summary>
        private class BindablePagerAdapter : PagerAdapter
        {
            private readonly Context _context;
            private readonly IMvxAndroidBindingContext _bindingContext;
            private IEnumerable _itemsSource;
            /// <summary>
            /// The handle of the weak subscription to the current source, disposed whenever the
            /// source is replaced.
            /// </summary>
            private IDisposable _subscription;
            private int _itemTemplateId;

            public BindablePagerAdapter(Context context, IMvxAndroidBindingContext bindingContext)
            {
                _context = context;
                _bindingContext = bindingContext;
            }

            public IEnumerable ItemsSource
            {
                get { return _itemsSource; }
                set
                {
                    // A reference check: assigning the same collection again neither resubscribes
                    // nor rebuilds pages.
                    if (_itemsSource == value)
                    {
                        return;
                    }

                    // The old subscription is disposed before the swap, so later changes to the
                    // old collection no longer trigger rebuilds.
                    _subscription?.Dispose();
                    _subscription = null;

                    _itemsSource = value;
                    if (_itemsSource is INotifyCollectionChanged observable)
                    {
                        _subscription = observable.WeakSubscribe(OnItemsSourceCollectionChanged);
                    }
                    // This runs for every new value, null included, which makes Count 0 and
                    // removes all pages.
                    NotifyDataSetChanged();
                }
            }

            public int ItemTemplateId
            {
                get { return _itemTemplateId; }
                set
                {
                    if (_itemTemplateId == value)
                    {
                        return;
                    }
                    _itemTemplateId = value;
                    // With no source there are no pages, so the new template takes effect at the
                    // next rebuild.
                    if (_itemsSource != null)
                    {
                        NotifyDataSetChanged();
                    }
                }
            }

            /// <summary>
            /// LINQ Count uses the Count property of an ICollection and otherwise enumerates the
            /// whole source, and the pager calls this repeatedly.
            /// </summary>
            public override int Count => _itemsSource?.Count() ?? 0;

            public override bool IsViewFromObject(View view, Java.Lang.Object @object)
            {
                // InstantiateItem returns the page view itself as its key object, so identity is
                // enough here.
                return view == @object;
            }

            public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
            {
                var item = _itemsSource.ElementAt(position);
                // MvxListItemView inflates the template and sets the item as its data context.
                var page = new MvxListItemView(_context, _bindingContext.LayoutInflaterHolder, item, container, _itemTemplateId);
                // The pager expects the adapter to add the page to the container itself before
                // returning it.
                container.AddView(page.Content);
                return page.Content;
            }

            public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
            {
                var view = @object as View;
                if (view != null)
                {
                    container.RemoveView(view);
                }
            }

            /// <summary>
            /// Pages are rebuilt after every change, since a page does not know its item's new
            /// position.
            /// </summary>
            public override int GetItemPosition(Java.Lang.Object @object)
            {
                // PositionNone makes the pager destroy and reinstantiate every page on each
                // NotifyDataSetChanged, so pages cannot show stale items after inserts or moves.
                return PositionNone;
            }

            private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // Adds, removes, moves and resets are all treated alike, as a full rebuild.
                NotifyDataSetChanged();
            }
        }
    }
}
