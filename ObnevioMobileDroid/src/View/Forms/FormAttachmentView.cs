/*
 * Shows a form attachment as a full-screen modal fragment. OnCreateView inflates the bound layout.
 * Once the activity exists, OnActivityCreated adds a fade window animation when the fragment is
 * shown as a dialog, and turns off PDF editing on the embedded document view.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Obnevio.Mobile.Core.ViewModel.Document;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Obnevio.Mobile.Droid.View.Forms
{
    public class FormAttachmentView : BaseFragment<FormAttachmentViewModel>, IFullScreenModalFragment
    {
        private BindableEdocView _bindableEdocView;
                
        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return this.BindingInflate(Resource.Layout.FormAttachmentView, null);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            if (ShowsDialog)
                Dialog.Window.SetWindowAnimations(Resource.Style.Fade_Window_Animation);

            // This lookup runs here rather than in OnCreateView because View only holds the layout
            // after OnCreateView has returned it.
            _bindableEdocView = View.FindViewById<BindableEdocView>(Resource.Id.BindableEdocView);
            _bindableEdocView.DisablePdfEdit = true;
        }
    }
}
