/*
 * Fragment that inflates the bound list layout for choosing search fields, with no code of its own
 * beyond inflation.
 */
using Android.OS;
using Android.Views;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.DataLayer;
using Obnevio.Mobile.Core.ViewModel.Search;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using AndroidFragment = AndroidX.Fragment.App.Fragment;

namespace Obnevio.Mobile.Droid.View.Search
{
    public class CreateSearchFieldsView : BaseFragment<CreateSearchFieldsViewModel>
    {
        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base call runs for its setup; its returned view is replaced by the bound layout.
            base.OnCreateView(inflater, container, savedInstanceState);
            return this.BindingInflate(Resource.Layout.create_search_fields_list, null);
        }
    }
}
