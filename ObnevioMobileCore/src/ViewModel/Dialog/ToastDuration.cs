/*
 * Toast display length, Short or Long; ShowToast on the dialog presenter defaults to Long.
 */
namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public enum ToastDuration
    {
        Short, Long
    }
}
