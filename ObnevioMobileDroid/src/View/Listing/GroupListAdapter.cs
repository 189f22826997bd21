/*
 * Expandable-list adapter over a listing view model. Every group header is drawn from one template
 * with its sticky header section hidden. Each child is either a busy placeholder or a row from
 * GetNormalView, which subclasses override to draw entries.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Droid.Bindings.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using V = Android.Views;

namespace Obnevio.Mobile.Droid.View.Listing
{
    using Context = Android.Content.Context;
    public class GroupListAdapter<TViewModel, TListing, TRow> : MvxExpandableListAdapter
        where TViewModel : BaseListingViewModel<TListing, TRow>
        where TListing : BaseListing<TRow>
        where TRow : UpdatableObject
    {
        public TViewModel ViewModel { get; set; }

        /// <summary>
        /// Taken from the application context once per adapter and used for every view this adapter
        /// inflates.
        /// </summary>
        private readonly LayoutInflater _layoutInflater = (Application
            .Context
            .GetSystemService("layout_inflater")
            as LayoutInflater);

        public GroupListAdapter(Context context) : base(context)
        {
        }

        public GroupListAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
        }

        public virtual V.View GetNormalView(int groupPosition, int childPosition, bool isLastChild, V.View convertView, ViewGroup parent)
        {
            // Returns the recycled view untouched, and that view may be null. Subclasses supply
            // the real row.
            return convertView;
        }

        public override V.View GetGroupView(int groupPosition, bool isExpanded, V.View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = _layoutInflater.Inflate(Resource.Layout.View_Template_GroupListListingViewContent, parent, false);
            }
            var subRelativeLayoutGroupHeader = convertView.FindViewById<RelativeLayout>(Resource.Id.LayoutGroupListing_GroupBy_Sticky_LinearLayout);
            // The sticky header part of the template is hidden on every group view, whether
            // recycled or new.
            subRelativeLayoutGroupHeader.Visibility = Android.Views.ViewStates.Gone;

            return convertView;
        }

        public override V.View GetChildView(int groupPosition, int childPosition, bool isLastChild, V.View convertView, ViewGroup parent)
        {
            // Any child that is not an Entry, including null, gets a freshly inflated busy view,
            // and convertView is not reused for it.
            if (!(GetRawChild(groupPosition, childPosition) is Entry))
            {
                return _layoutInflater.Inflate(Resource.Layout.View_Listing_BusyView, parent, false);
            }

            return GetNormalView(groupPosition, childPosition, isLastChild, convertView, parent);
        }
    }
}
