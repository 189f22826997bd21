/*
 * Panel fragment registered as "version", which is also its StackId, that inflates the version
 * history layout. Before inflating, it gives the view model a delegate that checks Placement each
 * time it is called, so IsRightPanel reflects where the fragment is placed at that moment, not
 * when it was created.
 */
using Android.OS;
using Android.Views;
using Obnevio.Mobile.Droid.View.Base;
using Obnevio.Mobile.Core.ViewModel.Metadata;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Obnevio.Mobile.Droid.View.Metadata
{
    using View = Android.Views.View;

    [BaseFragment.Panel(Identifier)]
    public class VersionHistoryFragment : BaseFragment<VersionHistoryViewModel>
    {
        public const string Identifier = "version";

        public override string StackId => Identifier;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container ?? Container, savedInstanceState);
            this.ViewModel.IsRightPanel = () => this.Placement == FragmentPlacement.Sidepanel;
            return this.BindingInflate(Resource.Layout.VersionHistoryView, null);
        }
    }
}
