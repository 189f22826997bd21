/*
 * Shows a list of named actions in a popup and sizes the popup to fit its rows. AddAction stores
 * each entry with a wrapped callback, so picking a row first closes the popup and then runs the
 * caller's action. CreateContentView inflates the layout and hands the same item list to an
 * ActionListPopupAdapter. It then measures every row to set the list width and the popup's
 * MeasuredWidth and MeasuredHeight. Actions added after CreateContentView has run are not counted
 * in that measured size.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using Java.Lang;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;
using Android.Util;
using Math = Java.Lang.Math;
using Android.Graphics.Drawables;

namespace Obnevio.Mobile.Droid.View.Popup
{    
    public class ActionListPopupView : BasePopupView
    {
        /// <summary>
        /// Renders each ActionListItem as a row showing its name and an optional checkmark. GetItem
        /// and GetItemId both return the row position itself.
        /// </summary>
        public class ActionListPopupAdapter : BaseAdapter
        {

            readonly Activity _context;
            readonly IList<ActionListItem> _items;

            /// <summary>
            /// When false, no checkmark is shown, whatever the items' IsSelected values are.
            /// </summary>
            public bool SelectionEnabled { get; set; }

            /// <summary>
            /// This adapter gets an empty list of its own that nothing else can reach, so Count
            /// stays 0 and no rows are shown.
            /// </summary>
            public ActionListPopupAdapter(Activity context) : this(context, new List<ActionListItem>())
            {
                
            }
            public ActionListPopupAdapter(Activity context, IList<ActionListItem> items)
            {
                _context = context;
                _items = items;
            }

            public override int Count
            {
                get { return _items.Count; }
            }

            public override Java.Lang.Object GetItem(int position)
            {
                return position;
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override Android.Views.View GetView(int position, Android.Views.View convertView, ViewGroup parent)
            {
                ActionListItem item = _items[position];
                // The list may pass in a recycled row view. Every field must therefore be set on
                // each call, including hiding the checkmark, or a reused row would keep the
                // previous item's state.
                var view = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.view_actionlist_item, parent, false);

                var itemText = view.FindViewById<TextView>(Resource.Id.actionlist_action);
                itemText.Text = item.ActionName;

                var selectedIcon = view.FindViewById<ImageView>(Resource.Id.checkmark);
                // The checkmark shows only when selection mode is on and this item is selected.
                // Gone, rather than Invisible, makes the hidden icon take no space.
                if (SelectionEnabled && item.IsSelected)
                { 
                    selectedIcon.Visibility = ViewStates.Visible;
                }
                else
                {
                    selectedIcon.Visibility = ViewStates.Gone;
                }
                return view;
            }

        }

        public class ActionListItem
        {
            public string ActionName { get; set; }
            public Action ActionCall { get; set; }
            public bool IsSelected { get; set; }
        }

        /// <summary>
        /// The adapter reads this same list instance, not a copy.
        /// </summary>
        private List<ActionListItem> _items;
        private Android.Views.View _popupView;

        public bool SelectionEnabled { get; set; }

        public ActionListPopupView(Context applicationContext, int width = ViewGroup.LayoutParams.WrapContent, int height = ViewGroup.LayoutParams.WrapContent) : base(applicationContext, width, height)
        {
            _items = new List<ActionListItem>();
        }

        public void AddAction(string name, Action call, bool selection = false)
        {
            // The stored callback calls Close before invoking the caller's action. If call is
            // null, nothing fails until the row is picked, and the popup has already closed by
            // then.
            _items.Add(new ActionListItem() { ActionName = name, ActionCall =  () => { Close(); call.Invoke(); }, IsSelected = selection });
        }

        protected override Android.Views.View CreateContentView()
        {
            _popupView = BindingContext.BindingInflate(Resource.Layout.view_actionlist, null);           

            var listView = _popupView.FindViewById<ListView>(Resource.Id.actionlist_list);

            var listAdapter = new ActionListPopupAdapter(TopActivity, _items);
            // The value is copied into the adapter only once. Changing SelectionEnabled later does
            // not reach the adapter, but it still affects the click handler below, which reads the
            // popup's own property.
            listAdapter.SelectionEnabled = SelectionEnabled;
            listView.Adapter = listAdapter;
            listView.ItemClick += (sender, args) =>
            {
                // In selection mode, tapping the row that is already selected does nothing, and
                // the popup stays open.
                if (SelectionEnabled && _items[args.Position].IsSelected)
                    return;
                _items[args.Position].ActionCall.Invoke();
            };    

            var title = _popupView.FindViewById<TextView>(Resource.Id.actionlist_title);
            // A null, empty or whitespace title hides the title view entirely.
            if(string.IsNullOrWhiteSpace(Title))
            { 
                title.Visibility = ViewStates.Gone;
            }
            else
            { 
                title.Text = Title;
            }


            // Each row is measured with an unspecified spec (0, 0), and one child view is reused
            // across calls, as the list would recycle it. The height is the sum of the row heights
            // and the width is the widest row. For example, rows of 120x48, 200x48 and 150x48 give
            // a width of 200 and a height of 144.
            int count = listView.Count;
            var adapter = listView.Adapter;
            int listWidth = 0;
            MeasuredHeight = 0;
            Android.Views.View child = null;
            // A temporary parent lets GetView inflate with ViewGroup layout params without
            // attaching the rows to the real list.
            FrameLayout tempLayout = new FrameLayout(listView.Context);
            for (int i = 0; i < count; i++)
            {
                child = adapter.GetView(i, child, tempLayout);
                child.Measure(0, 0);
                int childWidth = child.MeasuredWidth;
                MeasuredHeight += child.MeasuredHeight;
                if (childWidth > listWidth)
                {
                    listWidth = childWidth;
                }
            }
            // The list is fixed to the widest row's width, and that same width is reported as the
            // popup's MeasuredWidth.
            listView.LayoutParameters.Width = listWidth;
            MeasuredWidth = listWidth;

            return _popupView;
        }
    }
}
