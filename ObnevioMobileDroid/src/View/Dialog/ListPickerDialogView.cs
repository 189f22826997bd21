/*
 * Android dialog views that let the user pick one item from a view model's list. The generic
 * ListPickerDialogView shows the items in an MvxListView whose row layout comes from the virtual
 * ItemTemplate. Most subclasses only swap that layout or allow cancelling by touching outside.
 * NativeListPickerDialogView uses a NumberPicker spinner instead and writes each scroll position
 * back to the view model's SelectedIndex and SelectedItem. MapListPickerDialogView puts its own
 * MapDialogListingAdapter on the list; each row shows the item's name, modified date, a selection
 * marker and a lock icon picked from the item's access level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    /// <summary>
    /// TViewModel narrows the base's ListPickerDialogViewModel&lt;TItem&gt;, so subclasses get a
    /// typed ViewModel while the base dialog machinery works with the general list-picker type.
    /// </summary>
    public class ListPickerDialogView<TItem, TViewModel> : BaseDialogView<ListPickerDialogViewModel<TItem>, ListPickerDialogResult<TItem>> where TViewModel : ListPickerDialogViewModel<TItem> where TItem: IListPickerDialogItem
    {
        protected override int DialogResource
        {
            get { return Resource.Layout.DialogListPicker; }
        }

        /// <summary>
        /// Row layout handed to the MvxListView; subclasses override only this to change how each
        /// item is drawn, while the dialog frame stays DialogListPicker.
        /// </summary>
        protected virtual int ItemTemplate
        {
            get { return Resource.Layout.ItemSelectDialog; }
        }

        public override Android.App.Dialog OnCreateDialog(Android.OS.Bundle savedState)
        {
            var dialog = base.OnCreateDialog(savedState);
            // The lookup runs after the base call, relying on it to have produced
            // DialogContentView; the list view must exist in the DialogListPicker layout under
            // listView.
            var listView = DialogContentView.FindViewById<MvxListView>(Resource.Id.listView);

            listView.ItemTemplateId = ItemTemplate;

            return dialog;
        }

        public override void OnViewCreated(Android.Views.View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        /// <summary>
        /// Hides the base ViewModel with the narrower type; the getter uses a direct cast, so
        /// reading it throws InvalidCastException if the assigned view model is not a TViewModel.
        /// </summary>
        public new TViewModel ViewModel
        {
            get
            {
                return (TViewModel) base.ViewModel;
            }
            set { base.ViewModel = value; }
        }
        
    }

    public class TextListPickerDialogView : ListPickerDialogView<ListPickerDialogItem, TextListPickerDialogViewModel>
    {
    }

    public class NativeListPickerDialogView : BaseDialogView<NativeListPickerDialogViewModel, ListPickerDialogResult<ListPickerDialogItem>>, Android.Widget.NumberPicker.IOnValueChangeListener
    {
        protected override int DialogResource
        {
            get { return Resource.Layout.DialogNativeListPicker; }
        }

        public override Android.App.Dialog OnCreateDialog(Android.OS.Bundle savedState)
        {
            var dialog = base.OnCreateDialog(savedState);
            var nativeListPicker = DialogContentView.FindViewById<Android.Widget.NumberPicker>(Resource.Id.nativeListPicker);
            nativeListPicker.MinValue = 0;
            // The picker range is index-based; with three items it runs 0 to 2, so each picker
            // value is also an index into ViewModel.Items and into the displayed strings.
            nativeListPicker.MaxValue = ViewModel.Items.Count - 1;
            nativeListPicker.SetDisplayedValues(ViewModel.Items.Select(x => x.ItemText).ToArray());
            // The listener is attached before Value is set, so the initial position may also
            // report through OnValueChange, writing the same index back.
            nativeListPicker.SetOnValueChangedListener(this);
            nativeListPicker.Value = ViewModel.SelectedIndex;
            // Blocking descendant focus keeps the NumberPicker's built-in text field from taking
            // focus, so the values can only be scrolled, not typed.
            nativeListPicker.DescendantFocusability = Android.Views.DescendantFocusability.BlockDescendants;

            return dialog;
        }

        /// <summary>
        /// Keeps index and item in step: newVal is a position in the same Items list used for the
        /// displayed values, so Items[newVal] is the item the user sees.
        /// </summary>
        public void OnValueChange(Android.Widget.NumberPicker picker, int oldVal, int newVal)
        {
            ViewModel.SelectedIndex = newVal;
            ViewModel.SelectedItem = ViewModel.Items[newVal];
        }
    }

    public class TextDetailListPickerDialogView : ListPickerDialogView<TextDetailListPickerDialogItem, TextDetailListPickerDialogViewModel>
    {
        protected override int ItemTemplate
        {
            get { return Resource.Layout.ItemTextDetailSelectDialog; }
        }
    }

    public class MenuListPickerDialogView : ListPickerDialogView<MenuListPickerDialogItem, MenuListPickerDialogViewModel>
    {
    }

    public class SwitchViewListPickerDialogView : ListPickerDialogView<SwitchViewListPickerDialogItem, SwitchViewListPickerDialogViewModel>
    {
        /// <summary>
        /// Lets a touch outside the dialog cancel it, unlike the base default used by the other
        /// list pickers.
        /// </summary>
        protected override bool CanceledOnTouchOutside
        {
            get { return true; }
        }

        protected override int ItemTemplate
        {
            get{return Resource.Layout.ItemSwitchViewSelectDialog;}
        }
    }

    public class TeamListPickerDialogView : ListPickerDialogView<TeamListPickerItem, TeamListPickerDialogViewModel>
    {
        protected override int ItemTemplate
        {
            get { return Resource.Layout.ItemTeamSelectDialog; }
        }
    }

    public class TextFontListPickerDialogView : ListPickerDialogView<TextFontListPickerDialogItem, TextFontListPickerDialogViewModel>
    {
        protected override int ItemTemplate
        {
            get { return Resource.Layout.ItemTextFontSelectDialog; }
        }
    }

    public class StampListPickerDialogView : ListPickerDialogView<StampListPickerDialogItem, StampListPickerDialogViewModel>
    {
        protected override int ItemTemplate
        {
            get { return Resource.Layout.ItemStampSelectDialog; }
        }
    }

    public class MapListPickerDialogView : ListPickerDialogView<MapPickerDialogItem, MapListPickerDialogViewModel>, Android.Widget.AdapterView.IOnItemClickListener
    {
        protected override int ItemTemplate
        {
            get { return Resource.Layout.ItemMapSelectDialog; }
        }

        public override Android.App.Dialog OnCreateDialog(Android.OS.Bundle savedState)
        {
            var dialog = base.OnCreateDialog(savedState);
            var listView = DialogContentView.FindViewById<MvxListView>(Resource.Id.listView);

            // The same listView id is looked up again; ItemsSource is set on the list before the
            // custom adapter replaces the list's adapter.
            var listView2 = DialogContentView.FindViewById<MvxListView>(Resource.Id.listView);
            listView2.ItemsSource = ViewModel.Items;

            // The adapter needs the current top Activity for its LayoutInflater and the dialog's
            // binding context for the MvxAdapter base; Items is shared, not copied, so Count and
            // GetView follow later list changes.
            MapDialogListingAdapter adapter = new MapDialogListingAdapter(
                        MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity,
                        BindingContext as MvvmCross.Platforms.Android.Binding.BindingContext.IMvxAndroidBindingContext,
                        ViewModel.Items);

            adapter.ItemsSource = ViewModel.Items;
            listView2.Adapter = adapter;

            return dialog;
        }

        public void OnItemClick(Android.Widget.AdapterView parent, Android.Views.View view, int position, long id)
        {
            var selectedItem = ViewModel.Items[position];
            // SelectedIndex comes from IndexOf rather than position; if an item occurs twice, both
            // rows report the index of its first occurrence.
            var result = new ListPickerDialogResult<MapPickerDialogItem> {SelectedIndex = ViewModel.Items.IndexOf(selectedItem), SelectedItem = selectedItem};

            // The result is stored before OKCommand runs, so the command sees the clicked item.
            ViewModel.Result = result;
            ViewModel.OKCommand.Execute(null);
        }

        void ListView_ItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
        {
        }

        public class MapDialogListingAdapter : MvvmCross.Platforms.Android.Binding.Views.MvxAdapter
        {
            private readonly Android.App.Activity _context;
            private readonly IList<MapPickerDialogItem> _items;
            public MapDialogListingAdapter(Android.App.Activity context) : base(context)
            {

            }

            public MapDialogListingAdapter(Android.App.Activity context,
                MvvmCross.Platforms.Android.Binding.BindingContext.IMvxAndroidBindingContext bindingContext, IList<MapPickerDialogItem> items)
                : base(context, bindingContext)
            {
                _context = context;
                _items = items;
            }

            /// <summary>
            /// Count comes from the list passed to the three-argument constructor rather than from
            /// ItemsSource, so the row count always matches what GetView indexes.
            /// </summary>
            public override int Count
            {
                get { return _items.Count; }
            }

            public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
            {
                // Recycled rows are reused as they are, so every field below is rewritten on each
                // call to avoid showing stale data from another item.
                var view = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.ItemMapSelectDialog, parent, false);
                var item = _items[position];


                var span = view.FindViewById<Android.Widget.TextView>(Resource.Id.nameTextField);
                span.Text = item.ItemText;

                var modifiedDateSpan = view.FindViewById<Android.Widget.TextView>(Resource.Id.modifiedDateTextField);
                modifiedDateSpan.Text = item.ModifiedDateString;

                var lockIcon = view.FindViewById<Android.Widget.ImageView>(Resource.Id.lockIcon);
                var sharedIndicator = view.FindViewById<Android.Widget.ImageView>(Resource.Id.sharedIndicatorImage);

                // Invisible rather than Gone keeps the indicator's space, so rows line up whether
                // or not the item is selected.
                sharedIndicator.Visibility = item.IsSelected ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Invisible;

                // Each known access level maps to one lock drawable; an access value outside these
                // four leaves the ImageView unchanged, so a recycled row keeps its previous icon.
                switch (item.Access)
                {
                    case Model.Security.LFAccessControl.NoAccess:
                        lockIcon.SetImageResource(Resource.Drawable.lock_fully);
                        break;
                    case Model.Security.LFAccessControl.ReadOnly:
                        lockIcon.SetImageResource(Resource.Drawable.lock_half);
                        break;
                    case Model.Security.LFAccessControl.ReadWrite:
                        lockIcon.SetImageResource(Resource.Drawable.lock_none);
                        break;
                    case Model.Security.LFAccessControl.FullControl:
                        lockIcon.SetImageResource(Resource.Drawable.shared);
                        break;
                }

                return view;
            }
        }
    }
}
