/*
 * Hosts the instance information screen as a panel fragment, inflating its bound layout in
 * OnCreateView; the panel attribute and StackId carry the same key.
 */
using Android.OS;
using Android.Views;
using Obnevio.Mobile.Core.ViewModel.Forms;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Obnevio.Mobile.Droid.View.Forms
{
    [BaseFragment.PanelAttribute("InstanceInformation")]
    public class InstanceInformationView : BaseFragment<InstanceInformationViewModel>
    {
        /// <summary>
        /// Kept equal to the key given to PanelAttribute on the class.
        /// </summary>
        public override string StackId => "InstanceInformation";
        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            return this.BindingInflate(Resource.Layout.InstanceInformationView, null);
        }
    }
}
