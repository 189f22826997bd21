/*
 * Dialog result type that adds nothing beyond BaseDialogResult.
 */
namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class SecureShareDialogResult : BaseDialogResult
    {
    }
}
