/*
 * Shows secure share details from a bound layout and fills its document name list from the view
 * model once the activity is created.
 */
namespace Obnevio.Mobile.Droid.View.Document
{
    using Android.OS;
    using Android.Views;
    using Obnevio.Mobile.Core.ViewModel.Document;
    using Obnevio.Mobile.Droid.View.Base;
    using MvvmCross.Platforms.Android.Binding.BindingContext;

    [BaseFragment.Panel(Identifier)]
    public class SecureShareDetailsView : BaseFragment<SecureShareDetailsViewModel>
    {
        public override string StackId => Identifier;

        public const string Identifier = "secureDetails";

        private SecureShareDetailsListView _documentNameListView;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A null container falls back to the fragment's own Container.
            base.OnCreateView(inflater, container ?? Container, savedInstanceState);

            View view = this.BindingInflate(Resource.Layout.secure_details, null);

            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            _documentNameListView = this.View.FindViewById<SecureShareDetailsListView>(Resource.Id.document_names_list);

            // With a null list, no source is set and the list view keeps the height from its
            // layout.
            if (this.ViewModel.DocumentNameList != null)
            {
                _documentNameListView.ItemsSource = ViewModel.DocumentNameList;
                ViewGroup.LayoutParams param = _documentNameListView.LayoutParameters;
                // Sets the height to hold all rows at 49 dp each, so 3 names give 147 dp,
                // converted to pixels for the screen density.
                param.Height = (this.ViewModel.DocumentNameList.Count * Setup.ConvertDpToPixel(49));
                // Reassigning LayoutParameters makes the view apply the changed height.
                _documentNameListView.LayoutParameters = param;
            }
        }
    }
}
