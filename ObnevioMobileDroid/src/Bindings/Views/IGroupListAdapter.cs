/*
 * Expandable list adapter contract that binds a dictionary as grouped items. It carries layout and
 * template ids for groups and children, gives raw group and child objects by position, and sends a
 * change notification.
 */
#pragma warning disable 1591

using System.Collections;
using Android.Widget;
using MvvmCross.Binding.Attributes;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    public interface IGroupListAdapter : IExpandableListAdapter
    {
        int SimpleViewLayoutId { get; set; }

        int SimpleGroupViewLayoutId { get; set; }

        [MvxSetToNullAfterBinding]
        IDictionary ItemsSource { get; set; }

        int ItemTemplateId { get; set; }

        int GroupItemTemplateId { get; set; }

        object GetRawGroup(int groupPosition);

        object GetRawChild(int groupPosition, int childPosition);

        void NotifyDataSetChanged();
    }
}
