/*
 * Wraps an ExpandableListView around one adapter so MvvmCross bindings can set a dictionary as
 * ItemsSource and a command as ItemClicked. Init creates the adapter, reads the child and group
 * layouts from the XML attributes, and attaches it before any binding runs. Every property here
 * forwards to that adapter. A child tap goes through ChildClick to ExecuteCommandOnItem, which
 * looks up the raw child object and passes it to the bound command.
 */
using Android.Content;
using Android.Runtime;
using MvvmCross.Binding;
using MvvmCross.Binding.Attributes;
using MvvmCross.Platforms.Android.Binding.Views;
using System.Collections;
using System.Windows.Input;
using Android.Util;

using Android.Widget;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    public class BindableExpandableListView : ExpandableListView
    {
        /// <summary>
        /// Created once in Init and never replaced; ItemsSource, ExpandableListAdapter and the
        /// click lookup all read this field.
        /// </summary>
        MvxExpandableListAdapter _expandableListAdapter;
        public BindableExpandableListView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Init(context, attrs);
        }

        void Init(Context context, IAttributeSet attrs)
        {
            _expandableListAdapter = new MvxExpandableListAdapter(context);
            var itemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            _expandableListAdapter.ItemTemplateId = itemTemplateId;

            var a = context.ObtainStyledAttributes(attrs, Resource.Styleable.BindableExpandableListView, 0, 0);
            // If the group_layout attribute is missing, the group template id is 0.
            _expandableListAdapter.GroupItemTemplateId = a.GetResourceId(Resource.Styleable.BindableExpandableListView_group_layout, 0);
            // Recycle releases the TypedArray, so it must come after GetResourceId has read the
            // value.
            a.Recycle();

            SetAdapter(_expandableListAdapter);
        }

        /// <summary>
        /// Returns the field rather than asking the base class, so callers get the same adapter
        /// that was passed to SetAdapter.
        /// </summary>
        public override IExpandableListAdapter ExpandableListAdapter
        {
            get
            {
                return _expandableListAdapter;
            }
        }

        [MvxSetToNullAfterBinding]
        public IDictionary ItemsSource
        {
            get
            {
                return _expandableListAdapter.ItemsSource;
            }
            set
            {
                _expandableListAdapter.ItemsSource = value;
            }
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
        /// Subscribes to ChildClick at most once. The handler reads the ItemClicked property at tap
        /// time, so a later reassignment takes effect without subscribing again. Setting the
        /// command to null leaves the handler attached, but ExecuteCommandOnItem then returns
        /// early.
        /// </summary>
        private void EnsureItemClickedOverloaded()
        {
            if (_itemClickedOverloaded)
            {
                return;
            }

            _itemClickedOverloaded = true;
            this.ChildClick += (sender, args) => ExecuteCommandOnItem(ItemClicked, args.GroupPosition, args.ChildPosition);
        }

        /// <summary>
        /// Does nothing when the command is null, when the child at the given group and child
        /// position is null, or when CanExecute returns false.
        /// </summary>
        protected virtual void ExecuteCommandOnItem(ICommand command, int groupPosition, int childPosition)
        {
            if (command == null)
                return;
            var item = _expandableListAdapter.GetRawChild(groupPosition, childPosition);
            if (item == null)
                return;
            if (!command.CanExecute(item))
                return;
            command.Execute(item);
        }
    }
}
