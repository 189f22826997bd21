/*
 * Fragment that shows a recycled item's properties, registered as a panel under its identifier,
 * and inflates its bound layout with MvvmCross data binding.
 */
using System.ComponentModel;
using Android.OS;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.RecycleBin;
using Obnevio.Mobile.Droid.View.Base;
using Obnevio.Mobile.Droid.View.Metadata;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using AndroidFragment = AndroidX.Fragment.App.Fragment;


namespace Obnevio.Mobile.Droid.View.Recyclebin
{
    [BaseFragment.Panel(Identifier)]
    public class RecycledItemPropertyFragment : BaseFragment<RecycledItemPropertyViewModel>
    {
        /// <summary>
        /// The same constant names the panel in the attribute and the fragment's StackId.
        /// </summary>
        public const string Identifier = "recycledItemProperty";
        public override string StackId => Identifier;

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Falls back to the fragment's Container when none is passed; the layout itself is
            // inflated with a null parent.
            base.OnCreateView(inflater, container ?? Container, savedInstanceState);
            return this.BindingInflate(Resource.Layout.recycledItemProperty_view, null);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
        }
    }
}
