/*
 * Check-out details dialog view that only names its layout resource; the generic base dialog
 * supplies the behaviour.
 */
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    public class CheckOutDetailDialogView : BaseDialogView<CheckOutDetailDialogViewModel, CheckOutDetailDialogViewModelResult>
    {
        protected override int DialogResource => Resource.Layout.checkout_details_dialog_view;
    }
}
