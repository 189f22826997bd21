/*
 * A bindable list of FileInfo items that only passes the layout's context and attributes to its
 * base.
 */
namespace Obnevio.Mobile.Droid.View.Document
{
    using Android.Content;
    using Android.Util;
    using Obnevio.Mobile.Core.Network.SecureShare;

    public class SecureShareDetailsListView : Droid.Bindings.Views.MvxListView<FileInfo>
    {
        public SecureShareDetailsListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
