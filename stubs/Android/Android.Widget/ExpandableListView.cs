// Stands in for Mono.Android's Android.Widget.ExpandableListView, IExpandableListAdapter and
// BaseExpandableListAdapter (a two-level list). Plain: the list keeps which groups are expanded, lays
// out as its rows each group's view followed, when it is expanded, by its children's views (at most
// a screen-full of 50, as AdapterView), again whenever the adapter reports a change or a group
// expands or collapses, and raises its group and child events when a row is clicked.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    [Register ("android/widget/ExpandableListAdapter", "", "Android.Widget.IExpandableListAdapterInvoker")]
    public interface IExpandableListAdapter : IJavaObject
    {
        int GroupCount { get; }
        bool HasStableIds { get; }
        bool IsEmpty { get; }
        bool AreAllItemsEnabled ();
        Java.Lang.Object GetChild (int groupPosition, int childPosition);
        long GetChildId (int groupPosition, int childPosition);
        int GetChildrenCount (int groupPosition);
        View GetChildView (int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        long GetCombinedChildId (long groupId, long childId);
        long GetCombinedGroupId (long groupId);
        Java.Lang.Object GetGroup (int groupPosition);
        long GetGroupId (int groupPosition);
        View GetGroupView (int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        bool IsChildSelectable (int groupPosition, int childPosition);
        void OnGroupCollapsed (int groupPosition);
        void OnGroupExpanded (int groupPosition);
        void RegisterDataSetObserver (DataSetObserver observer);
        void UnregisterDataSetObserver (DataSetObserver observer);
    }

    [Register ("android/widget/BaseExpandableListAdapter", DoNotGenerateAcw = true)]
    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        readonly List<DataSetObserver> observers = new List<DataSetObserver> ();

        protected BaseExpandableListAdapter ()
        {
        }

        protected BaseExpandableListAdapter (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        public abstract int GroupCount { get; }
        public abstract bool HasStableIds { get; }
        public virtual bool IsEmpty => GroupCount == 0;
        public virtual bool AreAllItemsEnabled () => true;
        public abstract Java.Lang.Object GetChild (int groupPosition, int childPosition);
        public abstract long GetChildId (int groupPosition, int childPosition);
        public abstract int GetChildrenCount (int groupPosition);
        public abstract View GetChildView (int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        public virtual long GetCombinedChildId (long groupId, long childId) => unchecked ((long) 0x8000000000000000 | ((groupId & 0x7FFFFFFF) << 32) | (childId & 0xFFFFFFFF));
        public virtual long GetCombinedGroupId (long groupId) => (groupId & 0x7FFFFFFF) << 32;
        public abstract Java.Lang.Object GetGroup (int groupPosition);
        public abstract long GetGroupId (int groupPosition);
        public abstract View GetGroupView (int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        public abstract bool IsChildSelectable (int groupPosition, int childPosition);
        public virtual int ChildTypeCount => 1;
        public virtual int GroupTypeCount => 1;
        public virtual int GetChildType (int groupPosition, int childPosition) => 0;
        public virtual int GetGroupType (int groupPosition) => 0;
        public virtual void OnGroupCollapsed (int groupPosition) { }
        public virtual void OnGroupExpanded (int groupPosition) { }

        public virtual void RegisterDataSetObserver (DataSetObserver observer)
        {
            if (observer != null && !observers.Contains (observer))
                observers.Add (observer);
        }

        public virtual void UnregisterDataSetObserver (DataSetObserver observer) => observers.Remove (observer);

        public virtual void NotifyDataSetChanged ()
        {
            foreach (var observer in observers.ToArray ())
                observer.OnChanged ();
        }

        public virtual void NotifyDataSetInvalidated ()
        {
            foreach (var observer in observers.ToArray ())
                observer.OnInvalidated ();
        }
    }

    [Register ("android/widget/ExpandableListView", DoNotGenerateAcw = true)]
    public class ExpandableListView : ListView
    {
        readonly HashSet<int> expanded = new HashSet<int> ();
        IExpandableListAdapter expandableAdapter;

        public ExpandableListView (Context context) : base (context) { }
        public ExpandableListView (Context context, IAttributeSet attrs) : base (context, attrs) { }
        public ExpandableListView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) { }
        protected ExpandableListView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public event EventHandler<GroupClickEventArgs> GroupClick;
        public event EventHandler<ChildClickEventArgs> ChildClick;
        public event EventHandler<GroupExpandEventArgs> GroupExpand;
        public event EventHandler<GroupCollapseEventArgs> GroupCollapse;

        public virtual IExpandableListAdapter ExpandableListAdapter => expandableAdapter;
        /// <summary>
        /// Only stored; the stub draws no divider between child rows, unlike Android.
        /// </summary>
        public Android.Graphics.Drawables.Drawable ChildDivider { get; set; }

        public void SetAdapter (IExpandableListAdapter adapter)
        {
            expandableAdapter?.UnregisterDataSetObserver (RowsObserver);
            expandableAdapter = adapter;
            adapter?.RegisterDataSetObserver (RowsObserver);
            LayoutRows ();
        }

        const int GroupRow = -1, ChildRow = -2;

        /// <summary>Each group's row, followed by its children's rows when it is expanded.</summary>
        internal override void MakeRows (RowMaker maker)
        {
            var adapter = ExpandableListAdapter;
            for (int group = 0; adapter != null && group < adapter.GroupCount && !maker.Full; group++) {
                bool isExpanded = IsGroupExpanded (group);
                maker.Add (adapter.GetGroupView (group, isExpanded, maker.Recycled (GroupRow), this), GroupRow);
                int children = isExpanded ? adapter.GetChildrenCount (group) : 0;
                for (int child = 0; child < children && !maker.Full; child++)
                    maker.Add (adapter.GetChildView (group, child, child == children - 1, maker.Recycled (ChildRow), this), ChildRow);
            }
        }

        /// <summary>The group and child (-1 for a group's own row) of a row's position.</summary>
        bool GroupAndChild (int position, out int group, out int child)
        {
            var adapter = ExpandableListAdapter;
            for (group = 0; adapter != null && position >= 0 && group < adapter.GroupCount; group++) {
                child = position - 1;
                if (position == 0)
                    return true;
                int children = IsGroupExpanded (group) ? adapter.GetChildrenCount (group) : 0;
                if (child < children)
                    return true;
                position -= 1 + children;
            }
            child = -1;
            return false;
        }

        /// <summary>A tap on a row: a group's row is a group click, a child's row a child click.</summary>
        public override bool PerformItemClick (View view, int position, long id)
        {
            int row = position - HeaderViewsCount;
            if (row < 0 || !GroupAndChild (row, out int group, out int child))
                return base.PerformItemClick (view, position, id);
            return child < 0 ? PerformGroupClick (group, view) : PerformChildClick (group, child, view);
        }
        /// <summary>
        /// Both indicator setters ignore their drawable, so no group or child indicator is ever
        /// shown, while Android draws them beside the rows.
        /// </summary>
        public void SetGroupIndicator (Android.Graphics.Drawables.Drawable groupIndicator) { }
        public void SetChildIndicator (Android.Graphics.Drawables.Drawable childIndicator) { }
        public bool IsGroupExpanded (int groupPosition) => expanded.Contains (groupPosition);

        public bool ExpandGroup (int groupPos) => ExpandGroup (groupPos, false);

        /// <summary>
        /// The animate flag is ignored and expansion is never animated here, while Android animates
        /// the expansion when it is true.
        /// </summary>
        public bool ExpandGroup (int groupPos, bool animate)
        {
            if (!expanded.Add (groupPos))
                return false;
            ExpandableListAdapter?.OnGroupExpanded (groupPos);
            LayoutRows ();
            GroupExpand?.Invoke (this, new GroupExpandEventArgs (groupPos));
            return true;
        }

        public bool CollapseGroup (int groupPos)
        {
            if (!expanded.Remove (groupPos))
                return false;
            ExpandableListAdapter?.OnGroupCollapsed (groupPos);
            LayoutRows ();
            GroupCollapse?.Invoke (this, new GroupCollapseEventArgs (groupPos));
            return true;
        }

        /// <summary>What a tap on a group row does: the handler may take it, else the group toggles.</summary>
        public bool PerformGroupClick (int groupPosition, View clickedView = null)
        {
            long id = ExpandableListAdapter?.GetGroupId (groupPosition) ?? groupPosition;
            if (GroupClick != null) {
                var args = new GroupClickEventArgs (this, clickedView, groupPosition, id);
                GroupClick (this, args);
                if (args.Handled)
                    return true;
            }
            return IsGroupExpanded (groupPosition) ? CollapseGroup (groupPosition) : ExpandGroup (groupPosition);
        }

        public bool PerformChildClick (int groupPosition, int childPosition, View clickedView = null)
        {
            long id = ExpandableListAdapter?.GetChildId (groupPosition, childPosition) ?? childPosition;
            var args = new ChildClickEventArgs (this, clickedView, groupPosition, childPosition, id);
            // With no ChildClick handler the args keep Handled at true, so this returns true;
            // Android returns false for a child click when no child click listener is set.
            ChildClick?.Invoke (this, args);
            return args.Handled;
        }

        public class GroupClickEventArgs : EventArgs
        {
            public GroupClickEventArgs (ExpandableListView parent, View clickedView, int groupPosition, long id)
            {
                Parent = parent; ClickedView = clickedView; GroupPosition = groupPosition; Id = id; Handled = true;
            }
            public bool Handled { get; set; }
            public ExpandableListView Parent { get; }
            public View ClickedView { get; }
            public int GroupPosition { get; }
            public long Id { get; }
        }

        public class ChildClickEventArgs : EventArgs
        {
            public ChildClickEventArgs (ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id)
            {
                Parent = parent; ClickedView = clickedView; GroupPosition = groupPosition; ChildPosition = childPosition; Id = id; Handled = true;
            }
            public bool Handled { get; set; }
            public ExpandableListView Parent { get; }
            public View ClickedView { get; }
            public int GroupPosition { get; }
            public int ChildPosition { get; }
            public long Id { get; }
        }

        public class GroupExpandEventArgs : EventArgs
        {
            public GroupExpandEventArgs (int groupPosition) { GroupPosition = groupPosition; }
            public int GroupPosition { get; }
        }

        public class GroupCollapseEventArgs : EventArgs
        {
            public GroupCollapseEventArgs (int groupPosition) { GroupPosition = groupPosition; }
            public int GroupPosition { get; }
        }
    }
}
