/*
 * Walks up the parent chain from a view to its nearest ancestor ListView. It starts at the view's
 * parent, so the view itself is never tested, and it returns null once the root is passed without
 * a match.
 */
using Android.Views;
using Android.Widget;

namespace Obnevio.Mobile.Droid.Util
{
    using View = Android.Views.View;
    public class ViewUtil
    {
        public static ListView GetClosestParentListView(View view)
        {
            return GetClosestParentListView(view.Parent);
        }

        public static ListView GetClosestParentListView(IViewParent view)
        {
            if (view == null) return null;

            ListView listView = view as ListView;
            if (listView == null)
            {
                return GetClosestParentListView(view.Parent);
            }
            return listView;
        }
    }
}
