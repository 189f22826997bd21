/*
 * Lists map layers for the "map" panel in a recycler view whose rows use the maplayer_item
 * template. Each row holds its own inner recycler view with another adapter of the same type and
 * template, so nested layers are built the same way at every level, all sharing the outer binding
 * context. The adapter is also the click listener for each row's header and remove buttons, and it
 * toggles views by their position in the row layout.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using  Obnevio.Mobile.Droid.View.Base;
using Obnevio.Mobile.Core.ViewModel.Metadata;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Obnevio.Mobile.Droid.View.Metadata
{
    using View = Android.Views.View;

    [BaseFragment.Panel("map")]
    public class MapLayerView : BaseFragment<MapLayerViewModel>
    {
        private MvxRecyclerView _recyclerView; 

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.MapLayerView, null);

            this._recyclerView = view.FindViewById<MvxRecyclerView>(Resource.Id.recyclerView);
            // The adapter gets the fragment's binding context, which InflateViewForHolder passes
            // on to every nested adapter.
            this._recyclerView.Adapter = new MapLayerRecyclerViewAdapter(BindingContext as IMvxAndroidBindingContext);
            this._recyclerView.ItemTemplateId = Resource.Layout.maplayer_item;
            return view;
        }

    }

    public class MapLayerRecyclerViewAdapter : MvxRecyclerAdapter, View.IOnClickListener
    {
        public MapLayerRecyclerViewAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        /// <summary>
        /// Relies on the row layout's child order: it flips children 1 and 2 of the button's
        /// RelativeLayout and child 1 of the LinearLayout above it. Example: with child 1 Gone and
        /// child 2 Visible, a click makes child 1 Visible and child 2 Gone, and the next click
        /// swaps them back.
        /// </summary>
        public void OnClick(View v)
        {
            var parent = (v.Parent as RelativeLayout);
            parent.GetChildAt(1).Visibility = parent.GetChildAt(1).Visibility == ViewStates.Gone ? ViewStates.Visible : ViewStates.Gone;
            parent.GetChildAt(2).Visibility = parent.GetChildAt(2).Visibility == ViewStates.Gone ? ViewStates.Visible : ViewStates.Gone;
            var parentLayout = (parent.Parent as LinearLayout);
            parentLayout.GetChildAt(1).Visibility = parentLayout.GetChildAt(1).Visibility == ViewStates.Gone ? ViewStates.Visible : ViewStates.Gone;
        }

        protected override View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            var view = base.InflateViewForHolder(parent, viewType, bindingContext);

            var arrowLayout = view.FindViewById<ImageButton>(Resource.Id.headerLayout);
            var removeButton = view.FindViewById<ImageButton>(Resource.Id.removeButton);
            arrowLayout.SetOnClickListener(this);
            removeButton.SetOnClickListener(this);
            var innerRecyclerView = view.FindViewById<MvxRecyclerView>(Resource.Id.recyclerView);
            innerRecyclerView.Adapter = new MapLayerRecyclerViewAdapter(this.BindingContext);
            innerRecyclerView.ItemTemplateId = Resource.Layout.maplayer_item;

            return view;
        }
    }
}
