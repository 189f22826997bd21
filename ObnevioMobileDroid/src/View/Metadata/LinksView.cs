/*
 * Panel fragment registered under the "links" identifier, which it also reports as its StackId,
 * that inflates the LinksView layout bound to LinksViewModel; a null container falls back to the
 * base class's Container.
 */
using Android.OS;
using Android.Views;
using  Obnevio.Mobile.Droid.View.Base;
using Obnevio.Mobile.Core.ViewModel.Metadata;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Obnevio.Mobile.Droid.View.Metadata
{
    using View = Android.Views.View;

    [BaseFragment.Panel(Identifier)]
    public class LinksView : BaseFragment<LinksViewModel>
    {
        public const string Identifier = "links";

        public override string StackId => Identifier;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container ?? Container, savedInstanceState);
            return this.BindingInflate(Resource.Layout.LinksView, null);
        }
    }
}
