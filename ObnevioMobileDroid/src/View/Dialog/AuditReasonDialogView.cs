/*
 * A dialog view for AuditReasonDialogViewModel that supplies only its layout resource.
 */
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Droid.View.Dialog
{

    public class AuditReasonDialogView : BaseDialogView<AuditReasonDialogViewModel, AuditReasonDialogResult>
    {
        protected override int DialogResource => Resource.Layout.dialog_audit_reason;
    }
}
