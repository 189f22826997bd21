/*
 * Panel fragment registered as "digitalSignature" that inflates the DigitalSignatureView layout
 * with bindings to DigitalSignatureViewModel, passing the given container straight to the base
 * OnCreateView and adding no behaviour of its own.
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

    [BaseFragment.Panel("digitalSignature")]
    public class DigitalSignatureView : BaseFragment<DigitalSignatureViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return this.BindingInflate(Resource.Layout.DigitalSignatureView, null);
        }
    }
}
