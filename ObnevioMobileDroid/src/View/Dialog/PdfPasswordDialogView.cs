/*
 * Dialog view for entering a PDF password, using the DialogPdfPassword layout.
 */
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    public class PdfPasswordDialogView : BaseDialogView<PdfPasswordDialogViewModel, PdfPasswordDialogResult>
    {
        protected override int DialogResource => Resource.Layout.DialogPdfPassword;
    }
}
