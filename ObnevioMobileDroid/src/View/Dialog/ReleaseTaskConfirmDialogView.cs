/*
 * Dialog view asking the user to confirm releasing a task, using the DialogReleaseTaskConfirm
 * layout.
 */
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    public class ReleaseTaskConfirmDialogView : BaseDialogView<ReleaseTaskConfirmDialogViewModel, ReleaseTaskConfirmDialogResult>
    {
        protected override int DialogResource => Resource.Layout.DialogReleaseTaskConfirm;
    }
}
