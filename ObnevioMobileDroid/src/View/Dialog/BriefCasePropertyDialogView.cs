/*
 * A dialog view for BriefCasePropertyDialogViewModel that supplies its layout and keeps the base
 * content-view hook unchanged.
 */
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Droid.View.Dialog
{

    class BriefCasePropertyDialogView : BaseDialogView<BriefCasePropertyDialogViewModel, BriefCaseResult>
    {
        protected override int DialogResource => Resource.Layout.dialog_briefcaseproperty;
        protected override void OnContentViewSet()
        {
            base.OnContentViewSet();
        }
    }
}
