using System.Windows.Input;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    using View = Android.Views.View;

    /// <summary>
    /// A plain list that shows the groups of an IGroupListAdapter as section headers, each followed
    /// by its children. Groups cannot be collapsed here; a group adapter that reports no children
    /// for a group shows the header alone. Rows are addressed by (section, row), where section is
    /// the group position and row the child position.
    /// </summary>
    public class GroupListView : ListView, IDataSetObserver
    {
        private IGroupListAdapter _groupAdapter;
        private SimpleDataSetObserver _observer;
        private FlatGroupAdapter _flatAdapter;
        private System.Collections.IDictionary _itemsSource;
        private readonly int _itemTemplateId;

        public GroupListView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            _itemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            Initialize();
        }

        public GroupListView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            _itemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            Initialize();
        }

        private void Initialize()
        {
            base.ItemClick += OnFlatItemClick;
        }

        /// <summary>
        /// The grouped source of the rows. Setting it shows the groups at once; the list follows
        /// the adapter's NotifyDataSetChanged from then on. Null empties the list.
        /// </summary>
        public IGroupListAdapter GroupAdapter
        {
            get { return _groupAdapter; }
            set
            {
                if (_groupAdapter == value)
                {
                    return;
                }

                if (_groupAdapter != null && _observer != null)
                {
                    _groupAdapter.UnregisterDataSetObserver(_observer);
                }

                _groupAdapter = value;

                if (_groupAdapter == null)
                {
                    _flatAdapter = null;
                    Adapter = null;
                    return;
                }

                _observer = _observer ?? new SimpleDataSetObserver(this);
                _groupAdapter.RegisterDataSetObserver(_observer);
                _flatAdapter = new FlatGroupAdapter(_groupAdapter);
                Adapter = _flatAdapter;
                // The layout's MvxItemTemplate is the child rows' template of a group adapter that
                // has none of its own.
                if (_groupAdapter is MvxExpandableListAdapter templated && templated.ItemTemplateId == 0)
                {
                    templated.ItemTemplateId = _itemTemplateId;
                }
                if (_itemsSource != null && _groupAdapter is MvxExpandableListAdapter adapter)
                {
                    adapter.ItemsSource = _itemsSource;
                }
            }
        }

        /// <summary>
        /// The groups and their rows as a layout binds them (ItemsSource GroupedListing): handed to
        /// the group adapter, also to one set later.
        /// </summary>
        public System.Collections.IDictionary ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                _itemsSource = value;
                if (_groupAdapter is MvxExpandableListAdapter adapter)
                {
                    adapter.ItemsSource = value;
                }
            }
        }

        /// <summary>
        /// Runs with the bound group object when a section header is tapped.
        /// </summary>
        public ICommand GroupItemClick { get; set; }

        /// <summary>
        /// Runs with the bound child object when a child row is tapped (a layout binds it, e.g.
        /// ItemClick GroupEntryClickCommand); the list's ItemClick event still fires.
        /// </summary>
        public new ICommand ItemClick { get; set; }

        /// <summary>
        /// Scrolls so that the given row of the given section is at the top. A row of -1 selects
        /// the section header.
        /// </summary>
        public void SetSelection(int section, int row)
        {
            var position = GetFlatPosition(section, row);
            if (position >= 0)
            {
                SetSelection(position + HeaderViewsCount);
            }
        }

        /// <summary>
        /// Clicks the given row of the given section as if the user had tapped it: the item click
        /// listeners run with the row's list position. Returns false when there is no such row.
        /// </summary>
        public bool PerformItemClick(int section, int row)
        {
            var position = GetFlatPosition(section, row);
            if (position < 0)
            {
                return false;
            }

            position += HeaderViewsCount;
            // The row view is passed only when it is on screen; a row scrolled out of view has none.
            View rowView = GetChildAt(position - FirstVisiblePosition);
            return PerformItemClick(rowView, position, Adapter?.GetItemId(position) ?? position);
        }

        /// <summary>
        /// Position of (section, row) among the rows of this list, counting every header before
        /// it; -1 when the section or the row does not exist.
        /// </summary>
        private int GetFlatPosition(int section, int row)
        {
            if (_groupAdapter == null || section < 0 || section >= _groupAdapter.GroupCount)
            {
                return -1;
            }

            var position = 0;
            for (var group = 0; group < section; group++)
            {
                position += 1 + _groupAdapter.GetChildrenCount(group);
            }

            if (row < 0)
            {
                return position;
            }

            if (row >= _groupAdapter.GetChildrenCount(section))
            {
                return -1;
            }

            return position + 1 + row;
        }

        private void OnFlatItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (_flatAdapter == null || !_flatAdapter.TryGetGroupChild(e.Position - HeaderViewsCount, out var group, out var child))
            {
                return;
            }

            var command = child < 0 ? GroupItemClick : ItemClick;
            var raw = child < 0 ? _groupAdapter.GetRawGroup(group) : _groupAdapter.GetRawChild(group, child);
            if (command != null && command.CanExecute(raw))
            {
                command.Execute(raw);
            }
        }

        void IDataSetObserver.OnChanged()
        {
            _flatAdapter?.NotifyDataSetChanged();
        }

        void IDataSetObserver.OnInvalidated()
        {
            _flatAdapter?.NotifyDataSetInvalidated();
        }

        /// <summary>
        /// Lays the groups of a group adapter out as one list: a header row per group, then the
        /// group's children. Views come from the group adapter, headers drawn as expanded.
        /// </summary>
        private class FlatGroupAdapter : BaseAdapter
        {
            private const int HeaderViewType = 0;
            private const int ChildViewType = 1;

            private readonly IGroupListAdapter _source;

            public FlatGroupAdapter(IGroupListAdapter source)
            {
                _source = source;
            }

            public override int Count
            {
                get
                {
                    var count = 0;
                    for (var group = 0; group < _source.GroupCount; group++)
                    {
                        count += 1 + _source.GetChildrenCount(group);
                    }
                    return count;
                }
            }

            public override int ViewTypeCount => 2;

            public override int GetItemViewType(int position)
            {
                return TryGetGroupChild(position, out _, out var child) && child >= 0 ? ChildViewType : HeaderViewType;
            }

            public override Java.Lang.Object GetItem(int position)
            {
                if (!TryGetGroupChild(position, out var group, out var child))
                {
                    return null;
                }
                return child < 0 ? _source.GetGroup(group) : _source.GetChild(group, child);
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override bool IsEnabled(int position)
            {
                if (!TryGetGroupChild(position, out var group, out var child))
                {
                    return false;
                }
                return child < 0 || _source.IsChildSelectable(group, child);
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                if (!TryGetGroupChild(position, out var group, out var child))
                {
                    return null;
                }

                if (child < 0)
                {
                    return _source.GetGroupView(group, true, convertView, parent);
                }

                var isLastChild = child == _source.GetChildrenCount(group) - 1;
                return _source.GetChildView(group, child, isLastChild, convertView, parent);
            }

            /// <summary>
            /// Maps a list position to its group and child; child is -1 for a group header.
            /// </summary>
            public bool TryGetGroupChild(int position, out int group, out int child)
            {
                group = -1;
                child = -1;
                if (position < 0)
                {
                    return false;
                }

                for (var g = 0; g < _source.GroupCount; g++)
                {
                    if (position == 0)
                    {
                        group = g;
                        return true;
                    }

                    position--;
                    var childCount = _source.GetChildrenCount(g);
                    if (position < childCount)
                    {
                        group = g;
                        child = position;
                        return true;
                    }
                    position -= childCount;
                }

                return false;
            }
        }
    }
}
