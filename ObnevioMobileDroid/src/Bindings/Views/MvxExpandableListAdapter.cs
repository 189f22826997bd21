/*
 * Expandable list adapter whose data is an IDictionary: each key is a group and each enumerable
 * value holds that group's children. Setting ItemsSource re-subscribes weakly to change
 * notifications, and any change redraws the whole list. Group and child rows both go through
 * GetBindableView: a nonzero template id creates or rebinds an MvxListItemView with the row object
 * as DataContext, and a zero id inflates a plain layout showing the object's text.
 * _currentSimpleId is set just before each view request so that the plain path knows which layout
 * to inflate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.ViewModel;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.Extensions;
using MvvmCross.Exceptions;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.WeakSubscription;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    using View = Android.Views.View;
    public class MvxExpandableListAdapter
        : BaseExpandableListAdapter, IGroupListAdapter
    {
        /// <summary>
        /// Required for every inflation and item view creation, so the constructor rejects null.
        /// </summary>
        private readonly IMvxAndroidBindingContext _bindingContext;
        private readonly Context _context;
        private int _itemTemplateId;
        private int _groupItemTemplateId;
        private IDictionary _itemsSource;
        private IDisposable _subscription;
        /// <summary>
        /// Layout for the next plain view, written by GetGroupView or GetChildView and read by
        /// CreateSimpleView during that same call.
        /// </summary>
        private int _currentSimpleId;

        /// <summary>
        /// Takes the binding context currently on top of the MvvmCross stack, which makes
        /// construction fail outside a binding scope.
        /// </summary>
        public MvxExpandableListAdapter(Context context)
            : this(context, MvxAndroidBindingContextHelpers.Current())
        {
        }

        public MvxExpandableListAdapter(Context context, IMvxAndroidBindingContext bindingContext)
        {
            _context = context;

            _bindingContext = bindingContext;
            if (_bindingContext == null)
                throw new MvxException("bindingContext is null during MvxAdapter creation - Adapter's should only be created when a specific binding context has been placed on the stack");

            // Android's built-in single-text rows, used only while the matching template id is
            // zero.
            SimpleViewLayoutId = Android.Resource.Layout.SimpleListItem1;
            SimpleGroupViewLayoutId = Android.Resource.Layout.SimpleExpandableListItem1;
        }

        public int SimpleViewLayoutId { get; set; }

        public int SimpleGroupViewLayoutId { get; set; }

        [MvxSetToNullAfterBinding]
        public virtual IDictionary ItemsSource
        {
            get { return _itemsSource; }
            set { SetItemsSource(value); }
        }

        public virtual int ItemTemplateId
        {
            get { return _itemTemplateId; }
            set
            {
                // Unchanged ids skip the redraw, and a redraw is only requested once there is data
                // to draw.
                if (_itemTemplateId == value)
                    return;

                _itemTemplateId = value;
                if (_itemsSource != null)
                    NotifyDataSetChanged();
            }
        }

        public virtual int GroupItemTemplateId
        {
            get { return _groupItemTemplateId; }
            set
            {
                if (_groupItemTemplateId == value)
                    return;

                _groupItemTemplateId = value;
                if (_itemsSource != null)
                    NotifyDataSetChanged();
            }
        }

        protected virtual void SetItemsSource(IDictionary value)
        {
            // Reassigning the same dictionary keeps the existing subscription but still redraws,
            // which refreshes a non-observable dictionary after it was edited in place.
            if (_itemsSource == value)
            {
                NotifyDataSetChanged();
                return;
            }

            // Dropping the old subscription first stops changes to the previous dictionary from
            // redrawing this adapter.
            if (_subscription != null)
            {
                _subscription.Dispose();
                _subscription = null;
            }

            _itemsSource = value;
            if (_itemsSource is INotifyCollectionChanged newCollectionObservable)
            {
                // Only observable dictionaries refresh on their own; the weak subscription keeps
                // the dictionary from holding the adapter alive.
                _subscription = newCollectionObservable.WeakSubscribe(OnItemsSourceCollectionChanged);
            }

            NotifyDataSetChanged();
        }

        protected Context Context => _context;

        protected IMvxAndroidBindingContext BindingContext => _bindingContext;

        protected virtual void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every change kind leads to a full redraw; the event args are passed on only so
            // overrides can react more selectively.
            NotifyDataSetChanged(e);
        }

        public virtual void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e)
        {
            NotifyDataSetChanged();
        }

        public virtual object GetRawGroup(int groupPosition)
        {
            // Groups follow the dictionary's key enumeration order: with keys A, B, C, position 1
            // gives B and position 3 gives null.
            if (_itemsSource != null && _itemsSource.Count > groupPosition)
            {
                var key = _itemsSource.Keys.ElementAt(groupPosition);
                return key;
            }
            return null;
        }

        public virtual object GetRawChild(int groupPosition, int childPosition)
        {
            if (_itemsSource == null || _itemsSource.Count <= groupPosition)
                return null;

            var rawGroup = GetRawGroup(groupPosition);
            // A missing, null or non-enumerable value means the group has no children.
            if (!(_itemsSource[rawGroup] is IEnumerable enumerableList)) 
                return null;

            // Any failure while reading the child, such as an index past the end, yields a null
            // row object instead of an exception.
            try
            {
                var child = enumerableList.ElementAt(childPosition);
                return child;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// No Java object is exposed; rows get their data from GetRawChild and GetRawGroup instead.
        /// </summary>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            // Ids are plain positions, matching HasStableIds being false, so they do not follow an
            // item after the data changes.
            return childPosition;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            if (_itemsSource == null)
                return 0;

            var rawGroup = GetRawGroup(groupPosition);
            // A collapsed IExpandable group reports zero children even if the list view itself
            // shows it expanded, so the model's Expanded flag controls visibility.
            if (rawGroup is IExpandable expandable && !expandable.Expanded)
                return 0;

            if (!(_itemsSource[rawGroup] is IEnumerable enumerableList)) 
                return 0;

            // Counting enumerates the whole value on each call.
            var result = enumerableList.Count();
            return result;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild,
                                          View convertView, ViewGroup parent)
        {
            if (_itemsSource == null)
                return null;

            // Must be set before GetBindableView so the plain path inflates the child layout
            // rather than the group layout.
            _currentSimpleId = SimpleViewLayoutId;
            var item = GetRawChild(groupPosition, childPosition);
            return GetBindableView(convertView, item, parent, _itemTemplateId);

        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            if (_itemsSource == null)
                return null;

            // The group layout is selected here for the same reason as in GetChildView.
            _currentSimpleId = SimpleGroupViewLayoutId;
            var item = GetRawGroup(groupPosition);
            var view = GetBindableView(convertView, item, parent, _groupItemTemplateId);

            // Layouts with a group_arrow image get its Selected state set to isExpanded; layouts
            // without one are returned unchanged.
            var arrow = view.FindViewById<ImageView>(Resource.Id.group_arrow);
            if (arrow != null)
                arrow.Selected = isExpanded;

            return view;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        public override int GroupCount
        {
            get
            {
                if (_itemsSource != null)
                    return _itemsSource.Count;

                return 0;
            }
        }

        public override bool HasStableIds => false;

        protected virtual View GetBindableView(View convertView, object dataContext, ViewGroup parent, int templateId)
        {
            // Zero means no template was configured, so the row falls back to the plain text view.
            if (templateId == 0)
                return GetSimpleView(convertView, dataContext);

            // attempt to get a reusable view
            var view = convertView as IMvxListItemView;

            // ensure the reusable view is bound to the same type of view as required
            if (view != null && view.TemplateId != templateId)
            {
                // A recycled view built from another template cannot be rebound, so a fresh one is
                // created, as happens when a group view is offered for a child row.
                view = null;
            }

            if (view == null)
            {
                // A new view receives its data through the constructor, while a reused view only
                // swaps its DataContext.
                view = CreateBindableView(dataContext, parent, templateId);
            }
            else
            {
                BindBindableView(dataContext, view);
            }

            // The list displays the item view's Content rather than the MvxListItemView wrapper.
            return view.Content;
        }

        protected virtual void BindBindableView(object source, IMvxListItemView viewToUse)
        {
            viewToUse.DataContext = source;
        }

        protected virtual MvxListItemView CreateBindableView(object dataContext, ViewGroup parent, int templateId)

        {
            // we pass the MvxListItemView IMvxDataConsumer.DataContext into the constructor here.
            // this is a nasty hack so that it propagates down to children when they are bound in ViewGroup binding constructors
            return new MvxListItemView(_context, _bindingContext.LayoutInflaterHolder, dataContext, parent, templateId);
        }

        protected virtual View GetSimpleView(View convertView, object dataContext)
        {
            // A recycled plain view is rebound as it is, with no check of which layout it was
            // inflated from.
            if (convertView == null)
            {
                convertView = CreateSimpleView(dataContext);
            }
            else
            {
                BindSimpleView(convertView, dataContext);
            }
            return convertView;
        }

        protected virtual void BindSimpleView(View convertView, object dataContext)
        {
            // Only TextView roots get text; a null row object shows an empty string, and the
            // number 42 shows as "42".
            if (convertView is TextView textView)
            {
                textView.Text = (dataContext ?? string.Empty).ToString();
            }
        }

        protected virtual View CreateSimpleView(object dataContext)
        {
            // Inflated without a parent, using whichever layout the current group or child request
            // selected.
            var view = _bindingContext.BindingInflate(_currentSimpleId, null);
            BindSimpleView(view, dataContext);
            return view;
        }
    }
}
