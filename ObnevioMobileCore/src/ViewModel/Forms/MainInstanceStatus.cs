/*
 * Instance status codes with explicit numbers, so Archived stays 99 and reordering the members
 * never renumbers them.
 */
namespace Obnevio.Mobile.Core.ViewModel.Forms
{
    public enum MainInstanceStatus
    {
        Unsyc = 0, 
        Running = 1, 
        Complete = 2, 
        Canceled = 3, 
        TerminatedByError = 4, 
        TerminatedByEndEvent = 5, 
        RunningWithSuspendedTask = 6,
        Archived = 99
    };
}
