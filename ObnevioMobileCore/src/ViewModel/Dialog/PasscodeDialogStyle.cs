/*
 * Passcode dialog modes: Authentication, Change or Setup.
 */
namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public enum PasscodeDialogStyle
    {
        Authentication,
        Change,
        Setup
    }
}
