namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms
{
    /// <summary>
    /// Priority of a task, lowest first.
    /// </summary>
    public enum TaskPriority
    {
        No,
        Medium,
        High,
        Urgent
    }
}
