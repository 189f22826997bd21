/*
 * Shows the briefcase template property dialog and keeps its field list redrawn as selections
 * change. After the content view is set, clicks on the toggle-all checkbox and property changes on
 * each Listing item run checkboxclick. That handler invalidates the list view and requests a new
 * layout. Dispose removes the same handlers.
 */
using Android.Widget;
using Obnevio.Mobile.Core.Network.Upload;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Obnevio.Mobile.Droid.View.Dialog
{

    public class BriefCaseTemplatePropertyDialogView : BaseDialogView<BriefCaseTemplatePropertyDialogViewModel, MetaDataResult>
    {
        protected override int DialogResource => Resource.Layout.dialog_briefcasetemplateproperty;
        protected override void OnContentViewSet()
        {
            base.OnContentViewSet();

            DialogContentView.FindViewById<CheckBox>(Resource.Id.txtToggleAll).Click += checkboxclick;
            // Only items already in Listing at this point are subscribed.
            foreach (BriefcaseTemplateConfigureInfo r in ViewModel.Listing)
                r.PropertyChanged += checkboxclick;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DialogContentView.FindViewById<CheckBox>(Resource.Id.txtToggleAll).Click -= checkboxclick;
                foreach (BriefcaseTemplateConfigureInfo r in ViewModel.Listing)
                    r.PropertyChanged -= checkboxclick;
            }
            base.Dispose(disposing);
        }

        void checkboxclick(object sender, System.EventArgs e)
        {
            var lv = (ListView)DialogContentView.FindViewById<MvxListView>(Resource.Id.lstMetadataTemplateField);
            // Invalidate and RequestLayout make the list redraw and re-measure its rows after the
            // checkbox state changes.
            lv.Invalidate();
            lv.RequestLayout();
        }
    }
}
