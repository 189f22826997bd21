namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// What was done to the tasks a TaskNotificationMessage names.
    /// </summary>
    public enum TaskNotiicationActionType
    {
        Refresh,
        Claim,
        Release,
        Reassign,
        Complete,
        DueDateModified,
        Save,
        Submit
    }
}
