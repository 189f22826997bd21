/*
 * Shows the business process detail panel: it inflates the layout through MvvmCross binding and
 * runs the view model's refresh command each time the fragment resumes.
 */
using Android.Views;
using Obnevio.Mobile.Core.ViewModel.BusinessProcess;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Obnevio.Mobile.Droid.View.BusinessProcess
{
    [BaseFragment.PanelAttribute(Identifier)]
    public class BusinessProcessDetailFragment : BaseFragment<BusinessProcessDetailViewModel>
    {
        public const string Identifier = "businessprocess";
        public override string StackId => Identifier;

        /// <summary>
        /// The base call's return value is discarded; the view returned is the bound layout,
        /// inflated with no parent.
        /// </summary>
        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return this.BindingInflate(Resource.Layout.MvxBusinessProcessDetailsPanel, null);
        }

        public override void OnResume()
        {
            // The base resume runs first, so the view model has been told it appeared before the
            // refresh runs; nothing is refreshed while there is no view model.
            base.OnResume();
            if (ViewModel != null)
            {
                ViewModel.RefreshCommand.Execute(null);
            }
        }
    }
}
