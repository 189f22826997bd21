namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    /// <summary>
    /// Result of the passcode dialog. It carries no passcode: a checked passcode was valid, and a
    /// new one is already stored when the dialog closes with OK.
    /// </summary>
    public class PasscodeDialogResult : BaseDialogResult
    {
    }
}
