using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Droid.View.Layout;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    /// <summary>
    /// Password prompt for an opened PDF; all behaviour is in the layout bindings.
    /// </summary>
    public class PdfPasswordDialogView : BaseDialogView<PdfPasswordDialogViewModel, PdfPasswordDialogResult>
    {
        protected override int DialogResource => Resource.Layout.DialogPdfPassword;
    }
}
